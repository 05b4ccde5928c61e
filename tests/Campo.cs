using System.Numerics;
using System.Runtime.InteropServices;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Platform;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Dominio.Mensagens.ModuloSensoriamento.SensorStatus;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Dimensions.Speed;
using Solribex.Mathematics.Model.Geographic;
using Xunit;

namespace Solribex.Mapas.Tests;

/// <summary>What the 2D control tests share: positions on a small field, a headless window and its pixels.</summary>
internal static class Campo
{
    /// <summary>A position given in metres north and east of a corner at lat -21.0, lon -47.5.</summary>
    public static Position2D P(double norte, double leste) => new(-21.0 + norte / 110_750, -47.5 + leste / 104_000);

    public static GeoPolyLine2D L(params (double N, double E)[] v) => new([.. v.Select(x => P(x.N, x.E))]);

    public static GeoPolygon2D Quadrado(double norte, double leste, double lado = 30)
    {
        var anel = L((norte, leste), (norte, leste + lado), (norte + lado, leste + lado), (norte + lado, leste));
        return new GeoPolygon2D(ref anel);
    }

    public static StatusDispositivoTrabalhando Status(double norte, double leste, double heading = 0, double kmh = 0) =>
        new(new StatusSensorPosicao(P(norte, leste), new ArcDegree(heading), new KilometrePerHour(kmh)));

    public static DispositivoTrabalhando Veiculo(string nome, double norte, double leste) => new(new IdentidadeDispositivo(nome), Status(norte, leste));

    public static Window Mostrar(Control mapa)
    {
        var janela = new Window { Content = mapa, Width = 400, Height = 300 };
        janela.Show();
        return janela;
    }

    /// <summary>Renders a frame and returns a reader of its pixels.</summary>
    public static Func<Vector2, (int, int, int)> Quadro(Window janela)
    {
        using var quadro = janela.CaptureRenderedFrame()!;
        using var fb = quadro.Lock();
        var bytes = new byte[fb.RowBytes * fb.Size.Height];
        Marshal.Copy(fb.Address, bytes, 0, bytes.Length);
        bool bgra = fb.Format == PixelFormat.Bgra8888;
        int linha = fb.RowBytes;
        return p =>
        {
            int i = (int)MathF.Round(p.Y) * linha + (int)MathF.Round(p.X) * 4;
            return bgra ? (bytes[i + 2], bytes[i + 1], bytes[i]) : (bytes[i], bytes[i + 1], bytes[i + 2]);
        };
    }

    /// <summary>The two colours differ by at most the tolerance, summed over the channels.</summary>
    public static void Cor((int R, int G, int B) esperada, (int R, int G, int B) lida, int tolerancia = 30) =>
        Assert.True(Math.Abs(esperada.R - lida.R) + Math.Abs(esperada.G - lida.G) + Math.Abs(esperada.B - lida.B) <= tolerancia, $"expected {esperada}, read {lida}");
}
