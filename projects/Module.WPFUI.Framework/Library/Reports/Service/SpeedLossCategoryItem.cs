/*
 * Plain data holder pairing a stop reason and station with a comment.
 */
namespace Library.Reports.Service
{
    public class SpeedLossCategoryItem
    {
        public object StopReason { get; set; }
        public string Comment { get; set; }
        public object Station { get; set; }
    }
}
