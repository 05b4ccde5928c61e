/*
 * Keeps the map component's shape layers in step with the shape info items in the UI collections,
 * and rebuilds those layers from item data. The handler-factory methods build PropertyChanged
 * delegates and record each one in eventPropertyHandlerDictionary under a caller-supplied key.
 * When an item's Visivel, Legenda or Coluna changes, its delegate looks up the item's current
 * position in the matching collection and forwards the new value to MapaComponentMaquina under
 * that position. The CriarOuReemplazar methods turn an item's geometries and their five column
 * values into parallel collections, map the selected column to a zero-based index, and pass these
 * to the matching MapaComponentMaquina method along with the legend and visibility flag. A
 * collection position is used directly as the component's layer index, so the two orders must stay
 * aligned.
 */
using System.Collections.Generic;
using System.Linq;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Apresentacao.Graficos.MapaShape;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia;

public partial class MapaShapeMaquinaUISkia
{
    #region Shapes
    /// <summary>
    /// Builds the change handler for a shape line layer and stores it under key. As with the
    /// collection handlers, it finds its item's current slot when it fires; index is not used.
    /// </summary>
    private PropertyChangedEventHandler InformacaoShapeLinha_PropertyChanged(int index, string key)
    {
        PropertyChangedEventHandler handler = new((sender, args) =>
        {
            // The cast inside IndexOf throws InvalidCastException if the sender is not an
            // InformacaoShapeLinha. If the item is no longer in the collection, IndexOf yields -1,
            // and that value is passed on unchanged.
            if (sender is not null)
            {
                InformacaoShapeLinhaPropertyChanged(sender, args, ColecaoDeInformacaoShapeLinha.IndexOf((InformacaoShapeLinha)sender));
            }
        });
        // TryAdd returns false when the key is already present. The else branch then replaces the
        // stored delegate, so the dictionary holds only the newest handler for each key. Whatever
        // the old delegate was subscribed to is not touched here.
        if (eventPropertyHandlerDictionary.TryAdd(key, handler))
        {
            return handler;
        }
        else
        {
            // Remove followed by Add gives the same result as assigning through the indexer: one
            // entry for the key, holding the new handler.
            eventPropertyHandlerDictionary.Remove(key);
            eventPropertyHandlerDictionary.Add(key, handler);
            return handler;
        }
    }

