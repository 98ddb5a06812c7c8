// Stands in for the Deedle library: the enums its callers name.

namespace Deedle
{
    /// <summary>Which way missing values are filled, and which way a resampling chunk reaches from its key.</summary>
    public enum Direction
    {
        Backward,
        Forward
    }

    /// <summary>How a key is looked up: exactly, or the nearest smaller key when absent.</summary>
    public enum Lookup
    {
        Exact,
        ExactOrSmaller
    }
}
