using System;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSStopItem
    {
        public partial class CompressedStop
        {
            /// <summary>
            /// When the stop reason and station caches were last filled; MinValue fills them on first use.
            /// </summary>
            private static DateTime cacheDate = DateTime.MinValue;

            /// <summary>
            /// An empty stop whose times, reason and comment the caller sets.
            /// </summary>
            public CompressedStop()
            {
            }
        }
    }
}
