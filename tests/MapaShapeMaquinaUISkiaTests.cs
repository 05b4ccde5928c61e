/*
 * Drives a MapaShapeMaquinaUISkia in a headless Avalonia window. It checks the control two ways:
 * through the map component's index dictionaries and layer lists, and through rendered pixels read
 * at screen points that the control's own ToScreen gives for map positions. Each test fills
 * collections, assigns them to the control's properties and shows it with Mostrar. It then renders
 * with Quadro, which returns a pixel lookup, and compares colours with Cor against the RGB triples
 * declared below. A pixel lookup reflects only the frame it came from, so the tests take a new
 * Quadro after changing state before reading colours.
 */
using System.Collections.ObjectModel;
using System.Numerics;
using Avalonia;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Solribex.Apresentacao.Graficos.Legendas;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloVeiculo.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitente;
using Solribex.Maquina.Cadastro.Mapas.Avalonia;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitente.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontual.Dados;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Xunit;

using static Solribex.Mapas.Tests.Campo;

namespace Solribex.Mapas.Tests;

/// <summary>The Skia-drawn map control in a headless window, as the example uses it.</summary>
public class MapaShapeMaquinaUISkiaTests
{
    // Values below 10 are red, from 10 on blue.
    private static readonly LegendWithPaint Legenda = new([10], [new Paint(4, new Color(255, 0, 0, 255)), new Paint(4, new Color(0, 0, 255, 255))]);
    /// <summary>
    /// Expected RGB triples. The half tones are the legend colours filled at half strength over the
    /// white Fundo: red (255,0,0) over (255,255,255) gives about (255,128,128), and blue gives
    /// (128,128,255).
    /// </summary>
    private static readonly (int, int, int) Vermelho = (255, 0, 0), Azul = (0, 0, 255), VermelhoMeio = (255, 128, 128), AzulMeio = (128, 128, 255),
        Veiculo = (30, 90, 220), Selecionado = (255, 140, 0), Ligada = (0, 180, 0), Desligada = (120, 120, 120), Fundo = (255, 255, 255);

    /// <summary>
    /// Screen point where the tests expect the selected vehicle while in navigation mode; projected
    /// positions are compared to it exactly.
    /// </summary>
    private static readonly Vector2 Centro = new(200, 150);

    /// <summary>
    /// Goes through the map component's current projection, so a point must be projected again
    /// after the view moves, as the navigation test does after each status change.
    /// </summary>
    private static Vector2 Tela(MapaShapeMaquinaUISkia mapa, Position2D p) => mapa.MapaComponentMaquina.ToScreen(p);

    [AvaloniaFact]
    public void Veiculos_AllFollowTheirStatus_RemoveByPositionRenumbers_ResetClears()
    {
        // Vehicle c stays off the map until it is added after a is removed.
        DispositivoTrabalhando a = Campo.Veiculo("A", 0, 0), b = Campo.Veiculo("B", 50, 50), c = Campo.Veiculo("C", 100, 0);
        // An ObservableCollection, so the later RemoveAt, Add and Clear reach the control as
        // change notifications.
        var veiculos = new ObservableCollection<DispositivoTrabalhando> { a, b };
        var mapa = new MapaShapeMaquinaUISkia { Veiculos = veiculos };
        var janela = Mostrar(mapa);
        // With no vehicle selected, both start in the plain vehicle colour.
        var px = Quadro(janela);
        Cor(Veiculo, px(Tela(mapa, P(0, 0))));
        Cor(Veiculo, px(Tela(mapa, P(50, 50))));

        // Without a selection every vehicle follows its own Status.
        b.Status = Status(100, 100);
        px = Quadro(janela);
        Cor(Veiculo, px(Tela(mapa, P(100, 100))));

        // Removing index 0 leaves [b]; appending c gives [b, c], so b is renumbered from 1 to 0
        // and c takes 1.
        veiculos.RemoveAt(0);
        veiculos.Add(c);
        Assert.Equal(new Dictionary<IdentidadeDispositivo, int> { [b.Identidade] = 0, [c.Identidade] = 1 }, mapa.MapaComponentMaquina.VehiclesIndexDictionary);
        // b keeps following its Status after being renumbered.
        b.Status = Status(0, 100);
        px = Quadro(janela);
        Cor(Veiculo, px(Tela(mapa, P(0, 100))));
        Cor(Veiculo, px(Tela(mapa, P(100, 0))));
        // a's old spot is blank once a has left the collection.
        Cor(Fundo, px(Tela(mapa, P(0, 0))));

        // Clear empties the index dictionary and erases b from the next frame.
        veiculos.Clear();
        Assert.Empty(mapa.MapaComponentMaquina.VehiclesIndexDictionary);
        Cor(Fundo, Quadro(janela)(Tela(mapa, P(0, 100))));
    }

