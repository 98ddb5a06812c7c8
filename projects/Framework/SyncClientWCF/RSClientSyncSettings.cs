/*
 * Holds one shared set of timeout values in milliseconds: one per remote sync operation, plus a
 * general web-service timeout. The static constructor loads the HTTP profile before any field is
 * first read. Each of the four profile methods overwrites every field, so the last profile applied
 * wins. The fields are public, mutable and unsynchronised, so any caller can change them for the
 * whole process.
 */
namespace SyncClientWCF
{
    public static class RSClientSyncSettings
    {
        /// <summary>
        /// Each field is a millisecond count. The profile methods below set all of them at once,
        /// and a caller may also change any single field later.
        /// </summary>
        public static int GetCurrentSettingsTimeout;
        public static int GetInstallationNumberTimeout;
        public static int GetDefinitionsTimeout;
        public static int GetModelPackageTimeout;
        public static int GetModelSizeTimeout;

        public static int AuthenticateUserTimeout;

        public static int GetVersionTimeout;
        public static int AddNewChangeRecievedTimeout;
        public static int ClientCheckInTimeout;
        public static int GetServerTimeTimeout;
        public static int DisconnectClientTimeout;
        public static int AddNewChangeItemsTimeout;

        //WebService
        public static int WebServiceTimeout;

        /// <summary>
        /// Runs before the first access to any member, so the fields hold HTTP values from the
        /// start rather than zero.
        /// </summary>
        static RSClientSyncSettings()
        {
            SetDefaultValues();
        }

        /// <summary>
        /// The default profile is the HTTP one. Calling this after another profile brings back the
        /// HTTP timeouts.
        /// </summary>
        public static void SetDefaultValues()
        {
            SetHttpValues();
        }

        /// <summary>
        /// WebServiceTimeout must be set first because each field copies its int value at
        /// assignment. Changing WebServiceTimeout later leaves the operation timeouts at 60000.
        /// </summary>
        public static void SetAsWebService()
        {
            WebServiceTimeout = 60000; //1 minute

            GetCurrentSettingsTimeout = WebServiceTimeout;
            GetInstallationNumberTimeout = WebServiceTimeout;
            GetDefinitionsTimeout = WebServiceTimeout;
            GetModelPackageTimeout = WebServiceTimeout;
            GetModelSizeTimeout = WebServiceTimeout;

            AuthenticateUserTimeout = WebServiceTimeout;

            GetVersionTimeout = WebServiceTimeout;
            AddNewChangeRecievedTimeout = WebServiceTimeout;
            ClientCheckInTimeout = WebServiceTimeout;
            GetServerTimeTimeout = WebServiceTimeout;
            DisconnectClientTimeout = WebServiceTimeout;
            AddNewChangeItemsTimeout = WebServiceTimeout;
        }

        /// <summary>
        /// Sets much shorter limits than the other profiles, down to 200 ms for
        /// AuthenticateUserTimeout and AddNewChangeRecievedTimeout, so a slow call runs out of time
        /// quickly.
        /// </summary>
        public static void SetTestValues()
        {
            WebServiceTimeout = 60000; //1 minute

            GetCurrentSettingsTimeout = 500; //0.5 seconds
            GetInstallationNumberTimeout = 500; //0.5 seconds
            GetDefinitionsTimeout = 5 * 1000; //5 seconds
            GetModelPackageTimeout = 5 * 1000; //5 seconds
            GetModelSizeTimeout = 500; //0.5 seconds

            AuthenticateUserTimeout = 200; //0.2 seconds

            GetVersionTimeout = 5 * 1000; //5 seconds
            AddNewChangeRecievedTimeout = 200; //0.2 seconds
            ClientCheckInTimeout = 2 * 1000; //2 seconds
            GetServerTimeTimeout = 1 * 1000; //1 seconds
            DisconnectClientTimeout = 1 * 1000; //1 seconds
            AddNewChangeItemsTimeout = 1 * 1000; //1 seconds
        }

        /// <summary>
        /// Gives the longest limits of all the profiles. WebServiceTimeout here is 120000, and the
        /// operation timeouts are set on their own; GetVersionTimeout stays at 5000.
        /// </summary>
        public static void SetHttpValues()
        {
            WebServiceTimeout = 120000;//2 minutes

            GetCurrentSettingsTimeout = 40 * 1000; //40 seconds
            GetInstallationNumberTimeout = 60 * 1000; //60 seconds
            GetDefinitionsTimeout = 120 * 1000; //120 seconds
            GetModelPackageTimeout = 120 * 1000; //120 seconds
            GetModelSizeTimeout = 120 * 1000; //120 seconds

            AuthenticateUserTimeout = 60 * 1000; //60 seconds

            GetVersionTimeout = 5 * 1000; //5 seconds
            AddNewChangeRecievedTimeout = 20 * 1000; //20 seconds
            ClientCheckInTimeout = 120 * 1000; //120 seconds
            GetServerTimeTimeout = 20 * 1000; //20 seconds
            DisconnectClientTimeout = 20 * 1000; //20 seconds
            AddNewChangeItemsTimeout = 120 * 1000; //120 seconds
        }

        /// <summary>
        /// Sits between the test and HTTP profiles. For example, GetModelPackageTimeout is 1 * 60 *
        /// 1000 = 60000 ms, half of the HTTP value of 120000.
        /// </summary>
        public static void SetTCPValues()
        {
            WebServiceTimeout = 60000; //1 minute

            GetCurrentSettingsTimeout = 5 * 1000; //5 seconds
            GetInstallationNumberTimeout = 2 * 1000; //2 seconds
            GetDefinitionsTimeout = 10 * 1000; //10 seconds
            GetModelPackageTimeout = 1 * 60 * 1000; //60 seconds
            GetModelSizeTimeout = 1 * 60 * 1000; //60 seconds

            AuthenticateUserTimeout = 5 * 1000;//5 seconds

            GetVersionTimeout = 5 * 1000; //5 seconds
            AddNewChangeRecievedTimeout = 10 * 1000; //10 seconds
            ClientCheckInTimeout = 1 * 60 * 1000; //60 seconds
            GetServerTimeTimeout = 10 * 1000; //10 seconds
            DisconnectClientTimeout = 10 * 1000; //10 seconds
            AddNewChangeItemsTimeout = 10 * 1000; //10 seconds
        }
    }
}
