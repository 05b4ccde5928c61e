/*
 * Builds the Skia 2D map example: two vehicles, a four-section implement, one application's point,
 * strip and line telemetry, a flag, shape points, a boundary line and a plot polygon. Everything
 * is placed in metres from the field's corner and coloured through the shared Legenda, whose
 * limits 10 and 20 split values into three classes. A dispatcher timer then drives the selected
 * tractor north and south along one column and switches one section on and off. The timer starts
 * before the control is returned.
 */
using System.Collections.ObjectModel;
using Avalonia.Threading;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloVeiculo.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Maquina.Cadastro.Mapas.Avalonia;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitente.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontual.Dados;

using static Exemplo.Amostras;

namespace Exemplo;

/// <summary>The "2D Skia" tab: MapaShapeMaquinaUISkia bound to a small field around lat -21.0, lon -47.5.</summary>
public static class ExemploMapaSkia
{
    public static MapaShapeMaquinaUISkia Criar()
    {
        var trator = new DispositivoTrabalhando(new IdentidadeDispositivo("Trator"), Status(40, 60, 0, 8));
        var pulverizador = new DispositivoTrabalhando(new IdentidadeDispositivo("Pulverizador"), Status(250, 300, 180, 8));
        // The third section starts off; the timer replaces it every tenth tick.
        var secoes = new ObservableCollection<ControladorSecao>([new(true), new(true), new(false), new(true)]);

        var dispositivo = new DispositivoTrabalhandoPorAplicacao(Legenda);
        for (int i = 0; i < 4; i++)
        {
            // Values 0, 8, 16 and 24 fall in classes 0, 0, 1 and 2 of Legenda.
            dispositivo.ColecaoTelemetriaPontual.Telemetrias.Add(new TelemetriaPontual(P(30 + 40 * i, 20), [i * 8]));
            // Four 25 m strips stacked north from 20 to 120 m, between 120 and 180 m east, with
            // values 0, 7, 14 and 21 (classes 0, 0, 1, 2).
            dispositivo.ColecaoTelemetriaContinua.Telemetrias.Add(new TelemetriaContinuaGeometria(Retangulo(20 + 25 * i, 120, 25, 60), [i * 7]));
        }
        // The value 15 lies between the limits 10 and 20, so class 1.
        dispositivo.ColecaoTelemetriaIntermitente.Telemetrias.Add(new TelemetriaIntermitente(Linha((20, 250), (120, 250), (200, 270)), [15]));

        // The layer reads Coluna2, the only column these points set: 5 gives class 0, 25 gives
        // class 2.
        var pontos = new InformacaoShapePonto(Legenda) { Coluna = ColunaSelecionada.Coluna2 };
        pontos.Pontos.Add(new ShapePonto(P(240, 40)) { Coluna2 = 5 });
        pontos.Pontos.Add(new ShapePonto(P(240, 80)) { Coluna2 = 25 });
        var linhas = new InformacaoShapeLinha(Legenda);
        // A closed 300 by 400 m boundary, its first corner repeated.
        linhas.Linhas.Add(new ShapeLinha(Linha((0, 0), (0, 400), (300, 400), (300, 0), (0, 0))) { Coluna1 = 15 });
        var poligonos = new InformacaoShapePoligono(Legenda);
        // Covers 220 to 270 m north and 180 to 260 m east; the value 25 gives class 2.
        poligonos.Poligonos.Add(new ShapePoligono(Retangulo(220, 180, 50, 80)) { Coluna1 = 25 });

        var mapa = new MapaShapeMaquinaUISkia
        {
            UpdateSelectedVehicleStatus = true,
            SetUpdateSelectedVehicleFloorLines = true,
            SetMostrarGloboClickado = true,
            Veiculos = [trator, pulverizador],
            Implements = [new Controlador(new IdentidadeDispositivoControlando("Barra"), secoes)],
            DispositivosTrabalhandoPorAplicacao = [dispositivo],
            Bandeiras = P(200, 120),
            ColecaoDeInformacaoShapePonto = [pontos],
            ColecaoDeInformacaoShapeLinha = [linhas],
            ColecaoDeInformacaoShapePoligono = [poligonos],
            ManobraInfo = new ManobraInfo { Size = 28, Position = P(290, 60), Angle = 90, Direita = true },
        };
        // Set after the initializer, so the vehicle list is already assigned when the tractor is
        // selected.
        mapa.SelectedVehicle = trator;
        mapa.ForceVistaAerea = 1;

        // The selected tractor drives up and down the field; every few steps a section switches.
        int passo = 0;
        var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
        timer.Tick += (_, _) =>
        {
            passo++;
            // The tractor's run repeats every 100 ticks (40 s at 400 ms per tick).
            double volta = passo % 100;
            // While volta is below 50 the tractor goes north, 4 m per tick from 40 m, heading 0.
            // At volta 50 it is at 240 m and turns to heading 180. At volta 99 it is back at 44 m.
            trator.Status = Status(40 + (volta < 50 ? volta : 100 - volta) * 4, 60, volta < 50 ? 0 : 180, 8);
            // Every tenth tick (every 4 s) the third section is replaced by one with the opposite
            // state. Replacing an element of the ObservableCollection raises a Replace change.
            if (passo % 10 == 0)
                secoes[2] = new ControladorSecao(!secoes[2].Status);
        };
        timer.Start();
        return mapa;
    }
}
