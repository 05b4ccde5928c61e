/*
 * Drives a MapaShapeMaquinaUI in a headless Avalonia window and checks how the map component
 * follows it. The control is fed vehicles, implements, per-device telemetry and alarm collections,
 * flags and shape layers. The tests check the component's index dictionaries and layer lists, and
 * sample pixel colours with the local Cor, which renders a new frame and reads the point that
 * ToScreen gives for a map position, plus an offset. Many tests change a collection after it has
 * left the map and assert that no layer moves, or add an item back and check it is followed once.
 * Layer slots follow positions in the outer list, so removals, inserts and moves renumber the
 * slots the asserts read.
 */
using System.Collections.ObjectModel;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Solribex.Apresentacao.Graficos.Legendas;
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
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Xunit;

using static Solribex.Mapas.Tests.Campo;

namespace Solribex.Mapas.Tests;

/// <summary>The Avalonia 2D map control in a headless window, fed as the example feeds it.</summary>
public class MapaShapeMaquinaUITests
{
    /// <summary>
    /// Threshold 10: values below it draw red, from 10 on blue, both with paint width 6.
    /// </summary>
    private static readonly LegendWithPaint Legenda = new([10], [new Paint(6, new Color(255, 0, 0, 255)), new Paint(6, new Color(0, 0, 255, 255))]);
    /// <summary>
    /// One green paint with the same threshold, used to see a legend swap reach a layer.
    /// </summary>
    private static readonly LegendWithPaint LegendaVerde = new([10], [new Paint(6, new Color(0, 160, 0, 255))]);
    private static readonly (int, int, int) Vermelho = (255, 0, 0), Azul = (0, 0, 255), Branco = (255, 255, 255);

    /// <summary>The colour of a fresh frame at a position's screen point, shifted by (dx, dy) pixels.</summary>
    private static (int R, int G, int B) Cor(Window w, MapaShapeMaquinaUI mapa, Position2D p, float dx = 0, float dy = 0) =>
        Quadro(w)(mapa.MapaComponentMaquina.ToScreen(p) + new System.Numerics.Vector2(dx, dy));

    /// <summary>
    /// Passes 59 as Campo.Cor's third argument for every colour check in this file.
    /// </summary>
    private static void Perto((int R, int G, int B) esperado, (int R, int G, int B) cor) => Campo.Cor(esperado, cor, 59);

    [AvaloniaFact]
    public void VeiculosESelecionadoSeguindoStatus()
    {
        DispositivoTrabalhando a = Veiculo("a", 0, 0), b = Veiculo("b", 100, 100);
        var mapa = new MapaShapeMaquinaUI { Veiculos = [a, b] };
        mapa.SelectedVehicle = a;
        var w = Mostrar(mapa);
        var indices = mapa.MapaComponentMaquina.VehiclesIndexDictionary;
        // Indices follow list order, so a is 0 and b is 1.
        Assert.Equal(new[] { 0, 1 }, new[] { indices[a.Identidade], indices[b.Identidade] });
        // The selected vehicle is drawn orange (255,140,0), the other one blue (30,90,220).
        Perto((255, 140, 0), Cor(w, mapa, a.Status.StatusSensorPosicao.Posicao));
        Perto((30, 90, 220), Cor(w, mapa, b.Status.StatusSensorPosicao.Posicao));

        // Only the selected vehicle follows its Status.
        a.Status = Status(50, 20);
        b.Status = Status(0, 100);
        // b's new Status (0,100) is ignored and b stays drawn at (100,100), unlike the Skia
        // control, where every vehicle follows.
        Perto((255, 140, 0), Cor(w, mapa, P(50, 20)));
        Perto((30, 90, 220), Cor(w, mapa, P(100, 100)));

        // Removing b drops its index, and adding it back appends it after a at index 1.
        mapa.Veiculos.Remove(b);
        Assert.False(indices.ContainsKey(b.Identidade));
        mapa.Veiculos.Add(b);
        Assert.Equal(1, indices[b.Identidade]);
    }

