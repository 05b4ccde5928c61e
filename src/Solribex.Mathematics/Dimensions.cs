namespace Solribex.Mathematics.Model.Dimensions.PlaneAngle
{
    /// <summary>An angle in degrees (headings: clockwise from north).</summary>
    public readonly record struct ArcDegree(double Value);

    /// <summary>An angle in radians.</summary>
    public readonly record struct Radian(double Value);

    public static class Conversion
    {
        public static Radian ToRadian(ArcDegree angle) => new(angle.Value * Math.PI / 180.0);
    }
}

namespace Solribex.Mathematics.Model.Dimensions.Speed
{
    /// <summary>A speed in kilometres per hour.</summary>
    public readonly record struct KilometrePerHour(double Value);

    /// <summary>A speed in metres per second.</summary>
    public readonly record struct MetrePerSecond(double Value);

    public static class Conversion
    {
        public static MetrePerSecond ToMetrePerSecond(KilometrePerHour speed) => new(speed.Value / 3.6);
    }
}
