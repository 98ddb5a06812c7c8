/*
 * Plain data holder for one user's resource level, employee type and integer TeamLeader and Safety
 * values, with no behaviour of its own.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.Converters
{
    /// <summary>
    /// User specific resource level.
    /// </summary>
    public class UserResourceLevel
    {
        public string Username { get; set; }
        public int ResourceLevel { get; set; }

        public string EmployeeType { get; set; }
        public int TeamLeader { get; set; }
        public int Safety { get; set; }
    }
}
