/*
 * Tests for the map component: it holds point-telemetry layers keyed by collection identity,
 * shape-point layers, vehicles and their implements. Each test changes the map through its public
 * calls and then checks one of three things: layer record counts and index dictionaries, the
 * colours and positions drawn on a recording screen, or the hit-test result and click callback.
 * xUnit builds a new class instance per test, so each test starts from an empty map.
 */
using System.Collections.ObjectModel;
using System.Numerics;
using Solribex.Apresentacao.Graficos.Legendas;
using Solribex.Apresentacao.Graficos.MapaShape;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Dominio.Mensagens.ModuloSensoriamento.SensorStatus;
using Solribex.Drawing;
using Solribex.Drawing.Engine;
using Solribex.Drawing.Engine.SkiaSharp;
using Solribex.Drawing.Engine.SkiaSharp.Screens.SinglePrecision;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontual;
using Solribex.Maquina.Cadastro.Mapas.MapaShape;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontual.Dados;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Dimensions.Speed;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Xunit;

namespace Solribex.Mapas.Tests;

public class MapaComponentMaquinaTests
{
    // Values below 10 are red, from 10 on blue.
    private static readonly LegendWithPaint Legenda = new([10], [new Paint(4, new Color(255, 0, 0, 255)), new Paint(4, new Color(0, 0, 255, 255))]);
    /// <summary>
    /// These equal the two paint colours, so drawn colours can be compared straight against them.
    /// </summary>
    private static readonly ColorModel Vermelho = new(255, 0, 0, 255), Azul = new(0, 0, 255, 255);

    private readonly MapaComponentMaquina mapa = new(new SkiaSinglePrecisionScreenFactory(), new SkiaImageFactory());

    /// <summary>Records every primitive it is asked to draw.</summary>
    private sealed class Tela : IScreen
    {
        /// <summary>
        /// Each entry keeps the primitive kind, one position (the first vertex, the centre or the
        /// transform translation) and the fill or stroke colour, so tests can check where and in
        /// what colour something was drawn but not its shape.
        /// </summary>
        public List<(string Tipo, Vector2 Onde, ColorModel Cor)> Desenhos { get; } = [];
        public float Width => 200;
        public float Height => 200;
        public void FillPolygon(ReadOnlySpan<Vector2> points, ColorModel fill, ColorModel stroke, float strokeWidth) => Desenhos.Add(("poligono", points[0], fill));
        public void StrokePolyline(ReadOnlySpan<Vector2> points, ColorModel colour, float width) => Desenhos.Add(("linha", points[0], colour));
        public void FillCircle(Vector2 centre, float radius, ColorModel fill) => Desenhos.Add(("ponto", centre, fill));
        public void DrawGlyph(IImage glyph, Matrix3x2 transform, ColorModel fill) => Desenhos.Add(("glifo", transform.Translation, fill));
    }

    /// <summary>
    /// A fresh recorder per call means each result reflects only the map's state at that moment.
    /// </summary>
    private Tela Desenhar()
    {
        var tela = new Tela();
        mapa.Draw(tela);
        return tela;
    }

    /// <summary>
    /// One record per value, each holding that value alone, spaced 0.001 degrees apart from (-22,
    /// -47); Colecao(12, 3) gives 12 at (-22, -47) and 3 at (-21.999, -47).
    /// </summary>
    private static ColecaoTelemetriaPontual Colecao(params float[] valores)
    {
        var colecao = new ColecaoTelemetriaPontual(Legenda);
        for (int i = 0; i < valores.Length; i++)
            colecao.Telemetrias.Add(new TelemetriaPontual(new Position2D(-22 + i * 0.001, -47), [valores[i]]));
        return colecao;
    }

    /// <summary>
    /// Entry i holds [i, 20], so column 0 carries the index and column 1 carries 20; for
    /// Sensores(1) column 0 is 0 (red) and column 1 is 20 (blue).
    /// </summary>
    private static Collection<Sensors> Sensores(int n) => new([.. Enumerable.Range(0, n).Select(i => new Sensors([i, 20]))]);

