/*
 * Read-only snapshot of a butler's identity and last contact, all exposed as strings.
 */
namespace PriroRia.Data
{
    public interface IButlerStatus
    {
        string Installation { get; }

        string TerminalType { get; }

        string ComputerName { get; }

        string IP4Address { get; }

        string Version { get; }

        string LastContact { get; }
    }
}
