using System;
using System.Threading;

namespace Component.RSSystemComponent
{
    public static class Program
    {
        /// <summary>
        /// Starts the system on the program's own folder. The console is read while the system asks
        /// for it; the server then keeps running until the process is stopped.
        /// </summary>
        public static void Main()
        {
            var system = new RSProductionSystem(AppDomain.CurrentDomain.BaseDirectory, true);
            while (system.ReadConsolMessages && Console.ReadLine() != null) { }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
