/*
 * Process-wide settable log name, kept in a static property that starts as "Workflow log".
 */
namespace ALNEVIO.RSProduction.Framework.Workflow { 
    public static class WorkflowCommonSettings {

        public static string LogName {
            get;
            set;
        } = "Workflow log";

    }

}
