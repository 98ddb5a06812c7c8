/*
 * A resource that can be created empty or from a proxy item. The proxy constructor first runs the
 * default one, which creates the empty SingleShifts collection. It then keeps the item in
 * RSBaseItem and ends with IsDirty false. Name reads DisplayName, and setting it writes both name
 * fields and ResourceType.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    using System;
    using System.Collections.ObjectModel;

    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Utils;
    using Telerik.Windows.Controls;

    public class Measurement : Resource
    {
        #region Fields

        /// <summary>
        /// Plain backing field: unlike ShiftInstance.IsDirty, setting this raises no change
        /// notification.
        /// </summary>
        private bool isDirty;

        #endregion Fields

        #region Constructors

        public Measurement()
            : base()
        {
            SingleShifts = new ObservableCollection<ShiftInstance>();
            GUID = new Guid();
            IsDirty = false;
        }

        public Measurement(IRSProxyItem Item)
            : this()
        {
            RSBaseItem = Item;
            // IsDirty is cleared after the copy, so a loaded measurement starts clean whatever the
            // copy assigned.
            TypeHelper.CopyProperties(Item, this);
            IsDirty = false;
        }

        #endregion Constructors

        #region Properties

        public dynamic RSBaseItem { get; set; }
        public System.Guid GUID { get; set; }

        public string Name
        {
            get
            {
                return this.DisplayName;
            }

            set
            {
                this.ResourceName = value;
                this.DisplayName = value;
                // ResourceType takes the GUID text current when Name is set, and a later change to
                // GUID leaves it unchanged.
                this.ResourceType = GUID.ToString();
            }
        }

        public ObservableCollection<ShiftInstance> SingleShifts { get; set; }

        public bool IsDirty
        {
            get
            {
                return isDirty;
            }

            set
            {
                isDirty = value;
            }
        }

        #endregion Properties
    }
}
