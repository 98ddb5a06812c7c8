/*
 * Timeline interval kinds numbered 1 to 9, so the default value 0 names none.
 */
namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public enum TimeLineIntervalType
    {
        Shift = 1,
        OrderWorkTime = 2,
        ArticleWorkTime = 3,
        Operator = 4,
        Stops = 5,
        Scraps = 6,
        Reworks = 7,
        Produced = 8,
        OEE = 9
    }
}
