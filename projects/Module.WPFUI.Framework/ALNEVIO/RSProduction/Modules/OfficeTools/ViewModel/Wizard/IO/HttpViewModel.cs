/*
 * Backs a wizard step that shows how to send a measure point's cycle and stop signals over HTTP.
 * The constructor finds or creates a user in a fixed group, builds the bearer header from that
 * user's ID, and reads the webhook URI from the data store. Initialize stores a
 * MeasurePointContainer and rebuilds two sample payloads; until it is called, the toggle command
 * does nothing. Toggling flips the container's HTTP flag, creates or disables the actions on the
 * two named inputs, sets the IO-interface flag to the opposite value, and reruns Initialize so the
 * payloads refresh.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Model.Wizard.IO;
using Microsoft.Practices.Unity;
using System;
using System.Globalization;
using System.Linq;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using Library.DataRepositoryShared;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Wizard.IO
{
    public class HttpViewModel : ViewModelBase
    {
        /// <summary>
        /// Footer menu item added to the producing unit's configuration whenever signals are
        /// toggled in either direction.
        /// </summary>
        private readonly object stopMenu;
        private MeasurePointContainer measurePointContainer;
        private readonly IDataModel dataModel;

        public RelayCommand SignalToggledCommand { get; }

        public HttpViewModel(IUnityContainer container, IDataModel dataModel)
            : base(container)
        {
            IRSProxyItem httpApiUserGroup = dataModel.GetItem(new Guid("49b81aac-ae51-4073-83d3-0ef2304c6d6b"));
            // Reuses the first user already in the group, so only one such user is created across
            // wizard runs.
            dynamic httpApiUser = dataModel.GetItems(RSEntityTypes.RSUser, true).Cast<dynamic>().FirstOrDefault(x => x.Groups.Contains(httpApiUserGroup));
            if(httpApiUser == null)
            {
                httpApiUser = dataModel.CreateNew(RSEntityTypes.RSUser);
                httpApiUser.UserName = "HTTP-API User";
                httpApiUser.DisplayName = "HTTP-API User";
                // The random password is never shown or stored here; the user is reached through
                // its ID in the bearer header.
                httpApiUser.Password = Guid.NewGuid().ToString();
                httpApiUser.Groups.Add(httpApiUserGroup);
                dataModel.Save(httpApiUser);
            }
            BearerCode = $"Authorization: Bearer {((dynamic)httpApiUser).ID}";

            IDataStore dataStore = container.Resolve<IDataStore>();
            ApiUri = RSUriHelper.GetRSWebHookUri(dataStore);
            SignalToggledCommand = new RelayCommand(SignalToggled);
            this.dataModel = dataModel;
            stopMenu = dataModel.GetItem(RSInstances.OPMenuStops);
        }


        private object GetInput(string inputName)
        {
            // Looks inputs up by exact name; the first match wins and null is returned when none
            // matches.
            return dataModel.GetItems(RSEntityTypes.RSWebServiceIoGatewayInput, true).Cast<dynamic>().FirstOrDefault(x => x.Name == inputName);
        }

        private void SignalToggled()
        {
            if (measurePointContainer != null)
            {
                // The new flag value decides which branch below runs, so it must be flipped before
                // the check.
                measurePointContainer.HttpConfigured = !measurePointContainer.HttpConfigured;
                dynamic cycleInput = GetInput(MeasurePointsStepViewModel.GetInputName(MeasurePointsStepViewModel.cycleSignalDefaultName, measurePointContainer.MeasurePoint.Name));
                dynamic onOffInput = GetInput(MeasurePointsStepViewModel.GetInputName(MeasurePointsStepViewModel.onOffSignalDefaultName, measurePointContainer.MeasurePoint.Name));
                if (measurePointContainer.HttpConfigured)
                {
                    EnsureCycleSignalAction(cycleInput);
                    EnsureStopSignalAction(onOffInput);
                    // HTTP and IO-interface configuration are kept opposite: enabling HTTP clears
                    // the IO-interface flag and disabling it sets the flag.
                    ToggleStop(false);
                } else
                {
                    RemoveInputSignalAction(cycleInput);
                    RemoveInputSignalAction(onOffInput);
                    ToggleStop(true);
                }

                // Rebuilds the payloads and ApiEnabled from the updated flag and input IDs.
                Initialize(measurePointContainer);
            }
        }

        private void ToggleStop(bool ioInterface)
        {
            // Adds the menu item only if it is missing, so repeated toggles never add it twice.
            if (!measurePointContainer.MeasurePoint.ProducingUnitConfiguration.FooterMenuItems.Contains(stopMenu))
                measurePointContainer.MeasurePoint.ProducingUnitConfiguration.FooterMenuItems.Add(stopMenu);
            measurePointContainer.IOInterfaceConfigured = ioInterface;
        }

        private void EnsureCycleSignalAction(dynamic cycleInput)
        {
            // Creates an action only for an input that has none, so an existing action is never
            // replaced.
            if(cycleInput!=null && cycleInput.IOInterfaceInputAction == null)
            {
                dynamic dynInput = dataModel.CreateNew(RSEntityTypes.RSExtendedCycleSignalAction);
                dynInput.ProducingUnit = measurePointContainer.MeasurePoint;
                cycleInput.IOInterfaceInputAction = dynInput;
                dataModel.Save(dynInput);
            }
        }

        private void EnsureStopSignalAction(dynamic onOffInput)
        {
            if (onOffInput != null && onOffInput.IOInterfaceInputAction == null)
            {
                dynamic dynInput = dataModel.CreateNew(RSEntityTypes.RSExtendedCycleSignalAction);
                // Differs from the cycle action only by this flag, which marks the action for stop
                // handling.
                dynInput.UseForStopHandling = true;
                dynInput.ProducingUnit = measurePointContainer.MeasurePoint;
                onOffInput.IOInterfaceInputAction = dynInput;
                dataModel.Save(dynInput);
            }
        }

        private void RemoveInputSignalAction(dynamic input)
        {
            if (input != null && input.IOInterfaceInputAction != null)
            {
                var action = input.IOInterfaceInputAction;
                // The action is disabled and saved, not deleted, and it stays attached to the
                // input.
                action.Disabled = true;
                dataModel.Save(action);
            }
        }

        public void Initialize(MeasurePointContainer measurePointContainer)
        {
           this.measurePointContainer = measurePointContainer;
            ApiEnabled = this.measurePointContainer.HttpConfigured;
            // Doubled braces are literal braces in string.Format. Times use the round-trip "o"
            // format with the invariant culture; the start is 30 minutes before now, e.g. 09:30 to
            // 10:00 UTC. If no stop reason exists, the null ID formats as an empty string.
            StopSignalApiPayload = string.Format("{{\r\n    webhookId: '24a1b617-ff27-4b53-ab98-4d925bb3375e',\r\n    startTime: '{0}',\r\n    endTime: '{1}',\r\n    producingUnitID: '{2}',\r\n    comment: 'very descriptive comment',\r\n    stopReasonID: '{3}'\r\n}}",
                DateTime.UtcNow.AddMinutes(-30).ToString("o", CultureInfo.InvariantCulture),
                DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture),
                this.measurePointContainer.MeasurePoint.ID,
                dataModel.GetItems(RSEntityTypes.RSStopReason, true).FirstOrDefault()?.ID);

            // Requires a cycle input with the derived name to exist, since its ID is read directly
            // from the lookup result.
            CycleSignalApiPayload = string.Format("{{\r\n    webhookId: '0b5645bb-d1b2-4b64-aa45-86eaf4ac38a7', \r\n    numberOfCycles: '10', \r\n    timestamp: '{0}', \r\n    inputID: '{1}'\r\n}}",
                DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture),
                GetInput(MeasurePointsStepViewModel.GetInputName(MeasurePointsStepViewModel.cycleSignalDefaultName,
                            this.measurePointContainer.MeasurePoint.Name)).ID
                );
        }

        public string CycleSignalApiPayload
        {
            get { return cycleSignalApiPayload; }
            private set
            {
                // Raises a change notification only when the text differs, so rebuilding an
                // identical payload does not refresh the view.
                if (cycleSignalApiPayload != value)
                {
                    cycleSignalApiPayload = value;
                    NotifyPropertyChanged();
                }
            }
        }
        public string StopSignalApiPayload
        {
            get { return stopSignalApiPayload; }
            private set
            {
                if (stopSignalApiPayload != value)
                {
                    stopSignalApiPayload = value;
                    NotifyPropertyChanged();
                }
            }
        }
        public Uri ApiUri { get; }
        public string BearerCode { get; }
        private string cycleSignalApiPayload;
        private string stopSignalApiPayload;

        private bool apiEnabled;
        /// <summary>
        /// Set from the container's HTTP flag in Initialize; its setter is public, so the view can
        /// also change it.
        /// </summary>
        public bool ApiEnabled
        {
            get { return apiEnabled; }
            set
            {
                if (apiEnabled != value)
                {
                    apiEnabled = value;
                    NotifyPropertyChanged();
                }
            }
        }
    }
}
