namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    /// <summary>
    /// What the calculation half of a continuous GUI task hands to its GUI half
    /// (ContinuousTaskResult); the GUI half reads Result.
    /// </summary>
    public interface IContinuousTaskResult
    {
        object Result { get; }
    }
}
