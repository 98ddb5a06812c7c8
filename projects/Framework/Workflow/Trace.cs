/*
 * Builds an in-memory text log of one workflow run, putting two spaces per indent level before
 * each message line. Indent and Undent change that level, and ToString returns everything written
 * so far.
 */
using System;
using System.Text;

namespace ALNEVIO.RSProduction.Framework.Workflow
{
    /// <summary>Indented text record of one workflow run.</summary>
    public interface ITrace
    {
        void Information(string message);
        void Indent();
        void Undent();
    }

    public class Trace : ITrace
    {
        private readonly StringBuilder _text = new StringBuilder();
        private int _level;

        public void Information(string message)
        {
            _text.Append(' ', _level * 2).AppendLine(message);
        }

        public void Indent()
        {
            _level++;
        }

        public void Undent()
        {
            // Extra Undent calls stop at level zero.
            _level = Math.Max(0, _level - 1);
        }

        public override string ToString()
        {
            return _text.ToString();
        }
    }
}
