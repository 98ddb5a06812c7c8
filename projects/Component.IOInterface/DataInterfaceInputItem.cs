/*
 * Holds one input item tied to a data interface instance, with its dynamic input entity, node ID,
 * refresh rate, current subscription and private read timestamps. Quality, error message, enabled
 * state and input mode are read from the dynamic entity at runtime, and quality and error message
 * are also written back to it, so a missing member fails only when accessed.
 */
using System;

using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Model;

using Microsoft.Practices.Unity;

namespace Component.IOInterface
{
    public partial class DataInterfaceInputItem
    {
        private DataInterfaceBase dataInterfaceInstance;
        private static IOMetricServiceClient iOMetricServiceClient;
        private bool firstRead = true;
        private DateTime lastChecked;
        private DateTime lastUpdated;

        private DateTime lastStatusChange;

        public DataInterfaceInputItem(DataInterfaceBase instance)
        {
            this.dataInterfaceInstance = instance;
        }

        public dynamic InputEntity { get; set; }

        public object NodeID { get; set; }

        public int Refreshrate { get; set; }

        public object CurrentSubscription { get; set; }

        /// <summary>
        /// Resolves the client from the shared container on every access instead of keeping it.
        /// </summary>
        private static IIOMetricServiceClient IOMetricServiceClient
        {
            get
            {
                return ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Container.Resolve<IIOMetricServiceClient>();
            }
        }

        private string QualityStatus
        {
            get
            {
                // Dynamic binding: a null InputEntity throws here.
                return this.InputEntity.Quality;
            }
            set
            {
                this.InputEntity.Quality = value;
            }
        }

        public bool InError { get; set; }

        private string ErrorMessage
        {
            get
            {
                return this.InputEntity.Errormessage;
            }
            set
            {
                this.InputEntity.Errormessage = value;
            }
        }

        public bool IsSubscription
        {
            get
            {
                // A missing input mode gives false rather than throwing; otherwise the mode ID
                // must match this fixed identifier.
                return this.InputEntity.InputMode != null
                       && this.InputEntity.InputMode.ID == new Guid("d1c51e9d-e84d-494a-b579-9bb79b898eaf");
            }
        }

        public bool Enabled
        {
            get
            {
                return this.InputEntity.Enabled;
            }
        }
    }
}
