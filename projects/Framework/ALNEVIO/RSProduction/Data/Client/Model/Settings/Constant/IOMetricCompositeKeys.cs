/*
 * Lists metric names, in mixed case, that are paired with a location, exposed as a shared mutable
 * list.
 */
#region Using Directives

using System.Collections.Generic;

#endregion

namespace ALNEVIO.RSProduction.Data.Client.Model.Settings.Constant
{
    public static class IOMetricCompositeKeys
    {
        public static List<string> MetricWithLocationKeys = new List<string>()
        {
            "RedShroud_Airflow_Log_Active_2",
            "RedShroud_Gas_Consumption_Log_Active_2"
        };
    }
}
