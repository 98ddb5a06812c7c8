/*
 * A report filter that displays an image instead of filtering data: its source passes through
 * unchanged. Choosing a file reads its bytes, encodes them as Base64, then reuses a stored image
 * item with identical Base64 or creates and saves a new one. That item becomes SavedImage, whose
 * setter copies the item's Base64 into Base64 for display. Removing sets SavedImage to null, which
 * empties Base64 so its getter returns a built-in default string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using SLPropertyGrid;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class ImageFilterViewModel : FilterViewModelBase
    {
        private IRSProxyItem _savedImage;
        public ImageFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            if (HasBackend)
            {
                // Only a newly created backend gets the 400 by 400 default size, so existing
                // filters keep their stored dimensions.
                if (BackendInstance.IsNew)
                {
                    Width = 400;
                    Height = 400;
                }
            }
            ChooseImage = new RelayCommand(ChooseImageAction);
            RemoveImage = new RelayCommand(() => SavedImage = null);
        }

        /// <summary>
        /// Nothing to apply, because FilteredSource returns Source as is.
        /// </summary>
        protected override void ApplyFilter()
        {
        }

        public override IEnumerable<ReportDataItem> FilteredSource
        {
            get { return Source; }
        }

        public override string Name
        {
            get { return "Image"; }
        }

        [Browsable(false)]
        public RelayCommand RemoveImage { get; set; }

        [Browsable(false)]
        public RelayCommand ChooseImage { get; set; }

        public void ChooseImageAction()
        {
            var ofd = new OpenFileDialog();
            ofd.Filter = env.GetLanguageString("IMAGE_SELECT_FILTER:sv-SE|Bildfiler|en-EN|Image files", true) + " (*.bmp, *.jpg, *.png)|*.bmp;*.jpg;*.jpeg;*.png";
            ofd.FilterIndex = 1;
            ofd.Multiselect = false;

            if (ofd.ShowDialog() == true)
            {
                var numBytes = ofd.OpenFile();
                // The buffer is sized to the stream's length so the whole file is meant to land in
                // one array before encoding.
                var buffer = new Byte[numBytes.Length];
                numBytes.Read(buffer, 0, buffer.Length);
                // Setting Base64 here and again through SavedImage gives the same string, so the
                // setter's equality check raises only one change notification.
                Base64 = Convert.ToBase64String(buffer);
                SetOrSaveImage(Base64, ofd.FileName);
                numBytes.Close();
            }
        }
        private string _base64 = "";
        [Browsable(false)]
        public string Base64
        {
            get
            {
                // Null or empty falls back to a fixed non-empty string, so bindings never receive
                // an empty image.
                if (string.IsNullOrEmpty(_base64))
                {
                    return "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABAQMAAAAl21bKAAAAA1BMVEUAAACnej3aAAAAAXRSTlMAQObYZgAAAApJREFUCNdjYAAAAAIAAeIhvDMAAAAASUVORK5CYII=";
                }
                else
                {
                    return _base64;
                }
            }
            set
            {
                if (_base64 != value)
                {
                    _base64 = value;
                    NotifyPropertyChangedGUI(() => Base64);
                }
            }
        }
        [FilterSetting]
        public IRSProxyItem SavedImage
        {
            get { return _savedImage; }
            set
            {
                if (_savedImage != value)
                {
                    _savedImage = value;
                    NotifyPropertyChangedGUI(() => SavedImage);
                    // A null item yields an empty string, which the getter turns into the default.
                    Base64 = SavedImage != null ? ((dynamic)SavedImage).Base64 : "";
                }
            }
        }

        private void SetOrSaveImage(string base64, string name)
        {
            // Matching is by exact Base64 text across all image items, so choosing the same file
            // twice reuses the first saved item rather than creating a duplicate.
            dynamic item = env.Model.GetItems(RSEntityTypes.RSImage, true).FirstOrDefault(x => ((dynamic)x).Base64 == base64);
            if (item == null)
            {
                item = env.Model.CreateNew(RSEntityTypes.RSImage);
                item.Name = name;
                item.Base64 = base64;
                env.Model.Save(item);
            }
            SavedImage = item;
        }
    }
}
