/*
 * Builds the Avalonia 2D map example. It uses every telemetry and alarm collection of one
 * application in both its full and its summarised form, plus flags, fixed and mutable shape layers
 * and a manoeuvre marker. All positions are metres from the field's corner, and every value is
 * classed by the shared Legenda, whose limits 10 and 20 give three classes. The three private
 * helpers wrap one geometry each in a single-entry layer on that legend. As in the Skia tab, a
 * dispatcher timer started here moves the selected tractor and switches a section.
 */
using System.Collections.ObjectModel;
using Avalonia.Threading;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloVeiculo.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Alarmes;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Cadastro.Mapas.Avalonia;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinuaResumida.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitente.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitenteResumida.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontual.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontualResumida.Dados;
using Solribex.Mathematics.Model.Geographic;

using static Exemplo.Amostras;

namespace Exemplo;

/// <summary>The "2D Avalonia" tab: MapaShapeMaquinaUI bound to a field of a few hundred metres.</summary>
public static class ExemploMapaUI
{
    public static MapaShapeMaquinaUI Criar()
    {
        var trator = new DispositivoTrabalhando(new IdentidadeDispositivo("Trator 1"), Status(40, 60, 0, 8));
        // Speed 0, and the timer never moves it, so the harvester stays parked at 260 m north, 300
        // m east.
        var colhedora = new DispositivoTrabalhando(new IdentidadeDispositivo("Colhedora 2"), Status(260, 300, 180, 0));
        // Five sections, the third off at start; the timer replaces that one every tenth tick.
        var secoes = new ObservableCollection<ControladorSecao>([new(true), new(true), new(false), new(true), new(true)]);

        var dispositivo = new DispositivoTrabalhandoPorAplicacao(Legenda);
        // One alarm identity is shared by the full alarm and the summarised alarm, 20 m apart.
        var alarme = new IdentidadeApontamentoAlarme(new IdentidadeAlarme("Pressao baixa"));
        // The value 25 is past the limit 20, so class 2; the summarised alarm's value 5 gives
        // class 0.
        dispositivo.ColecaoApontamentoAlarme.Alarmes.Add(new ApontamentoAlarme(alarme, P(150, 40), [25]));
        dispositivo.ColecaoApontamentoAlarmeResumido.Alarmes.Add(new ApontamentoAlarmeResumido(alarme, P(170, 40), [5]));
        for (int i = 0; i < 4; i++)
        {
            dispositivo.ColecaoTelemetriaPontual.Telemetrias.Add(new TelemetriaPontual(P(30 + 40 * i, 20), [i * 8]));
            // The same four northings as the column at 20 m east, with values 30, 22, 14 and 6
            // (classes 2, 2, 1, 0), the reverse of that column's classes.
            dispositivo.ColecaoTelemetriaPontualResumida.Telemetrias.Add(new TelemetriaPontualResumida(P(30 + 40 * i, 360), [30 - i * 8]));
            // Full strips 90 to 150 m east and summarised strips 170 to 230 m east, each four 25 m
            // strips stacked north from 20 m. The summarised ones carry three section averages, 5,
            // 15 and 25, one in each class.
            dispositivo.ColecaoTelemetriaContinua.Telemetrias.Add(new TelemetriaContinuaGeometria(Retangulo(20 + 25 * i, 90, 25, 60), [i * 7]));
            dispositivo.ColecaoTelemetriaContinuaResumida.Telemetrias.Add(
                new TelemetriaContinuaResumidaGeometria(Retangulo(20 + 25 * i, 170, 25, 60), [new(5), new(15), new(25)]));
        }
        dispositivo.ColecaoTelemetriaIntermitente.Telemetrias.Add(new TelemetriaIntermitente(Linha((20, 250), (120, 250), (200, 270)), [15]));
        // The full line has the value 15 (class 1); this summarised line has the value 25 (class
        // 2).
        dispositivo.ColecaoTelemetriaIntermitenteResumida.Telemetrias.Add(new TelemetriaIntermitenteResumida(Linha((20, 280), (200, 290)), [25]));

        var bandeira = new ColecaoApontamentoAlarmeResumido(Legenda);
        // The flag's single value 0 is below the limit 10, so class 0.
        bandeira.Alarmes.Add(new ApontamentoAlarmeResumido(new IdentidadeApontamentoAlarme(FabricaIdentidadeAlarmeVeiculo.Bandeira), P(210, 120), [0]));

        var mapa = new MapaShapeMaquinaUI
        {
            Veiculos = [trator, colhedora],
            Implements = [new Controlador(new IdentidadeDispositivoControlando("Pulverizador"), secoes)],
            DispositivosTrabalhandoPorAplicacao = [dispositivo],
            Bandeiras = [bandeira],
            ColecaoDeInformacaoShapePonto = [Pontos((240, 20), (240, 60), (240, 100))],
            ColecaoDeInformacaoShapeLinha = [Linhas(Linha((0, 0), (0, 400), (300, 400), (300, 0), (0, 0)))],
            ColecaoDeInformacaoShapePoligono = [Poligonos(Retangulo(230, 200, 50, 80))],
            ColecaoDeInformacaoShapePontoMutable = [Pontos((280, 20), (280, 60))],
            ColecaoDeInformacaoShapeLinhaMutable = [Linhas(Linha((120, 10), (200, 10)))],
            ColecaoDeInformacaoShapePoligonoMutable = [Poligonos(Retangulo(130, 300, 40, 60))],
            ManobraInfo = new ManobraInfo { Size = 28, Position = P(290, 60), Angle = 90, Direita = true },
        };
        // Selected after the initializer, once Veiculos holds the tractor.
        mapa.SelectedVehicle = trator;

        // The selected tractor drives up and down the field; every few steps a section switches.
        int passo = 0;
        var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
        timer.Tick += (_, _) =>
        {
            passo++;
            // volta repeats every 100 ticks. norte rises 4 m per tick from 40 m to 240 m at volta
            // 50, then falls back to 44 m at volta 99.
            double volta = passo % 100, norte = 40 + (volta < 50 ? volta : 100 - volta) * 4;
            // Heading 0 while going north and 180 while coming back.
            trator.Status = Status(norte, 60, volta < 50 ? 0 : 180, 8);
            // Every tenth tick (4 s) the third section's state is inverted by replacing the
            // element, which raises the collection's Replace change.
            if (passo % 10 == 0)
                secoes[2] = new ControladorSecao(!secoes[2].Status);
        };
        timer.Start();
        return mapa;
    }

