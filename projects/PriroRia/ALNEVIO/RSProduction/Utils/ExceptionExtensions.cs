using System;
using System.Diagnostics;
using System.Text;

namespace ALNEVIO.RSProduction.Utils
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The message of the exception and of each inner exception, then at most maxFrames frames
        /// of the stack trace, each one indented a space more than the one before.
        /// </summary>
        public static string GetExceptionInformation(this Exception ex, int maxFrames)
        {
            var str = new StringBuilder();
            for (var e = ex; e != null; e = e.InnerException)
            {
                str.Append(string.Format("{0}: {1}\n", e.GetType().FullName, e.Message));
            }
            var stackTrace = new StackTrace(ex);
            str.Append("Stack trace:\n");
            for (int f = 0; f < Math.Min(stackTrace.FrameCount, maxFrames); f++)
            {
                str.Append("".PadLeft(f, ' '));
                str.Append(stackTrace.GetFrame(f).ToString());
                str.Append("\n");
            }
            return str.ToString();
        }
    }
}