    [AvaloniaFact]
    public void SelectedVehicle_IsFollowedInNavigationMode_MovesOnlyWhileUpdateSelectedVehicleStatus_AndAerialViewLeavesIt()
    {
        // b lies 20 from a on the second axis, so it sits off centre while a is selected.
        DispositivoTrabalhando a = Campo.Veiculo("A", 0, 0), b = Campo.Veiculo("B", 0, 20);
        // Selecting a vehicle at construction is enough to start navigation mode, which is checked
        // right after showing.
        var mapa = new MapaShapeMaquinaUISkia { Veiculos = [a, b], SelectedVehicle = a };
        var janela = Mostrar(mapa);
        var px = Quadro(janela);
        Assert.True(mapa.NavigationMode);
        Cor(Selecionado, px(Centro));
        Cor(Veiculo, px(Centro + new Vector2(100, 0))); // 20 m east at 5 px/m

        // UpdateSelectedVehicleStatus is still off, so the view does not recentre and the new
        // position projects away from Centro.
        a.Status = Status(10, 0);
        Quadro(janela);
        Assert.NotEqual(Centro, Tela(mapa, P(10, 0)));

        // With the flag on, the status change recentres the view: (20,0) now projects exactly to
        // Centro.
        mapa.UpdateSelectedVehicleStatus = true;
        a.Status = Status(20, 0, 90);
        px = Quadro(janela);
        Assert.Equal(Centro, Tela(mapa, P(20, 0)));
        Cor(Selecionado, px(Centro));

        // ForceVistaAerea set to 1 leaves navigation mode; both vehicles are then found at their
        // own projected points instead of at Centro.
        mapa.ForceVistaAerea = 1;
        Assert.False(mapa.NavigationMode);
        px = Quadro(janela);
        Cor(Selecionado, px(Tela(mapa, P(20, 0))));
        Cor(Veiculo, px(Tela(mapa, P(0, 20))));

        // Selecting another vehicle turns the navigation back on, centred on it.
        mapa.SelectedVehicle = b;
        px = Quadro(janela);
        Assert.True(mapa.NavigationMode);
        // The view has recentred on b's position.
        Assert.Equal(Centro, Tela(mapa, P(0, 20)));
        Cor(Selecionado, px(Centro));
    }

    [AvaloniaFact]
    public void FloorLines_TraceTheSelectedVehicle_UntilClearAllPrimitivesAndVehicles_AfterWhichTheSameVehiclesComeBack()
    {
        DispositivoTrabalhando a = Campo.Veiculo("A", 0, 0), b = Campo.Veiculo("B", 0, 100);
        var secoes = new ObservableCollection<ControladorSecao> { new(true) };
        // Status updates, floor lines and the aerial view are all set before the window is shown,
        // so the two status changes after showing leave a trace.
        var mapa = new MapaShapeMaquinaUISkia
        {
            UpdateSelectedVehicleStatus = true,
            SetUpdateSelectedVehicleFloorLines = true,
            Veiculos = [a, b],
            Implements = [new Controlador(new IdentidadeDispositivoControlando("I"), secoes)],
            SelectedVehicle = a,
            ForceVistaAerea = 1,
        };
        var janela = Mostrar(mapa);
        // Two successive positions give one floor segment from (100,0) to (100,50).
        a.Status = Status(100, 0);
        a.Status = Status(100, 50);
        var px = Quadro(janela);
        Vector2 meio = (Tela(mapa, P(100, 0)) + Tela(mapa, P(100, 50))) / 2;
        // Samples one pixel either side of the segment's midpoint. A red channel below 160 cannot
        // come from the white background (255), so a trace is there.
        Assert.True(Enumerable.Range(-1, 3).Min(d => px(meio + new Vector2(d, 0)).Item1) < 160);

        // Clearing empties both index dictionaries and removes the trace from the frame.
        mapa.ClearAllPrimitivesAndVehicles();
        Assert.Empty(mapa.MapaComponentMaquina.VehiclesIndexDictionary);
        Assert.Empty(mapa.MapaComponentMaquina.ImplementIndexDictionary);
        Cor(Fundo, Quadro(janela)(meio));

        // New collections assigned after the clear index the same vehicles again in their new
        // order, with b first.
        mapa.Veiculos = [b, a];
        mapa.Implements = [new Controlador(new IdentidadeDispositivoControlando("I"), secoes)];
        Assert.Equal(new Dictionary<IdentidadeDispositivo, int> { [b.Identidade] = 0, [a.Identidade] = 1 }, mapa.MapaComponentMaquina.VehiclesIndexDictionary);
        Assert.Single(mapa.MapaComponentMaquina.ImplementIndexDictionary);
    }

