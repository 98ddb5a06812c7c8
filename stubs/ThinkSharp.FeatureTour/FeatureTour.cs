// Stand-in for ThinkSharp.FeatureTour (ThinkSharp.FeatureTouring, .Models): a guided tour as a named
// list of steps, each pointing at a UI element by its ID. Showing a tour needs the WPF popups of
// the library, so Start only walks the tour to its first step here.
namespace ThinkSharp.FeatureTouring
{
    /// <summary>Texts of the tour buttons, shared by every tour.</summary>
    public static class TextLocalization
    {
        public static string Next { get; set; } = "Next";
        public static string Close { get; set; } = "Close";
    }
}

namespace ThinkSharp.FeatureTouring.Models
{
    public class Step
    {
        public Step(string elementID, object header, object content, string id)
        {
            ElementID = elementID;
            Header = header;
            Content = content;
            ID = id;
        }

        public string ElementID { get; private set; }
        public object Header { get; private set; }
        public object Content { get; private set; }
        public string ID { get; private set; }
    }

    public class Tour
    {
        public string Name { get; set; }
        public bool ShowNextButtonDefault { get; set; }
        public bool EnableNextButtonAlways { get; set; }
        public Step[] Steps { get; set; }

        /// <summary>The step shown, null until the tour starts.</summary>
        public Step CurrentStep { get; private set; }

        public void Start()
        {
            CurrentStep = Steps != null && Steps.Length > 0 ? Steps[0] : null;
        }
    }
}
