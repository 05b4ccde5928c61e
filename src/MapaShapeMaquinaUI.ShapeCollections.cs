/*
 * Keeps the machine map's layers in step with seven observable collections: one of alarm-record
 * collections, and six of shape descriptions covering points, lines and polygons, each in a plain
 * and a mutable form. Each handler reads the change's action and index, then either asks
 * MapaComponentMaquina to clear layers or calls a CriarOuReemplazar method to build the layer at a
 * given position, so that each layer's position follows its item's index in the collection. For
 * each shape item it subscribes to the item's inner collection and to its PropertyChanged, using
 * handlers made from the index and a string key. The six shape handlers share
 * eventCollectionHandlerDictionary and eventPropertyHandlerDictionary, and Remove and Replace look
 * up the stored handlers there by key to detach them. The alarm handler instead subscribes method
 * groups directly and rebuilds every alarm layer on Replace.
 */
namespace Solribex.Maquina.Cadastro.Mapas.Avalonia;

using System.Collections.Specialized;

using Solribex.Apresentacao.Graficos.Avalonia;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;

public partial class MapaShapeMaquinaUI : MapaShapeUI
        {
    /// <summary>
    /// Handles changes to ColecaoDeColecaoApontamentoAlarmeResumido. Each of its items holds an
    /// Alarmes collection and is given its own alarm layer, which Remove later addresses by
    /// position.
    /// </summary>
    private void ColecaoApontamentoAlarmeResumido_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // This check runs before the action is read. Once the outer collection is null or
                // empty, every alarm layer is cleared whatever the event says, so removing the
                // last item ends here rather than in the Remove case. The null test also keeps the
                // ToList in the Replace case from running on null.
                if (ColecaoDeColecaoApontamentoAlarmeResumido == null || ColecaoDeColecaoApontamentoAlarmeResumido.Count == 0)
                {
                    MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarmeResumido();
                    return;
                }

                switch (e.Action)
                {
                    // This case is also reached from the Replace case below, which calls this
                    // method again with an Add covering the whole list.
                    case NotifyCollectionChangedAction.Add:
                        if (e.NewItems != null)
                        {
                            // Each new item is cast to ColecaoApontamentoAlarmeResumido as the
                            // loop runs, and its Alarmes is cast to INotifyCollectionChanged. An
                            // object of another type makes either cast throw InvalidCastException.
                            foreach (ColecaoApontamentoAlarmeResumido colecaoApontamentoAlarmeResumido in e.NewItems)
                            {
                                ((INotifyCollectionChanged)colecaoApontamentoAlarmeResumido.Alarmes).CollectionChanged -= ApontamentoAlarmeResumido_CollectionChanged;
                                // Both handlers are method groups on this instance, so the
                                // delegate taken off compares equal to one added earlier. Taking
                                // it off first keeps an item that is already wired at one
                                // subscription, which matters when Replace feeds every item
                                // through here again.
                                colecaoApontamentoAlarmeResumido.PropertyChanged -= ApontamentoAlarmeResumido_PropertyChanged;

                                ((INotifyCollectionChanged)colecaoApontamentoAlarmeResumido.Alarmes).CollectionChanged += ApontamentoAlarmeResumido_CollectionChanged;
                                colecaoApontamentoAlarmeResumido.PropertyChanged += ApontamentoAlarmeResumido_PropertyChanged;

                                // No index is passed here, unlike the shape handlers below, which
                                // give the layer position explicitly.
                                MapaComponentMaquina.CriarOuReemplazarApontamentoAlarmeResumido(colecaoApontamentoAlarmeResumido);
                            }
                        }
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        // Only the layer at the removed position is cleared. OldStartingIndex is
                        // that position before the removal, for example 2 when the third
                        // collection is removed.
                        MapaComponentMaquina.ClearSpecificLayerPontosKdTreeApontamentoAlarmeResumido(e.OldStartingIndex);
                        break;

                    case NotifyCollectionChangedAction.Reset:
                        // After a Clear the collection is empty, so the check at the top has
                        // already cleared everything and returned. This case is reached only for a
                        // Reset that leaves items in the collection.
                        MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarmeResumido();
                        break;

                    case NotifyCollectionChangedAction.Replace:
                        // The outgoing collection is detached. The layers are then built again in
                        // the collection's order, each collection wired as Add wires it, so the
                        // incoming one takes the outgoing one's position and is watched.
                        foreach (ColecaoApontamentoAlarmeResumido antiga in e.OldItems!)
                        {
                            ((INotifyCollectionChanged)antiga.Alarmes).CollectionChanged -= ApontamentoAlarmeResumido_CollectionChanged;
                            antiga.PropertyChanged -= ApontamentoAlarmeResumido_PropertyChanged;
                        }
                        // Clearing every alarm layer first means the rebuild below starts from
                        // nothing, so no layer from the outgoing collection survives.
                        MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarmeResumido();
                        // ToList takes a copy of the current list and passes it in as a single Add
                        // starting at index 0. The recursive call passes the check at the top
                        // because the outer collection is non-empty here. For example, with three
                        // collections after the swap, all three are unhooked and hooked again and
                        // their three layers are created.
                        ColecaoApontamentoAlarmeResumido_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ColecaoDeColecaoApontamentoAlarmeResumido.ToList(), 0));
                        break;
                }
            }

     /// <summary>
     /// Keeps one points layer per InformacaoShapePonto in ColecaoDeInformacaoShapePonto, at that
     /// item's index. It also keeps each item's Pontos collection and its properties watched by
     /// handlers tied to that index.
     /// </summary>
     private void ColecaoInformacaoShapePonto_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            // Each key is a prefix followed by the index, for example
            // InformacaoShapePonto_CollectionChanged3 for index 3. They are built from
            // NewStartingIndex, which is -1 for Remove and Reset, so only Add and Replace use
            // these two; Remove builds its own keys from OldStartingIndex.
            var eventCollectionApontamentosName = $"InformacaoShapePonto_CollectionChanged{e.NewStartingIndex}";
            var eventPropertyApontamentosName = $"InformacaoShapePonto_PropertyChanged{e.NewStartingIndex}";

            switch (e.Action)
            {
                // Example: inserting at index 2 into a list of five gives six items, so layers 2
                // through 5 are rebuilt from items 2 to 5. Appending at index 5 of that list
                // rebuilds only layer 5.
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        // Each item must be an InformacaoShapePonto and its Pontos must implement
                        // INotifyCollectionChanged, or a cast throws InvalidCastException.
                        foreach (InformacaoShapePonto item in e.NewItems)
                        {
                            // An item back on the map may still hold an equal handler from before; it comes off first.
                            ((INotifyCollectionChanged)item.Pontos).CollectionChanged -= InformacaoShapePonto_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                            ((INotifyCollectionChanged)item.Pontos).CollectionChanged += InformacaoShapePonto_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                            // The PropertyChanged handler is made and swapped the same way as the
                            // Pontos handler, with the same index but the property key.
                            item.PropertyChanged -= InformacaoShapePonto_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                            item.PropertyChanged += InformacaoShapePonto_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                            // From the added position on, each layer is built again at its item's index, so
                            // an inserted item's layer stands at its index and the later ones move up.
                            for (var i = e.NewStartingIndex; i < ColecaoDeInformacaoShapePonto.Count; i++) CriarOuReemplazarLayerShapePontosKdTree(ColecaoDeInformacaoShapePonto[i], i);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // The layer at the removed position is cleared before the handlers are looked
                    // up. This clear runs even when OldItems is null; only the detaching depends
                    // on OldItems.
                    MapaComponentMaquina.ClearSpecificLayerPontosKdTreeShapePontos(e.OldStartingIndex);
                    if (e.OldItems != null)
                    {
                        // The keys for the removed slot use OldStartingIndex, because
                        // NewStartingIndex is -1 on Remove. For example, removing index 3 looks up
                        // InformacaoShapePonto_CollectionChanged3 and
                        // InformacaoShapePonto_PropertyChanged3.
                        var eventCollectionApontamentosOldName = $"InformacaoShapePonto_CollectionChanged{e.OldStartingIndex}";
                        var eventPropertyApontamentosOldName = $"InformacaoShapePonto_PropertyChanged{e.OldStartingIndex}";

                        foreach (InformacaoShapePonto item in e.OldItems)
                        {
                            // A missing key is skipped without error. A handler that is found is
                            // detached from the item, but the shown code leaves its entry in the
                            // dictionary.
                            if (eventCollectionHandlerDictionary.TryGetValue(eventCollectionApontamentosOldName, out var collectionChangedHandler))
                            {
                                ((INotifyCollectionChanged)item.Pontos).CollectionChanged -= collectionChangedHandler;
                            }

                            if (eventPropertyHandlerDictionary.TryGetValue(eventPropertyApontamentosOldName, out var propertyChangedHandler))
                            {
                                item.PropertyChanged -= propertyChangedHandler;
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Reset carries no old items, so only the layers are cleared here; the handler
                    // dictionaries are not touched. An item that comes back has its old handlers
                    // taken off as it is wired again.
                    MapaComponentMaquina.ClearAllLayerPontosKdTreeShapePontos();
                    break;
                // A Move builds the layers between the two positions again at their items' indices,
                // so each layer keeps matching its item's position.
                case NotifyCollectionChangedAction.Move:
                    // Example: a Move from 4 to 1 rebuilds layers 1, 2, 3 and 4, each from the
                    // item now at that index. Both indices are valid after a Move because the
                    // count does not change.
                    for (var i = Math.Min(e.OldStartingIndex, e.NewStartingIndex); i <= Math.Max(e.OldStartingIndex, e.NewStartingIndex); i++) CriarOuReemplazarLayerShapePontosKdTree(ColecaoDeInformacaoShapePonto[i], i);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // When NewItems is null, nothing is detached, wired or rebuilt for this
                    // Replace.
                    if (e.NewItems != null)
                    {
                        // On Replace the slot keeps its index, so the key built from
                        // NewStartingIndex names the handlers stored for that slot. They are
                        // detached from the outgoing item before fresh ones are attached.
                        foreach (InformacaoShapePonto item in e.NewItems)
                        {
                            // Outgoing and incoming items are paired by position: the incoming
                            // item's place in NewItems picks the item at the same place in
                            // OldItems. OldItems is assumed to be non-null, as it is for a Replace
                            // raised with both lists.
                            var antigo = (InformacaoShapePonto)e.OldItems![e.NewItems.IndexOf(item)];
                            // If nothing is stored under the slot's key, this step is skipped and
                            // the outgoing item's Pontos subscription is not changed.
                            if (eventCollectionHandlerDictionary.TryGetValue(eventCollectionApontamentosName, out var collectionChangedHandler))
                            {
                                ((INotifyCollectionChanged)antigo.Pontos).CollectionChanged -= collectionChangedHandler;
                            }

                            if (eventPropertyHandlerDictionary.TryGetValue(eventPropertyApontamentosName, out var propertyChangedHandler))
                            {
                                antigo.PropertyChanged -= propertyChangedHandler;
                            }

                            ((INotifyCollectionChanged)item.Pontos).CollectionChanged -= InformacaoShapePonto_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                            ((INotifyCollectionChanged)item.Pontos).CollectionChanged += InformacaoShapePonto_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                            // The incoming item is wired with the same index and keys that the
                            // outgoing one was looked up by.
                            item.PropertyChanged -= InformacaoShapePonto_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                            item.PropertyChanged += InformacaoShapePonto_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);

                            // The slot index is passed, so the layer at that position is the one
                            // addressed.
                            CriarOuReemplazarLayerShapePontosKdTree(item, e.NewStartingIndex);
                        }
                    }
                    break;
            }
        }
            /// <summary>
            /// Uses the same scheme as the points handler, for ColecaoDeInformacaoShapeLinha. Each
            /// item's Linhas collection and its properties are watched, and one polyline layer per
            /// item sits at the item's index.
            /// </summary>
            private void ColecaoInformacaoShapeLinha_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // The InformacaoShapeLinha prefix keeps these keys apart from point and polygon
                // keys with the same index in the dictionaries shared by all six shape handlers.
                var eventCollectionApontamentosName = $"InformacaoShapeLinha_CollectionChanged{e.NewStartingIndex}";
                var eventPropertyApontamentosName = $"InformacaoShapeLinha_PropertyChanged{e.NewStartingIndex}";

                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        if (e.NewItems != null)
                        {
                            // Each item must be an InformacaoShapeLinha and its Linhas must
                            // implement INotifyCollectionChanged, or a cast throws
                            // InvalidCastException.
                            foreach (InformacaoShapeLinha item in e.NewItems)
                            {
                                // An item back on the map may still hold an equal handler from before; it comes off first.
                                ((INotifyCollectionChanged)item.Linhas).CollectionChanged -= InformacaoShapeLinha_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                ((INotifyCollectionChanged)item.Linhas).CollectionChanged += InformacaoShapeLinha_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                // The property handler is swapped with the same take-off-then-add
                                // order as the Linhas handler above it.
                                item.PropertyChanged -= InformacaoShapeLinha_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                                item.PropertyChanged += InformacaoShapeLinha_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                                // From the added position on, each layer is built again at its item's index, so
                                // an inserted item's layer stands at its index and the later ones move up.
                                for (var i = e.NewStartingIndex; i < ColecaoDeInformacaoShapeLinha.Count; i++) CriarOuReemplazarLayerShapePolyLineKdTree(ColecaoDeInformacaoShapeLinha[i], i);
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // The layer is cleared at the removed item's old position. Like the points
                        // case, the clear does not depend on OldItems being present.
                        MapaComponentMaquina.ClearSpecificLayerLinhasKdTreeShapeLinha(e.OldStartingIndex);
                        if (e.OldItems != null)
                        {
                            // For example, removing index 0 looks up
                            // InformacaoShapeLinha_CollectionChanged0 and
                            // InformacaoShapeLinha_PropertyChanged0.
                            var eventCollectionApontamentosOldName = $"InformacaoShapeLinha_CollectionChanged{e.OldStartingIndex}";
                            var eventPropertyApontamentosOldName = $"InformacaoShapeLinha_PropertyChanged{e.OldStartingIndex}";

                            foreach (InformacaoShapeLinha item in e.OldItems)
                            {
                                // A handler is detached only when its key is found; a key with no
                                // entry is passed over.
                                if (eventCollectionHandlerDictionary.TryGetValue(eventCollectionApontamentosOldName, out var collectionChangedHandler))
                                {
                                    ((INotifyCollectionChanged)item.Linhas).CollectionChanged -= collectionChangedHandler;
                                }

                                if (eventPropertyHandlerDictionary.TryGetValue(eventPropertyApontamentosOldName, out var propertyChangedHandler))
                                {
                                    item.PropertyChanged -= propertyChangedHandler;
                                }
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // Reset clears only the line layers, and the handler dictionaries are left
                        // as they are.
                        MapaComponentMaquina.ClearAllLayerPontosKdTreeShapeLinha();
                        break;
                    // A Move builds the layers between the two positions again, as for points.
                    case NotifyCollectionChangedAction.Move:
                        // Example: a Move from 0 to 2 rebuilds polyline layers 0, 1 and 2, each
                        // from the item now at that index.
                        for (var i = Math.Min(e.OldStartingIndex, e.NewStartingIndex); i <= Math.Max(e.OldStartingIndex, e.NewStartingIndex); i++) CriarOuReemplazarLayerShapePolyLineKdTree(ColecaoDeInformacaoShapeLinha[i], i);
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        if (e.NewItems != null)
                        {
                            foreach (InformacaoShapeLinha item in e.NewItems)
                            {
                                // The stored handlers for this slot are detached from the outgoing
                                // item before fresh ones are attached.
                                var antigo = (InformacaoShapeLinha)e.OldItems![e.NewItems.IndexOf(item)];
                                // On Replace, NewStartingIndex is the slot's own index. For
                                // example, replacing index 1 reads the handlers stored under
                                // InformacaoShapeLinha_CollectionChanged1.
                                if (eventCollectionHandlerDictionary.TryGetValue(eventCollectionApontamentosName, out var collectionChangedHandler))
                                {
                                    ((INotifyCollectionChanged)antigo.Linhas).CollectionChanged -= collectionChangedHandler;
                                }

                                // The property handler stored for the slot is found the same way,
                                // by the key built from the prefix and NewStartingIndex.
                                if (eventPropertyHandlerDictionary.TryGetValue(eventPropertyApontamentosName, out var propertyChangedHandler))
                                {
                                    antigo.PropertyChanged -= propertyChangedHandler;
                                }

                                ((INotifyCollectionChanged)item.Linhas).CollectionChanged -= InformacaoShapeLinha_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                ((INotifyCollectionChanged)item.Linhas).CollectionChanged += InformacaoShapeLinha_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                // The incoming item is wired with the same index and keys that the
                                // outgoing item's handlers were looked up by.
                                item.PropertyChanged -= InformacaoShapeLinha_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                                item.PropertyChanged += InformacaoShapeLinha_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);

                                // The slot index is passed so the layer at that position is
                                // addressed.
                                CriarOuReemplazarLayerShapePolyLineKdTree(item, e.NewStartingIndex);
                            }
                        }
                        break;
                }
            }

            /// <summary>
            /// Polygon counterpart of the points handler, for ColecaoDeInformacaoShapePoligono. It
            /// watches each item's Poligonos and keeps one polygon layer per index.
            /// </summary>
            private void ColecaoInformacaoShapePoligono_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // The InformacaoShapePoligono prefix keeps these keys apart from the point and
                // line keys, and from the InformacaoShapePoligonoMutable keys used further down.
                var eventCollectionApontamentosName = $"InformacaoShapePoligono_CollectionChanged{e.NewStartingIndex}";
                var eventPropertyApontamentosName = $"InformacaoShapePoligono_PropertyChanged{e.NewStartingIndex}";

                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        if (e.NewItems != null)
                        {
                            // Each item must be an InformacaoShapePoligono and its Poligonos must
                            // implement INotifyCollectionChanged, or a cast throws
                            // InvalidCastException.
                            foreach (InformacaoShapePoligono item in e.NewItems)
                            {
                                // An item back on the map may still hold an equal handler from before; it comes off first.
                                ((INotifyCollectionChanged)item.Poligonos).CollectionChanged -= InformacaoShapePoligono_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                ((INotifyCollectionChanged)item.Poligonos).CollectionChanged += InformacaoShapePoligono_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                item.PropertyChanged -= InformacaoShapePoligono_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                                item.PropertyChanged += InformacaoShapePoligono_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                                // From the added position on, each layer is built again at its item's index, so
                                // an inserted item's layer stands at its index and the later ones move up.
                                for (var i = e.NewStartingIndex; i < ColecaoDeInformacaoShapePoligono.Count; i++) CriarOuReemplazarLayerShapePolygonosKdTree(ColecaoDeInformacaoShapePoligono[i], i);
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // Example: removing index 2 clears polygon layer 2, then detaches the
                        // handlers stored under InformacaoShapePoligono_CollectionChanged2 and
                        // InformacaoShapePoligono_PropertyChanged2.
                        MapaComponentMaquina.ClearSpecificLayerPolygonKdTreeShapePolygon(e.OldStartingIndex);
                        if (e.OldItems != null)
                        {
                            var eventCollectionApontamentosOldName = $"InformacaoShapePoligono_CollectionChanged{e.OldStartingIndex}";
                            var eventPropertyApontamentosOldName = $"InformacaoShapePoligono_PropertyChanged{e.OldStartingIndex}";

                            foreach (InformacaoShapePoligono item in e.OldItems)
                            {
                                // A missing key leaves the item's Poligonos subscription as it is.
                                if (eventCollectionHandlerDictionary.TryGetValue(eventCollectionApontamentosOldName, out var collectionChangedHandler))
                                {
                                    ((INotifyCollectionChanged)item.Poligonos).CollectionChanged -= collectionChangedHandler;
                                }

                                if (eventPropertyHandlerDictionary.TryGetValue(eventPropertyApontamentosOldName, out var propertyChangedHandler))
                                {
                                    item.PropertyChanged -= propertyChangedHandler;
                                }
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // Reset clears only the polygon layers; the handler dictionaries are left
                        // as they are.
                        MapaComponentMaquina.ClearAllLayerPolygonsKdTreeShapePolygon();
                        break;
                    // A Move builds the layers between the two positions again, as for points.
                    case NotifyCollectionChangedAction.Move:
                        // A Move to the same index makes the range a single index, so only that
                        // one polygon layer is rebuilt.
                        for (var i = Math.Min(e.OldStartingIndex, e.NewStartingIndex); i <= Math.Max(e.OldStartingIndex, e.NewStartingIndex); i++) CriarOuReemplazarLayerShapePolygonosKdTree(ColecaoDeInformacaoShapePoligono[i], i);
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        if (e.NewItems != null)
                        {
                            foreach (InformacaoShapePoligono item in e.NewItems)
                            {
                                // On Replace the index is unchanged, so the key from
                                // NewStartingIndex names the stored handlers for this slot. They
                                // are detached from the outgoing item before fresh ones are
                                // attached.
                                var antigo = (InformacaoShapePoligono)e.OldItems![e.NewItems.IndexOf(item)];
                                // The lookup uses the key built before the switch, which on
                                // Replace names the slot being replaced.
                                if (eventCollectionHandlerDictionary.TryGetValue(eventCollectionApontamentosName, out var collectionChangedHandler))
                                {
                                    ((INotifyCollectionChanged)antigo.Poligonos).CollectionChanged -= collectionChangedHandler;
                                }

                                if (eventPropertyHandlerDictionary.TryGetValue(eventPropertyApontamentosName, out var propertyChangedHandler))
                                {
                                    antigo.PropertyChanged -= propertyChangedHandler;
                                }

                                ((INotifyCollectionChanged)item.Poligonos).CollectionChanged -= InformacaoShapePoligono_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                ((INotifyCollectionChanged)item.Poligonos).CollectionChanged += InformacaoShapePoligono_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                item.PropertyChanged -= InformacaoShapePoligono_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                                item.PropertyChanged += InformacaoShapePoligono_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                                // Only the layer at the slot's index is rebuilt; the other polygon
                                // layers are not touched here.
                                CriarOuReemplazarLayerShapePolygonosKdTree(item, e.NewStartingIndex);
                            }
                        }
                        break;
                }
            }

    /// <summary>
    /// Handles ColecaoDeInformacaoShapePontoMutable. It holds the same InformacaoShapePonto type as
    /// the plain points collection, but it feeds the mutable point layers through
    /// CriarOuReemplazarLayerPontosMutable and the Mutable clear methods.
    /// </summary>
    private void ColecaoInformacaoShapePontoMutable_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // The Mutable prefix matters here. The same index can be in use in both point
                // collections, and without the prefix both would use
                // InformacaoShapePonto_CollectionChanged0 for index 0 in the shared dictionaries.
                var eventCollectionApontamentosName = $"InformacaoShapePontoMutable_CollectionChanged{e.NewStartingIndex}";
                var eventPropertyApontamentosName = $"InformacaoShapePontoMutable_PropertyChanged{e.NewStartingIndex}";


                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        if (e.NewItems != null)
                        {
                            // Each item must be an InformacaoShapePonto and its Pontos must
                            // implement INotifyCollectionChanged, or a cast throws
                            // InvalidCastException.
                            foreach (InformacaoShapePonto item in e.NewItems)
                            {
                                // An item back on the map may still hold an equal handler from before; it comes off first.
                                ((INotifyCollectionChanged)item.Pontos).CollectionChanged -= InformacaoShapePontoMutable_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                ((INotifyCollectionChanged)item.Pontos).CollectionChanged += InformacaoShapePontoMutable_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                // The property handler is taken off and added again in the same
                                // order as the Pontos handler, under the Mutable property key.
                                item.PropertyChanged -= InformacaoShapePontoMutable_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                                item.PropertyChanged += InformacaoShapePontoMutable_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                                // From the added position on, each layer is built again at its item's index, so
                                // an inserted item's layer stands at its index and the later ones move up.
                                for (var i = e.NewStartingIndex; i < ColecaoDeInformacaoShapePontoMutable.Count; i++) CriarOuReemplazarLayerPontosMutable(ColecaoDeInformacaoShapePontoMutable[i], i);
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // Mutable point layers are cleared by position through their own method,
                        // separate from the KdTree point layers that the plain points handler
                        // clears.
                        MapaComponentMaquina.ClearSpecificLayerPontosMutable(e.OldStartingIndex);
                        if (e.OldItems != null)
                        {
                            // For example, a removal at index 4 looks up
                            // InformacaoShapePontoMutable_CollectionChanged4 and
                            // InformacaoShapePontoMutable_PropertyChanged4.
                            var eventCollectionApontamentosOldName = $"InformacaoShapePontoMutable_CollectionChanged{e.OldStartingIndex}";
                            var eventPropertyApontamentosOldName = $"InformacaoShapePontoMutable_PropertyChanged{e.OldStartingIndex}";


                            foreach (InformacaoShapePonto item in e.OldItems)
                            {
                                // A handler is detached only when its key has an entry.
                                if (eventCollectionHandlerDictionary.TryGetValue(eventCollectionApontamentosOldName, out var collectionChangedHandler))
                                {
                                    ((INotifyCollectionChanged)item.Pontos).CollectionChanged -= collectionChangedHandler;
                                }

                                if (eventPropertyHandlerDictionary.TryGetValue(eventPropertyApontamentosOldName, out var propertyChangedHandler))
                                {
                                    item.PropertyChanged -= propertyChangedHandler;
                                }
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // Only the mutable point layers are asked to clear here; the plain points
                        // handler has its own Reset call.
                        MapaComponentMaquina.ClearAllLayersPontosPrimitivesMutable();
                        break;
                    // A Move builds the layers between the two positions again, as for points.
                    case NotifyCollectionChangedAction.Move:
                        // Example: a Move from 2 to 5 rebuilds mutable point layers 2 to 5 from
                        // the items now at those indices.
                        for (var i = Math.Min(e.OldStartingIndex, e.NewStartingIndex); i <= Math.Max(e.OldStartingIndex, e.NewStartingIndex); i++) CriarOuReemplazarLayerPontosMutable(ColecaoDeInformacaoShapePontoMutable[i], i);
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        if (e.NewItems != null)
                        {
                            foreach (InformacaoShapePonto item in e.NewItems)
                            {
                                // The stored handlers for this slot are detached from the outgoing
                                // item before fresh ones are attached.
                                var antigo = (InformacaoShapePonto)e.OldItems![e.NewItems.IndexOf(item)];
                                // The key comes from NewStartingIndex, which on Replace is the
                                // slot being replaced, so the handlers found are the ones stored
                                // for that slot.
                                if (eventCollectionHandlerDictionary.TryGetValue(eventCollectionApontamentosName, out var collectionChangedHandler))
                                {
                                    ((INotifyCollectionChanged)antigo.Pontos).CollectionChanged -= collectionChangedHandler;
                                }

                                if (eventPropertyHandlerDictionary.TryGetValue(eventPropertyApontamentosName, out var propertyChangedHandler))
                                {
                                    antigo.PropertyChanged -= propertyChangedHandler;
                                }

                                ((INotifyCollectionChanged)item.Pontos).CollectionChanged -= InformacaoShapePontoMutable_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                ((INotifyCollectionChanged)item.Pontos).CollectionChanged += InformacaoShapePontoMutable_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                // The incoming item is wired with the same index and Mutable keys
                                // that the lookup above used.
                                item.PropertyChanged -= InformacaoShapePontoMutable_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                                item.PropertyChanged += InformacaoShapePontoMutable_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                                // The slot index is passed, so the mutable point layer at that
                                // position is the one rebuilt for the incoming item.
                                CriarOuReemplazarLayerPontosMutable(item, e.NewStartingIndex);
                            }
                        }
                        break;
                }
            }

            /// <summary>
            /// Mutable counterpart of the lines handler, for ColecaoDeInformacaoShapeLinhaMutable.
            /// Its layers go through CriarOuReemplazarLayerPolyLineMutable and the Mutable polyline
            /// clear methods.
            /// </summary>
            private void ColecaoInformacaoShapeLinhaMutable_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // The InformacaoShapeLinhaMutable prefix keeps these keys apart from the plain
                // line keys, even though both collections hold InformacaoShapeLinha items.
                var eventCollectionApontamentosName = $"InformacaoShapeLinhaMutable_CollectionChanged{e.NewStartingIndex}";
                var eventPropertyApontamentosName = $"InformacaoShapeLinhaMutable_PropertyChanged{e.NewStartingIndex}";

                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        if (e.NewItems != null)
                        {
                            // Each item must be an InformacaoShapeLinha and its Linhas must
                            // implement INotifyCollectionChanged, or a cast throws
                            // InvalidCastException.
                            foreach (InformacaoShapeLinha item in e.NewItems)
                            {
                                // An item back on the map may still hold an equal handler from before; it comes off first.
                                ((INotifyCollectionChanged)item.Linhas).CollectionChanged -= InformacaoShapeLinhaMutable_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                ((INotifyCollectionChanged)item.Linhas).CollectionChanged += InformacaoShapeLinhaMutable_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                item.PropertyChanged -= InformacaoShapeLinhaMutable_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                                item.PropertyChanged += InformacaoShapeLinhaMutable_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                                // From the added position on, each layer is built again at its item's index, so
                                // an inserted item's layer stands at its index and the later ones move up.
                                for (var i = e.NewStartingIndex; i < ColecaoDeInformacaoShapeLinhaMutable.Count; i++) CriarOuReemplazarLayerPolyLineMutable(ColecaoDeInformacaoShapeLinhaMutable[i], i);
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // The mutable polyline layer at the removed position is cleared first,
                        // whether or not OldItems is present.
                        MapaComponentMaquina.ClearSpecificLayerPolylineMutable(e.OldStartingIndex);
                        if (e.OldItems != null)
                        {
                            // For example, removing index 1 looks up
                            // InformacaoShapeLinhaMutable_CollectionChanged1 and
                            // InformacaoShapeLinhaMutable_PropertyChanged1.
                            var eventCollectionApontamentosOldName = $"InformacaoShapeLinhaMutable_CollectionChanged{e.OldStartingIndex}";
                            var eventPropertyApontamentosOldName = $"InformacaoShapeLinhaMutable_PropertyChanged{e.OldStartingIndex}";

                            foreach (InformacaoShapeLinha item in e.OldItems)
                            {
                                if (eventCollectionHandlerDictionary.TryGetValue(eventCollectionApontamentosOldName, out var collectionChangedHandler))
                                {
                                    ((INotifyCollectionChanged)item.Linhas).CollectionChanged -= collectionChangedHandler;
                                }

                                if (eventPropertyHandlerDictionary.TryGetValue(eventPropertyApontamentosOldName, out var propertyChangedHandler))
                                {
                                    item.PropertyChanged -= propertyChangedHandler;
                                }
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // Only the mutable polyline layers are asked to clear; the plain line
                        // layers have their own Reset call.
                        MapaComponentMaquina.ClearAllLayersPolyLinePrimitivesMutable();
                        break;
                    // A Move builds the layers between the two positions again, as for points.
                    case NotifyCollectionChangedAction.Move:
                        // Example: a Move from 3 to 0 rebuilds mutable polyline layers 0 through
                        // 3.
                        for (var i = Math.Min(e.OldStartingIndex, e.NewStartingIndex); i <= Math.Max(e.OldStartingIndex, e.NewStartingIndex); i++) CriarOuReemplazarLayerPolyLineMutable(ColecaoDeInformacaoShapeLinhaMutable[i], i);
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        if (e.NewItems != null)
                        {
                            foreach (InformacaoShapeLinha item in e.NewItems)
                            {
                                // The stored handlers for this slot are detached from the outgoing
                                // item before fresh ones are attached.
                                var antigo = (InformacaoShapeLinha)e.OldItems![e.NewItems.IndexOf(item)];
                                // The lookup uses the key built from the slot's index, so the
                                // handlers found are the ones stored for that slot.
                                if (eventCollectionHandlerDictionary.TryGetValue(eventCollectionApontamentosName, out var collectionChangedHandler))
                                {
                                    ((INotifyCollectionChanged)antigo.Linhas).CollectionChanged -= collectionChangedHandler;
                                }

                                if (eventPropertyHandlerDictionary.TryGetValue(eventPropertyApontamentosName, out var propertyChangedHandler))
                                {
                                    antigo.PropertyChanged -= propertyChangedHandler;
                                }

                                ((INotifyCollectionChanged)item.Linhas).CollectionChanged -= InformacaoShapeLinhaMutable_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                ((INotifyCollectionChanged)item.Linhas).CollectionChanged += InformacaoShapeLinhaMutable_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                item.PropertyChanged -= InformacaoShapeLinhaMutable_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                                item.PropertyChanged += InformacaoShapeLinhaMutable_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                                // The slot index is passed, so the mutable polyline layer at that
                                // position is rebuilt for the incoming item.
                                CriarOuReemplazarLayerPolyLineMutable(item, e.NewStartingIndex);
                            }
                        }
                        break;
                }
            }

            /// <summary>
            /// Mutable counterpart of the polygons handler, for
            /// ColecaoDeInformacaoShapePoligonoMutable. Its layers go through
            /// CriarOuReemplazarLayerPolygonosMutable and the Mutable polygon clear methods.
            /// </summary>
            private void ColecaoInformacaoShapePoligonoMutable_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // The InformacaoShapePoligonoMutable prefix keeps these keys apart from the plain
                // polygon keys for the same index in the shared dictionaries.
                var eventCollectionApontamentosName = $"InformacaoShapePoligonoMutable_CollectionChanged{e.NewStartingIndex}";
                var eventPropertyApontamentosName = $"InformacaoShapePoligonoMutable_PropertyChanged{e.NewStartingIndex}";

                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        if (e.NewItems != null)
                        {
                            // Each item must be an InformacaoShapePoligono and its Poligonos must
                            // implement INotifyCollectionChanged, or a cast throws
                            // InvalidCastException.
                            foreach (InformacaoShapePoligono item in e.NewItems)
                            {
                                // An item back on the map may still hold an equal handler from before; it comes off first.
                                ((INotifyCollectionChanged)item.Poligonos).CollectionChanged -= InformacaoShapePoligonoMutable_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                ((INotifyCollectionChanged)item.Poligonos).CollectionChanged += InformacaoShapePoligonoMutable_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                item.PropertyChanged -= InformacaoShapePoligonoMutable_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                                item.PropertyChanged += InformacaoShapePoligonoMutable_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                                // From the added position on, each layer is built again at its item's index, so
                                // an inserted item's layer stands at its index and the later ones move up.
                                for (var i = e.NewStartingIndex; i < ColecaoDeInformacaoShapePoligonoMutable.Count; i++) CriarOuReemplazarLayerPolygonosMutable(ColecaoDeInformacaoShapePoligonoMutable[i], i);
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // The mutable polygon layer at the removed position is cleared before any
                        // handler is detached.
                        MapaComponentMaquina.ClearSpecificLayerPolygonMutable(e.OldStartingIndex);
                        if (e.OldItems != null)
                        {
                            // For example, removing index 0 looks up
                            // InformacaoShapePoligonoMutable_CollectionChanged0 and
                            // InformacaoShapePoligonoMutable_PropertyChanged0.
                            var eventCollectionApontamentosOldName = $"InformacaoShapePoligonoMutable_CollectionChanged{e.OldStartingIndex}";
                            var eventPropertyApontamentosOldName = $"InformacaoShapePoligonoMutable_PropertyChanged{e.OldStartingIndex}";

                            foreach (InformacaoShapePoligono item in e.OldItems)
                            {
                                if (eventCollectionHandlerDictionary.TryGetValue(eventCollectionApontamentosOldName, out var collectionChangedHandler))
                                {
                                    ((INotifyCollectionChanged)item.Poligonos).CollectionChanged -= collectionChangedHandler;
                                }

                                if (eventPropertyHandlerDictionary.TryGetValue(eventPropertyApontamentosOldName, out var propertyChangedHandler))
                                {
                                    item.PropertyChanged -= propertyChangedHandler;
                                }
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // Only the mutable polygon layers are asked to clear; the plain polygon
                        // layers have their own Reset call.
                        MapaComponentMaquina.ClearAllLayersPolygonoPrimitivesMutable();
                        break;
                    // A Move builds the layers between the two positions again, as for points.
                    case NotifyCollectionChangedAction.Move:
                        // Example: a Move from 1 to 4 rebuilds mutable polygon layers 1 to 4, each
                        // from the item now at that index.
                        for (var i = Math.Min(e.OldStartingIndex, e.NewStartingIndex); i <= Math.Max(e.OldStartingIndex, e.NewStartingIndex); i++) CriarOuReemplazarLayerPolygonosMutable(ColecaoDeInformacaoShapePoligonoMutable[i], i);
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        if (e.NewItems != null)
                        {
                            foreach (InformacaoShapePoligono item in e.NewItems)
                            {
                                // The stored handlers for this slot are detached from the outgoing
                                // item before fresh ones are attached.
                                var antigo = (InformacaoShapePoligono)e.OldItems![e.NewItems.IndexOf(item)];
                                // The lookup uses the key built from the slot's index, so the
                                // handlers found are the ones stored for that slot.
                                if (eventCollectionHandlerDictionary.TryGetValue(eventCollectionApontamentosName, out var collectionChangedHandler))
                                {
                                    ((INotifyCollectionChanged)antigo.Poligonos).CollectionChanged -= collectionChangedHandler;
                                }

                                if (eventPropertyHandlerDictionary.TryGetValue(eventPropertyApontamentosName, out var propertyChangedHandler))
                                {
                                    antigo.PropertyChanged -= propertyChangedHandler;
                                }

                                ((INotifyCollectionChanged)item.Poligonos).CollectionChanged -= InformacaoShapePoligonoMutable_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                ((INotifyCollectionChanged)item.Poligonos).CollectionChanged += InformacaoShapePoligonoMutable_CollectionChanged(e.NewStartingIndex, eventCollectionApontamentosName);
                                item.PropertyChanged -= InformacaoShapePoligonoMutable_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                                item.PropertyChanged += InformacaoShapePoligonoMutable_PropertyChanged(e.NewStartingIndex, eventPropertyApontamentosName);
                                // The slot index is passed, so the mutable polygon layer at that
                                // position is rebuilt for the incoming item; the other layers are
                                // not touched.
                                CriarOuReemplazarLayerPolygonosMutable(item, e.NewStartingIndex);
                            }
                        }
                        break;
                }
            }

}