    [AvaloniaFact]
    public void Implements_DrawTheirSectionsBehindTheSelectedVehicle_AndMirrorEachSectionsState()
    {
        var a = Campo.Veiculo("A", 0, 0);
        // Sections on, off and on, matching the three cells sampled below.
        var secoes = new ObservableCollection<ControladorSecao> { new(true), new(false), new(true) };
        var mapa = new MapaShapeMaquinaUISkia
        {
            Veiculos = [a],
            Implements = [new Controlador(new IdentidadeDispositivoControlando("I"), secoes)],
            SelectedVehicle = a,
        };
        var janela = Mostrar(mapa);
        // Cells of 0.5 vehicle sizes (18 px), 1.35 sizes behind the vehicle's centre.
        Vector2 Celula(int k) => Centro + new Vector2(18 * (-0.5f + 0.5f * k), 18 * 1.35f);
        // Celula(0), Celula(1) and Celula(2) sit at x offsets of -9, 0 and 9 px and a y offset of
        // 24.3 px from Centro, one cell per section.
        var px = Quadro(janela);
        Cor(Ligada, px(Celula(0)));
        Cor(Desligada, px(Celula(1)));
        Cor(Ligada, px(Celula(2)));

        // Replacing items of the sections collection changes the cell colours on the next frame.
        secoes[1] = new ControladorSecao(true);
        secoes[2] = new ControladorSecao(false);
        px = Quadro(janela);
        Cor(Ligada, px(Celula(1)));
        Cor(Desligada, px(Celula(2)));
    }

    [AvaloniaFact]
    public void Implements_BoundAgainAfterNull_HandleEachSectionChangeOnce()
    {
        var secoes = new ObservableCollection<ControladorSecao> { new(true) };
        var implementos = new ObservableCollection<Controlador> { new(new IdentidadeDispositivoControlando("I"), secoes) };
        var mapa = new MapaShapeMaquinaUISkia { Implements = implementos };
        Mostrar(mapa);
        // Detaches the collection by setting null, then attaches it again. A single section change
        // must then raise Invalidated once; a count of two would show a handler attached twice.
        mapa.Implements = null;
        mapa.Implements = implementos;
        int vezes = 0;
        // Subscribed only after the rebinding, so showing and rebinding do not add to the count.
        mapa.MapaComponentMaquina.Invalidated += () => vezes++;
        secoes[0] = new ControladorSecao(false);
        Assert.Equal(1, vezes);
    }