    [AvaloniaFact]
    public void ImplementosEEstadoDasSecoes()
    {
        var a = Veiculo("a", 0, 0);
        // Two sections, on and off. Their cells are sampled 4.5 px left and right and 24.3 px down
        // from the selected vehicle's point.
        var secoes = new ObservableCollection<ControladorSecao>([new(true), new(false)]);
        var controlador = new Controlador(new IdentidadeDispositivoControlando("barra"), secoes);
        var mapa = new MapaShapeMaquinaUI { Veiculos = [a, Veiculo("b", -60, 60)], Implements = [controlador] };
        mapa.SelectedVehicle = a;
        var w = Mostrar(mapa);
        Assert.Equal(0, mapa.MapaComponentMaquina.ImplementIndexDictionary[controlador.Identidade]);
        // The implement's cells lie behind the selected vehicle, one per section.
        Perto((0, 180, 0), Cor(w, mapa, P(0, 0), -4.5f, 24.3f));
        Perto((120, 120, 120), Cor(w, mapa, P(0, 0), 4.5f, 24.3f));

        // Replacing section 1 with a switched-on section turns its cell green.
        secoes[1] = new ControladorSecao(true);
        Perto((0, 180, 0), Cor(w, mapa, P(0, 0), 4.5f, 24.3f));

        // Removing an implement re-adds the others, which keep following their sections.
        var outro = new Controlador(new IdentidadeDispositivoControlando("outro"), []);
        // Adding and then removing another implement must leave the first still following its
        // sections: switching section 0 off turns its cell grey.
        mapa.Implements.Add(outro);
        mapa.Implements.Remove(outro);
        secoes[0] = new ControladorSecao(false);
        Perto((120, 120, 120), Cor(w, mapa, P(0, 0), -4.5f, 24.3f));

        // A removed implement's sections no longer drive a later one of the same identity.
        mapa.Implements.Remove(controlador);
        // A new controller with the same identity and two sections that are on. Switching off
        // section 1 of the old collection must leave that cell green.
        mapa.Implements.Add(new Controlador(controlador.Identidade, [new(true), new(true)]));
        secoes[1] = new ControladorSecao(false);
        Perto((0, 180, 0), Cor(w, mapa, P(0, 0), 4.5f, 24.3f));
    }

