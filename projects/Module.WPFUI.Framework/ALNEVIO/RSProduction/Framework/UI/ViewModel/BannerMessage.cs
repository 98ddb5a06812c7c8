/*
 * Holds the state of one banner message and notifies bindings when its text, key, button label,
 * link or severity changes. Severity drives three derived values, Color, Brush and ImagePath, each
 * chosen by a switch over BannerMessageSeverity. Unknown severities use the Medium colour and the
 * Mild triangle icon. Setting the severity also raises change notices for Color and ImagePath,
 * which have no setters of their own, so bindings to them refresh with it.
 */
using System;
using ALNEVIO.RSProduction.Framework.Model;
using System.Windows.Media;
using ALNEVIO.RSProduction.Framework.UI.IxnoLor;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    public class BannerMessage : PropertyChangedBase
    {
        /// <summary>
        /// ButtonAction and ButtonVisible are plain auto-properties that raise no change notice, so
        /// changes made after binding are not pushed to the view.
        /// </summary>
        public Action ButtonAction { get; set; }
        public bool ButtonVisible { get; set; }

        private string key;
        private BannerMessageSeverity bannerMessageSeverity;
        private string url;

        public string URL
        {
            get => url;
            set
            {
                url = value;
                // This setter notifies on every assignment, even when the same link is set again.
                NotifyPropertyChanged(() => URL);
            }
        }

        private string message;

        public string Message
        {
            get => message;
            set
            {
                // The equality check skips the notice when identical text is assigned again; Key
                // and ButtonContent use the same pattern.
                if (message != value)
                {
                    message = value;
                    NotifyPropertyChanged(() => Message);
                }
            }
        }

        public string Key
        {
            get => key;
            set
            {
                if (key != value)
                {
                    key = value;
                    NotifyPropertyChanged(() => Key);
                }
            }
        }

        private string buttonContent;

        public string ButtonContent
        {
            get => buttonContent;
            set
            {
                if (buttonContent != value)
                {
                    buttonContent = value;
                    NotifyPropertyChanged(() => ButtonContent);
                }
            }
        }

        public BannerMessageSeverity BannerMessageSeverity
        {
            get => bannerMessageSeverity;
            set
            {
                if (bannerMessageSeverity != value)
                {
                    bannerMessageSeverity = value;
                    NotifyPropertyChanged(() => BannerMessageSeverity);
                    // Color and ImagePath are computed from the severity, so their notices are
                    // raised here.
                    NotifyPropertyChanged(() => Color);
                    NotifyPropertyChanged(() => ImagePath);
                }
            }
        }

        public Color Color
        {
            get
            {
                // Mild maps to Warning, Medium to Worse and Severe to Bad; any other value, such
                // as an undefined number cast to the enum, also gives Worse.
                switch (BannerMessageSeverity)
                {
                    case BannerMessageSeverity.Mild:
                        return ALNEVIO.RSProduction.Framework.UI.IxnoLor.IxnoLor.Warning;
                    case BannerMessageSeverity.Medium:
                        return ALNEVIO.RSProduction.Framework.UI.IxnoLor.IxnoLor.Worse;
                    case BannerMessageSeverity.Severe:
                        return ALNEVIO.RSProduction.Framework.UI.IxnoLor.IxnoLor.Bad;
                    default:
                        return ALNEVIO.RSProduction.Framework.UI.IxnoLor.IxnoLor.Worse;
                }
            }
        }

        public Brush Brush
        {
            get
            {
                // Uses the same mapping as Color but returns the matching brushes from IxnoLor.
                switch (BannerMessageSeverity)
                {
                    case BannerMessageSeverity.Mild:
                        return ALNEVIO.RSProduction.Framework.UI.IxnoLor.IxnoLor.WarningBrush;
                    case BannerMessageSeverity.Medium:
                        return ALNEVIO.RSProduction.Framework.UI.IxnoLor.IxnoLor.WorseBrush;
                    case BannerMessageSeverity.Severe:
                        return ALNEVIO.RSProduction.Framework.UI.IxnoLor.IxnoLor.BadBrush;
                    default:
                        return ALNEVIO.RSProduction.Framework.UI.IxnoLor.IxnoLor.WorseBrush;
                }
            }
        }

        public string ImagePath
        {
            get
            {
                // Medium uses the circle icon, Mild the triangle and Severe the octagon; any other
                // severity falls back to the triangle. The paths are WPF pack URIs into the
                // RSPResource assembly.
                if (BannerMessageSeverity == BannerMessageSeverity.Medium)
                {
                    return "/RSPResource;component/Images/core/alert-circle-64.png";
                }
                else if (BannerMessageSeverity == BannerMessageSeverity.Mild)
                {
                    return "/RSPResource;component/Images/core/alert-triangle-64.png";
                }
                else if (BannerMessageSeverity == BannerMessageSeverity.Severe)
                {
                    return "/RSPResource;component/Images/core/alert-octagon-64.png";
                }
                else
                {
                    return "/RSPResource;component/Images/core/alert-triangle-64.png";
                }
            }
        }
    }
}
