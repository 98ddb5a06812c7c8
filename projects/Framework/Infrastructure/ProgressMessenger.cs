using System;
using Common.Interfaces.Messages;

namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
    /// <summary>
    /// Progress of one loading step (data download, entity initialisation) in percent, with the
    /// time it has taken and the time left at its rate so far; sent as IProgressMessage to the
    /// start-up screen.
    /// </summary>
    public class ProgressMessage : IProgressMessage
    {
        public string Message { get; set; }
        public double Progress { get; set; }
        public TimeSpan Duration { get; set; }
        public TimeSpan TimeLeft { get; set; }
    }

    /// <summary>
    /// Counts a step of a known number of parts (IncreaseProgress) or takes its share done
    /// (SetProgress, 0 to 1) and sends each new state through the messenger.
    /// </summary>
    public class ProgressMessenger
    {
        private readonly int total;
        private readonly string message;
        private readonly IMessenger messenger;
        private readonly DateTime started = DateTime.Now;
        private int done;

        public ProgressMessenger(int total, string message, IMessenger messenger)
        {
            this.total = total;
            this.message = message;
            this.messenger = messenger;
        }

        public void IncreaseProgress()
        {
            done++;
            SetProgress(total > 0 ? (double)done / total : 1.0);
        }

        public void SetProgress(double share)
        {
            var duration = DateTime.Now - started;
            var left = share > 0 ? TimeSpan.FromTicks((long)(duration.Ticks * (1 - share) / share)) : TimeSpan.Zero;
            messenger?.Send<IProgressMessage>(new ProgressMessage { Message = message, Progress = share * 100, Duration = duration, TimeLeft = left });
        }
    }
}