    [AvaloniaFact]
    public void TelemetriasEAlarmesPorDispositivo()
    {
        _ = new MapaShapeMaquinaUI(); // another live control must not double the handlers
        var d = new DispositivoTrabalhandoPorAplicacao(Legenda);
        // One record of each of the eight kinds, so each layer list below gets one slot. The point
        // value 0 is red, the intermittent line value 20 blue, and the two squares take the red
        // and blue half tones.
        var alarme = new IdentidadeApontamentoAlarme(new IdentidadeAlarme("x"));
        d.ColecaoApontamentoAlarme.Alarmes.Add(new ApontamentoAlarme(alarme, P(0, 0), [0]));
        d.ColecaoApontamentoAlarmeResumido.Alarmes.Add(new ApontamentoAlarmeResumido(alarme, P(0, 20), [0]));
        d.ColecaoTelemetriaPontual.Telemetrias.Add(new TelemetriaPontual(P(0, 40), [0]));
        d.ColecaoTelemetriaPontualResumida.Telemetrias.Add(new TelemetriaPontualResumida(P(0, 60), [0]));
        d.ColecaoTelemetriaIntermitente.Telemetrias.Add(new TelemetriaIntermitente(L((40, 0), (40, 100)), [20]));
        d.ColecaoTelemetriaIntermitenteResumida.Telemetrias.Add(new TelemetriaIntermitenteResumida(L((60, 0), (60, 100)), [20]));
        d.ColecaoTelemetriaContinua.Telemetrias.Add(new TelemetriaContinuaGeometria(Quadrado(80, 0), [0]));
        d.ColecaoTelemetriaContinuaResumida.Telemetrias.Add(new TelemetriaContinuaResumidaGeometria(Quadrado(80, 60), [new(20)]));
        var mapa = new MapaShapeMaquinaUI { DispositivosTrabalhandoPorAplicacao = [d] };
        var w = Mostrar(mapa);
        var k = mapa.MapaComponentMaquina.LayerPrimitiveKdTree;
        // The eight per-device layer lists, typed as non-generic IList so that one lambda can
        // check all their counts.
        IEnumerable<System.Collections.IList> Familias() =>
        [
            k.LayerPontosKdTreeApontamentoAlarme, k.LayerPontosKdTreeApontamentoAlarmeResumido, k.LayerPontosKdTreeTelemetriaPontual,
            k.LayerPontosKdTreeTelemetriaPontualResumida, k.LayerPolylineKdTreeTelemetriaIntermitente,
            k.LayerPolylineKdTreeTelemetriaIntermitenteResumida, k.LayerPolygonoKdTreeTelemetriaContinua, k.LayerPolygonoKdTreeTelemetriaContinuaResumida,
        ];
        Assert.All(Familias(), f => Assert.Single(f));
        Perto(Vermelho, Cor(w, mapa, P(0, 40)));
        Perto(Azul, Cor(w, mapa, P(40, 50)));
        Perto((255, 127, 127), Cor(w, mapa, P(95, 15))); // filled at half alpha over white
        Perto((127, 127, 255), Cor(w, mapa, P(95, 75)));

        // Records added later join their layer, once.
        d.ColecaoTelemetriaPontual.Telemetrias.Add(new TelemetriaPontual(P(20, 40), [20]));
        // d's point layer now holds two items, the first record and the new one.
        Assert.Equal(2, k.LayerPontosKdTreeTelemetriaPontual[0].Items.Count);
        Perto(Azul, Cor(w, mapa, P(20, 40)));

        // Legend, sensor and visibility changes reach the layer.
        d.ColecaoTelemetriaPontual.Legenda = LegendaVerde;
        d.ColecaoTelemetriaPontual.IdentidadeSensor = 1;
        d.ColecaoTelemetriaIntermitente.Visivel = false;
        Assert.Same(LegendaVerde, k.LayerPontosKdTreeTelemetriaPontual[0].Legenda);
        Assert.Equal(1, k.LayerPontosKdTreeTelemetriaPontual[0].Coluna);
        Perto(Branco, Cor(w, mapa, P(40, 50)));

        // A device added later gets its slot; a sectioned continuous collection is drawn per section.
        var e = new DispositivoTrabalhandoPorAplicacao(Legenda);
        e.ColecaoTelemetriaContinua.LegendaSecao = true;
        mapa.DispositivosTrabalhandoPorAplicacao.Add(e);
        Assert.All(Familias(), f => Assert.Equal(2, f.Count));
        Assert.True(k.LayerPolygonoKdTreeTelemetriaContinua[1].PorSecao);

        // Removing d leaves e's slots, renumbered from 1 to 0.
        mapa.DispositivosTrabalhandoPorAplicacao.Remove(d);
        Assert.All(Familias(), f => Assert.Single(f));
        Assert.Equal(0, mapa.MapaComponentMaquina.IndexTelemetriaContinuaDictionary[e.ColecaoTelemetriaContinua.Identidade]);
    }

    [AvaloniaFact]
    public void DispositivosRemovidosReadicionadosOuSubstituidos()
    {
        DispositivoTrabalhandoPorAplicacao d = new(Legenda), e = new(Legenda), f = new(Legenda);
        // The control is never shown here; the asserts read only the map component.
        var mapa = new MapaShapeMaquinaUI { DispositivosTrabalhandoPorAplicacao = [d, e] };
        var m = mapa.MapaComponentMaquina;

        // A collection that has left the map changes nothing and throws nothing.
        mapa.DispositivosTrabalhandoPorAplicacao.Remove(d);
        d.ColecaoTelemetriaPontual.Visivel = false;
        Assert.True(m.LayerPrimitiveKdTree.LayerPontosKdTreeTelemetriaPontual[0].Visivel);

        // Added again, its continuous records are drawn once.
        mapa.DispositivosTrabalhandoPorAplicacao.Add(d);
        d.ColecaoTelemetriaContinua.Telemetrias.Add(new TelemetriaContinuaGeometria(Quadrado(0, 0), [0]));
        Assert.Single(m.LayerPrimitiveKdTree.LayerPolygonoKdTreeTelemetriaContinua[1].Items);

        // A replaced device leaves the map and the incoming one is drawn.
        mapa.DispositivosTrabalhandoPorAplicacao[0] = f;
        Assert.Equal(new[] { d.ColecaoTelemetriaPontual.Identidade, f.ColecaoTelemetriaPontual.Identidade }, m.IndexTelemetriaPontualDictionary.Keys);

        // Back after a Clear with its section legend switched on meanwhile, its continuous records are drawn once.
        d.ColecaoTelemetriaContinua.LegendaSecao = true;
        mapa.DispositivosTrabalhandoPorAplicacao.Clear();
        mapa.DispositivosTrabalhandoPorAplicacao.Add(d);
        d.ColecaoTelemetriaContinua.Telemetrias.Add(new TelemetriaContinuaGeometria(Quadrado(0, 0), [0]));
        Assert.Equal(2, Assert.Single(m.LayerPrimitiveKdTree.LayerPolygonoKdTreeTelemetriaContinua).Items.Count);
    }

