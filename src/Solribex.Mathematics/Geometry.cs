/*
 * Metre points in double and single precision, with a one-way narrowing from double to single.
 */
namespace Solribex.Mathematics.Model.Geometry.DoublePrecision
{
    /// <summary>A point in metres, double precision.</summary>
    public readonly record struct Point2D(double X, double Y);
}

namespace Solribex.Mathematics.Model.Geometry.SinglePrecision
{
    /// <summary>A point in metres, single precision.</summary>
    public readonly record struct Point2F(float X, float Y);
}

namespace Solribex.Mathematics.Model.Geometry
{
    using Solribex.Mathematics.Model.Geometry.DoublePrecision;
    using Solribex.Mathematics.Model.Geometry.SinglePrecision;

    public static class Point2DConversion
    {
        /// <summary>
        /// Each coordinate is cast to float, which rounds to about seven significant digits.
        /// </summary>
        public static Point2F ToSinglePrecision(Point2D point) => new((float)point.X, (float)point.Y);
    }
}
