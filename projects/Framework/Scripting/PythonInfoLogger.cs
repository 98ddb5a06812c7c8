/*
 * Receives Python print output through write and forwards non-blank text to an optional logger, as
 * information or, in the error subclass, as errors.
 */
using ALNEVIO.RSProduction.Framework.Infrastructure;

namespace ALNEVIO.RSProduction.Framework.Scripting
{
    public class PythonInfoLogger
    {
        public ILog Logger { get; set; }

        public bool softspace = false;

        public virtual void write(string output)
        {
            // Whitespace-only writes, such as a lone newline, are dropped.
            if (string.IsNullOrWhiteSpace(output) || Logger == null) return;
            Logger.Information(output, "Python::print");
        }
    }

    public class PythonErrorLogger : PythonInfoLogger
    {
        public override void write(string output)
        {
            if (string.IsNullOrWhiteSpace(output) || Logger == null) return;
            Logger.Error(output, "Python::error");
        }
    }
}