    [AvaloniaFact]
    public void ColecoesSubstituidasNaListaDeColecoesSaoSeguidasEAsQueSaemNao()
    {
        DispositivoTrabalhandoPorAplicacao d = new(Legenda), e = new(Legenda);
        var mapa = new MapaShapeMaquinaUI { DispositivosTrabalhandoPorAplicacao = [d] };
        var k = mapa.MapaComponentMaquina.LayerPrimitiveKdTree;
        // The control's list of one kind of record collection, reached through the property system.
        System.Collections.IList Lista(string nome) => (System.Collections.IList)mapa.GetValue(Avalonia.AvaloniaPropertyRegistry.Instance.FindRegistered(mapa, nome)!)!;
        // Writes e's collections into slot 0 of three per-kind lists, bypassing the device list.
        Lista("ColecaoDeColecaoApontamentoAlarmeResumido")[0] = e.ColecaoApontamentoAlarmeResumido;
        Lista("ColecaoDeColecaoTelemetriaIntermitente")[0] = e.ColecaoTelemetriaIntermitente;
        Lista("ColecaoDeColecaoTelemetriaContinua")[0] = e.ColecaoTelemetriaContinua;

        // The outgoing collection's layer is gone; the incoming one's changes reach its layer, the outgoing one's no longer do.
        e.ColecaoApontamentoAlarmeResumido.Visivel = e.ColecaoTelemetriaContinua.Visivel = false;
        e.ColecaoTelemetriaIntermitente.Telemetrias.Add(new TelemetriaIntermitente(L((0, 0), (0, 100)), [20]));
        d.ColecaoTelemetriaIntermitente.Telemetrias.Add(new TelemetriaIntermitente(L((50, 0), (50, 100)), [20]));
        // The alarm and continuous layers go hidden, and the intermittent layer holds one item,
        // e's line; d's line at x=50 did not arrive.
        Assert.False(Assert.Single(k.LayerPontosKdTreeApontamentoAlarmeResumido).Visivel);
        Assert.Single(Assert.Single(k.LayerPolylineKdTreeTelemetriaIntermitente).Items);
        Assert.False(Assert.Single(k.LayerPolygonoKdTreeTelemetriaContinua).Visivel);
    }

    [AvaloniaFact]
    public void ListaDeDispositivosPadraoDeCadaMapa()
    {
        var d = new DispositivoTrabalhandoPorAplicacao(Legenda);
        d.ColecaoTelemetriaPontual.Telemetrias.Add(new TelemetriaPontual(P(0, 0), [0]));
        var mapa = new MapaShapeMaquinaUI();
        var w = Mostrar(mapa);
        // The default device list is live: a device added after showing draws its value-0 point
        // red.
        mapa.DispositivosTrabalhandoPorAplicacao.Add(d);
        Perto(Vermelho, Cor(w, mapa, P(0, 0)));
        // A second control starts with its own empty list, so the default is not shared between
        // controls.
        Assert.Empty(new MapaShapeMaquinaUI().DispositivosTrabalhandoPorAplicacao);
    }

