/*
 * Writes one console line as "time : installation : source : message", with the installation
 * defaulting to 0.
 */
using System;


namespace Library.Data
{
    public static class ServerMessage
    {
        public static void SendMessage(string Source, string message, long InstallationID = 0)
        {
           Console.WriteLine(DateTime.Now.ToString() + " : " + InstallationID.ToString() + " : " + Source + " : " + message);
        }
    }
}