    [AvaloniaFact]
    public void DispositivosTrabalhandoPorAplicacao_DrawEachRecordInItsLegendColour_OneSlotPerDevice()
    {
        // With threshold 10, the point value 20 draws blue, the intermittent value 5 red, and the
        // continuous square value 20 half-tone blue.
        var d1 = new DispositivoTrabalhandoPorAplicacao(Legenda);
        d1.ColecaoTelemetriaPontual.Telemetrias.Add(new TelemetriaPontual(P(0, 0), [20]));
        d1.ColecaoTelemetriaIntermitente.Telemetrias.Add(new TelemetriaIntermitente(new(P(100, 0), P(100, 100)), [5]));
        d1.ColecaoTelemetriaContinua.Telemetrias.Add(new TelemetriaContinuaGeometria(Quadrado(20, 40, 60), [20]));
        var dispositivos = new ObservableCollection<DispositivoTrabalhandoPorAplicacao> { d1 };
        var mapa = new MapaShapeMaquinaUISkia { DispositivosTrabalhandoPorAplicacao = dispositivos };
        var janela = Mostrar(mapa);
        var px = Quadro(janela);
        Cor(Azul, px(Tela(mapa, P(0, 0))));
        Cor(Vermelho, px(Tela(mapa, P(100, 50))));
        Cor(AzulMeio, px(Tela(mapa, P(50, 70))));

        // New records go to their device's layer.
        d1.ColecaoTelemetriaPontual.Telemetrias.Add(new TelemetriaPontual(P(0, 100), [1]));
        // Value 1 is below 10, so the new point is red; it shows on the next frame with no
        // explicit refresh.
        Cor(Vermelho, Quadro(janela)(Tela(mapa, P(0, 100))));

        var k = mapa.MapaComponentMaquina.LayerPrimitiveKdTree;
        // Counts of the eight per-device layer lists. A device takes one slot in each list even
        // when it has no records of that kind.
        int[] Slots() => [k.LayerPontosKdTreeApontamentoAlarme.Count, k.LayerPontosKdTreeTelemetriaPontual.Count, k.LayerPontosKdTreeApontamentoAlarmeResumido.Count,
            k.LayerPontosKdTreeTelemetriaPontualResumida.Count, k.LayerPolylineKdTreeTelemetriaIntermitente.Count, k.LayerPolylineKdTreeTelemetriaIntermitenteResumida.Count,
            k.LayerPolygonoKdTreeTelemetriaContinua.Count, k.LayerPolygonoKdTreeTelemetriaContinuaResumida.Count];
        // A second device adds a second slot to all eight lists, and its LegendaSecao flag makes
        // its continuous layer per-section.
        var d2 = new DispositivoTrabalhandoPorAplicacao(Legenda);
        d2.ColecaoTelemetriaContinua.LegendaSecao = true;
        dispositivos.Add(d2);
        Assert.All(Slots(), n => Assert.Equal(2, n));
        Assert.True(k.LayerPolygonoKdTreeTelemetriaContinua[1].PorSecao);

        // Removing d1 drops its slot from every list. The point layer left at index 0 is d2's,
        // which is empty, and d2's continuous collection is renumbered from 1 to 0.
        dispositivos.Remove(d1);
        Assert.All(Slots(), n => Assert.Equal(1, n));
        Assert.Empty(k.LayerPontosKdTreeTelemetriaPontual[0].Items);
        Assert.Equal(0, mapa.MapaComponentMaquina.IndexTelemetriaContinuaDictionary[d2.ColecaoTelemetriaContinua.Identidade]);
        // d1's red line no longer shows.
        Cor(Fundo, Quadro(janela)(Tela(mapa, P(100, 50))));
    }

    [AvaloniaFact]
    public void VehiclesAndDevicesOffTheMap_ChangeNothing_AndADeviceAddedAgainOrReplacedIsDrawnOnce()
    {
        DispositivoTrabalhando a = Campo.Veiculo("A", 0, 0), b = Campo.Veiculo("B", 100, 100);
        DispositivoTrabalhandoPorAplicacao d1 = new(Legenda), d2 = new(Legenda), d3 = new(Legenda);
        d2.ColecaoTelemetriaPontual.Telemetrias.Add(new TelemetriaPontual(P(0, 100), [20]));
        d3.ColecaoTelemetriaPontual.Telemetrias.Add(new TelemetriaPontual(P(0, 0), [1]));
        var veiculos = new ObservableCollection<DispositivoTrabalhando> { a, b };
        var dispositivos = new ObservableCollection<DispositivoTrabalhandoPorAplicacao> { d1, d2 };
        var mapa = new MapaShapeMaquinaUISkia { Veiculos = veiculos, DispositivosTrabalhandoPorAplicacao = dispositivos };
        var janela = Mostrar(mapa);

        // a leaves the map before its Status changes, so its move draws nothing.
        veiculos.RemoveAt(0);
        a.Status = Status(50, 50);
        // d1 is hidden after removal, then added again and given a square. The square must show in
        // the half tone; a second copy drawn at half strength would darken it.
        dispositivos.Remove(d1);
        d1.ColecaoTelemetriaPontual.Visivel = false;
        dispositivos.Add(d1);
        d1.ColecaoTelemetriaContinua.Telemetrias.Add(new TelemetriaContinuaGeometria(Quadrado(20, 40, 60), [20]));
        // Replacing d2 with d3 shows d3's value-1 point in red at (0,0) and removes d2's point at
        // (0,100).
        dispositivos[0] = d3;
        var px = Quadro(janela);
        Cor(AzulMeio, px(Tela(mapa, P(50, 70))));
        Cor(Vermelho, px(Tela(mapa, P(0, 0))));
        Cor(Fundo, px(Tela(mapa, P(0, 100))));

        // Changes after the clear must not throw. Nothing is asserted afterwards, so only an
        // exception fails this part.
        mapa.ClearAllPrimitivesAndVehicles();
        b.Status = Status(0, 0);
        d3.ColecaoTelemetriaPontual.Visivel = false;
    }

