/*
 * Holds WGS84 positions in degrees, polylines and polygons over them, and projects positions to
 * metre offsets with a transverse-Mercator projection. UtmZoneRelative takes its zone from a
 * reference position at construction and projects that reference once. ConvertGeoToUtm then
 * projects each position and subtracts the reference easting and northing, and UtmRelative turns
 * the result into a Point2D. GeoPolygon2D wraps a GeoPolyLine2D ring and forwards its length and
 * indexer to it.
 */
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Mathematics.Model.Geographic;

/// <summary>A WGS84 position, in degrees.</summary>
public readonly struct Position2D(double latitude, double longitude)
{
    public double Latitude { get; } = latitude;
    public double Longitude { get; } = longitude;

    public override string ToString() => $"({Latitude}, {Longitude})";
}

/// <summary>An ordered run of positions.</summary>
public readonly struct GeoPolyLine2D(params Position2D[] vertices)
{
    /// <summary>
    /// A null params array becomes an empty one, so the indexer and Length work for
    /// GeoPolyLine2D(null).
    /// </summary>
    private readonly Position2D[] vertices = vertices ?? [];

    /// <summary>
    /// The null check covers default(GeoPolyLine2D), where the constructor never ran and the field
    /// is null; such a value reports length 0.
    /// </summary>
    public int Length => vertices?.Length ?? 0;

    public Position2D this[int index] => vertices[index];
}

/// <summary>A polygon given by its ring.</summary>
public struct GeoPolygon2D
{
    public GeoPolyLine2D GeoPolyLine2D;

    public GeoPolygon2D(ref GeoPolyLine2D ring) => GeoPolyLine2D = ring;

    public readonly int Length => GeoPolyLine2D.Length;

    public readonly Position2D this[int index] => GeoPolyLine2D[index];
}

/// <summary>A transverse-Mercator (UTM) coordinate relative to a reference, in metres.</summary>
public readonly struct UtmRelative(double easting, double northing)
{
    public double Easting { get; } = easting;
    public double Northing { get; } = northing;

    public Point2D ToMetrePoint() => new(Easting, Northing);
}

/// <summary>
/// WGS84 transverse-Mercator projection in the UTM zone of a reference position. Results are
/// offsets from the reference (X = easting, Y = northing), so they stay small and precise.
/// </summary>
public class UtmZoneRelative
{
    private const double A = 6378137.0;
    private const double F = 1 / 298.257223563;
    private const double K0 = 0.9996;
    private static readonly double E2 = F * (2 - F);
    private static readonly double Ep2 = E2 / (1 - E2);

    private readonly double centralMeridian;
    private readonly double referenceEasting;
    private readonly double referenceNorthing;

    public UtmZoneRelative(Position2D reference)
    {
        // Zones are 6 degrees wide starting at -180. For example, longitude 13.4 gives floor(193.4
        // / 6) + 1 = 33, and the central meridian is 33 * 6 - 183 = 15.
        int zone = (int)Math.Floor((reference.Longitude + 180) / 6) + 1;
        centralMeridian = zone * 6 - 183;
        (referenceEasting, referenceNorthing) = Project(reference);
    }

    public UtmRelative ConvertGeoToUtm(Position2D position)
    {
        var (easting, northing) = Project(position);
        // Because the reference is subtracted, the reference itself maps to (0, 0), and the 500000
        // false easting cancels out.
        return new UtmRelative(easting - referenceEasting, northing - referenceNorthing);
    }

    private (double Easting, double Northing) Project(Position2D position)
    {
        double phi = position.Latitude * Math.PI / 180;
        double dLambda = (position.Longitude - centralMeridian) * Math.PI / 180;
        double sin = Math.Sin(phi), cos = Math.Cos(phi), tan = Math.Tan(phi);

        double n = A / Math.Sqrt(1 - E2 * sin * sin);
        double t = tan * tan;
        double c = Ep2 * cos * cos;
        double a = dLambda * cos;

        double e4 = E2 * E2, e6 = e4 * E2;
        // Meridian arc length from the equator to latitude phi, as a series in the eccentricity
        // squared.
        double m = A * ((1 - E2 / 4 - 3 * e4 / 64 - 5 * e6 / 256) * phi
            - (3 * E2 / 8 + 3 * e4 / 32 + 45 * e6 / 1024) * Math.Sin(2 * phi)
            + (15 * e4 / 256 + 45 * e6 / 1024) * Math.Sin(4 * phi)
            - (35 * e6 / 3072) * Math.Sin(6 * phi));

        double easting = K0 * n * (a + (1 - t + c) * Math.Pow(a, 3) / 6
            + (5 - 18 * t + t * t + 72 * c - 58 * Ep2) * Math.Pow(a, 5) / 120) + 500000.0;
        double northing = K0 * (m + n * tan * (a * a / 2 + (5 - t + 9 * c + 4 * c * c) * Math.Pow(a, 4) / 24
            + (61 - 58 * t + t * t + 600 * c - 330 * Ep2) * Math.Pow(a, 6) / 720));
        // South of the equator the 10000000 m false northing is added, so only those positions
        // carry that offset.
        if (position.Latitude < 0)
            northing += 10000000.0;
        return (easting, northing);
    }
}
