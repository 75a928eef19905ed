/*
 * Value type for a 3D line segment, holding a start Point3D and an end Point3D.
 */
namespace Belrador.Common.Functions.Mathematics
{
    public struct Line3D
    {
        public Line3D(System.Windows.Media.Media3D.Point3D start, System.Windows.Media.Media3D.Point3D end)
        {
            this.Start = start;
            this.End = end;
        }

        /// <summary>
        /// The setters are private, so only the constructor sets the points; default(Line3D) has
        /// both at the origin.
        /// </summary>
        public System.Windows.Media.Media3D.Point3D Start { get; private set; }
        public System.Windows.Media.Media3D.Point3D End { get; private set; }
    }
}
