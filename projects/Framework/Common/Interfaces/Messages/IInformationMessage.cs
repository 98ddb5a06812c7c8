using System;

namespace Common.Interfaces.Messages
{
    /// <summary>
    /// A notice sent through the messenger; it carries a text.
    /// </summary>
    public interface IInformationMessage
    {
        string Message { get; set; }
    }

    /// <summary>
    /// A notice of progress: how far a job has come (percent), how long the step takes and
    /// how long it has left.
    /// </summary>
    public interface IProgressMessage : IInformationMessage
    {
        double Progress { get; }
        TimeSpan Duration { get; }
        TimeSpan TimeLeft { get; }
    }

    /// <summary>
    /// A request to show a destination, sent through the messenger (NavigateMessage).
    /// </summary>
    public interface INavigateMessage
    {
    }
}
