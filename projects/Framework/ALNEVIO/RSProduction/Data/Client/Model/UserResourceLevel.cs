/*
 * Plain data holder that pairs a username with a resource level, an employee type and integer
 * TeamLeader and Safety values.
 */
namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public class UserResourceLevel
    {
        public string Username { get; set; }
        public int ResourceLevel { get; set; }
        public string EmployeeType { get; set; }
        public int TeamLeader { get; set; }
        public int Safety { get; set; }
    }
}
