/*
 * A mutable width and height held as doubles; the parameterless constructor leaves both at zero.
 */
namespace ALNEVIO.RSProduction.Framework.Workflow.Helpers {
    public class Size {

        public Size()
        {

        }

        public Size(double width, double height)
        {
            this.Width = width;
            this.Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }

    }
}