    [AvaloniaFact]
    public void DeviceCollectionReplacedInItsOuterList_TheIncomingOneIsFollowed_AndTheOutgoingOneNoLonger()
    {
        var d = new DispositivoTrabalhandoPorAplicacao(Legenda);
        var mapa = new MapaShapeMaquinaUISkia { DispositivosTrabalhandoPorAplicacao = [d] };
        Mostrar(mapa);
        // The next two lines write straight into the control's per-kind collection lists,
        // replacing d's intermittent and summarized-alarm collections at slot 0 without going
        // through the device.
        ColecaoTelemetriaIntermitente intermitente = new(Legenda);
        ColecaoApontamentoAlarmeResumido alarmes = new(Legenda);
        mapa.GetValue(MapaShapeMaquinaUISkia.ColecaoDeColecaoTelemetriaIntermitenteProperty)![0] = intermitente;
        mapa.GetValue(MapaShapeMaquinaUISkia.ColecaoDeColecaoApontamentoAlarmeResumidoProperty)![0] = alarmes;

        // Both the incoming and the outgoing collections change, but only the incoming ones may
        // reach the layers.
        intermitente.Telemetrias.Add(new TelemetriaIntermitente(new(P(0, 0), P(0, 100)), [5]));
        d.ColecaoTelemetriaIntermitente.Telemetrias.Add(new TelemetriaIntermitente(new(P(100, 0), P(100, 100)), [5]));
        alarmes.Visivel = false;
        d.ColecaoApontamentoAlarmeResumido.Visivel = false;
        var m = mapa.MapaComponentMaquina;
        var linhas = m.LayerPrimitiveKdTree.LayerPolylineKdTreeTelemetriaIntermitente;
        // A single layer holding a single line, which is the incoming record and not d's.
        Assert.Single(Assert.Single(linhas).Items);
        Assert.Equal(0, m.IndexTelemetriaIntermitenteDictionary[intermitente.Identidade]);
        var pontos = m.LayerPrimitiveKdTree.LayerPontosKdTreeApontamentoAlarmeResumido;
        // The single summarized-alarm layer reflects Visivel false.
        Assert.False(Assert.Single(pontos).Visivel);
    }

    [AvaloniaFact]
    public void Bandeiras_EachPositionAddsAFlag_ThatHideShowBanderaAndHideShowAllImagesToggle()
    {
        // Two vehicles in the other corners hold the aerial view still.
        var mapa = new MapaShapeMaquinaUISkia { Veiculos = [Campo.Veiculo("A", 100, 0), Campo.Veiculo("B", 0, 100)], Bandeiras = P(0, 0) };
        mapa.Bandeiras = P(60, 60);
        mapa.Bandeiras = null;
        var janela = Mostrar(mapa);
        Assert.Equal(1, mapa.MapaComponentMaquina.ImageIndexDictionary["Bandeira"]);
        // The pennant sits up and right of the flag's foot.
        Vector2 Flamula(Position2D p) => Tela(mapa, p) + new Vector2(3.7f, -12.8f);
        (int, int, int) bandeira = (220, 30, 30);
        var px = Quadro(janela);
        Cor(bandeira, px(Flamula(P(0, 0))));
        Cor(bandeira, px(Flamula(P(60, 60))));

        // HideShowBandera(false) hides only the latest flag: (60,60) goes blank while (0,0) stays.
        mapa.HideShowBandera(false);
        px = Quadro(janela);
        Cor(bandeira, px(Flamula(P(0, 0))));
        Cor(Fundo, px(Flamula(P(60, 60))));

        // HideShowAllImages(false) hides every image. Turning it back on brings back even the flag
        // that HideShowBandera hid.
        mapa.HideShowAllImages(false);
        Cor(Fundo, Quadro(janela)(Flamula(P(0, 0))));
        mapa.HideShowAllImages(true);
        Cor(bandeira, Quadro(janela)(Flamula(P(60, 60))));
    }