    [AvaloniaFact]
    public void BandeirasEVisibilidadeDasImagens()
    {
        var colecao = new ColecaoApontamentoAlarmeResumido(Legenda);
        ApontamentoAlarmeResumido Bandeira(double norte, double leste) =>
            new(new IdentidadeApontamentoAlarme(FabricaIdentidadeAlarmeVeiculo.Bandeira), P(norte, leste), [0]);
        colecao.Alarmes.Add(Bandeira(0, 0));
        // Only the flag identity makes an image; the other alarm at (50,50) does not.
        colecao.Alarmes.Add(new ApontamentoAlarmeResumido(new IdentidadeApontamentoAlarme(new IdentidadeAlarme("x")), P(50, 50), [0]));
        var mapa = new MapaShapeMaquinaUI { Veiculos = [Veiculo("a", -20, -20), Veiculo("b", 120, 120)], Bandeiras = [colecao] };
        var w = Mostrar(mapa);
        var imagens = mapa.MapaComponentMaquina.ImageIndexDictionary;
        Assert.Equal(0, imagens["Bandeira"]); // only the flag alarm is a flag
        const float fx = 3, fy = -12; // inside the flag's cloth
        Perto((220, 30, 30), Cor(w, mapa, P(0, 0), fx, fy));

        // A flag added later moves the latest index to 1.
        colecao.Alarmes.Add(Bandeira(0, 100));
        Assert.Equal(1, imagens["Bandeira"]);
        // HideShowBandera(false) hides the latest flag at (0,100) and leaves the first one.
        mapa.HideShowBandera(false);
        Perto(Branco, Cor(w, mapa, P(0, 100), fx, fy));
        Perto((220, 30, 30), Cor(w, mapa, P(0, 0), fx, fy));

        // HideShowAllImages toggles every image, and turning it on restores the flag hidden
        // before.
        mapa.HideShowAllImages(false);
        Perto(Branco, Cor(w, mapa, P(0, 0), fx, fy));
        mapa.HideShowAllImages(true);
        Perto((220, 30, 30), Cor(w, mapa, P(0, 100), fx, fy));

        // A collection added later brings its flags; its Visivel shows or hides all images.
        var outra = new ColecaoApontamentoAlarmeResumido(Legenda) { Alarmes = { Bandeira(100, 0) } };
        // The third flag takes index 2. Setting outra.Visivel to false blanks even the first
        // collection's flag at (0,0).
        mapa.Bandeiras.Add(outra);
        Assert.Equal(2, imagens["Bandeira"]);
        outra.Visivel = false;
        Perto(Branco, Cor(w, mapa, P(0, 0), fx, fy));
    }

    [AvaloniaFact]
    public void BandeirasRemovidasOuSubstituidasNaoAcrescentamBandeiras()
    {
        ApontamentoAlarmeResumido Bandeira() => new(new IdentidadeApontamentoAlarme(FabricaIdentidadeAlarmeVeiculo.Bandeira), P(0, 0), [0]);
        // c already holds one flag when it comes in.
        ColecaoApontamentoAlarmeResumido a = new(Legenda), b = new(Legenda), c = new(Legenda) { Alarmes = { Bandeira() } };
        // The control is never shown; only ImageIndexDictionary is checked.
        var mapa = new MapaShapeMaquinaUI { Bandeiras = [a, b] };
        var imagens = mapa.MapaComponentMaquina.ImageIndexDictionary;

        // a's flag is added after a left the map, so no image is made and the dictionary stays
        // empty.
        mapa.Bandeiras.Remove(a);
        a.Alarmes.Add(Bandeira());
        Assert.Empty(imagens);

        // The incoming collection is wired as Add wires it, the outgoing one no longer adds flags.
        mapa.Bandeiras[0] = c;
        b.Alarmes.Add(Bandeira());
        c.Alarmes.Add(Bandeira());
        Assert.Equal(1, imagens["Bandeira"]);
    }

