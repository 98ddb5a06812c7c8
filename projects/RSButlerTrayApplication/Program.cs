/*
 * Starts the tray application. A -restart argument makes it end one other process with a fixed
 * name and wait for that process to exit. A named mutex then stops a second instance from
 * starting, and the message loop runs on STAButlerApplicationContext. Failures in the restart step
 * or in the context are shown in a message box.
 */
using PriroRia.Services;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace RSButlerTrayApplication
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            bool isRestart = false;
            // The flag match ignores case, so "-Restart" also counts; any other arguments are
            // ignored.
            for (int i = 0; i < args.Length; i++)
            {
                if(args[i].ToLower() == "-restart")
                {
                    isRestart = true;
                }
            }

            if (isRestart)
            {
                try
                {
                    int killedId = -1;
                    Process cp = Process.GetCurrentProcess();
                    // Only the first other process with that name is killed; the break leaves any
                    // further matches running.
                    foreach (Process p in Process.GetProcesses())
                    {
                        if(p.Id != cp.Id && p.ProcessName == "RS Butler") 
                        {
                            killedId = p.Id;
                            p.Kill();
                            break;
                        }

                    }

                    //Ensure that the other instance is stopped..
                    if(killedId > 0)
                    {
                        bool isRunning = false;
                        DateTime start = DateTime.Now;
                        // isRunning becomes true once the killed id no longer appears in the
                        // process list. The check repeats once a second and gives up after 30
                        // seconds, after which startup continues anyway.
                        while (!isRunning)
                        {
                            isRunning = Process.GetProcesses().FirstOrDefault(x => x.Id == killedId) == null;

                            if (!isRunning)
                            {
                                if((DateTime.Now - start).TotalSeconds < 30)
                                    Thread.Sleep(1000);
                                else
                                    break;
                            }
                        }
                    }


                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message,"Error");
                }
            }

            // ensures single instance of the application:
            bool _needCleanup = false;
            // The mutex name comes from the Program type's GUID, so every launch asks for the same
            // name.
            string appGuid = typeof(Program).GUID.ToString();

            using (Mutex mutex = new Mutex(false, appGuid, out _needCleanup))
            {
                // createdNew is false when another instance already owns that name, so this launch
                // exits at once; the using block holds the mutex for the whole message loop.
                if (!_needCleanup)
                    return;

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                try
                {
                    Application.Run(new STAButlerApplicationContext());

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error");
                }
            }
        }
    }
}