    [AvaloniaFact]
    public void ShapeLayers_AreColouredByLegendAndColumn_FollowTheirItems_AndAReplacedCollectionIsLetGo()
    {
        // Coluna2 selects the second value: the point at (0,0) has 5 there and is red, the point
        // at (100,100) has 20 and is blue.
        var pontos = new InformacaoShapePonto(Legenda) { Coluna = ColunaSelecionada.Coluna2 };
        pontos.Pontos.Add(new ShapePonto(P(0, 0)) { Coluna1 = 20, Coluna2 = 5 });
        pontos.Pontos.Add(new ShapePonto(P(100, 100)) { Coluna2 = 20 });
        var linhas = new InformacaoShapeLinha(Legenda);
        // Value 20 in Coluna1 draws the line blue, which is checked at its midpoint (50,50).
        linhas.Linhas.Add(new ShapeLinha(new(P(100, 0), P(0, 100))) { Coluna1 = 20 });
        var mapa = new MapaShapeMaquinaUISkia { ColecaoDeInformacaoShapePonto = [pontos], ColecaoDeInformacaoShapeLinha = [linhas] };
        var janela = Mostrar(mapa);
        var px = Quadro(janela);
        Cor(Vermelho, px(Tela(mapa, P(0, 0))));
        Cor(Azul, px(Tela(mapa, P(100, 100))));
        Cor(Azul, px(Tela(mapa, P(50, 50))));

        // Switching to Coluna1 recolours (0,0) by its value 20, to blue. The new point has no
        // values set and draws red.
        pontos.Coluna = ColunaSelecionada.Coluna1;
        // Hiding the line blanks (75,25), which lies on it since 75 + 25 = 100.
        linhas.Visivel = false;
        pontos.Pontos.Add(new ShapePonto(P(50, 0)));
        px = Quadro(janela);
        Cor(Azul, px(Tela(mapa, P(0, 0))));
        Cor(Vermelho, px(Tela(mapa, P(50, 0))));
        Cor(Fundo, px(Tela(mapa, P(75, 25))));

        // The old layer's items no longer reach the map once the collection is replaced.
        var outros = new InformacaoShapePonto(Legenda);
        outros.Pontos.Add(new ShapePonto(P(0, 0)));
        mapa.ColecaoDeInformacaoShapePonto = [outros];
        // Changes to the replaced collection must not reach the remaining single layer, which
        // keeps one item and stays visible.
        pontos.Pontos.Add(new ShapePonto(P(100, 0)));
        pontos.Visivel = false;
        var camada = Assert.Single(mapa.MapaComponentMaquina.LayerPrimitiveKdTree.LayerPontosKdTreeShapePontos);
        Assert.Single(camada.Items);
        Assert.True(camada.Visivel);
    }

    [AvaloniaFact]
    public void MutableShapeLayers_UseTheChosenColumn_AndKeepTheLayerWhenOneItemIsRemovedOrReplaced()
    {
        // Coluna5 picks the fifth value: the first square reads 5 (red half tone), the second 20
        // (blue half tone).
        var poligonos = new InformacaoShapePoligono(Legenda) { Coluna = ColunaSelecionada.Coluna5 };
        poligonos.Poligonos.Add(new ShapePoligono(Quadrado(0, 0, 40)) { Coluna1 = 20, Coluna5 = 5 });
        poligonos.Poligonos.Add(new ShapePoligono(Quadrado(60, 60, 40)) { Coluna5 = 20 });
        var pontos = new InformacaoShapePonto(Legenda);
        pontos.Pontos.Add(new ShapePonto(P(100, 0)) { Coluna1 = 20 });
        pontos.Pontos.Add(new ShapePonto(P(0, 100)));
        var linhas = new InformacaoShapeLinha(Legenda) { Linhas = { new ShapeLinha(L((0, 80), (0, 90))), new ShapeLinha(L((10, 80), (10, 90))) } };
        var mapa = new MapaShapeMaquinaUISkia { ColecaoDeInformacaoShapePoligonoMutable = [poligonos], ColecaoDeInformacaoShapePontoMutable = [pontos], ColecaoDeInformacaoShapeLinhaMutable = [linhas] };
        var janela = Mostrar(mapa);
        var px = Quadro(janela);
        Cor(VermelhoMeio, px(Tela(mapa, P(20, 20))));
        Cor(AzulMeio, px(Tela(mapa, P(80, 80))));

        // Replacing the second polygon and then removing the first leaves one polygon, whose first
        // item is (60,0).
        poligonos.Poligonos[1] = new ShapePoligono(Quadrado(60, 0, 40)) { Coluna5 = 20 };
        poligonos.Poligonos.RemoveAt(0);
        // Removing the (0,100) point and adding (50,100) keeps item order, so the layer holds
        // (100,0) then (50,100).
        pontos.Pontos.RemoveAt(1);
        pontos.Pontos.Add(new ShapePonto(P(50, 100)));
        linhas.Linhas.RemoveAt(0);
        var camadas = mapa.MapaComponentMaquina.LayerPrimitiveKdTree;
        Assert.Single(Assert.Single(camadas.LayerPolylineMutable).Items);
        Assert.Equal(P(60, 0), Assert.Single(Assert.Single(camadas.LayerPolygonoMutable).Items)[0]);
        Assert.Equal([P(100, 0), P(50, 100)], Assert.Single(camadas.LayerPontosMutable).Items);
        px = Quadro(janela);
        // The moved square has value 20 and is half-tone blue. (100,0) has Coluna1 20 and is blue;
        // (50,100) has no values and is red.
        Cor(AzulMeio, px(Tela(mapa, P(80, 20))));
        Cor(Azul, px(Tela(mapa, P(100, 0))));
        Cor(Vermelho, px(Tela(mapa, P(50, 100))));
    }

