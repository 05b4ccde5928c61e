/*
 * Keeps the map component's layers and a set of per-device collections in step with observable
 * collections. The handler for the mutable polygon list and the handler for the device list react
 * to Add, Remove, Replace, Move and Reset. The polygon handler attaches or detaches per-item
 * handlers and rebuilds layers by position. Factory methods build per-item handlers, store them in
 * eventCollectionHandlerDictionary or eventPropertyHandlerDictionary under a key made of a handler
 * name plus a position, and return them for += or -=. When an item handler fires, it finds the
 * item's current position and passes the change and that position to a method that updates the
 * matching MapaComponentMaquina layer.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Solribex.Apresentacao.Graficos.Avalonia;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia;

public partial class MapaShapeMaquinaUISkia : MapaShapeSkia
{
    #region Métodos Privados
    /// <summary>
    /// Handles changes to ColecaoDeInformacaoShapePoligonoMutable. Each outer change rewires the
    /// per-item handlers and rebuilds mutable polygon layers by position. The two keys for the new
    /// position are built once at the top and shared by the Add and Replace cases.
    /// </summary>
    private void ColecaoInformacaoShapePoligonoMutable_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // The key is the handler name plus the new start index, so position 2 gives
        // "InformacaoShapePoligonoMutable_CollectionChanged2". For Remove and Reset,
        // NewStartingIndex is -1, and these keys go unused in those cases.
        var keyInformacaoCollectionChanged = $"{nameof(InformacaoShapePoligonoMutable_CollectionChanged)}{e.NewStartingIndex}";
        // Built the same way for the property handler, which goes into the separate property
        // dictionary.
        var keyInformacaoPropertyChanged = $"{nameof(InformacaoShapePoligonoMutable_PropertyChanged)}{e.NewStartingIndex}";

        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                // Without NewItems, nothing is wired and no layer is rebuilt.
                if (e.NewItems is null) break;
                // Every item of one Add gets the key of NewStartingIndex. When several items
                // arrive together, the stored entry ends up holding the handler built for the last
                // of them.
                foreach (InformacaoShapePoligono newItem in e.NewItems)
                {
                    // The factory registers the handler under the key, replacing any earlier
                    // entry, so Remove and Replace can later fetch this exact delegate.
                    // An item back on the map may still hold an equal handler from before; it comes off first.
                    newItem.Poligonos.CollectionChanged -= InformacaoShapePoligonoMutable_CollectionChanged(e.NewStartingIndex, keyInformacaoCollectionChanged);
                    newItem.Poligonos.CollectionChanged += InformacaoShapePoligonoMutable_CollectionChanged(e.NewStartingIndex, keyInformacaoCollectionChanged);
                    newItem.PropertyChanged -= InformacaoShapePoligonoMutable_PropertyChanged(e.NewStartingIndex, keyInformacaoPropertyChanged);
                    newItem.PropertyChanged += InformacaoShapePoligonoMutable_PropertyChanged(e.NewStartingIndex, keyInformacaoPropertyChanged);
                }
                // An Insert moves the later items up one, so their layers are rebuilt from
                // NewStartingIndex on, while Replace rebuilds only the item's position.
                for (int i = e.NewStartingIndex; i < ColecaoDeInformacaoShapePoligonoMutable.Count; i++)
                    CriarOuReemplazarLayerPolygonosMutable(ColecaoDeInformacaoShapePoligonoMutable[i], i);
                break;

            case NotifyCollectionChangedAction.Remove:
                // The layer at the removed position is cleared before the handlers come off.
                MapaComponentMaquina.ClearSpecificLayerPolygonMutable(e.OldStartingIndex);

                if (e.OldItems != null)
                {
                    // These keys use OldStartingIndex, which matches the key written when an item
                    // was added or replaced at that same position.
                    var keyInformacaoShapePoligono = $"{nameof(InformacaoShapePoligonoMutable_CollectionChanged)}{e.OldStartingIndex}";
                    var keyInformacaoShapePropertyChanged = $"{nameof(InformacaoShapePoligonoMutable_PropertyChanged)}{e.OldStartingIndex}";

                    foreach (InformacaoShapePoligono item in e.OldItems)
                    {
                        // The stored delegate detaches this item's handler even if another item's
                        // wiring wrote it. Handlers from the same factory capture only this
                        // control and so compare equal.
                        if (eventCollectionHandlerDictionary.TryGetValue(keyInformacaoShapePoligono, out var handler))
                        {
                            item.Poligonos.CollectionChanged -= handler;
                        }

                        if (eventPropertyHandlerDictionary.TryGetValue(keyInformacaoShapePropertyChanged, out var handlerProperty))
                        {
                            item.PropertyChanged -= handlerProperty;
                        }
                    }
                }

                break;

            case NotifyCollectionChangedAction.Reset:
                // Reset carries no OldItems, so only the layers are cleared here and no per-item
                // handler is detached; an item that comes back has it taken off as it is wired again.
                MapaComponentMaquina.ClearAllLayersPolygonoPrimitivesMutable();
                break;

            // Example: an item moved from 1 to 3 shifts the items at 2 and 3 down one, so
            // positions 1 through 3 are rebuilt. Handlers stay attached because they look up their
            // position each time they fire.
            case NotifyCollectionChangedAction.Move:
                // The layers between the two positions are built again from the items now there.
                for (int i = Math.Min(e.OldStartingIndex, e.NewStartingIndex); i <= Math.Max(e.OldStartingIndex, e.NewStartingIndex); i++)
                    CriarOuReemplazarLayerPolygonosMutable(ColecaoDeInformacaoShapePoligonoMutable[i], i);
                break;

            case NotifyCollectionChangedAction.Replace:
                // Without NewItems there is nothing to wire, and the old item keeps its handlers.
                if (e.NewItems is null) break;
                foreach (InformacaoShapePoligono newItem in e.NewItems)
                {
                    // The handlers stored under this key come off the outgoing item, which
                    // OldItems holds, so it no longer drives this position.
                    var oldItem = (InformacaoShapePoligono)e.OldItems[0];
                    // Replace keeps the position, so the key built from NewStartingIndex is the
                    // same key the outgoing item was wired under.
                    if (eventCollectionHandlerDictionary.TryGetValue(keyInformacaoCollectionChanged, out var handler))
                    {
                        oldItem.Poligonos.CollectionChanged -= handler;
                    }

                    if (eventPropertyHandlerDictionary.TryGetValue(keyInformacaoPropertyChanged, out var handlerProperty))
                    {
                        oldItem.PropertyChanged -= handlerProperty;
                    }

                    // The new item is wired as in Add, and the stored entries under this key are
                    // overwritten with its handlers.
                    newItem.Poligonos.CollectionChanged -= InformacaoShapePoligonoMutable_CollectionChanged(e.NewStartingIndex, keyInformacaoCollectionChanged);
                    newItem.Poligonos.CollectionChanged += InformacaoShapePoligonoMutable_CollectionChanged(e.NewStartingIndex, keyInformacaoCollectionChanged);
                    newItem.PropertyChanged -= InformacaoShapePoligonoMutable_PropertyChanged(e.NewStartingIndex, keyInformacaoPropertyChanged);
                    newItem.PropertyChanged += InformacaoShapePoligonoMutable_PropertyChanged(e.NewStartingIndex, keyInformacaoPropertyChanged);
                    // Only this position is rebuilt, because a Replace leaves every other item
                    // where it was.
                    CriarOuReemplazarLayerPolygonosMutable(newItem, e.NewStartingIndex);
                }
                break;
        }
    }

    /// <summary>
    /// Mirrors the device list into eight collections of collections, one for each alarm or
    /// telemetry kind in full and summarised form. Each device contributes one entry to each list.
    /// The ?. calls skip any list that is currently null.
    /// </summary>
    private void DispositivoTrabalhandoPorAplicacao_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                // This returns instead of breaking, which has the same effect because nothing
                // follows the switch.
                if (e.NewItems is null) return;

                // Each device adds one entry to each of the eight lists, in the order the devices
                // appear in NewItems.
                foreach (DispositivoTrabalhandoPorAplicacao newItem in e.NewItems)
                {
                    ColecaoDeColecaoApontamentoAlarme?.Add(newItem.ColecaoApontamentoAlarme);
                    ColecaoDeColecaoTelemetriaPontual?.Add(newItem.ColecaoTelemetriaPontual);
                    ColecaoDeColecaoTelemetriaIntermitente?.Add(newItem.ColecaoTelemetriaIntermitente);
                    ColecaoDeColecaoTelemetriaContinua?.Add(newItem.ColecaoTelemetriaContinua);
                    ColecaoDeColecaoApontamentoAlarmeResumido?.Add(newItem.ColecaoApontamentoAlarmeResumido);
                    ColecaoDeColecaoTelemetriaPontualResumida?.Add(newItem.ColecaoTelemetriaPontualResumida);
                    ColecaoDeColecaoTelemetriaIntermitenteResumida?.Add(newItem.ColecaoTelemetriaIntermitenteResumida);
                    ColecaoDeColecaoTelemetriaContinuaResumida?.Add(newItem.ColecaoTelemetriaContinuaResumida);
                }

                break;
            case NotifyCollectionChangedAction.Remove:
            // A Replace removes the outgoing devices here and then adds the incoming ones as Add
            // does.
            case NotifyCollectionChangedAction.Replace:
                // For Remove and Replace alike, missing OldItems ends the handler, so a Replace
                // then adds none of the incoming devices either.
                if (e.OldItems is null) return;

                // For each outgoing device, its handlers come off and its eight collections are
                // taken out of the mirrored lists by lookup.
                foreach (DispositivoTrabalhandoPorAplicacao oldItem in e.OldItems)
                {
                    // The removed device's collections are detached first, so a later change on one
                    // of them no longer reaches the map.
                    ((INotifyCollectionChanged)oldItem.ColecaoApontamentoAlarme.Alarmes).CollectionChanged -= ApontamentoAlarme_CollectionChanged;
                    oldItem.ColecaoApontamentoAlarme.PropertyChanged -= ApontamentoAlarme_PropertyChanged;
                    ((INotifyCollectionChanged)oldItem.ColecaoTelemetriaPontual.Telemetrias).CollectionChanged -= TelemetriasPontoal_CollectionChanged;
                    oldItem.ColecaoTelemetriaPontual.PropertyChanged -= ColecaoTelemetriaPontual_PropertyChanged;
                    ((INotifyCollectionChanged)oldItem.ColecaoTelemetriaIntermitente.Telemetrias).CollectionChanged -= TelemetriasIntermitente_CollectionChanged;
                    oldItem.ColecaoTelemetriaIntermitente.PropertyChanged -= TelemetriaIntermitente_PropertyChanged;
                    ((INotifyCollectionChanged)oldItem.ColecaoTelemetriaContinua.Telemetrias).CollectionChanged -= TelemetriasContinuasSecao_CollectionChanged;
                    ((INotifyCollectionChanged)oldItem.ColecaoTelemetriaContinua.Telemetrias).CollectionChanged -= TelemetriasContinuas_CollectionChanged;
                    // The continuous telemetry list has two collection handlers taken off above,
                    // one for sections and one for the telemetry itself, besides this property
                    // handler.
                    oldItem.ColecaoTelemetriaContinua.PropertyChanged -= TelemetriaContinua_PropertyChanged;
                    ((INotifyCollectionChanged)oldItem.ColecaoApontamentoAlarmeResumido.Alarmes).CollectionChanged -= ApontamentoAlarmeResumido_CollectionChanged;
                    oldItem.ColecaoApontamentoAlarmeResumido.PropertyChanged -= ApontamentoAlarmeResumido_PropertyChanged;
                    ((INotifyCollectionChanged)oldItem.ColecaoTelemetriaPontualResumida.Telemetrias).CollectionChanged -= TelemetriaPontualResumida_CollectionChanged;
                    oldItem.ColecaoTelemetriaPontualResumida.PropertyChanged -= TelemetriaPontualResumida_PropertyChanged;
                    ((INotifyCollectionChanged)oldItem.ColecaoTelemetriaIntermitenteResumida.Telemetrias).CollectionChanged -= TelemetriaIntermitenteResumida_CollectionChanged;
                    oldItem.ColecaoTelemetriaIntermitenteResumida.PropertyChanged -= TelemetriaIntermitenteResumida_PropertyChanged;
                    ((INotifyCollectionChanged)oldItem.ColecaoTelemetriaContinuaResumida.Telemetrias).CollectionChanged -= TelemetriaContinuaResumida_CollectionChanged;
                    oldItem.ColecaoTelemetriaContinuaResumida.PropertyChanged -= TelemetriaContinuaResumida_PropertyChanged;

                    // IndexOf returns -1 when the collection is absent, and ?. yields null when
                    // the list itself is null. The check below skips both cases, so a device whose
                    // collections were never mirrored is removed without error.
                    int? removeIndex = ColecaoDeColecaoApontamentoAlarme?.IndexOf(oldItem.ColecaoApontamentoAlarme);

                    // The cast to int is reached only with a non-null, non-negative index, so
                    // RemoveAt always gets a real position.
                    if (removeIndex is not null && removeIndex >= 0) ColecaoDeColecaoApontamentoAlarme?.RemoveAt((int)removeIndex);

                    removeIndex = ColecaoDeColecaoTelemetriaPontual?.IndexOf(oldItem.ColecaoTelemetriaPontual);

                    if (removeIndex is not null && removeIndex >= 0) ColecaoDeColecaoTelemetriaPontual?.RemoveAt((int)removeIndex);

                    removeIndex = ColecaoDeColecaoTelemetriaIntermitente?.IndexOf(oldItem.ColecaoTelemetriaIntermitente);

                    if (removeIndex is not null && removeIndex >= 0) ColecaoDeColecaoTelemetriaIntermitente?.RemoveAt((int)removeIndex);

                    removeIndex = ColecaoDeColecaoTelemetriaContinua?.IndexOf(oldItem.ColecaoTelemetriaContinua);

                    if (removeIndex is not null && removeIndex >= 0) ColecaoDeColecaoTelemetriaContinua?.RemoveAt((int)removeIndex);

                    removeIndex = ColecaoDeColecaoApontamentoAlarmeResumido?.IndexOf(oldItem.ColecaoApontamentoAlarmeResumido);

                    if (removeIndex is not null && removeIndex >= 0) ColecaoDeColecaoApontamentoAlarmeResumido?.RemoveAt((int)removeIndex);

                    removeIndex = ColecaoDeColecaoTelemetriaPontualResumida?.IndexOf(oldItem.ColecaoTelemetriaPontualResumida);

                    if (removeIndex is not null && removeIndex >= 0) ColecaoDeColecaoTelemetriaPontualResumida?.RemoveAt((int)removeIndex);

                    removeIndex = ColecaoDeColecaoTelemetriaIntermitenteResumida?.IndexOf(oldItem.ColecaoTelemetriaIntermitenteResumida);

                    if (removeIndex is not null && removeIndex >= 0) ColecaoDeColecaoTelemetriaIntermitenteResumida?.RemoveAt((int)removeIndex);

                    removeIndex = ColecaoDeColecaoTelemetriaContinuaResumida?.IndexOf(oldItem.ColecaoTelemetriaContinuaResumida);

                    if (removeIndex is not null && removeIndex >= 0) ColecaoDeColecaoTelemetriaContinuaResumida?.RemoveAt((int)removeIndex);
                }
                // For a Replace, the outgoing devices are handled above, and control then jumps
                // into the Add case. There the incoming devices' collections are added as they
                // would be for a fresh Add.
                if (e.Action == NotifyCollectionChangedAction.Replace) goto case NotifyCollectionChangedAction.Add;
                break;
            case NotifyCollectionChangedAction.Reset:
                // Reset assigns a new empty list to each property instead of clearing the old one,
                // so any holder of a previous list keeps its contents. No handler is taken off
                // here.
                ColecaoDeColecaoApontamentoAlarme = [];
                ColecaoDeColecaoTelemetriaPontual = [];
                ColecaoDeColecaoTelemetriaIntermitente = [];
                ColecaoDeColecaoTelemetriaContinua = [];
                ColecaoDeColecaoApontamentoAlarmeResumido = [];
                ColecaoDeColecaoTelemetriaPontualResumida = [];
                ColecaoDeColecaoTelemetriaIntermitenteResumida = [];
                ColecaoDeColecaoTelemetriaContinuaResumida = [];
                break;
        }
    }

    /// <summary>
    /// Builds the handler for a point collection. The handler finds its item's current slot when it
    /// fires, so it follows the item when items before it are removed or inserted; index is not
    /// used. As it captures nothing but this control, every handler built here equals the others,
    /// and the one stored under any of these keys detaches it from whichever item holds it.
    /// </summary>
    private NotifyCollectionChangedEventHandler InformacaoShapePonto_CollectionChanged(int index, string key)
    {
        // ToList copies the collection so that FindIndex can search it. The match is by reference
        // to the item's Pontos, and the result is -1 when no item owns the sender.
        var handler = new NotifyCollectionChangedEventHandler((sender, args) =>
        {
            if (sender != null)
            {
                InformacaoShapePontoCollectionChanged(sender, args, ColecaoDeInformacaoShapePonto.ToList().FindIndex(x => x.Pontos == sender));
            }
        });

        // TryAdd fails when the key is already taken. In that case the old entry is removed and
        // this handler stored instead, so the dictionary keeps the latest handler for each key.
        if (eventCollectionHandlerDictionary.TryAdd(key, handler))
        {
            return handler;
        }

        eventCollectionHandlerDictionary.Remove(key);
        eventCollectionHandlerDictionary.Add(key, handler);
        return handler;
    }

    /// <summary>
    /// Handles changes to the point KD-tree layer at the owner's position. Only Add is handled, and
    /// removal, replacement and reset leave the layer as it is.
    /// </summary>
    private void InformacaoShapePontoCollectionChanged(object sender, NotifyCollectionChangedEventArgs e, int index)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                // Add is expected to carry NewItems made only of ShapePonto, or Cast throws
                // InvalidCastException. Two new ShapePonto give a Position2D array of two, in the
                // order added.
                Position2D[] colecao = e.NewItems.Cast<ShapePonto>().Select(x => x.Ponto).ToArray();
                MapaComponentMaquina.AddToLayerKdTreePontos(index, colecao);
                break;
        }
    }

    /// <summary>
    /// Works like the point factory but for lines. It searches ColecaoDeInformacaoShapeLinha for
    /// the item whose Linhas is the sender.
    /// </summary>
    private NotifyCollectionChangedEventHandler InformacaoShapeLinha_CollectionChanged(int index, string key)
    {
        var handler = new NotifyCollectionChangedEventHandler((sender, args) =>
        {
            if (sender != null)
            {
                InformacaoShapeLinhaCollectionChanged(sender, args, ColecaoDeInformacaoShapeLinha.ToList().FindIndex(x => x.Linhas == sender));
            }
        });

        if (eventCollectionHandlerDictionary.TryAdd(key, handler))
        {
            return handler;
        }

        eventCollectionHandlerDictionary.Remove(key);
        eventCollectionHandlerDictionary.Add(key, handler);
        return handler;
    }

    /// <summary>
    /// Only Add reaches the polyline KD-tree layer at the found index, with the polylines passed in
    /// the order they were added.
    /// </summary>
    private void InformacaoShapeLinhaCollectionChanged(object sender, NotifyCollectionChangedEventArgs e, int index)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                GeoPolyLine2D[] colecao = e.NewItems.Cast<ShapeLinha>().Select(x => x.Linha).ToArray();
                MapaComponentMaquina.AddToLayerKdTreePolyline(index, colecao);
                break;
        }
    }

    /// <summary>
    /// Polygon version of the same factory. It finds the owner in ColecaoDeInformacaoShapePoligono
    /// by its Poligonos collection.
    /// </summary>
    private NotifyCollectionChangedEventHandler InformacaoShapePoligono_CollectionChanged(int index, string key)
    {
        var handler = new NotifyCollectionChangedEventHandler((sender, args) =>
        {
            if (sender != null)
            {
                InformacaoShapePoligonoCollectionChanged(sender, args, ColecaoDeInformacaoShapePoligono.ToList().FindIndex(x => x.Poligonos == sender));
            }
        });

        if (eventCollectionHandlerDictionary.TryAdd(key, handler))
        {
            return handler;
        }

        eventCollectionHandlerDictionary.Remove(key);
        eventCollectionHandlerDictionary.Add(key, handler);
        return handler;
    }

    /// <summary>
    /// Adds new polygons to the polygon KD-tree layer at the owner's position, and every other
    /// action is ignored.
    /// </summary>
    private void InformacaoShapePoligonoCollectionChanged(object sender, NotifyCollectionChangedEventArgs e, int index)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                GeoPolygon2D[] colecao = e.NewItems.Cast<ShapePoligono>().Select(x => x.Poligono).ToArray();
                MapaComponentMaquina.AddToLayerKdTreePolygonos(index, colecao);
                break;
        }
    }

    /// <summary>
    /// Builds the handler for a mutable point collection. Its lookup runs over
    /// ColecaoDeInformacaoShapePontoMutable, so the position it passes is the same one
    /// CriarOuReemplazarLayerPontosMutable is called with.
    /// </summary>
    private NotifyCollectionChangedEventHandler InformacaoShapePontoMutable_CollectionChanged(int index, string key)
    {
        var handler = new NotifyCollectionChangedEventHandler((sender, args) =>
        {
            if (sender != null)
            {
                InformacaoShapePontoMutableCollectionChanged(sender, args, ColecaoDeInformacaoShapePontoMutable.ToList().FindIndex(x => x.Pontos == sender));
            }
        });

        if (eventCollectionHandlerDictionary.TryAdd(key, handler))
        {
            return handler;
        }

        eventCollectionHandlerDictionary.Remove(key);
        eventCollectionHandlerDictionary.Add(key, handler);
        return handler;

    }

    /// <summary>
    /// The mutable point layer follows every change kind. Remove rebuilds the layer in place from
    /// its shape, and Reset empties it. An item no longer on the map has index -1 and no layer,
    /// so its removals change nothing.
    /// </summary>
    private void InformacaoShapePontoMutableCollectionChanged(object sender, NotifyCollectionChangedEventArgs e, int index)
    {
        switch (e.Action)
        {
            // Add appends only the new points to the layer at index, without rebuilding the rest.
            case NotifyCollectionChangedAction.Add:
                Position2D[] colecao = e.NewItems.Cast<ShapePonto>().Select(x => x.Ponto).ToArray();
                MapaComponentMaquina.AddToLayerPontosMutable(index, colecao);
                break;

            // The when clause lets a -1 index fall past every case, since no other case matches
            // Remove, so nothing is indexed out of range.
            case NotifyCollectionChangedAction.Remove when index >= 0:
                CriarOuReemplazarLayerPontosMutable(ColecaoDeInformacaoShapePontoMutable[index], index);
                break;

            // Reset carries no items, so the whole points layer at index is cleared.
            case NotifyCollectionChangedAction.Reset:
                MapaComponentMaquina.ClearSpecificLayerPontosMutablePontos(index);
                break;

            case NotifyCollectionChangedAction.Replace:
                if (e.NewItems is not null)
                {
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        // The ! only silences nullability warnings, and the null check below still
                        // skips a null entry.
                        var newItem = (ShapePonto)e.NewItems[i]!;

                        if (newItem is not null)
                        {
                            // Example: two points replaced from NewStartingIndex 4 go to slots 4
                            // and 5 of the layer at index.
                            int newIndex = e.NewStartingIndex + i;
                            MapaComponentMaquina.ReplacePontoToLayerPontosMutable(index, newIndex, newItem.Ponto);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Factory for mutable line collections. It searches ColecaoDeInformacaoShapeLinhaMutable by
    /// each item's Linhas.
    /// </summary>
    private NotifyCollectionChangedEventHandler InformacaoShapeLinhaMutable_CollectionChanged(int index, string key)
    {
        var handler = new NotifyCollectionChangedEventHandler((sender, args) =>
        {
            if (sender != null)
            {
                InformacaoShapeLinhaMutableCollectionChanged(sender, args, ColecaoDeInformacaoShapeLinhaMutable.ToList().FindIndex(x => x.Linhas == sender));
            }
        });

        if (eventCollectionHandlerDictionary.TryAdd(key, handler))
        {
            return handler;
        }

        eventCollectionHandlerDictionary.Remove(key);
        eventCollectionHandlerDictionary.Add(key, handler);
        return handler;
    }

    /// <summary>
    /// Follows the same four cases as the mutable point layer, with polylines in place of points.
    /// </summary>
    private void InformacaoShapeLinhaMutableCollectionChanged(object sender, NotifyCollectionChangedEventArgs e, int index)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                GeoPolyLine2D[] colecao = e.NewItems.Cast<ShapeLinha>().Select(x => x.Linha).ToArray();
                MapaComponentMaquina.AddToLayerPolylineMutable(index, colecao);
                break;

            case NotifyCollectionChangedAction.Remove when index >= 0:
                // A removal shifts later polylines down, so the whole layer at this position is
                // rebuilt from the item's current Linhas.
                CriarOuReemplazarLayerPolyLineMutable(ColecaoDeInformacaoShapeLinhaMutable[index], index);
                break;

            case NotifyCollectionChangedAction.Reset:
                MapaComponentMaquina.ClearSpecificLayerPolylineMutablePolyline(index);
                break;

            case NotifyCollectionChangedAction.Replace:
                if (e.NewItems is not null)
                {
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        var newItem = (ShapeLinha)e.NewItems[i]!;

                        if (newItem is not null)
                        {
                            // Example: replacing one polyline at NewStartingIndex 0 updates slot 0
                            // of the layer at index.
                            int newIndex = e.NewStartingIndex + i;
                            MapaComponentMaquina.ReplacePolylineToLayerPolylineMutable(index, newIndex, newItem.Linha);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Factory for the handlers that ColecaoInformacaoShapePoligonoMutable_CollectionChanged
    /// attaches to each item's Poligonos. It looks the owner up in
    /// ColecaoDeInformacaoShapePoligonoMutable.
    /// </summary>
    private NotifyCollectionChangedEventHandler InformacaoShapePoligonoMutable_CollectionChanged(int index, string key)
    {
        var handler = new NotifyCollectionChangedEventHandler((sender, args) =>
        {
            if (sender != null)
            {
                InformacaoShapePoligonoMutableCollectionChanged(sender, args, ColecaoDeInformacaoShapePoligonoMutable.ToList().FindIndex(x => x.Poligonos == sender));
            }
        });

        if (eventCollectionHandlerDictionary.TryAdd(key, handler))
        {
            return handler;
        }

        eventCollectionHandlerDictionary.Remove(key);
        eventCollectionHandlerDictionary.Add(key, handler);
        return handler;
    }

    /// <summary>
    /// Follows the same four cases as the mutable point layer, with polygons in place of points.
    /// </summary>
    private void InformacaoShapePoligonoMutableCollectionChanged(object sender, NotifyCollectionChangedEventArgs e, int index)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                GeoPolygon2D[] colecao = e.NewItems.Cast<ShapePoligono>().Select(x => x.Poligono).ToArray();
                MapaComponentMaquina.AddToLayerPolygonosMutable(index, colecao);
                break;

            case NotifyCollectionChangedAction.Remove when index >= 0:
                // A removal shifts later polygons down, so the layer at this position is rebuilt
                // from the item's current Poligonos.
                CriarOuReemplazarLayerPolygonosMutable(ColecaoDeInformacaoShapePoligonoMutable[index], index);
                break;

            case NotifyCollectionChangedAction.Reset:
                // Reset empties only the polygon layer at index, and the other positions keep
                // theirs.
                MapaComponentMaquina.ClearSpecificLayerPolygonMutablePolygon(index);

                break;

            case NotifyCollectionChangedAction.Replace:
                if (e.NewItems is not null)
                {
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        var newItem = (ShapePoligono)e.NewItems[i]!;

                        if (newItem is not null)
                        {
                            // Example: three polygons replaced from NewStartingIndex 1 go to slots
                            // 1, 2 and 3 of the layer at index.
                            int newIndex = e.NewStartingIndex + i;
                            MapaComponentMaquina.ReplacePolygonToLayerPolygonMutable(index, newIndex, newItem.Poligono);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Builds a property handler that finds the sender's position with IndexOf on
    /// ColecaoDeInformacaoShapePonto. The cast throws if the sender is not an InformacaoShapePonto,
    /// and an item not in the list gives -1.
    /// </summary>
    private PropertyChangedEventHandler InformacaoShapePonto_PropertyChanged(int index, string key)
    {
        var handler = new PropertyChangedEventHandler((sender, args) =>
        {
            if (sender != null)
            {
                InformacaoShapePontoPropertyChanged(sender, args, ColecaoDeInformacaoShapePonto.IndexOf((InformacaoShapePonto)sender));
            }
        });

        // Replaces any earlier entry under the same key, as the collection factories do.
        if (eventPropertyHandlerDictionary.TryAdd(key, handler))
        {
            return handler;
        }

        eventPropertyHandlerDictionary.Remove(key);
        eventPropertyHandlerDictionary.Add(key, handler);
        return handler;

    }

    /// <summary>
    /// Maps a changed property name to one layer update at index. The names are compared as literal
    /// strings, and any other name, or a null one, does nothing.
    /// </summary>
    private void InformacaoShapePontoPropertyChanged(object sender, PropertyChangedEventArgs e, int index)
    {
        var shape = (InformacaoShapePonto)sender;

        switch (e.PropertyName)
        {
            case "Visivel":
                // The layer is shown or hidden to match the item's current Visivel value read from
                // the sender.
                MapaComponentMaquina.ShowHideSpecificLayerShapePontos(index, shape.Visivel);
                break;
            case "Legenda":
                MapaComponentMaquina.SetNewLegendaInformacaoShapePonto(index, shape.Legenda);
                break;
            case "Coluna":
                // Coluna is cast to int and lowered by one before it is passed on, so a Coluna of
                // 1 reaches the component as 0.
                MapaComponentMaquina.SetNewColunaInformacaoShapePonto(index, (int)shape.Coluna - 1);
                break;
        }

    }

    #endregion
}
