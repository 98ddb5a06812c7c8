namespace ALNEVIO.RSProduction.Framework.Workflow.ComponentModel
{
    /// <summary>
    /// What components, properties and links share: a name, a description, the component that
    /// holds them, their place in the editor, and their XML form.
    /// </summary>
    public interface IComponentModelItem
    {
        string Name { get; set; }
        string Description { get; set; }
        IComponent Parent { get; set; }
        PresentationInfo Presentation { get; set; }
        string ToXml();
    }
}