    [AvaloniaFact]
    public void MutableShapeLayers_AfterAnOuterReplaceRemoveAtOrInsert_EachItemDrivesOnlyItsOwnLayer()
    {
        // Each item holds one point at (0, leste), so layers are told apart by what they contain.
        InformacaoShapePonto Item(double leste)
        {
            var item = new InformacaoShapePonto(Legenda);
            item.Pontos.Add(new ShapePonto(P(0, leste)));
            return item;
        }
        InformacaoShapePonto a = Item(0), b = Item(20), c = Item(40), d = Item(60);
        var itens = new ObservableCollection<InformacaoShapePonto> { a, b };
        var mapa = new MapaShapeMaquinaUISkia { ColecaoDeInformacaoShapePontoMutable = itens };
        Mostrar(mapa);

        // The list goes [a,b], then [c,b] after the replace and [b] after RemoveAt(0); the Insert
        // gives [d,b]. Changes to a and c after they leave must not show.
        itens[0] = c;
        a.Visivel = false;
        a.Pontos.RemoveAt(0);
        itens.RemoveAt(0);
        b.Pontos.RemoveAt(0);
        b.Pontos.Add(new ShapePonto(P(50, 20)));
        itens.Insert(0, d);
        d.Visivel = false;
        var camadas = mapa.MapaComponentMaquina.LayerPrimitiveKdTree.LayerPontosMutable;
        // Layer 0 is d's (hidden, holding (0,60)); layer 1 is b's (visible, holding only (50,20)).
        Assert.Equal([false, true], camadas.Select(l => l.Visivel));
        Assert.Equal([P(0, 60)], camadas[0].Items);
        Assert.Equal([P(50, 20)], camadas[1].Items);

        // After an outer Move each item still drives its own layer.
        itens.Move(0, 1);
        // After the Move the list is [b,d], so b's Add lands in layer 0 next to its earlier point.
        b.Pontos.Add(new ShapePonto(P(50, 40)));
        Assert.Equal([P(50, 20), P(50, 40)], camadas[0].Items);
        Assert.Equal([P(0, 60)], camadas[1].Items);
    }

    [AvaloniaFact]
    public void MutableShapeItems_OffTheMap_ChangeNothing_AndOnesThatComeBackAreFollowedOnce()
    {
        InformacaoShapePonto Item() => new(Legenda) { Pontos = { new ShapePonto(P(0, 0)), new ShapePonto(P(0, 50)) } };
        // Builds and shows a new map from the given items and returns the control's own
        // collection, which the test then changes.
        ObservableCollection<InformacaoShapePonto> Map(out MapaShapeMaquinaUISkia mapa, params InformacaoShapePonto[] items)
        {
            Mostrar(mapa = new MapaShapeMaquinaUISkia { ColecaoDeInformacaoShapePontoMutable = [.. items] });
            return mapa.ColecaoDeInformacaoShapePontoMutable;
        }
        // One inner Add puts one more point in the item's layer.
        void FollowedOnce(MapaShapeMaquinaUISkia mapa, InformacaoShapePonto item)
        {
            item.Pontos.Add(new ShapePonto(P(50, 50)));
            // Three is the two starting points plus this one added once; a doubled subscription
            // would give four.
            Assert.Equal(3, mapa.MapaComponentMaquina.LayerPrimitiveKdTree.LayerPontosMutable[mapa.ColecaoDeInformacaoShapePontoMutable.IndexOf(item)].Items.Count);
        }
        InformacaoShapePonto a = Item(), b = Item();

        // An item no longer on the map: an inner RemoveAt changes nothing.
        Map(out _, a, b).Clear();
        a.Pontos.RemoveAt(0);
        // On a new map, Insert gives [x,a,b] and RemoveAt(2) drops b. b's later RemoveAt must
        // leave each remaining layer with its two points.
        var items = Map(out var mapa, a = Item(), b = Item());
        items.Insert(0, Item());
        items.RemoveAt(2);
        b.Pontos.RemoveAt(0);
        Assert.All(mapa.MapaComponentMaquina.LayerPrimitiveKdTree.LayerPontosMutable, layer => Assert.Equal(2, layer.Items.Count));

        // An item back on the map is followed once.
        items = Map(out mapa, a = Item());
        items.Clear();
        items.Add(a);
        FollowedOnce(mapa, a);
        // The whole collection is replaced by a list holding an item that is already shown.
        Map(out mapa, a = Item()).Insert(0, Item());
        mapa.ColecaoDeInformacaoShapePontoMutable = [a];
        FollowedOnce(mapa, a);
        // Remove and then Add of an item that an Insert had shifted.
        items = Map(out mapa, a = Item());
        items.Insert(0, Item());
        items.Remove(a);
        items.Add(a);
        FollowedOnce(mapa, a);
    }