    [Fact]
    public void CriarOuReemplazar_ReplacesTheSlotOfAKnownIdentityOrAppends()
    {
        ColecaoTelemetriaPontual a = Colecao(1), b = Colecao(1, 2);
        mapa.CriarOuReemplazarTelemetriaPontoal(a);
        mapa.CriarOuReemplazarTelemetriaPontoal(b);
        // a now has two records; registering it again must reuse slot 0 rather than append a third
        // layer, giving counts [2, 2].
        a.Telemetrias.Add(new TelemetriaPontual(new Position2D(-22, -47.001), [3]));
        mapa.CriarOuReemplazarTelemetriaPontoal(a);
        var camadas = mapa.LayerPrimitiveKdTree.LayerPontosKdTreeTelemetriaPontual;
        Assert.Equal([2, 2], camadas.Select(l => l.Items.Count));
        Assert.Equal(new Dictionary<Guid, int> { [a.Identidade] = 0, [b.Identidade] = 1 }, mapa.IndexTelemetriaPontualDictionary);

        // Shape layers: -1 appends, an existing index is replaced, an index past the end appends.
        Collection<Position2D> Pontos(int n) => new([.. Enumerable.Range(0, n).Select(i => new Position2D(-22, -47 + i * 0.001))]);
        mapa.CriarOuReemplazarLayerShapePontosKdTree(Pontos(1), Sensores(1), Legenda, 0, -1, true);
        mapa.CriarOuReemplazarLayerShapePontosKdTree(Pontos(2), Sensores(2), Legenda, 0, -1, true);
        mapa.CriarOuReemplazarLayerShapePontosKdTree(Pontos(3), Sensores(3), Legenda, 0, 0, true);
        mapa.CriarOuReemplazarLayerShapePontosKdTree(Pontos(4), Sensores(4), Legenda, 0, 5, true);
        // Trace: [1], then [1, 2], then index 0 replaced gives [3, 2], then index 5 appends,
        // giving [3, 2, 4].
        Assert.Equal([3, 2, 4], mapa.LayerPrimitiveKdTree.LayerPontosKdTreeShapePontos.Select(l => l.Items.Count));
    }

    [Fact]
    public void ClearSpecific_RenumbersTheDictionarySoLaterSlotsStayAddressable()
    {
        ColecaoTelemetriaPontual a = Colecao(1), b = Colecao(1), c = Colecao(1);
        foreach (var colecao in new[] { a, b, c })
            mapa.CriarOuReemplazarTelemetriaPontoal(colecao);

        mapa.ClearSpecificLayerPontosKdTreeTelemetriaPontual(1);

        // Removing slot 1 shifts c from 2 to 1, so a stale index would miss c's layer.
        Assert.Equal(new Dictionary<Guid, int> { [a.Identidade] = 0, [c.Identidade] = 1 }, mapa.IndexTelemetriaPontualDictionary);
        mapa.ShowHideSpecificLayerTelemetriaPontual(mapa.IndexTelemetriaPontualDictionary[c.Identidade], false);
        var camadas = mapa.LayerPrimitiveKdTree.LayerPontosKdTreeTelemetriaPontual;
        // The layer shares the collection's own record list rather than a copy.
        Assert.Same(c.Telemetrias, camadas[1].Registros);
        Assert.Equal([true, false], camadas.Select(l => l.Visivel));

        mapa.ClearAllLayerPontosKdTreeTelemetriaPontual();
        // The list captured above is asserted empty, so clearing must empty that same list
        // instance.
        Assert.Empty(camadas);
        Assert.Empty(mapa.IndexTelemetriaPontualDictionary);
    }

    [Fact]
    public void AddTo_PutsRecordsInTheLayerOfTheirDevicesCollection()
    {
        ColecaoTelemetriaPontual a = Colecao(1), b = Colecao();
        mapa.CriarOuReemplazarTelemetriaPontoal(a);
        mapa.CriarOuReemplazarTelemetriaPontoal(b);
        var novo = new TelemetriaPontual(new Position2D(-22, -47), [5]);
        b.Telemetrias.Add(novo);

        // The record is found in b's collection, so it lands in b's layer, which was empty.
        mapa.AddToTelemetriaPontoal([novo]);
        // This record belongs to no registered collection, so no layer grows and counts stay [1,
        // 1].
        mapa.AddToTelemetriaPontoal([new TelemetriaPontual(new Position2D(-22, -47), [5])]);

        Assert.Equal([1, 1], mapa.LayerPrimitiveKdTree.LayerPontosKdTreeTelemetriaPontual.Select(l => l.Items.Count));
    }

    [Fact]
    public void LegendSensorAndColumnChanges_Recolour()
    {
        var colecao = Colecao(5);
        mapa.CriarOuReemplazarTelemetriaPontoal(colecao);
        Assert.Equal(Vermelho, Desenhar().Desenhos.Single().Cor);

        // With the threshold lowered to 1, the value 5 now falls in the upper band.
        mapa.SetNewLegendaTelemetriaPontual(new LegendWithPaint([1], [Legenda.Paints[0], Legenda.Paints[1]]), 0);
        Assert.Equal(Azul, Desenhar().Desenhos.Single().Cor);

        // A sensor the records lack counts as 0.
        colecao.IdentidadeSensor = 3;
        // The records hold only index 0, so sensor 3 reads as 0, which is below the new threshold
        // of 1.
        mapa.SetNewSensorIndexTelemetriaPontual(colecao, 0);
        Assert.Equal(Vermelho, Desenhar().Desenhos.Single().Cor);

        // Shape columns: column 1 holds 20 (blue); a column outside 0-4 falls back to column 0 (value 0, red).
        mapa.ClearAllLayerPontosKdTreeTelemetriaPontual();
        mapa.CriarOuReemplazarLayerPontosMutable(new([new Position2D(-22, -47)]), Sensores(1), Legenda, 0, -1, true);
        mapa.SetColunaInformacaoShapePontoMutable(0, 1);
        Assert.Equal(Azul, Desenhar().Desenhos.Single().Cor);
        mapa.SetColunaInformacaoShapePontoMutable(0, 7);
        Assert.Equal(Vermelho, Desenhar().Desenhos.Single().Cor);
    }

