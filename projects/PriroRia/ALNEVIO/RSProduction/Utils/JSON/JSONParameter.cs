namespace ALNEVIO.RSProduction.Utils.JSON
{
    /// <summary>
    /// A named value for a webhook body; read as a pair (Item1 the name, Item2 the value).
    /// </summary>
    public class JSONParameter
    {
        public string Name { get; set; }

        public object Value { get; set; }

        public string Item1 { get { return Name; } }

        public object Item2 { get { return Value; } }
    }
}
