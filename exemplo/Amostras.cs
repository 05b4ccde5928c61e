using Solribex.Apresentacao.Graficos.Legendas;
using Solribex.Dominio.Mensagens.ModuloSensoriamento.SensorStatus;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Dimensions.Speed;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;

namespace Exemplo;

/// <summary>What the example's tabs share: a field near 21° S, 47.5° W, its legend and geometry builders.</summary>
public static class Amostras
{
    public static readonly LegendWithPaint Legenda = new([10, 20],
        [new Paint(5, new Color(220, 50, 50, 255)), new Paint(5, new Color(240, 190, 30, 255)), new Paint(5, new Color(40, 160, 60, 255))]);

    /// <summary>A position given in metres north and east of the field's corner (lat -21.0, lon -47.5).</summary>
    public static Position2D P(double norte, double leste) => new(-21.0 + norte / 110_750, -47.5 + leste / 104_000);

    public static GeoPolyLine2D Linha(params (double N, double E)[] pontos) => new([.. pontos.Select(p => P(p.N, p.E))]);

    public static GeoPolygon2D Anel(params (double N, double E)[] pontos)
    {
        var anel = Linha(pontos);
        return new GeoPolygon2D(ref anel);
    }

    public static GeoPolygon2D Retangulo(double norte, double leste, double altura, double largura) =>
        Anel((norte, leste), (norte, leste + largura), (norte + altura, leste + largura), (norte + altura, leste));

    public static StatusDispositivoTrabalhando Status(double norte, double leste, double heading, double kmh) =>
        new(new StatusSensorPosicao(P(norte, leste), new ArcDegree(heading), new KilometrePerHour(kmh)));
}
