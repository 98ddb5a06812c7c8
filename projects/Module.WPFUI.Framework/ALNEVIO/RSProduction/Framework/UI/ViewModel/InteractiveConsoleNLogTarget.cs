/*
 * Registers an NLog target named InteractiveConsole that forwards each log event to every
 * interactive console view model registered with it, in registration order.
 */
using System.Collections.Generic;
using NLog;
using NLog.Targets;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    [Target("InteractiveConsole")]
    public sealed class InteractiveConsoleNLogTarget : TargetWithLayout
    {
        /// <summary>
        /// Static, so all target instances share one list and consoles can register without a
        /// reference to the target.
        /// </summary>
        private static List<InteractiveConsoleViewModel> activeConsoles = new List<InteractiveConsoleViewModel>();

        public InteractiveConsoleNLogTarget()
        {
        }

        public static void RegisterConsole(InteractiveConsoleViewModel console)
        {
            activeConsoles.Add(console);
        }

        public static void UnregisterConsole(InteractiveConsoleViewModel console)
        {
            activeConsoles.Remove ( console );
        }

        protected override void Write(LogEventInfo logEvent)
        {
            foreach (var console in activeConsoles)
            {
                // The layout is rendered separately for each console, and a newline is appended to
                // each rendered line.
                console.write(Layout.Render(logEvent) + "\n");
            }
        }
    }

}