    [Fact]
    public void HiddenLayer_IsNeitherDrawnNorHit()
    {
        mapa.CriarOuReemplazarTelemetriaPontoal(Colecao(12));
        // The screen position is captured while visible so the hit can aim exactly at it after
        // hiding.
        var ponto = Desenhar().Desenhos.Single().Onde;
        float[]? valores = null;
        mapa.SetValoresGeometriaClickada += v => valores = v;

        mapa.ShowHideSpecificLayerTelemetriaPontual(0, false);

        Assert.Empty(Desenhar().Desenhos);
        Assert.False(mapa.HitTest(ponto.X, ponto.Y));
        // The click callback must not fire for a hidden point.
        Assert.Null(valores);
    }

    [Fact]
    public void HitOnAPoint_SendsItsValuesPaddedToThree_AndPutsTheBalloon()
    {
        mapa.CriarOuReemplazarTelemetriaPontoal(Colecao(12, 3));
        // The test relies on points being drawn in record order, so index 1 is the record holding
        // 3.
        var ponto = Desenhar().Desenhos[1].Onde;
        float[]? valores = null;
        mapa.SetValoresGeometriaClickada += v => valores = v;
        // With this on, the next draw is expected to include exactly one glyph.
        mapa.MostrarGloboClickado = true;

        // A 3-pixel offset still counts as a hit.
        Assert.True(mapa.HitTest(ponto.X + 3, ponto.Y));

        // The record holds only [3], and the callback receives it padded with zeros to length 3.
        Assert.Equal([3f, 0, 0], valores);
        // The balloon sits at the point's screen position, not at the offset click position.
        Assert.Equal(ponto, Desenhar().Desenhos.Single(d => d.Tipo == "glifo").Onde);
        Assert.False(mapa.HitTest(ponto.X + 50, ponto.Y + 50));
    }

    /// <summary>
    /// Heading and speed are zero; only the latitude differs between vehicles, at a fixed longitude
    /// of -47.
    /// </summary>
    private static DispositivoTrabalhando Veiculo(string nome, double lat) =>
        new(new IdentidadeDispositivo(nome), new StatusDispositivoTrabalhando(new StatusSensorPosicao(new Position2D(lat, -47), new ArcDegree(0), new KilometrePerHour(0))));

    [Fact]
    public void VehicleRemoval_ByIdentityRemovesTheKey_ByIndexLeavesIt_BothRenumber()
    {
        var veiculos = new[] { Veiculo("a", -22), Veiculo("b", -22.001), Veiculo("c", -22.002), Veiculo("d", -22.003) };
        for (int i = 0; i < veiculos.Length; i++)
        {
            mapa.AddVehicle(veiculos[i]);
            // The test fills the dictionary itself, entry i pointing at the i-th added vehicle.
            mapa.VehiclesIndexDictionary.Add(veiculos[i].Identidade, i);
        }

        // Removing by identity drops b's key and renumbers later entries: a 0, c 1, d 2.
        mapa.RemoveSpecificVehicle(veiculos[1].Identidade);
        // Removing by index 0 removes a's vehicle but keeps a's key at 0; c and d shift to 0 and
        // 1.
        mapa.RemoveSpecificVehicle(0);

        Assert.Equal(new Dictionary<IdentidadeDispositivo, int> { [veiculos[0].Identidade] = 0, [veiculos[2].Identidade] = 0, [veiculos[3].Identidade] = 1 },
            mapa.VehiclesIndexDictionary);
        var desenhados = Desenhar().Desenhos.Select(d => d.Onde).ToArray();
        // Only c and d remain drawn, in that order, at their projected positions.
        Assert.Equal([mapa.ToScreen(veiculos[2].Status.StatusSensorPosicao.Posicao), mapa.ToScreen(veiculos[3].Status.StatusSensorPosicao.Posicao)], desenhados);
    }

    [Fact]
    public void SectionStatus_PastTheImplementsLastCell_AddsCellsUpToIt()
    {
        mapa.AddVehicle(Veiculo("a", -22));
        mapa.SelectVehicle(0);
        // The implement starts with three sections, all off.
        mapa.CreateVehicleImplement(new Controlador(new IdentidadeDispositivoControlando("i"), [new(false), new(false), new(false)]));

        // Index 4 lies past the last cell, index 2, so cells 3 and 4 are added; only cell 4 is set
        // on.
        mapa.SetStatusFromSectionFromSelectedVehicle(0, 4, true);

        // The green (0, 180, 0) marks a cell that is on; the five cells are expected in section
        // order.
        var celulas = Desenhar().Desenhos.Where(d => d.Tipo == "poligono").Select(d => d.Cor == new ColorModel(0, 180, 0, 255));
        Assert.Equal([false, false, false, false, true], celulas);
    }
}