    [AvaloniaFact]
    public void ManobraInfo_DrawsTheManoeuvreMarkerInItsPaint()
    {
        var mapa = new MapaShapeMaquinaUISkia { Bandeiras = P(0, 0), ManobraInfo = new ManobraInfo { Size = 28, Position = P(50, 50), Paint = new Paint(4, new Color(0, 160, 0, 255)) } };
        mapa.Bandeiras = P(100, 100);
        // The marker is checked in its Paint's green at its Position.
        Cor((0, 160, 0), Quadro(Mostrar(mapa))(Tela(mapa, P(50, 50))));
    }

    [AvaloniaFact]
    public void Click_SendsTheHitGeometrysValuesToValoresGeometriaClickada_AndShowsTheBalloon()
    {
        var pontos = new InformacaoShapePonto(Legenda);
        pontos.Pontos.Add(new ShapePonto(P(0, 0)) { Coluna1 = 1, Coluna2 = 2, Coluna3 = 3, Coluna4 = 4, Coluna5 = 5 });
        pontos.Pontos.Add(new ShapePonto(P(100, 100)));
        // SetMostrarGloboClickado turns on the balloon drawn after a hit.
        var mapa = new MapaShapeMaquinaUISkia { SetMostrarGloboClickado = true, ColecaoDeInformacaoShapePonto = [pontos] };
        var janela = Mostrar(mapa);
        Quadro(janela);
        var ponto = Tela(mapa, P(0, 0));
        // Before any click the values hold three zeros.
        Assert.Equal([0f, 0f, 0f], mapa.ValoresGeometriaClickada);

        // Clicks 2 px to the right of the point. The hit point's five column values are copied in,
        // in order.
        janela.MouseDown(new Point(ponto.X + 2, ponto.Y), MouseButton.Left);
        Assert.Equal([1f, 2f, 3f, 4f, 5f], mapa.ValoresGeometriaClickada);
        // The balloon's fill is sampled 19 px above the point.
        Cor((255, 230, 120), Quadro(janela)(ponto + new Vector2(0, -19)));
    }

    [AvaloniaFact]
    public void PropertiesFoundByName_ReachTheirHandlers()
    {
        var a = Campo.Veiculo("A", 0, 0);
        var mapa = new MapaShapeMaquinaUISkia();
        Mostrar(mapa);
        // Looks properties up in Avalonia's registry by their CLR name, as a binding by name
        // would.
        AvaloniaProperty Propriedade(string nome) => AvaloniaPropertyRegistry.Instance.FindRegistered(mapa, nome)!;
        // SetValue through a found property must run the same handlers as the property setters do.
        mapa.SetValue(Propriedade(nameof(mapa.Veiculos)), new ObservableCollection<DispositivoTrabalhando> { a });
        mapa.SetValue(Propriedade(nameof(mapa.SelectedVehicle)), a);
        Assert.True(mapa.NavigationMode);
        mapa.SetValue(Propriedade(nameof(mapa.ForceVistaAerea)), 1);
        Assert.False(mapa.NavigationMode);
        // The name is registered only once for the control.
        Assert.Single(AvaloniaPropertyRegistry.Instance.GetRegistered(mapa), p => p.Name == nameof(mapa.Veiculos));
    }
}
