namespace DataRepositoryShared
{
    /// <summary>
    /// A text field value of a special kind (XAML, HTML, a path, a workflow); the kind tells the
    /// editors and the serializer how to treat the text in Value.
    /// </summary>
    public class RSStringValueBase
    {
        public string Value { get; set; }
    }

    public class RSXAMLString : RSStringValueBase { }

    public class RSHTMLString : RSStringValueBase { }

    public class RSPathString : RSStringValueBase { }

    public class RSWorkflowXmlString : RSStringValueBase { }
}
