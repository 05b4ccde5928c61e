using Solribex.Apresentacao.Graficos.Legendas;
using Solribex.Maquina.Cadastro.Mapas;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Xunit;
using Speed = Solribex.Mathematics.Model.Dimensions.Speed;

namespace Solribex.Mapas.Tests;

public class DominioTests
{
    // WGS84: meridian radius of curvature at the equator a(1-e²) and the prime vertical radius a.
    private const double MeridianoEquador = 6335439.327;
    private const double A = 6378137.0;
    private const double K0 = 0.9996;

    [Fact]
    public void ProjecaoRelativaAReferencia()
    {
        // Reference on zone 23's central meridian (45° W), at the equator.
        var referencia = new Position2D(0, -45);
        var utm = new UtmZoneRelative(referencia);

        var origem = utm.ConvertGeoToUtm(referencia).ToMetrePoint();
        Assert.Equal(0, origem.X, 6);
        Assert.Equal(0, origem.Y, 6);

        // 1 km north along the meridian: 1000 m times the scale factor, no easting.
        var norte = utm.ConvertGeoToUtm(new Position2D(1000 / MeridianoEquador * 180 / Math.PI, -45)).ToMetrePoint();
        Assert.Equal(0, norte.X, 3);
        Assert.Equal(1000 * K0, norte.Y, 1);

        // 1 km east along the equator: the same scale, no northing.
        var leste = utm.ConvertGeoToUtm(new Position2D(0, -45 + 1000 / A * 180 / Math.PI)).ToMetrePoint();
        Assert.Equal(1000 * K0, leste.X, 1);
        Assert.Equal(0, leste.Y, 3);
    }

    [Fact]
    public void ProjecaoNoHemisferioSulNaZonaDaReferencia()
    {
        // 20° S, 47° W: zone 23 (central meridian 45° W). The false northing cancels out, and a point
        // past the zone edge (48° W) is still projected in the reference's zone.
        var referencia = new Position2D(-20, -47);
        var utm = new UtmZoneRelative(referencia);
        double grauLatitude = 110704.0; // metres per degree of latitude at 20° S, by hand: π/180·M(20°)
        var sul = utm.ConvertGeoToUtm(new Position2D(-20 - 100 / grauLatitude, -47)).ToMetrePoint();
        Assert.InRange(sul.Y, -100.5, -99.0);
        // West of the central meridian grid north turns by the convergence Δλ·sin φ = 2°·sin 20°
        // = 0.684°, so the 100 m step drifts 100·sin 0.684° = 1.19 m in easting.
        Assert.Equal(1.19, Math.Abs(sul.X), 1);

        var oeste = utm.ConvertGeoToUtm(new Position2D(-20, -48.5)).ToMetrePoint();
        Assert.True(oeste.X < -150000, $"easting offset {oeste.X}");
    }

    [Fact]
    public void LegendaClassificaPelosLimites()
    {
        var azul = new Paint(1, new Color(0, 0, 255, 255));
        var verde = new Paint(2, new Color(0, 255, 0, 255));
        var vermelho = new Paint(3, new Color(255, 0, 0, 255));
        var legenda = new LegendWithPaint([10, 20], [azul, verde, vermelho]);

        Assert.Same(azul, legenda.GetPaint(-5));
        Assert.Same(azul, legenda.GetPaint(9.99f));
        Assert.Same(verde, legenda.GetPaint(10));
        Assert.Same(verde, legenda.GetPaint(19.99f));
        Assert.Same(vermelho, legenda.GetPaint(20));
        Assert.Same(vermelho, legenda.GetPaint(1e9f));
    }

    [Fact]
    public void ConversoesDeAnguloEVelocidade()
    {
        Assert.Equal(Math.PI / 2, Conversion.ToRadian(new ArcDegree(90)).Value, 12);
        Assert.Equal(-Math.PI, Conversion.ToRadian(new ArcDegree(-180)).Value, 12);
        Assert.Equal(10.0, Speed.Conversion.ToMetrePerSecond(new Speed.KilometrePerHour(36)).Value, 12);
    }

    [Fact]
    public void IndexesOfDevolveTodasAsPosicoes()
    {
        int[] valores = [3, 1, 3, 2, 3];
        Assert.Equal([0, 2, 4], valores.IndexesOf(x => x == 3).ToArray());
        Assert.Empty(valores.IndexesOf(x => x == 9));
        Assert.Equal([0, 2, 4, 3], new[] { valores.IndexesOf(x => x == 3), valores.IndexesOf(x => x == 2) }.Flatten().ToArray());
    }
}
