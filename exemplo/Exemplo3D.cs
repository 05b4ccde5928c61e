/*
 * Builds the 3D map example: a square boundary line, a plot polygon, one worked strip of
 * telemetry, a flag, points A and B, and a tractor whose status a dispatcher timer replaces on
 * each tick. All geometry is given in metres north and east of the field's corner through the
 * Amostras helpers, and every layer shares one two-class legend. The timer is started inside
 * Criar, so the tractor moves from the moment the window builds its tabs.
 */
using Avalonia.Threading;
using Solribex.Apresentacao.Graficos.Legendas;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Dominio.Mensagens.ModuloSensoriamento.SensorStatus;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Alarmes;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using Solribex.Maquina.Cadastro.Mapas.Avalonia;
using Solribex.Maquina.Mensagens.ModuloOperacao;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinuaResumida.Dados;
using Solribex.Mathematics.Model.Drawing;

using static Exemplo.Amostras;

namespace Exemplo;

/// <summary>
/// The 3D map on a field near 21° S, 47.5° W: a tractor driving north-east over a worked strip,
/// marks A and B, a flag, a boundary line and a plot polygon.
/// </summary>
public static class Exemplo3D
{
    /// <summary>
    /// Puts the tractor a given distance along the north-east diagonal: 100 m gives about 70.7 m
    /// north and 70.7 m east, heading 45° at 10 km/h.
    /// </summary>
    private static StatusDispositivoTrabalhando Status(double metros) => Amostras.Status(metros * 0.7071, metros * 0.7071, 45, 10);

    public static Mapa3DComponent Criar()
    {
        // One limit, two paints: under LegendWithPaint.GetPaint a value below 10 falls in class 0
        // and a value of 10 or more in class 1.
        var legenda = new LegendWithPaint([10], [new Paint(2, new Color(0, 160, 255, 255)), new Paint(2, new Color(255, 120, 0, 255))]);

        var linha = new InformacaoShapeLinha(legenda);
        // A closed 120 by 120 m square, its first corner repeated to close it; the value 5 is
        // below the limit 10, so class 0.
        linha.Linhas.Add(new ShapeLinha(Linha((0, 0), (0, 120), (120, 120), (120, 0), (0, 0))) { Coluna1 = 5 });
        var poligono = new InformacaoShapePoligono(legenda);
        // A 40 by 40 m plot; the value 15 is past the limit 10, so class 1.
        poligono.Poligonos.Add(new ShapePoligono(Anel((60, 10), (60, 50), (100, 50), (100, 10))) { Coluna1 = 15 });
        var telemetria = new ColecaoTelemetriaContinuaResumida(legenda);
        // A strip about 5.7 m wide and 113 m long along the tractor's diagonal, with one section
        // average of 8 (class 0).
        telemetria.Telemetrias.Add(new TelemetriaContinuaResumidaGeometria(Anel((0, 0), (4, -4), (84, 76), (80, 80)), [new MediaSensorSecao(8)]));
        var bandeira = new ColecaoApontamentoAlarmeResumido(legenda);
        bandeira.Alarmes.Add(new ApontamentoAlarmeResumido(new IdentidadeApontamentoAlarme(FabricaIdentidadeAlarmeVeiculo.Bandeira), P(40, 80), []));
        var veiculo = new DispositivoTrabalhando(new IdentidadeDispositivo("Trator"), Status(0));

        var mapa = new Mapa3DComponent
        {
            SelectedVehicle = veiculo,
            PontoA = P(10, 10),
            PontoB = P(110, 110),
            Bandeiras = [bandeira],
            ColecaoDeInformacaoShapeLinhaMutable = [linha],
            ColecaoDeInformacaoShapePoligonoMutable = [poligono],
            ColecaoDeColecaoTelemetriaContinuaResumida = [telemetria],
        };

        // A new reading every 200 ms: 10 km/h north-east, back to the corner after 150 m.
        double percorrido = 0;
        var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
        // Each tick adds 10 / 3.6 × 0.2 ≈ 0.556 m, so 150 m takes 270 ticks (54 s) before the
        // modulo sends the tractor back to the corner. The assignment stores the new distance in
        // the captured local. The run ends near (106, 106), short of point B at (110, 110).
        timer.Tick += (_, _) => veiculo.Status = Status(percorrido = (percorrido + 10 / 3.6 * 0.2) % 150);
        timer.Start();
        return mapa;
    }
}
