using System.Collections;
using Solribex.Apresentacao.Graficos.Legendas;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Maquina.Cadastro.Mapas.MapaShape;

/// <summary>
/// One drawn layer: geometries with their values, coloured by the legend's paint of the value in
/// the selected column (a shape column 0-4, or a record collection's sensor). A layer built from a
/// record collection keeps that collection, so records added to it later find their layer.
/// </summary>
public sealed class Layer<G>(LegendWithPaint legenda, int coluna, bool visivel, IList? registros = null, bool porSecao = false)
{
    internal List<G> Items { get; } = [];
    internal List<float[]> Valores { get; } = [];
    internal LegendWithPaint Legenda { get; set; } = legenda;
    internal int Coluna { get; set; } = coluna;
    internal bool Visivel { get; set; } = visivel;
    internal IList? Registros { get; } = registros;
    /// <summary>Each polygon is split across its width into one section per value, each in its own colour.</summary>
    internal bool PorSecao { get; } = porSecao;

    internal void Add(G item, float[] valores)
    {
        Items.Add(item);
        Valores.Add(valores);
    }

    internal void Clear()
    {
        Items.Clear();
        Valores.Clear();
    }

    /// <summary>The paint of item i: a missing value counts as 0.</summary>
    internal Paint Paint(int i) => Legenda.GetPaint(Coluna >= 0 && Coluna < Valores[i].Length ? Valores[i][Coluna] : 0);
}

/// <summary>The layer families of the map, one list per family, in the order of the control's collections.</summary>
public sealed class LayerPrimitiveKdTree
{
    internal List<Layer<Position2D>> LayerPontosKdTreeApontamentoAlarme { get; } = [];
    internal List<Layer<Position2D>> LayerPontosKdTreeTelemetriaPontual { get; } = [];
    internal List<Layer<Position2D>> LayerPontosKdTreeApontamentoAlarmeResumido { get; } = [];
    internal List<Layer<Position2D>> LayerPontosKdTreeTelemetriaPontualResumida { get; } = [];
    internal List<Layer<GeoPolyLine2D>> LayerPolylineKdTreeTelemetriaIntermitente { get; } = [];
    internal List<Layer<GeoPolyLine2D>> LayerPolylineKdTreeTelemetriaIntermitenteResumida { get; } = [];
    internal List<Layer<GeoPolygon2D>> LayerPolygonoKdTreeTelemetriaContinua { get; } = [];
    public List<Layer<GeoPolygon2D>> LayerPolygonoKdTreeTelemetriaContinuaResumida { get; } = [];
    internal List<Layer<Position2D>> LayerPontosKdTreeShapePontos { get; } = [];
    internal List<Layer<GeoPolyLine2D>> LayerPolylineKdTreeShapeLinha { get; } = [];
    internal List<Layer<GeoPolygon2D>> LayerPolygonoKdTreeShapePolygon { get; } = [];
    internal List<Layer<Position2D>> LayerPontosMutable { get; } = [];
    internal List<Layer<GeoPolyLine2D>> LayerPolylineMutable { get; } = [];
    internal List<Layer<GeoPolygon2D>> LayerPolygonoMutable { get; } = [];

    /// <summary>The families in drawing order: polygons, then lines, then points.</summary>
    internal IEnumerable<List<Layer<GeoPolygon2D>>> Polygons =>
        [LayerPolygonoKdTreeTelemetriaContinua, LayerPolygonoKdTreeTelemetriaContinuaResumida, LayerPolygonoKdTreeShapePolygon, LayerPolygonoMutable];
    internal IEnumerable<List<Layer<GeoPolyLine2D>>> Lines =>
        [LayerPolylineKdTreeTelemetriaIntermitente, LayerPolylineKdTreeTelemetriaIntermitenteResumida, LayerPolylineKdTreeShapeLinha, LayerPolylineMutable];
    internal IEnumerable<List<Layer<Position2D>>> Points =>
        [LayerPontosKdTreeApontamentoAlarme, LayerPontosKdTreeTelemetriaPontual, LayerPontosKdTreeApontamentoAlarmeResumido,
         LayerPontosKdTreeTelemetriaPontualResumida, LayerPontosKdTreeShapePontos, LayerPontosMutable];
}