    /// <summary>
    /// Only three property names trigger work, and each one calls a single MapaComponentMaquina
    /// method at the given layer index with the item's current value, not with anything carried in
    /// the event args.
    /// </summary>
    private void InformacaoShapeLinhaPropertyChanged(object sender, PropertyChangedEventArgs e, int index)
    {
        var informacao = (InformacaoShapeLinha)sender;
        switch (e.PropertyName)
        {
            case nameof(informacao.Visivel):
                MapaComponentMaquina.ShowHideSpecificLayerShapeLinha(index, informacao.Visivel);
                break;
            case nameof(informacao.Legenda):
                MapaComponentMaquina.SetNewLegendaInformacaoShapeLinha(index, informacao.Legenda);
                break;
            case nameof(informacao.Coluna):
                // Converts the enum's numeric value to a zero-based index by subtracting one, so a
                // member whose value is 2 sends 1. This differs from the CriarOuReemplazar
                // methods, which match member names and send 0 for anything other than Coluna2 to
                // Coluna5.
                MapaComponentMaquina.SetColunaInformacaoShapeLinha(index, (int)informacao.Coluna - 1);
                break;
            // Changes to any other property, including a null or empty PropertyName, leave the
            // layer untouched.
            default:
                break;
        }
    }
    /// <summary>
    /// Same pattern as the line-layer factory, but the position comes from
    /// ColecaoDeInformacaoShapePoligono and the events go to the polygon methods. The index
    /// argument is not read.
    /// </summary>
    private PropertyChangedEventHandler InformacaoShapePoligono_PropertyChanged(int index, string key)
    {
        PropertyChangedEventHandler handler = new((sender, args) =>
        {
            if (sender is not null)
            {
                InformacaoShapePoligonoPropertyChanged(sender, args, ColecaoDeInformacaoShapePoligono.IndexOf((InformacaoShapePoligono)sender));
            }
        });
        if (eventPropertyHandlerDictionary.TryAdd(key, handler))
        {
            return handler;
        }
        else
        {
            eventPropertyHandlerDictionary.Remove(key);
            eventPropertyHandlerDictionary.Add(key, handler);
            return handler;
        }
    }
    private void InformacaoShapePoligonoPropertyChanged(object sender, PropertyChangedEventArgs e, int index)
    {
        var informacao = (InformacaoShapePoligono)sender;
        switch (e.PropertyName)
        {
            case nameof(informacao.Visivel):
                MapaComponentMaquina.ShowHideSpecificLayerShapePolygon(index, informacao.Visivel);
                break;
            case nameof(informacao.Legenda):
                MapaComponentMaquina.SetNewLegendaInformacaoShapePolygono(index, informacao.Legenda);
                break;
            case nameof(informacao.Coluna):
                MapaComponentMaquina.SetColunaInformacaoShapePolygono(index, (int)informacao.Coluna - 1);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// The item type is InformacaoShapePonto, but the position comes from
    /// ColecaoDeInformacaoShapePontoMutable. The collection searched decides which layer index the
    /// change reaches.
    /// </summary>
    private PropertyChangedEventHandler InformacaoShapePontoMutable_PropertyChanged(int index, string key)
    {
        PropertyChangedEventHandler handler = new((sender, args) =>
        {
            if (sender is not null)
            {
                InformacaoShapePontoMutablePropertyChanged(sender, args, ColecaoDeInformacaoShapePontoMutable.IndexOf((InformacaoShapePonto)sender));
            }
        });
        if (eventPropertyHandlerDictionary.TryAdd(key, handler))
        {
            return handler;
        }
        else
        {
            eventPropertyHandlerDictionary.Remove(key);
            eventPropertyHandlerDictionary.Add(key, handler);
            return handler;
        }
    }
    private void InformacaoShapePontoMutablePropertyChanged(object sender, PropertyChangedEventArgs e, int index)
    {
        var informacao = (InformacaoShapePonto)sender;
        switch (e.PropertyName)
        {
            case nameof(informacao.Visivel):
                MapaComponentMaquina.ShowHideSpecificLayerPontualMutable(index, informacao.Visivel);
                break;
            case nameof(informacao.Legenda):
                MapaComponentMaquina.SetNewLegendaInformacaoShapePontoMutable(index, informacao.Legenda);
                break;
            case nameof(informacao.Coluna):
                MapaComponentMaquina.SetColunaInformacaoShapePontoMutable(index, (int)informacao.Coluna - 1);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Uses the same InformacaoShapeLinha type as the non-mutable line handler. Only the collection
    /// searched, ColecaoDeInformacaoShapeLinhaMutable, and the component methods called differ.
    /// </summary>
    private PropertyChangedEventHandler InformacaoShapeLinhaMutable_PropertyChanged(int index, string key)
    {
        PropertyChangedEventHandler handler = new((sender, args) =>
        {
            if (sender is not null)
            {
                InformacaoShapeLinhaMutablePropertyChanged(sender, args, ColecaoDeInformacaoShapeLinhaMutable.IndexOf((InformacaoShapeLinha)sender));
            }
        });
        if (eventPropertyHandlerDictionary.TryAdd(key, handler))
        {
            return handler;
        }
        else
        {
            eventPropertyHandlerDictionary.Remove(key);
            eventPropertyHandlerDictionary.Add(key, handler);
            return handler;
        }
    }

    private void InformacaoShapeLinhaMutablePropertyChanged(object sender, PropertyChangedEventArgs e, int index)
    {
        var informacao = (InformacaoShapeLinha)sender;
        switch (e.PropertyName)
        {
            case nameof(informacao.Visivel):
                MapaComponentMaquina.ShowHideSpecificLayerPolylineMutable(index, informacao.Visivel);
                break;
            case nameof(informacao.Legenda):
                MapaComponentMaquina.SetNewLegendaInformacaoShapeLinhaMutable(index, informacao.Legenda);
                break;
            case nameof(informacao.Coluna):
                MapaComponentMaquina.SetColunaInformacaoShapeLinhaMutable(index, (int)informacao.Coluna - 1);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Polygon counterpart of the mutable line factory. It searches
    /// ColecaoDeInformacaoShapePoligonoMutable, and the key-replacement rule is the same.
    /// </summary>
    private PropertyChangedEventHandler InformacaoShapePoligonoMutable_PropertyChanged(int index, string key)
    {
        PropertyChangedEventHandler handler = new((sender, args) =>
        {
            if (sender is not null)
            {
                InformacaoShapePoligonoMutablePropertyChanged(sender, args, ColecaoDeInformacaoShapePoligonoMutable.IndexOf((InformacaoShapePoligono)sender));
            }
        });
        if (eventPropertyHandlerDictionary.TryAdd(key, handler))
        {
            return handler;
        }
        else
        {
            eventPropertyHandlerDictionary.Remove(key);
            eventPropertyHandlerDictionary.Add(key, handler);
            return handler;
        }
    }
    private void InformacaoShapePoligonoMutablePropertyChanged(object sender, PropertyChangedEventArgs e, int index)
    {
        var informacao = (InformacaoShapePoligono)sender;
        switch (e.PropertyName)
        {
            case nameof(informacao.Visivel):
                MapaComponentMaquina.ShowHideSpecificLayerPolygonoMutable(index, informacao.Visivel);
                break;
            case nameof(informacao.Legenda):
                MapaComponentMaquina.SetNewLegendaInformacaoShapePolygonoMutable(index, informacao.Legenda);
                break;
            case nameof(informacao.Coluna):
                MapaComponentMaquina.SetColunaInformacaoShapePolygonoMutable(index, (int)informacao.Coluna - 1);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Builds or replaces a KdTree point layer from one InformacaoShapePonto. Both sequences come
    /// from the same Pontos list, so the i-th position pairs with the i-th Sensors entry.
    /// </summary>
    private void CriarOuReemplazarLayerShapePontosKdTree(InformacaoShapePonto informacaoShapePonto, int existingIndex = -1)
    {
        IEnumerable<Position2D> pontosData = informacaoShapePonto.Pontos.Select(x => x.Ponto);
        // Each Sensors receives the five column values in fixed order, Coluna1 through Coluna5, so
        // a zero-based column index picks one of them.
        IEnumerable<Sensors> sensorsData = informacaoShapePonto.Pontos.Select(x => new Sensors(new[] { x.Coluna1, x.Coluna2, x.Coluna3, x.Coluna4, x.Coluna5 }));
        // Maps the selected column to a zero-based index by name. Coluna3 gives 2, and Coluna1 or
        // any other value falls to the default 0.
        int colunaIndex = informacaoShapePonto.Coluna switch
        {
            ColunaSelecionada.Coluna2 => 1,
            ColunaSelecionada.Coluna3 => 2,
            ColunaSelecionada.Coluna4 => 3,
            ColunaSelecionada.Coluna5 => 4,
            _ => 0
        };
        // ToArray runs the lazy Select queries once, here, so later changes to Pontos do not reach
        // the collections passed in. existingIndex is forwarded as given, and it is -1 when the
        // caller leaves it out.
        MapaComponentMaquina.CriarOuReemplazarLayerShapePontosKdTree(
            new Collection<Position2D>(pontosData.ToArray()),
            new Collection<Sensors>(sensorsData.ToArray()),
            informacaoShapePonto.Legenda,
            colunaIndex,
            existingIndex,
            informacaoShapePonto.Visivel);
    }

    /// <summary>
    /// Polyline counterpart of the point method. It pairs each GeoPolyLine2D from Linhas with a
    /// Sensors built from the same entry's five columns.
    /// </summary>
    private void CriarOuReemplazarLayerShapePolyLineKdTree(InformacaoShapeLinha informacaoShapeLinha, int existingIndex = -1)
    {
        IEnumerable<GeoPolyLine2D> linhasData = informacaoShapeLinha.Linhas.Select(x => x.Linha);
        IEnumerable<Sensors> sensorsData = informacaoShapeLinha.Linhas.Select(x => new Sensors(new[] { x.Coluna1, x.Coluna2, x.Coluna3, x.Coluna4, x.Coluna5 }));
        // Same name-based mapping as the point method: Coluna5 gives 4, and anything not listed
        // gives 0.
        int colunaIndex = informacaoShapeLinha.Coluna switch
        {
            ColunaSelecionada.Coluna2 => 1,
            ColunaSelecionada.Coluna3 => 2,
            ColunaSelecionada.Coluna4 => 3,
            ColunaSelecionada.Coluna5 => 4,
            _ => 0
        };

        // Both arrays come from one pass each over Linhas, so their lengths match as long as
        // Linhas does not change between the two ToArray calls.
        MapaComponentMaquina.CriarOuReemplazarLayerShapePolyLineKdTree(
            new Collection<GeoPolyLine2D>(linhasData.ToArray()),
            new Collection<Sensors>(sensorsData.ToArray()),
            informacaoShapeLinha.Legenda,
            colunaIndex,
            existingIndex,
            informacaoShapeLinha.Visivel);
    }

    /// <summary>
    /// Polygon counterpart. Each GeoPolygon2D from Poligonos is paired by position with its
    /// Sensors, and the same column mapping applies.
    /// </summary>
    private void CriarOuReemplazarLayerShapePolygonosKdTree(InformacaoShapePoligono informacaoShapePoligono, int existingIndex = -1)
    {
        IEnumerable<GeoPolygon2D> poligonosData = informacaoShapePoligono.Poligonos.Select(x => x.Poligono);
        IEnumerable<Sensors> sensorsData = informacaoShapePoligono.Poligonos.Select(x => new Sensors(new[] { x.Coluna1, x.Coluna2, x.Coluna3, x.Coluna4, x.Coluna5 }));
        int colunaIndex = informacaoShapePoligono.Coluna switch
        {
            ColunaSelecionada.Coluna2 => 1,
            ColunaSelecionada.Coluna3 => 2,
            ColunaSelecionada.Coluna4 => 3,
            ColunaSelecionada.Coluna5 => 4,
            _ => 0
        };

        // Forwards the legend and visibility so that a rebuilt layer starts in the item's current
        // state rather than the component's defaults.
        MapaComponentMaquina.CriarOuReemplazarLayerShapePolygonosKdTree(
            new Collection<GeoPolygon2D>(poligonosData.ToArray()),
            new Collection<Sensors>(sensorsData.ToArray()),
            informacaoShapePoligono.Legenda,
            colunaIndex,
            existingIndex,
            informacaoShapePoligono.Visivel);
    }

    /// <summary>
    /// Builds the same inputs as the KdTree point method but sends them to the mutable point layer
    /// method. The item's data is identical; only the target layer set differs.
    /// </summary>
    private void CriarOuReemplazarLayerPontosMutable(InformacaoShapePonto informacaoShapePonto, int existingIndex = -1)
    {
        IEnumerable<Position2D> pontosData = informacaoShapePonto.Pontos.Select(x => x.Ponto);
        IEnumerable<Sensors> sensorsData = informacaoShapePonto.Pontos.Select(x => new Sensors(new[] { x.Coluna1, x.Coluna2, x.Coluna3, x.Coluna4, x.Coluna5 }));
        int colunaIndex = informacaoShapePonto.Coluna switch
        {
            ColunaSelecionada.Coluna2 => 1,
            ColunaSelecionada.Coluna3 => 2,
            ColunaSelecionada.Coluna4 => 3,
            ColunaSelecionada.Coluna5 => 4,
            _ => 0
        };
        // existingIndex defaults to -1 here too. Callers that replace a layer must pass the
        // position that matches ColecaoDeInformacaoShapePontoMutable, because property-change
        // events address layers by that position.
        MapaComponentMaquina.CriarOuReemplazarLayerPontosMutable(
            new Collection<Position2D>(pontosData.ToArray()),
            new Collection<Sensors>(sensorsData.ToArray()),
            informacaoShapePonto.Legenda,
            colunaIndex,
            existingIndex,
            informacaoShapePonto.Visivel);
    }

    /// <summary>
    /// Mutable polyline counterpart. Its inputs match those of the KdTree polyline method, and only
    /// the component call differs.
    /// </summary>
    private void CriarOuReemplazarLayerPolyLineMutable(InformacaoShapeLinha informacaoShapeLinha, int existingIndex = -1)
    {
        IEnumerable<GeoPolyLine2D> linhasData = informacaoShapeLinha.Linhas.Select(x => x.Linha);
        IEnumerable<Sensors> sensorsData = informacaoShapeLinha.Linhas.Select(x => new Sensors(new[] { x.Coluna1, x.Coluna2, x.Coluna3, x.Coluna4, x.Coluna5 }));
        int colunaIndex = informacaoShapeLinha.Coluna switch
        {
            ColunaSelecionada.Coluna2 => 1,
            ColunaSelecionada.Coluna3 => 2,
            ColunaSelecionada.Coluna4 => 3,
            ColunaSelecionada.Coluna5 => 4,
            _ => 0
        };
        // Sends the same parallel collections, column index, legend, existingIndex and visibility
        // to the mutable polyline method. Layer positions must therefore match
        // ColecaoDeInformacaoShapeLinhaMutable.
        MapaComponentMaquina.CriarOuReemplazarLayerPolyLineMutable(
            new Collection<GeoPolyLine2D>(linhasData.ToArray()),
            new Collection<Sensors>(sensorsData.ToArray()),
            informacaoShapeLinha.Legenda,
            colunaIndex,
            existingIndex,
            informacaoShapeLinha.Visivel);
    }
    #endregion
}
