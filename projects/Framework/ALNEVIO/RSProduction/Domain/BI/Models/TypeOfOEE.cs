namespace ALNEVIO.RSProduction.Domain.BI.Models
{
    /// <summary>
    /// Kind of effectiveness figure an OEE data item stands for; its goal value depends on it.
    /// </summary>
    public enum TypeOfOEE
    {
        OEE,
        CTQ
    }
}
