/*
 * Lists the same two metric names in lower case, exposed as a shared mutable static list.
 */
#region Using Directives

using System.Collections.Generic;

#endregion

namespace ALNEVIO.RSProduction.Data.Client.Model.Settings.Constant
{
    public static class IOMetricKeys
    {
        public static List<string> MetricKeys = new List<string>()
        {
            "redshroud_airflow_log_active_2",
            "redshroud_gas_consumption_log_active_2"
        };
    }
}