    [AvaloniaFact]
    public void ShapesFixosComLegendaColunaEVisibilidade()
    {
        // Each shape has 20 in Coluna2 and nothing in Coluna1, so it draws red under the default
        // column and blue under Coluna2.
        InformacaoShapePonto Pontos() => new(Legenda) { Pontos = { new ShapePonto(P(0, 0)) { Coluna2 = 20 } } };
        InformacaoShapeLinha Linhas() => new(Legenda) { Linhas = { new ShapeLinha(L((50, 0), (50, 100))) { Coluna2 = 20 } } };
        InformacaoShapePoligono Poligonos() => new(Legenda) { Poligonos = { new ShapePoligono(Quadrado(80, 0)) { Coluna2 = 20 } } };
        var (ponto, linha, poligono) = (Pontos(), Linhas(), Poligonos());
        var mapa = new MapaShapeMaquinaUI
        {
            ColecaoDeInformacaoShapePonto = [ponto], ColecaoDeInformacaoShapeLinha = [linha], ColecaoDeInformacaoShapePoligono = [poligono],
        };
        var w = Mostrar(mapa);
        var k = mapa.MapaComponentMaquina.LayerPrimitiveKdTree;
        Perto(Vermelho, Cor(w, mapa, P(0, 0))); // column 1 (value 0) colours them at first

        ponto.Coluna = linha.Coluna = poligono.Coluna = ColunaSelecionada.Coluna2;
        // Coluna2 shows up as layer Coluna 1 for all three kinds.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { k.LayerPontosKdTreeShapePontos[0].Coluna, k.LayerPolylineKdTreeShapeLinha[0].Coluna, k.LayerPolygonoKdTreeShapePolygon[0].Coluna });
        Perto(Azul, Cor(w, mapa, P(0, 0)));
        Perto(Azul, Cor(w, mapa, P(50, 50)));
        // The polygon fills in the blue half tone.
        Perto((127, 127, 255), Cor(w, mapa, P(95, 15)));

        poligono.Legenda = LegendaVerde;
        Assert.Same(LegendaVerde, k.LayerPolygonoKdTreeShapePolygon[0].Legenda);
        linha.Visivel = false;
        Assert.False(k.LayerPolylineKdTreeShapeLinha[0].Visivel);

        // Once the collections are replaced, the old items no longer reach the new layers.
        mapa.ColecaoDeInformacaoShapePonto = [Pontos()];
        mapa.ColecaoDeInformacaoShapeLinha = [Linhas()];
        mapa.ColecaoDeInformacaoShapePoligono = [Poligonos()];
        ponto.Visivel = linha.Visivel = poligono.Visivel = false;
        Assert.True(k.LayerPontosKdTreeShapePontos[0].Visivel && k.LayerPolylineKdTreeShapeLinha[0].Visivel && k.LayerPolygonoKdTreeShapePolygon[0].Visivel);

        // Adding a line collection adds a layer, and RemoveAt drops one.
        mapa.ColecaoDeInformacaoShapeLinha.Add(Linhas());
        Assert.Equal(2, k.LayerPolylineKdTreeShapeLinha.Count);
        mapa.ColecaoDeInformacaoShapeLinha.RemoveAt(0);
        Assert.Single(k.LayerPolylineKdTreeShapeLinha);
    }

    [AvaloniaFact]
    public void ShapesEditaveisItemAItem()
    {
        var ponto = new InformacaoShapePonto(Legenda) { Pontos = { new ShapePonto(P(0, 0)), new ShapePonto(P(0, 50)), new ShapePonto(P(0, 100)) } };
        var linha = new InformacaoShapeLinha(Legenda) { Linhas = { new ShapeLinha(L((40, 0), (40, 100))), new ShapeLinha(L((60, 0), (60, 100))) } };
        var poligono = new InformacaoShapePoligono(Legenda) { Poligonos = { new ShapePoligono(Quadrado(80, 0)), new ShapePoligono(Quadrado(80, 60)) } };
        var mapa = new MapaShapeMaquinaUI
        {
            ColecaoDeInformacaoShapePontoMutable = [ponto], ColecaoDeInformacaoShapeLinhaMutable = [linha], ColecaoDeInformacaoShapePoligonoMutable = [poligono],
        };
        var w = Mostrar(mapa);
        var k = mapa.MapaComponentMaquina.LayerPrimitiveKdTree;
        // The middle point (0,50) has no values and draws red.
        Perto(Vermelho, Cor(w, mapa, P(0, 50)));

        // Add appends (20,0), and replacing index 0 puts (20,100) first while the rest keep their
        // order.
        ponto.Pontos.Add(new ShapePonto(P(20, 0)));
        ponto.Pontos[0] = new ShapePonto(P(20, 100));
        Assert.Equal(new[] { P(20, 100), P(0, 50), P(0, 100), P(20, 0) }, k.LayerPontosMutable[0].Items);
        Perto(Vermelho, Cor(w, mapa, P(20, 100)));

        // Removing an item keeps the layer and the other items.
        ponto.Pontos.RemoveAt(1);
        linha.Linhas.RemoveAt(0);
        poligono.Poligonos.RemoveAt(0);
        Assert.Equal(new[] { P(20, 100), P(0, 100), P(20, 0) }, k.LayerPontosMutable[0].Items);
        Assert.Single(k.LayerPolylineMutable[0].Items);
        Assert.Single(k.LayerPolygonoMutable[0].Items);
        // (0,50) has gone blank, and the remaining line at x=60 is still red.
        Perto(Branco, Cor(w, mapa, P(0, 50)));
        Perto(Vermelho, Cor(w, mapa, P(60, 50)));

        // Coluna3 becomes layer Coluna 2; legend and visibility follow as well.
        ponto.Legenda = LegendaVerde;
        ponto.Coluna = ColunaSelecionada.Coluna3;
        ponto.Visivel = false;
        var camada = k.LayerPontosMutable[0];
        Assert.True(camada.Legenda == LegendaVerde && camada.Coluna == 2 && !camada.Visivel);

        // Clear empties the layer but keeps it; removing the item from the outer list removes the
        // layer.
        ponto.Pontos.Clear();
        Assert.Empty(k.LayerPontosMutable[0].Items);
        mapa.ColecaoDeInformacaoShapePontoMutable.RemoveAt(0);
        Assert.Empty(k.LayerPontosMutable);
    }

