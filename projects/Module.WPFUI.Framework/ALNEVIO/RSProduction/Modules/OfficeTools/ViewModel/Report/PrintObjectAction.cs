/*
 * Two WPF trigger actions that, when their trigger fires, get the printing service from the
 * application's container and pass it their target. One action targets a PrintObject and the other
 * any FrameworkElement. Both call the service the same way, with the same fixed "RS Production"
 * string and null or false for the other arguments. If no target is bound, nothing is printed.
 */
using ALNEVIO.RSProduction.Framework.UI.Model;
using Library.Reports.Service;
using Microsoft.Practices.Unity;
using System;
using System.Windows.Interactivity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public class TargetedTriggerPrintObject : TargetedTriggerAction<PrintObject>
    {
        protected override void Invoke(object parameter)
        {
            if (Target != null)
            {
                // The service is resolved again on every invocation and is not kept in a field.
                IPrintingService printServ = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Container.Resolve<Library.Reports.Service.IPrintingService>();
                printServ.PrintLoadedReport(Target, null, null, false, "RS Production", null);
            }
        }
    }

    public class PrintFrameworkElement : TargetedTriggerAction<System.Windows.FrameworkElement>
    {
        protected override void Invoke(object parameter)
        {
            if (Target != null)
            {
                IPrintingService printServ = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Container.Resolve<Library.Reports.Service.IPrintingService>();
                printServ.PrintLoadedReport(Target, null, null, false, "RS Production", null);
            }
        }
    }
}
