/*
 * Holds the WPF application's shared state: a data model, the current producing unit, page, style,
 * environment and the preferred UI type. The constructor stores the data model and itself in
 * static fields, so the most recently built instance becomes the one returned by Instance.
 * ProducingUnit and PreferedUIType work out their values on each read until a value is set
 * explicitly. SwitchView sends a message through the static Unity container on the UI dispatcher.
 */
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Microsoft.Practices.Unity;
using System;
using System.Windows;
using System.Linq;
using System.Windows.Threading;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools
{
    public class OfficeToolsApplicationState : IApplicationState
    {
        private static IDataModel _dataModel;
        private static OfficeToolsApplicationState _currentApplicationState;
        public dynamic _producingUnit;
        private dynamic _preferedUIType = null;
		private bool _preferedUITypeSet = false;

        public static OfficeToolsApplicationState Instance
        {
            get
            {
                if (_currentApplicationState == null)
                {
                    // Reached only before any constructor has run, so the static data model is
                    // still unset here; the new object then registers itself as current.
                    return new OfficeToolsApplicationState(_dataModel);
                }
                else
                {
                    return _currentApplicationState;
                }
            }
        }

        public OfficeToolsApplicationState(IDataModel dataModel)
        {
            _dataModel = dataModel;
            _currentApplicationState = this;
        }

        public Guid ProducingUnitID
        {
            get
            {
                // Guid.Empty stands for "no producing unit", including when no data model is set.
                return (ProducingUnit != null ? ProducingUnit.ID : Guid.Empty);
            }
        }

        public IEnvironment Environment { get; set; }
        public static IUnityContainer Container { get; set; }

        public Style Style { get; set; }

        public dynamic ProducingUnit
        {
            get
            {
                if (_producingUnit == null && _dataModel != null)
                {
                    // The first producing unit in the model is only a fallback and is not stored,
                    // so each read queries the model again until a unit is assigned.
                    return _dataModel.GetItems(RSEntityTypes.RSProducingUnit, true).FirstOrDefault();
                }

                return _producingUnit;
            }
            set
            {
                _producingUnit = value;
            }

        }

        public dynamic Page { get; set; }

        public string GetConfigValue(string key)
        {
            // Environment must be set beforehand, or this throws a NullReferenceException.
            Environment.GetConfigValue(Page, key, ProducingUnit);
            return Environment.GetConfigValue(Page, key, ProducingUnit);
        }

        public void SwitchView(object obj)
        {
            // BeginInvoke only queues the send and returns at once. Container must be set by the
            // time the queued action runs on the UI thread.
            Application.Current.Dispatcher.BeginInvoke
            (
                new Action
                (
                    () =>
                    {
                        Container.Resolve<IMessenger>().Send(obj);
                    }
                )
            );
        }

        public ApplicationType AppType
        {
            get
            {
                return ApplicationType.WPF;
            }

            set
            {
                // The application type is fixed to WPF, so any attempt to set it throws.
                throw new NotImplementedException("WPF");
            }
        }

		public dynamic PreferedUIType
		{
			get
			{
				if ( _preferedUITypeSet == false )
				{
					// Reading this property also replaces Environment with the current global
					// environment.
					this.Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;
					if ( this.Environment != null )
					{
						if (this.AppType == ApplicationType.Silverlight)
						{
							this._preferedUIType = this.Environment.Model.GetItem(new Guid("afd97eed-1ea0-4048-bad2-a3e0cc6557dc"));
						}
						else
                        {
                            this._preferedUIType = this.Environment.Model.GetItem(new Guid("6acb5a90-9df1-4cc3-9e1e-3cd508c986e5"));
                        }
						if (this.Environment.Terminal != null)
						{
							// If reading the terminal's setting throws, the error is ignored and
							// the default item chosen above is kept.
							try
							{
                                dynamic preferedUI = this.Environment.Terminal?.Settings?.PreferedUIType;
                                if (preferedUI != null)
                                {
                                    this._preferedUIType = preferedUI;
                                }
							}
							catch
							{
							}
						}

					}
				}
				return this._preferedUIType;
			}
			set
			{
				// After any assignment the getter returns this value as is and stops looking it
				// up.
				this._preferedUITypeSet = true;
				this._preferedUIType = value;
			}
		}
	}
}
