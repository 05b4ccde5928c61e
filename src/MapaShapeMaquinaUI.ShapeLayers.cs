/*
 * Partial map control that turns shape data into map layers and keeps those layers in step as the
 * data changes. Property-change handlers for point, line and polygon items forward visibility,
 * legend and selected column to MapaComponentMaquina by the item's position in its collection. The
 * line and polygon handlers are built by factories that also store them in
 * eventPropertyHandlerDictionary by key. The create-or-replace helpers flatten an item's
 * geometries and five sensor columns into parallel collections, then hand them with a zero-based
 * column index to either the KdTree or the mutable layer builders. Bandeiras_CollectionChanged
 * subscribes to each alarm-history collection and draws one flag per alarm.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Solribex.Apresentacao.Graficos.MapaShape;
using Solribex.Apresentacao.Graficos.Avalonia;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia;

public partial class MapaShapeMaquinaUI : MapaShapeUI
{
    #region Atualização Shapes Pontos

    /// <summary>
    /// Routes one property change of a point item to the map layer at index; properties other than
    /// Visivel, Legenda and Coluna are ignored. The cast assumes the sender is an
    /// InformacaoShapePonto and throws InvalidCastException otherwise.
    /// </summary>
    private void InformacaoShapePontoMutablePropertyChanged(object sender, PropertyChangedEventArgs e, int index)
    {
        var informacaoShapePonto = (InformacaoShapePonto)sender;
        switch (e.PropertyName)
        {
            case nameof(InformacaoShapePonto.Visivel):
                MapaComponentMaquina.ShowHideSpecificLayerPontualMutable(index, informacaoShapePonto.Visivel);
                break;
            case nameof(InformacaoShapePonto.Legenda):
                MapaComponentMaquina.SetNewLegendaInformacaoShapePontoMutable(index, informacaoShapePonto.Legenda);
                break;
            case nameof(InformacaoShapePonto.Coluna):
                // The map takes a zero-based column, so one is subtracted from the enum's
                // underlying value; for example, an underlying value of 3 sends column 2.
                MapaComponentMaquina.SetColunaInformacaoShapePontoMutable(index, (int)informacaoShapePonto.Coluna - 1);
                break;
        }
    }

    #endregion
    #region Atualização Shapes Linhas

    /// <summary>
    /// Wraps the handler in a closure that finds the item's current layer index each time it
    /// fires, so it keeps updating the item's own layer when layers are later reordered.
    /// </summary>
    private PropertyChangedEventHandler InformacaoShapeLinhaMutable_PropertyChanged(int index, string key)
    {
        var pch = new PropertyChangedEventHandler((sender, args) =>
        {
            if (sender != null) InformacaoShapeLinhaMutablePropertyChanged(sender, args, ColecaoDeInformacaoShapeLinhaMutable.IndexOf((InformacaoShapeLinha)sender));
        });
        // Adiciona a chave, se for sucesso, retorna o pch
        if (eventPropertyHandlerDictionary!.TryAdd(key, pch))
            return pch;

        // When the key already exists, the previous handler is dropped and the new one stored, so
        // the dictionary holds the handler made last for each key.
        eventPropertyHandlerDictionary.Remove(key);
        eventPropertyHandlerDictionary.Add(key, pch);
        return pch;
    }

    /// <summary>
    /// Same routing as for points, aimed at the polyline layer at index, with other property names
    /// ignored.
    /// </summary>
    private void InformacaoShapeLinhaMutablePropertyChanged(object sender, PropertyChangedEventArgs e, int index)
    {
        var informacaoShapeLinha = (InformacaoShapeLinha)sender;
        switch (e.PropertyName)
        {
            case nameof(InformacaoShapeLinha.Visivel):
                MapaComponentMaquina.ShowHideSpecificLayerPolylineMutable(index, informacaoShapeLinha.Visivel);
                break;
            case nameof(InformacaoShapeLinha.Legenda):
                MapaComponentMaquina.SetNewLegendaInformacaoShapeLinhaMutable(index, informacaoShapeLinha.Legenda);
                break;
            case nameof(InformacaoShapeLinha.Coluna):
                // Same zero-based conversion as for points: one less than the enum's underlying
                // value.
                MapaComponentMaquina.SetColunaInformacaoShapeLinhaMutable(index, (int)informacaoShapeLinha.Coluna - 1);
                break;
        }
    }

    #endregion
    #region Atualização Shapes Poligonos

    /// <summary>
    /// Same factory as for lines, for polygons: the closure looks up the polygon's current position
    /// in ColecaoDeInformacaoShapePoligonoMutable each time it fires, and the dictionary keeps the
    /// newest handler per key.
    /// </summary>
    private PropertyChangedEventHandler InformacaoShapePoligonoMutable_PropertyChanged(int index, string key)
    {
        var pch = new PropertyChangedEventHandler((sender, args) =>
        {
            if (sender != null) InformacaoShapePoligonoMutablePropertyChanged(sender, args, ColecaoDeInformacaoShapePoligonoMutable.IndexOf((InformacaoShapePoligono)sender));
        });
        // Adiciona a chave, se for sucesso, retorna o pch
        if (eventPropertyHandlerDictionary!.TryAdd(key, pch))
            return pch;

        eventPropertyHandlerDictionary.Remove(key);
        eventPropertyHandlerDictionary.Add(key, pch);
        return pch;
    }

    /// <summary>
    /// Same routing as for points and lines, aimed at the polygon layer at index.
    /// </summary>
    private void InformacaoShapePoligonoMutablePropertyChanged(object sender, PropertyChangedEventArgs e, int index)
    {
        var informacaoShapePoligono = (InformacaoShapePoligono)sender;
        switch (e.PropertyName)
        {
            case nameof(InformacaoShapePoligono.Visivel):
                MapaComponentMaquina.ShowHideSpecificLayerPolygonoMutable(index, informacaoShapePoligono.Visivel);
                break;
            case nameof(InformacaoShapePoligono.Legenda):
                MapaComponentMaquina.SetNewLegendaInformacaoShapePolygonoMutable(index, informacaoShapePoligono.Legenda);
                break;
            case nameof(InformacaoShapePoligono.Coluna):
                // One less than the enum's underlying value gives the zero-based column the map
                // expects.
                MapaComponentMaquina.SetColunaInformacaoShapePolygonoMutable(index, (int)informacaoShapePoligono.Coluna - 1);
                break;
        }
    }

    #endregion

    #region KdTree

    /// <summary>
    /// Builds the inputs for a KdTree point layer and asks the map component to create it or
    /// replace the one at existingIndex. existingIndex is forwarded unchanged and defaults to -1.
    /// </summary>
    private void CriarOuReemplazarLayerShapePontosKdTree(InformacaoShapePonto informacaoShapePonto, int existingIndex = -1)
    {
        var positions = informacaoShapePonto.Pontos.Select(x => x.Ponto);
        // Positions and sensors are projected from the same Pontos sequence in the same order, so
        // entry i of each describes the same point, with its five column values in order Coluna1
        // to Coluna5.
        var sensors = informacaoShapePonto.Pontos.Select(x => new Sensors(new[] { x.Coluna1, x.Coluna2, x.Coluna3, x.Coluna4, x.Coluna5 }));
        // Maps the selected column to a zero-based index: Coluna4 gives 3, and Coluna1 or any
        // value not listed gives 0.
        var idxColuna = informacaoShapePonto.Coluna switch
        {
            ColunaSelecionada.Coluna2 => 1,
            ColunaSelecionada.Coluna3 => 2,
            ColunaSelecionada.Coluna4 => 3,
            ColunaSelecionada.Coluna5 => 4,
            _ => 0
        };

        // ToArray runs both lazy projections here, so Pontos is enumerated once per projection at
        // this call.
        this.MapaComponentMaquina.CriarOuReemplazarLayerShapePontosKdTree(new Collection<Position2D>(positions.ToArray()),
            new Collection<Sensors>(sensors.ToArray()),
            informacaoShapePonto.Legenda, idxColuna, existingIndex, informacaoShapePonto.Visivel);
    }

    /// <summary>
    /// Same preparation as for points, using each line's GeoPolyLine2D and its five column values,
    /// for the KdTree polyline builder.
    /// </summary>
    private void CriarOuReemplazarLayerShapePolyLineKdTree(InformacaoShapeLinha informacaoShapeLinha, int existingIndex = -1)
    {
        var polylines = informacaoShapeLinha.Linhas.Select(x => x.Linha);
        var sensors = informacaoShapeLinha.Linhas.Select(x => new Sensors(new[] { x.Coluna1, x.Coluna2, x.Coluna3, x.Coluna4, x.Coluna5 }));
        var idxColuna = informacaoShapeLinha.Coluna switch
        {
            ColunaSelecionada.Coluna2 => 1,
            ColunaSelecionada.Coluna3 => 2,
            ColunaSelecionada.Coluna4 => 3,
            ColunaSelecionada.Coluna5 => 4,
            _ => 0
        };

        this.MapaComponentMaquina.CriarOuReemplazarLayerShapePolyLineKdTree(new Collection<GeoPolyLine2D>(polylines.ToArray()),
            new Collection<Sensors>(sensors.ToArray()), informacaoShapeLinha.Legenda, idxColuna, existingIndex, informacaoShapeLinha.Visivel);
    }

    /// <summary>
    /// Same preparation for polygons, pairing each GeoPolygon2D with its five column values by
    /// position, for the KdTree polygon builder.
    /// </summary>
    private void CriarOuReemplazarLayerShapePolygonosKdTree(InformacaoShapePoligono informacaoShapePoligono, int existingIndex = -1)
    {
        var polygons = informacaoShapePoligono.Poligonos.Select(x => x.Poligono);
        var sensors = informacaoShapePoligono.Poligonos.Select(x => new Sensors(new[] { x.Coluna1, x.Coluna2, x.Coluna3, x.Coluna4, x.Coluna5 }));
        var idxColuna = informacaoShapePoligono.Coluna switch
        {
            ColunaSelecionada.Coluna2 => 1,
            ColunaSelecionada.Coluna3 => 2,
            ColunaSelecionada.Coluna4 => 3,
            ColunaSelecionada.Coluna5 => 4,
            _ => 0
        };

        this.MapaComponentMaquina.CriarOuReemplazarLayerShapePolygonosKdTree(new Collection<GeoPolygon2D>(polygons.ToArray()),
            new Collection<Sensors>(sensors.ToArray()), informacaoShapePoligono.Legenda, idxColuna, existingIndex, informacaoShapePoligono.Visivel);
    }

    #endregion

    #region Tipos mutaveis
    /// <summary>
    /// Same preparation as the KdTree point version, handed to the mutable point layer builder
    /// instead.
    /// </summary>
    private void CriarOuReemplazarLayerPontosMutable(InformacaoShapePonto informacaoShapePonto, int existingIndex = -1)
    {
        var positions = informacaoShapePonto.Pontos.Select(x => x.Ponto);
        var sensors = informacaoShapePonto.Pontos.Select(x => new Sensors(new[] { x.Coluna1, x.Coluna2, x.Coluna3, x.Coluna4, x.Coluna5 }));
        var idxColuna = informacaoShapePonto.Coluna switch
        {
            ColunaSelecionada.Coluna2 => 1,
            ColunaSelecionada.Coluna3 => 2,
            ColunaSelecionada.Coluna4 => 3,
            ColunaSelecionada.Coluna5 => 4,
            _ => 0
        };

        this.MapaComponentMaquina.CriarOuReemplazarLayerPontosMutable(new Collection<Position2D>(positions.ToArray()), new Collection<Sensors>(sensors.ToArray()),
            informacaoShapePonto.Legenda, idxColuna, existingIndex, informacaoShapePonto.Visivel);
    }

    /// <summary>
    /// Mutable counterpart of the KdTree polyline helper; only the target builder differs.
    /// </summary>
    private void CriarOuReemplazarLayerPolyLineMutable(InformacaoShapeLinha informacaoShapeLinha, int existingIndex = -1)
    {
        var polylines = informacaoShapeLinha.Linhas.Select(x => x.Linha);
        var sensors = informacaoShapeLinha.Linhas.Select(x => new Sensors(new[] { x.Coluna1, x.Coluna2, x.Coluna3, x.Coluna4, x.Coluna5 }));
        var idxColuna = informacaoShapeLinha.Coluna switch
        {
            ColunaSelecionada.Coluna2 => 1,
            ColunaSelecionada.Coluna3 => 2,
            ColunaSelecionada.Coluna4 => 3,
            ColunaSelecionada.Coluna5 => 4,
            _ => 0
        };

        this.MapaComponentMaquina.CriarOuReemplazarLayerPolyLineMutable(new Collection<GeoPolyLine2D>(polylines.ToArray()),
            new Collection<Sensors>(sensors.ToArray()), informacaoShapeLinha.Legenda, idxColuna, existingIndex, informacaoShapeLinha.Visivel);
    }

    /// <summary>
    /// Mutable counterpart of the KdTree polygon helper; only the target builder differs.
    /// </summary>
    private void CriarOuReemplazarLayerPolygonosMutable(InformacaoShapePoligono informacaoShapePoligono, int existingIndex = -1)
    {
        var polygons = informacaoShapePoligono.Poligonos.Select(x => x.Poligono);
        var sensors = informacaoShapePoligono.Poligonos.Select(x => new Sensors(new[] { x.Coluna1, x.Coluna2, x.Coluna3, x.Coluna4, x.Coluna5 }));
        var idxColuna = informacaoShapePoligono.Coluna switch
        {
            ColunaSelecionada.Coluna2 => 1,
            ColunaSelecionada.Coluna3 => 2,
            ColunaSelecionada.Coluna4 => 3,
            ColunaSelecionada.Coluna5 => 4,
            _ => 0
        };

        this.MapaComponentMaquina.CriarOuReemplazarLayerPolygonosMutable(new Collection<GeoPolygon2D>(polygons.ToArray()),
            new Collection<Sensors>(sensors.ToArray()), informacaoShapePoligono.Legenda, idxColuna, existingIndex, informacaoShapePoligono.Visivel);
    }
    #endregion Tipos mutaveis

    #region Bandeiras

    /// <summary>
    /// Keeps the alarm flags on the map in step with the alarm-history collection. Only Add,
    /// Replace and Reset change the map.
    /// </summary>
    private void Bandeiras_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                // An Add that carries no NewItems changes nothing.
                if (e.NewItems != null)
                {
                    // Each new item is cast to ColecaoApontamentoAlarmeResumido, and any other
                    // item type throws InvalidCastException. Both handlers are removed before
                    // being added, so a collection that arrives twice is still subscribed only
                    // once and each change is handled once.
                    foreach (ColecaoApontamentoAlarmeResumido nova in e.NewItems)
                    {
                        ((INotifyCollectionChanged)nova.Alarmes).CollectionChanged -= BandeirasAlarmes_CollectionChanged;
                        nova.PropertyChanged -= Bandeiras_PropertyChanged;

                        ((INotifyCollectionChanged)nova.Alarmes).CollectionChanged += BandeirasAlarmes_CollectionChanged;
                        nova.PropertyChanged += Bandeiras_PropertyChanged;
                        // Alarms already in the collection when it arrives get their flags now;
                        // alarms added later reach the map through
                        // BandeirasAlarmes_CollectionChanged.
                        foreach (ApontamentoAlarmeResumido alarme in nova.Alarmes)
                        {
                            AddBandeira(alarme);
                        }
                    }
                }
                break;
            case NotifyCollectionChangedAction.Remove:
            case NotifyCollectionChangedAction.Replace:
                // The outgoing collections are detached, so alarms added to them later add no
                // flag; flags already drawn stay. Replace then wires the incoming ones as Add does.
                foreach (ColecaoApontamentoAlarmeResumido antiga in e.OldItems!)
                {
                    ((INotifyCollectionChanged)antiga.Alarmes).CollectionChanged -= BandeirasAlarmes_CollectionChanged;
                    antiga.PropertyChanged -= Bandeiras_PropertyChanged;
                }
                // Replace jumps to the Add branch, so the incoming items in NewItems are
                // subscribed and flagged after the outgoing ones are detached.
                if (e.Action == NotifyCollectionChangedAction.Replace) goto case NotifyCollectionChangedAction.Add;
                break;
            case NotifyCollectionChangedAction.Reset:
                // A Reset carries no item lists, so the images are cleared all at once through the
                // base control instead of per alarm.
                base.ClearAllImages();
                break;
            // Moving an entry leaves the map unchanged.
            case NotifyCollectionChangedAction.Move:
                break;
        }
    }
    #endregion
}