    [AvaloniaFact]
    public void ShapesSubstituidosRemovidosOuInseridosSeguemSuaCamada()
    {
        InformacaoShapePonto a = new(Legenda), b = new(Legenda), verde = new(LegendaVerde), editavel = new(Legenda) { Pontos = { new ShapePonto(P(0, 0)) } };
        var mapa = new MapaShapeMaquinaUI { ColecaoDeInformacaoShapePonto = [a, b], ColecaoDeInformacaoShapePontoMutable = [new(Legenda), editavel] };
        var k = mapa.MapaComponentMaquina.LayerPrimitiveKdTree;
        var camadas = k.LayerPontosKdTreeShapePontos;

        // The replaced-out item no longer drives its old slot.
        mapa.ColecaoDeInformacaoShapePonto[0] = new(Legenda);
        a.Visivel = false;
        Assert.True(camadas[0].Visivel);

        // After a RemoveAt, an Insert or a Move, each item reaches its own layer.
        mapa.ColecaoDeInformacaoShapePonto.RemoveAt(0);
        b.Visivel = false;
        Assert.False(camadas[0].Visivel);
        // Insert puts verde at slot 0 and b at slot 1, and each drives its own layer.
        mapa.ColecaoDeInformacaoShapePonto.Insert(0, verde);
        verde.Visivel = false;
        b.Visivel = true;
        Assert.True(camadas[0].Legenda == LegendaVerde && !camadas[0].Visivel && camadas[1].Visivel);
        // Move swaps them, so verde now drives slot 1.
        mapa.ColecaoDeInformacaoShapePonto.Move(0, 1);
        verde.Visivel = true;
        Assert.True(camadas[1].Legenda == LegendaVerde && camadas[1].Visivel);

        // Removing the first mutable item moves editavel to slot 0, where its Add and RemoveAt
        // leave only (0,50).
        mapa.ColecaoDeInformacaoShapePontoMutable.RemoveAt(0);
        editavel.Pontos.Add(new ShapePonto(P(0, 50)));
        editavel.Pontos.RemoveAt(0);
        Assert.Equal(new[] { P(0, 50) }, k.LayerPontosMutable[0].Items);
    }

