namespace DataRepositoryShared
{
    /// <summary>
    /// Python script text held as a value of its own type (entity type RSPythonString), so
    /// editors and the workflow factory can tell a script from a plain string.
    /// </summary>
    public class RSPythonString
    {
        public string Value { get; set; }

        public override string ToString()
        {
            return Value;
        }
    }
}
