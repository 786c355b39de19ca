/*
 * Holds a rotation axis and angle plus X, Y and Z values as one value.
 */
using System.Windows.Media.Media3D;

namespace MelleTra.CoverFlowAnimations
{
    public struct Motion
    {
        public Vector3D Axis { get; set; }
        public double Angle { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }
}