    [AvaloniaFact]
    public void ShapesEditaveisQueSaemEVoltamSaoSeguidosUmaVez()
    {
        InformacaoShapePonto Item() => new(Legenda) { Pontos = { new ShapePonto(P(0, 0)), new ShapePonto(P(0, 50)) } };
        // Shows a new map with the given items and returns the control's own collection for the
        // test to change.
        ObservableCollection<InformacaoShapePonto> Mapa(out MapaShapeMaquinaUI mapa, params InformacaoShapePonto[] itens)
        {
            Mostrar(mapa = new MapaShapeMaquinaUI { ColecaoDeInformacaoShapePontoMutable = [.. itens] });
            return mapa.ColecaoDeInformacaoShapePontoMutable;
        }
        // One inner Add puts one more point in the item's layer.
        void SeguidoUmaVez(MapaShapeMaquinaUI mapa, InformacaoShapePonto item)
        {
            item.Pontos.Add(new ShapePonto(P(50, 50)));
            // Two starting points plus this one; an item followed twice would reach four.
            Assert.Equal(3, mapa.MapaComponentMaquina.LayerPrimitiveKdTree.LayerPontosMutable[mapa.ColecaoDeInformacaoShapePontoMutable.IndexOf(item)].Items.Count);
        }
        InformacaoShapePonto a = Item(), b = Item();

        // An item no longer on the map: an inner RemoveAt changes nothing.
        Mapa(out _, a, b).Clear();
        a.Pontos.RemoveAt(0);
        // Insert gives [x,a,b] and RemoveAt(2) drops b, so b's later RemoveAt must leave every
        // layer with two points.
        var itens = Mapa(out var mapa, a = Item(), b = Item());
        itens.Insert(0, Item());
        itens.RemoveAt(2);
        b.Pontos.RemoveAt(0);
        Assert.All(mapa.MapaComponentMaquina.LayerPrimitiveKdTree.LayerPontosMutable, camada => Assert.Equal(2, camada.Items.Count));

        // An item back on the map is followed once.
        itens = Mapa(out mapa, a = Item());
        itens.Clear();
        itens.Add(a);
        SeguidoUmaVez(mapa, a);
        Mapa(out mapa, a = Item()).Insert(0, Item());
        mapa.ColecaoDeInformacaoShapePontoMutable = [a];
        SeguidoUmaVez(mapa, a);
        itens = Mapa(out mapa, a = Item());
        itens.Insert(0, Item());
        itens.Remove(a);
        itens.Add(a);
        SeguidoUmaVez(mapa, a);
    }

    [AvaloniaFact]
    public void Manobra()
    {
        var mapa = new MapaShapeMaquinaUI { Veiculos = [Veiculo("a", 0, 0)] };
        // Position (0,20) with a 30-px paint; the stem is sampled 15 px below.
        mapa.ManobraInfo = new ManobraInfo { Size = 30, Paint = new Paint(30, new Color(0, 160, 0, 255)), Position = P(0, 20) };
        var w = Mostrar(mapa);
        Perto((0, 160, 0), Cor(w, mapa, P(0, 20), 0, 15)); // the arrow's stem

        mapa.ManobraInfo = null!; // no new marker: the old one stays
        Perto((0, 160, 0), Cor(w, mapa, P(0, 20), 0, 15));
    }

    [AvaloniaFact]
    public void LimparTudoPermiteReadicionarOsMesmosVeiculos()
    {
        DispositivoTrabalhando a = Veiculo("a", 0, 0), b = Veiculo("b", 100, 100);
        var controlador = new Controlador(new IdentidadeDispositivoControlando("barra"), [new(true)]);
        var d = new DispositivoTrabalhandoPorAplicacao(Legenda);
        d.ColecaoTelemetriaPontual.Telemetrias.Add(new TelemetriaPontual(P(50, 50), [0]));
        var mapa = new MapaShapeMaquinaUI
        {
            Veiculos = [a, b], Implements = [controlador], DispositivosTrabalhandoPorAplicacao = [d],
            ColecaoDeInformacaoShapePonto = [new InformacaoShapePonto(Legenda) { Pontos = { new ShapePonto(P(50, 0)) } }],
        };
        var w = Mostrar(mapa);
        var m = mapa.MapaComponentMaquina;

        // Clearing empties the vehicle, implement, point-telemetry and shape-point layers.
        mapa.ClearAllPrimitivesAndVehicles();
        Assert.Empty(m.VehiclesIndexDictionary);
        Assert.Empty(m.ImplementIndexDictionary);
        Assert.Empty(m.LayerPrimitiveKdTree.LayerPontosKdTreeTelemetriaPontual);
        Assert.Empty(m.LayerPrimitiveKdTree.LayerPontosKdTreeShapePontos);
        d.ColecaoTelemetriaPontual.Visivel = false; // no longer on the map: changes nothing, throws nothing

        mapa.Veiculos.Remove(b); // no longer on the map: the indices stay as they are
        // a is added again after the clear and takes index 0, and the same controller takes index
        // 0. a is drawn again in the vehicle colour.
        mapa.Veiculos.Add(a);
        mapa.Implements.Add(controlador);
        Assert.Equal(0, m.VehiclesIndexDictionary[a.Identidade]);
        Assert.Equal(0, m.ImplementIndexDictionary[controlador.Identidade]);
        Perto((30, 90, 220), Cor(w, mapa, P(0, 0)));
    }
}
