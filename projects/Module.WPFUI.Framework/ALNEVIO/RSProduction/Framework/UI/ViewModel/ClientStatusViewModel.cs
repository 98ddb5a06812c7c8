/*
 * Turns SyncStatusMessage broadcasts from the messenger into display state: a count, two colors, a
 * collapse flag and a text summary. The constructor subscribes, and each message goes through the
 * dispatcher helper before UpdateSyncStatus runs, so the bound properties change on the dispatcher
 * side. UpdateSyncStatus stores counts and the connection flag in fields. The computed properties
 * SyncStatusSummary and CollapseSyncStatus read those fields, so it raises notifications for them
 * explicitly. Until the first non-local message arrives, the post-init color and a loading line
 * are shown. Local-only mode overrides both colors and zeroes the count.
 */
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Utils.Time;
using Microsoft.Practices.Unity;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    public class ClientStatusViewModel : ViewModelBase
    {
        private IUnityContainer container;
        private IEnvironment environment;
        private bool localOnly;
        private IMessenger messenger;
        private IDispatcherHelper dispatcher;
        /// <summary>
        /// Counts from the last non-local message; each non-local message overwrites them, and
        /// local-only messages leave them untouched.
        /// </summary>
        private long numberOfPendingChanges;
        private long numberOfErrorChanges;
        private long numberOfOverdueChanges;
        private long longestOverdueSeconds;
        /// <summary>
        /// Cleared only by a non-local message; while true the summary ends with a loading line
        /// before the connection line.
        /// </summary>
        private bool postInit = true;
        private Color syncStatusColor;
        private Color connectionStatusColor;
        /// <summary>
        /// Starts true so the summary and collapse flag treat the connection as up before any
        /// message arrives.
        /// </summary>
        private bool connectionOK = true;
        private long syncStatusNumber;
        /// <summary>
        /// Fixed colors per state; UpdateSyncStatus picks which ones apply.
        /// </summary>
        private readonly Color localModelSyncStatusColor = Color.FromArgb(255, 45, 64, 137);
        private readonly Color localModelConnectionStatusColor = Color.FromArgb(255, 255, 72, 133);
        private readonly Color syncStatusOkColor = Color.FromArgb(255,48,140,48);
        private readonly Color syncStatusOverdueColor = Color.FromArgb(255, 234, 210, 80);
        private readonly Color syncStatusPostInitColor = Color.FromArgb(255, 136, 136, 136);
        private readonly Color syncStatusPendingColor = Color.FromArgb(255, 64, 161, 213);
        private readonly Color syncStatusErrorColor = Color.FromArgb(255, 205, 47, 47);
        private readonly Color connectionOKColor = Color.FromArgb(255, 48, 140, 48);
        private readonly Color connectionFailColor = Color.FromArgb(255, 234, 210, 80);

        public ClientStatusViewModel(IUnityContainer container, IMessenger messenger, IDispatcherHelper dispatcher) : base(container)
        {
            this.container = container;
            this.messenger = messenger;
            this.dispatcher = dispatcher;
            // The post-init color stays until the first non-local status sets a real one.
            this.syncStatusColor = syncStatusPostInitColor;

            environment = container.Resolve<IEnvironment>();
            connectionStatusColor = connectionOKColor;

            this.messenger.Register<SyncStatusMessage>(this, SyncStatusChanged);
        }

        private void SyncStatusChanged(SyncStatusMessage statusMessage)
        {
            // Routes the update through the dispatcher helper so the property changes are not
            // raised on the sender's thread.
            dispatcher.Invoke(() =>
            {
                UpdateSyncStatus(statusMessage);
            });
        }

        private void UpdateSyncStatus(SyncStatusMessage statusMessage)
        {
            localOnly = statusMessage.LocalOnly;

            // In local-only mode the message's counts and connection flag are ignored, and
            // postInit keeps its value.
            if (localOnly)
            {
                ConnectionStatusColor = localModelConnectionStatusColor;
                SyncStatusColor = localModelSyncStatusColor;
                SyncStatusNumber = 0;

                // Summary and collapse flag have no setters and depend on localOnly, so they must
                // be announced by hand.
                NotifyPropertyChanged(nameof(SyncStatusSummary));
                NotifyPropertyChanged(nameof(CollapseSyncStatus));
            }
            else
            {
                numberOfPendingChanges = statusMessage.NumberOfPendingChanges;
                numberOfErrorChanges = statusMessage.NumberOfErrorChanges;
                numberOfOverdueChanges = statusMessage.NumberOfOverdueChanges;
                longestOverdueSeconds = statusMessage.LongestChangeDelaySeconds;
                connectionOK = statusMessage.ConnectionActive;

                // Priority is errors, then overdue, then pending, and the number shown belongs to
                // the first nonzero category. Example: 2 errors and 5 pending give number 2 with
                // the error color.
                if (numberOfErrorChanges > 0)
                {
                    SyncStatusNumber = numberOfErrorChanges;
                    SyncStatusColor = syncStatusErrorColor;
                }
                else if (numberOfOverdueChanges > 0)
                {
                    SyncStatusNumber = numberOfOverdueChanges;
                    SyncStatusColor = syncStatusOverdueColor;
                }
                else if (numberOfPendingChanges > 0)
                {
                    SyncStatusNumber = numberOfPendingChanges;
                    SyncStatusColor = syncStatusPendingColor;
                }
                else
                {
                    SyncStatusNumber = 0;
                    SyncStatusColor = syncStatusOkColor;
                }

                if (connectionOK)
                {
                    ConnectionStatusColor = connectionOKColor;
                }
                else
                {
                    ConnectionStatusColor = connectionFailColor;
                }

                // From here on the summary drops the loading line.
                postInit = false;

                NotifyPropertyChanged(() => SyncStatusSummary);
                NotifyPropertyChanged(() => CollapseSyncStatus);
            }
        }

        /// <summary>
        /// Never collapsed in local-only mode. Otherwise it collapses only when CollapseWhenOK is
        /// set, the connection is up and no count is shown.
        /// </summary>
        public bool CollapseSyncStatus
        {
            get
            {
                if (localOnly)
                    return false;

                return CollapseWhenOK && connectionOK && SyncStatusNumber == 0;
            }
        }

        /// <summary>
        /// Has no notification, so setting it refreshes CollapseSyncStatus only when the next
        /// status message triggers the notification.
        /// </summary>
        public bool CollapseWhenOK { get; set; }

        /// <summary>
        /// This setter and the two below raise a change only when the value differs, so repeated
        /// identical statuses cause no rebinding.
        /// </summary>
        public Color SyncStatusColor
        {
            get { return syncStatusColor; }
            set
            {
                if (value != syncStatusColor)
                {
                    syncStatusColor = value;
                    NotifyPropertyChanged(() => SyncStatusColor);
                }
            }
        }

        public Color ConnectionStatusColor
        {
            get { return connectionStatusColor; }
            set
            {
                if (value != connectionStatusColor)
                {
                    connectionStatusColor = value;
                    NotifyPropertyChanged(() => ConnectionStatusColor);
                }
            }
        }

        public long SyncStatusNumber
        {
            get { return syncStatusNumber; }
            set
            {
                if (value != syncStatusNumber)
                {
                    syncStatusNumber = value;
                    NotifyPropertyChanged(() => SyncStatusNumber);
                }
            }
        }

        /// <summary>
        /// Lists one line per nonzero count, in the order pending, error, overdue, with a
        /// longest-delay line after overdue. A blank line follows if any count was listed, then the
        /// loading line and blank line while postInit is set, then the connection line. Example: 3
        /// pending, connection up, after init gives "Pending changes: 3", an empty line,
        /// "Connection OK" with the en-EN texts.
        /// </summary>
        public string SyncStatusSummary
        {
            get
            {
                if (localOnly)
                {
                    // Fixed text, not passed through the language lookup like the other lines.
                    return "(local - no changes)";
                }

                string summary = "";

                bool hasContent = false;

                if (numberOfPendingChanges > 0)
                {
                    summary += environment.GetLanguageString("STATUS_PENDING_CHANGES:sv-SE|Pågående sparningar:|en-EN|Pending changes:", true) + " " +  numberOfPendingChanges.ToString() + "\n";
                    hasContent = true;
                }

                if (numberOfErrorChanges > 0)
                {
                    summary += environment.GetLanguageString("STATUS_ERROR_CHANGES:sv-SE|Misslyckade sparningar:|en-EN|Failed changes:", true) + " " + numberOfErrorChanges.ToString() + "\n";
                    hasContent = true;
                }

                if (numberOfOverdueChanges > 0)
                {
                    summary += environment.GetLanguageString("STATUS_OVERDUE_CHANGES:sv-SE|Försenade sparningar:|en-EN|Delayed changes:", true) + " " + numberOfOverdueChanges.ToString() + "\n";
                    // longestOverdueSeconds holds seconds and is formatted by FormatTimeSpan.
                    summary += "(" + environment.GetLanguageString("STATUS_OVERDUE_LONGEST:sv-SE|Längsta väntetid:|en-EN|Longest delay:", true) + " " + DateTimeExtensions.FormatTimeSpan(longestOverdueSeconds, false) + ")" + "\n";
                    hasContent = true;
                }

                if (hasContent)
                {
                    summary = summary + "\n";
                }

                if (postInit)
                {
                    summary += environment.GetLanguageString("STATUS_POST_INIT:sv-SE|Laddar resterande data..|en-EN|Loading remaining data...", true);
                    summary += "\n\n";
                }

                if (connectionOK)
                {
                    summary += environment.GetLanguageString("STATUS_CONNECTION_OK:sv-SE|Ansluten till server|en-EN|Connection OK", true);
                }
                else
                {
                    summary += environment.GetLanguageString("STATUS_CONNECTION_BAD:sv-SE|Ingen anslutning till servern|en-EN|No connection with server", true);
                }
                return summary;
            }
        }
    }
}