    /// <summary>
    /// Numbers the points in order and sets Coluna1 to ten times that index, so each point lands in
    /// a successive legend class.
    /// </summary>
    private static InformacaoShapePonto Pontos(params (double N, double E)[] pontos)
    {
        var informacao = new InformacaoShapePonto(Legenda);
        foreach (var (p, i) in pontos.Select((p, i) => (p, i)))
            informacao.Pontos.Add(new ShapePonto(P(p.N, p.E)) { Coluna1 = i * 10 });
        return informacao;
    }

    /// <summary>
    /// One line with Coluna1 15, class 1 under Legenda.
    /// </summary>
    private static InformacaoShapeLinha Linhas(GeoPolyLine2D linha)
    {
        var informacao = new InformacaoShapeLinha(Legenda);
        informacao.Linhas.Add(new ShapeLinha(linha) { Coluna1 = 15 });
        return informacao;
    }

    /// <summary>
    /// One polygon with Coluna1 25, class 2 under Legenda.
    /// </summary>
    private static InformacaoShapePoligono Poligonos(GeoPolygon2D poligono)
    {
        var informacao = new InformacaoShapePoligono(Legenda);
        informacao.Poligonos.Add(new ShapePoligono(poligono) { Coluna1 = 25 });
        return informacao;
    }
}
