
/*
 * Enumerates five IO source kinds, numbered implicitly zero to four in declaration order.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.Model.Wizard.IO
{
    public enum IOType
    {
        OPC,
        Blackbox,
        HTTP,
        Manual,
        Simulated
    }
}
