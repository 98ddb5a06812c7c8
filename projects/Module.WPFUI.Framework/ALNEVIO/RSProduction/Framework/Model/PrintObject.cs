/*
 * Plain data holder pairing a print name with an object to print and two numeric settings.
 */
namespace ALNEVIO.RSProduction.Framework.Model
{
    public class PrintObject
    {
        public string PrintName { get; set; }

        public object PrintableObject { get; set; }

        public double YRatio { get; set; }

        public double Leaway { get; set; }
    }
}
