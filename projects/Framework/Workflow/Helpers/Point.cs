/*
 * A mutable pair of double coordinates; the parameterless constructor leaves both X and Y at zero.
 */
namespace ALNEVIO.RSProduction.Framework.Workflow.Helpers {
    public class Point {

        public Point()
        {

        }

        public Point(double X, double Y)
        {
            this.X = X;
            this.Y = Y;
        }

        public double X { get; set; }
        public double Y { get; set; }

    }
}
