/*
 * Keeps the map component of MapaShapeMaquinaUI in step with the observable collections bound to
 * it. Static callbacks run when an Avalonia property gets a new value. For line and polygon shapes
 * they move the collection handler and the per-item handlers from the old collection to the new
 * one, then clear and redraw that shape layer. The device callback turns the device list into
 * eight collections, each holding one alarm or telemetry collection per device, in device order.
 * Instance handlers read those collections of collections and react to Add, Remove, Reset and
 * Replace. They attach handlers to each inner collection as it arrives and add, remove or clear
 * the matching KdTree layers through MapaComponentMaquina.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Avalonia;
using Solribex.Apresentacao.Graficos.Avalonia;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloVeiculo.Dados;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitente;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitenteResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontual;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontualResumida;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia;

public partial class MapaShapeMaquinaUI : MapaShapeUI
{
    /// <summary>
    ///     Metodo para atribuir o eventos do ColecaoInformacaoShapeLinha
    /// </summary>
    /// <param name="mapaShapeMaquinaUi"></param>
    /// <param name="e"></param>
    private static void ColecaoDeInformacaoShapeLinhaMutablePropertyChanged(MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        // These are direct casts. A null old or new value stays null, and a value of any other
        // type throws InvalidCastException before any handler is moved.
        var novaColecao = (ObservableCollection<InformacaoShapeLinha>?)e.NewValue;
        var antigaColecao = (ObservableCollection<InformacaoShapeLinha>?)e.OldValue;
        // The collection-level handler follows the value. Taking it off the old collection first
        // means an old collection that is still referenced elsewhere no longer drives this map.
        if (antigaColecao is INotifyCollectionChanged oldCollection)
            oldCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoInformacaoShapeLinhaMutable_CollectionChanged;
        if (novaColecao is INotifyCollectionChanged newCollection)
            newCollection.CollectionChanged += mapaShapeMaquinaUi.ColecaoInformacaoShapeLinhaMutable_CollectionChanged;
        // The detach loop runs before the new items are wired. An item present in both collections
        // is first taken off under its old index and then wired again under its new one.
        if (antigaColecao is not null)
            for (var i = 0; i < antigaColecao.Count; i++)
            {
                var informacaoShapeLinha = antigaColecao[i];
                // Per-item handlers are looked up by a string key, not by delegate. The key is the
                // handler method's name followed by the item's position in the old collection, so
                // the item at index 2 is looked up under
                // InformacaoShapeLinhaMutable_CollectionChanged2.
                var collectionHandlerName = $"{nameof(InformacaoShapeLinhaMutable_CollectionChanged)}{i}";
                // TryGetValue makes a missing key a no-op: no handler is removed for that index
                // and no error is raised.
                if (mapaShapeMaquinaUi.eventCollectionHandlerDictionary.TryGetValue(collectionHandlerName, out var collectionHandler))
                    ((INotifyCollectionChanged)informacaoShapeLinha.Linhas).CollectionChanged -= collectionHandler;
                // The property handler is looked up in a second dictionary under its own name
                // prefix, so the two handlers for one index never share a key.
                var propertyHandlerName = $"{nameof(InformacaoShapeLinhaMutable_PropertyChanged)}{i}";
                if (mapaShapeMaquinaUi.eventPropertyHandlerDictionary.TryGetValue(propertyHandlerName, out var propertyHandler))
                    informacaoShapeLinha.PropertyChanged -= propertyHandler;
            }

        // Each item of the new collection gets one handler on its Linhas collection and one
        // PropertyChanged handler, both built from its index i and its key.
        if (novaColecao is not null)
            for (var i = 0; i < novaColecao.Count; i++)
            {
                var informacaoShapeLinha = novaColecao[i];
                // These keys follow the same pattern as the detach loop. A later property change
                // therefore computes the same key for the item at this position.
                var collectionHandlerName = $"{nameof(InformacaoShapeLinhaMutable_CollectionChanged)}{i}";
                var propertyHandlerName = $"{nameof(InformacaoShapeLinhaMutable_PropertyChanged)}{i}";
                // An item back on the map may still hold an equal handler from before; it comes off first.
                ((INotifyCollectionChanged)informacaoShapeLinha.Linhas).CollectionChanged -= mapaShapeMaquinaUi.InformacaoShapeLinhaMutable_CollectionChanged(i, collectionHandlerName);
                ((INotifyCollectionChanged)informacaoShapeLinha.Linhas).CollectionChanged += mapaShapeMaquinaUi.InformacaoShapeLinhaMutable_CollectionChanged(i, collectionHandlerName);
                informacaoShapeLinha.PropertyChanged -= mapaShapeMaquinaUi.InformacaoShapeLinhaMutable_PropertyChanged(i, propertyHandlerName);
                informacaoShapeLinha.PropertyChanged += mapaShapeMaquinaUi.InformacaoShapeLinhaMutable_PropertyChanged(i, propertyHandlerName);
            }

        // Every polyline primitive is cleared before the redraw. Lines of items that left the
        // collection are gone, and those that stayed are drawn again.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayersPolyLinePrimitivesMutable();
        // The redraw reads the property itself rather than novaColecao. A null value leaves the
        // map with no polylines at all.
        if (mapaShapeMaquinaUi.ColecaoDeInformacaoShapeLinhaMutable is null) return;
        // One CriarOuReemplazarLayerPolyLineMutable call per item, in collection order.
        foreach (var informacaoShapeLinha in mapaShapeMaquinaUi.ColecaoDeInformacaoShapeLinhaMutable) mapaShapeMaquinaUi.CriarOuReemplazarLayerPolyLineMutable(informacaoShapeLinha);
    }

    /// <summary>
    ///     Metodo para atribuir o eventos do ColecaoInformacaoShapePoligono
    /// </summary>
    /// <param name="mapaShapeMaquinaUi"></param>
    /// <param name="e"></param>
    private static void ColecaoDeInformacaoShapePoligonoMutablePropertyChanged(MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        // The polygon callback takes the same steps as the line callback, with Poligonos in place
        // of Linhas.
        var novaColecao = (ObservableCollection<InformacaoShapePoligono>?)e.NewValue;
        var antigaColecao = (ObservableCollection<InformacaoShapePoligono>?)e.OldValue;
        if (antigaColecao is INotifyCollectionChanged oldCollection)
            oldCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoInformacaoShapePoligonoMutable_CollectionChanged;
        if (novaColecao is INotifyCollectionChanged newCollection)
            newCollection.CollectionChanged += mapaShapeMaquinaUi.ColecaoInformacaoShapePoligonoMutable_CollectionChanged;
        if (antigaColecao is not null)
            for (var i = 0; i < antigaColecao.Count; i++)
            {
                var informacaoShapePoligono = antigaColecao[i];
                // This prefix differs from the line prefix, so index 0 gives
                // InformacaoShapePoligonoMutable_CollectionChanged0. Line and polygon handlers at
                // the same index never collide, even though both use
                // eventCollectionHandlerDictionary and eventPropertyHandlerDictionary.
                var collectionHandlerName = $"{nameof(InformacaoShapePoligonoMutable_CollectionChanged)}{i}";
                if (mapaShapeMaquinaUi.eventCollectionHandlerDictionary.TryGetValue(collectionHandlerName, out var collectionHandler))
                    ((INotifyCollectionChanged)informacaoShapePoligono.Poligonos).CollectionChanged -= collectionHandler;
                var propertyHandlerName = $"{nameof(InformacaoShapePoligonoMutable_PropertyChanged)}{i}";
                if (mapaShapeMaquinaUi.eventPropertyHandlerDictionary.TryGetValue(propertyHandlerName, out var propertyHandler))
                    informacaoShapePoligono.PropertyChanged -= propertyHandler;
            }

        // The wiring matches the line case: each item's handlers are built for its index, taken
        // off, then added.
        if (novaColecao is not null)
            for (var i = 0; i < novaColecao.Count; i++)
            {
                var informacaoShapePoligono = novaColecao[i];
                var collectionHandlerName = $"{nameof(InformacaoShapePoligonoMutable_CollectionChanged)}{i}";
                var propertyHandlerName = $"{nameof(InformacaoShapePoligonoMutable_PropertyChanged)}{i}";
                // An item back on the map may still hold an equal handler from before; it comes off first.
                ((INotifyCollectionChanged)informacaoShapePoligono.Poligonos).CollectionChanged -= mapaShapeMaquinaUi.InformacaoShapePoligonoMutable_CollectionChanged(i, collectionHandlerName);
                ((INotifyCollectionChanged)informacaoShapePoligono.Poligonos).CollectionChanged += mapaShapeMaquinaUi.InformacaoShapePoligonoMutable_CollectionChanged(i, collectionHandlerName);
                informacaoShapePoligono.PropertyChanged -= mapaShapeMaquinaUi.InformacaoShapePoligonoMutable_PropertyChanged(i, propertyHandlerName);
                informacaoShapePoligono.PropertyChanged += mapaShapeMaquinaUi.InformacaoShapePoligonoMutable_PropertyChanged(i, propertyHandlerName);
            }

        // Only polygon primitives are cleared here. Polylines drawn by the line callback stay on
        // the map.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayersPolygonoPrimitivesMutable();
        // A null property leaves no polygons drawn.
        if (mapaShapeMaquinaUi.ColecaoDeInformacaoShapePoligonoMutable is null) return;
        foreach (var informacaoShapePoligono in mapaShapeMaquinaUi.ColecaoDeInformacaoShapePoligonoMutable) mapaShapeMaquinaUi.CriarOuReemplazarLayerPolygonosMutable(informacaoShapePoligono);
    }

    private static void ManobraInfoPropertyChanged(MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        // Only the new value is read; the old one plays no part.
        var manobraInfo = (ManobraInfo?)e.NewValue;
        // A null value returns early. This callback then leaves the map as it was, including any
        // maneuver set earlier.
        if (manobraInfo is null) return;
        // The five fields go through unchanged to MapaComponent, not to MapaComponentMaquina.
        mapaShapeMaquinaUi.MapaComponent.SetManobra(
            manobraInfo.Size,
            manobraInfo.Paint,
            manobraInfo.Position,
            manobraInfo.Angle,
            manobraInfo.Direita
        );
    }

    /// <summary>
    ///     Atualiza as colecoes de apontamentos e telemetrias dos dispositivos
    /// </summary>
    /// <param name="mapaShapeMaquinaUi"></param>
    /// <param name="e"></param>
    private static void DispositivosTrabalhandoPorAplicacaoPropertyChanged(MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        // These are the same direct casts as in the shape callbacks, with the same
        // InvalidCastException on a value of another type.
        var novaColecao = (ObservableCollection<DispositivoTrabalhandoPorAplicacao>?)e.NewValue;
        var antigaColecao = (ObservableCollection<DispositivoTrabalhandoPorAplicacao>?)e.OldValue;
        // The handler moves from the old device list to the new one before the derived collections
        // are rebuilt.
        if (antigaColecao is INotifyCollectionChanged oldCollection)
            oldCollection.CollectionChanged -= mapaShapeMaquinaUi.DispositivoTrabalhandoPorAplicacao_CollectionChanged;
        if (novaColecao is INotifyCollectionChanged newCollection)
            newCollection.CollectionChanged += mapaShapeMaquinaUi.DispositivoTrabalhandoPorAplicacao_CollectionChanged;
        // The null test reads the property, not novaColecao. When there is no device list, all
        // eight derived collections are set to null together, so none of them still holds
        // collections from the previous devices.
        if (mapaShapeMaquinaUi.DispositivosTrabalhandoPorAplicacao is null)
        {
            mapaShapeMaquinaUi.ColecaoDeColecaoApontamentoAlarme = null;
            mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaPontual = null;
            mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaIntermitente = null;
            mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaContinua = null;
            mapaShapeMaquinaUi.ColecaoDeColecaoApontamentoAlarmeResumido = null;
            mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaPontualResumida = null;
            mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaIntermitenteResumida = null;
            mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaContinuaResumida = null;
        }
        else
        {
            // Each derived collection is replaced by a fresh empty one and then filled below. Its
            // entries therefore come only from the current devices and never mix with earlier
            // ones.
            mapaShapeMaquinaUi.ColecaoDeColecaoApontamentoAlarme = [];
            mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaPontual = [];
            mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaIntermitente = [];
            mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaContinua = [];
            mapaShapeMaquinaUi.ColecaoDeColecaoApontamentoAlarmeResumido = [];
            mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaPontualResumida = [];
            mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaIntermitenteResumida = [];
            mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaContinuaResumida = [];
            // Device order is kept in all eight collections. With three devices, each collection
            // ends with three entries, and entry 1 of every one belongs to the second device.
            foreach (var item in mapaShapeMaquinaUi.DispositivosTrabalhandoPorAplicacao)
            {
                // The null-conditional Add reads the property again after the assignment above.
                // Each device's collection goes to whatever collection the property holds at this
                // point.
                mapaShapeMaquinaUi.ColecaoDeColecaoApontamentoAlarme?.Add(item.ColecaoApontamentoAlarme);
                mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaPontual?.Add(item.ColecaoTelemetriaPontual);
                mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaIntermitente?.Add(item.ColecaoTelemetriaIntermitente);
                mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaContinua?.Add(item.ColecaoTelemetriaContinua);
                mapaShapeMaquinaUi.ColecaoDeColecaoApontamentoAlarmeResumido?.Add(item.ColecaoApontamentoAlarmeResumido);
                mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaPontualResumida?.Add(item.ColecaoTelemetriaPontualResumida);
                mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaIntermitenteResumida?.Add(item.ColecaoTelemetriaIntermitenteResumida);
                mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaContinuaResumida?.Add(item.ColecaoTelemetriaContinuaResumida);
            }
        }
    }

    /// <summary>
    /// Three steps clear the implement state together: the implements drawn by the map component,
    /// then its ImplementIndexDictionary, then CurrentImplementIndex is set to -1.
    /// </summary>
    private void ClearAllImplements()
    {
        MapaComponentMaquina.ClearAllImplements();
        MapaComponentMaquina.ImplementIndexDictionary.Clear();
        CurrentImplementIndex = -1;
    }

    #region Colecoes

    /// <summary>
    ///     Evento que observa a colecao de apontamento/alarme.
    /// </summary>
    private void ColecaoApontamentoAlarme_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // The guard reads the collection of collections, not the event. When it is null or empty,
        // every alarm layer is cleared whatever the action, so removing the last entry lands here
        // and not in the Remove case.
        if (ColecaoDeColecaoApontamentoAlarme == null || ColecaoDeColecaoApontamentoAlarme.Count == 0)
        {
            MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarme();
        }
        else
        {
            // Only Add, Remove, Reset and Replace have cases. A Move falls through the switch and
            // leaves the alarm layers where they were.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Add ignores NewStartingIndex. Each collection in NewItems is wired and then
                    // drawn, in the order the event lists them.
                    if (e.NewItems is not null)
                        foreach (ColecaoApontamentoAlarme colecao in e.NewItems)
                        {
                            //REMOVE (IMPORTANTE SE FAZ O ADD E REMOVE BASTANTE)
                            colecao.Alarmes.CollectionChanged -= ApontamentoAlarme_CollectionChanged;
                            colecao.PropertyChanged -= ApontamentoAlarme_PropertyChanged;
                            //REGISTRAR EVENTO
                            colecao.Alarmes.CollectionChanged += ApontamentoAlarme_CollectionChanged;
                            colecao.PropertyChanged += ApontamentoAlarme_PropertyChanged;
                            MapaComponentMaquina.CriarOuReemplazarApontamentoAlarme(colecao);
                        }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    // One layer is cleared per event, at OldStartingIndex. Removing the entry at
                    // index 2 clears the alarm layer at index 2 and nothing else.
                    MapaComponentMaquina.ClearSpecificLayerPontosKdTreeApontamentoAlarme(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A Reset raised while entries remain clears every layer here. A Reset raised
                    // by emptying the collection has already been caught by the guard.
                    MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarme();
                    break;
                // Replace detaches the outgoing collection, then builds the layers again in the
                // collection's order, each collection wired as Add wires it.
                case NotifyCollectionChangedAction.Replace:
                    // The null-forgiving operator assumes OldItems is set, as it is for a Replace
                    // event. Only the outgoing collection is detached here.
                    foreach (ColecaoApontamentoAlarme colecao in e.OldItems!)
                    {
                        colecao.Alarmes.CollectionChanged -= ApontamentoAlarme_CollectionChanged;
                        colecao.PropertyChanged -= ApontamentoAlarme_PropertyChanged;
                    }
                    // Clearing all layers before re-adding keeps each layer's position equal to
                    // its entry's position. With three entries and entry 1 replaced, the call
                    // below redraws layers 0, 1 and 2.
                    MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarme();
                    // The recursive call passes the guard, since the count is above zero, and runs
                    // the Add case. ToList hands it a snapshot of the current entries. Entries
                    // that were not replaced go through the remove-then-add wiring again, so each
                    // still ends with a single handler of each kind.
                    ColecaoApontamentoAlarme_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ColecaoDeColecaoApontamentoAlarme.ToList(), 0));
                    break;
            }
        }
    }

    /// <summary>
    ///     Evento que observa a colecao de telemetria pontual.
    /// </summary>
    private void ColecaoTelemetriaPontual_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // The guard works as in the alarm handler: a null or empty collection of collections
        // clears every point telemetry layer, whatever the action.
        if (ColecaoDeColecaoTelemetriaPontual == null || ColecaoDeColecaoTelemetriaPontual.Count == 0)
        {
            MapaComponentMaquina.ClearAllLayerPontosKdTreeTelemetriaPontual();
        }
        else
        {
            // Only Add, Remove, Reset and Replace have cases. A Move leaves the point telemetry
            // layers unchanged.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Add ignores NewStartingIndex. Each incoming collection is wired and drawn in
                    // NewItems order.
                    if (e.NewItems is not null)
                        foreach (ColecaoTelemetriaPontual colecao in e.NewItems)
                        {
                            //REMOVE (IMPORTANTE SE FAZ O ADD E REMOVE BASTANTE)
                            colecao.Telemetrias.CollectionChanged -= TelemetriasPontoal_CollectionChanged;
                            colecao.PropertyChanged -= ColecaoTelemetriaPontual_PropertyChanged;
                            //REGISTRAR EVENTO
                            colecao.Telemetrias.CollectionChanged += TelemetriasPontoal_CollectionChanged;
                            colecao.PropertyChanged += ColecaoTelemetriaPontual_PropertyChanged;
                            MapaComponentMaquina.CriarOuReemplazarTelemetriaPontoal(colecao);
                        }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    // One layer is cleared per event, at OldStartingIndex.
                    MapaComponentMaquina.ClearSpecificLayerPontosKdTreeTelemetriaPontual(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // This case is reached only while entries remain. A Reset that empties the
                    // collection is handled by the guard.
                    MapaComponentMaquina.ClearAllLayerPontosKdTreeTelemetriaPontual();
                    break;
                // Replace detaches the outgoing collection and builds the layers again, as above.
                case NotifyCollectionChangedAction.Replace:
                    // Only the replaced collection is detached. The entries that stay are wired
                    // again by the Add pass below.
                    foreach (ColecaoTelemetriaPontual colecao in e.OldItems!)
                    {
                        colecao.Telemetrias.CollectionChanged -= TelemetriasPontoal_CollectionChanged;
                        colecao.PropertyChanged -= ColecaoTelemetriaPontual_PropertyChanged;
                    }
                    MapaComponentMaquina.ClearAllLayerPontosKdTreeTelemetriaPontual();
                    // After clearing every layer, a snapshot of all current entries is fed back
                    // through this handler as one Add starting at index 0. Layer order then
                    // matches collection order.
                    ColecaoTelemetriaPontual_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ColecaoDeColecaoTelemetriaPontual.ToList(), 0));
                    break;
            }
        }
    }

    /// <summary>
    ///     Evento que observa a colecao de telemetria intermitente.
    /// </summary>
    private void ColecaoTelemetriaIntermitente_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Intermittent telemetry uses the polyline KdTree layers. A null or empty collection of
        // collections clears all of them, whatever the action.
        if (ColecaoDeColecaoTelemetriaIntermitente == null || ColecaoDeColecaoTelemetriaIntermitente.Count == 0)
        {
            MapaComponentMaquina.ClearAllLayerPolylinesKdTreeTelemetriaIntermitente();
        }
        else
        {
            // Only Add, Remove, Reset and Replace have cases. A Move leaves the intermittent
            // layers unchanged.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Each incoming collection has its handlers taken off and put back on, so an
                    // entry that arrives twice still ends with one handler of each kind.
                    if (e.NewItems is not null)
                        foreach (ColecaoTelemetriaIntermitente colecao in e.NewItems)
                        {
                            //REMOVE (IMPORTANTE SE FAZ O ADD E REMOVE BASTANTE)
                            colecao.Telemetrias.CollectionChanged -= TelemetriasIntermitente_CollectionChanged;
                            colecao.PropertyChanged -= TelemetriaIntermitente_PropertyChanged;
                            //REGISTRAR EVENTO
                            colecao.Telemetrias.CollectionChanged += TelemetriasIntermitente_CollectionChanged;
                            colecao.PropertyChanged += TelemetriaIntermitente_PropertyChanged;
                            // The collection is drawn after both handlers are attached.
                            MapaComponentMaquina.CriarOuReemplazarTelemetriaIntermitente(colecao);
                        }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    // One polyline layer is cleared per event, at OldStartingIndex.
                    MapaComponentMaquina.ClearSpecificLayerPolylinesKdTreeTelemetriaIntermitente(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // This case is reached only while entries remain. An emptying Reset is caught
                    // by the guard.
                    MapaComponentMaquina.ClearAllLayerPolylinesKdTreeTelemetriaIntermitente();
                    break;
                // Replace detaches the outgoing collection and builds the layers again, as above.
                case NotifyCollectionChangedAction.Replace:
                    // Only the outgoing collection is detached. The Add pass below wires the
                    // remaining entries again.
                    foreach (ColecaoTelemetriaIntermitente colecao in e.OldItems!)
                    {
                        colecao.Telemetrias.CollectionChanged -= TelemetriasIntermitente_CollectionChanged;
                        colecao.PropertyChanged -= TelemetriaIntermitente_PropertyChanged;
                    }
                    MapaComponentMaquina.ClearAllLayerPolylinesKdTreeTelemetriaIntermitente();
                    // The full redraw runs through the Add case with a snapshot of the current
                    // entries, starting at index 0.
                    ColecaoTelemetriaIntermitente_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ColecaoDeColecaoTelemetriaIntermitente.ToList(), 0));
                    break;
            }
        }
    }

    /// <summary>
    ///     Evento que observa a colecao de telemetria continua.
    /// </summary>
    private void ColecaoTelemetriaContinuas_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Continuous telemetry uses the polygon KdTree layers. A null or empty collection of
        // collections clears all of them, whatever the action.
        if (ColecaoDeColecaoTelemetriaContinua == null || ColecaoDeColecaoTelemetriaContinua.Count == 0)
        {
            MapaComponentMaquina.ClearAllLayerPolygonKdTreeTelemetriaContinua();
        }
        else
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems is not null)
                        foreach (ColecaoTelemetriaContinua colecao in e.NewItems)
                        {
                            //REMOVE (IMPORTANTE SE FAZ O ADD E REMOVE BASTANTE)
                            colecao.Telemetrias.CollectionChanged -= TelemetriasContinuasSecao_CollectionChanged;
                            // Both possible inner handlers come off, because which one was
                            // attached depended on LegendaSecao at that time. A collection whose
                            // flag has changed since then would otherwise keep the old handler
                            // next to the new one.
                            colecao.Telemetrias.CollectionChanged -= TelemetriasContinuas_CollectionChanged;
                            colecao.PropertyChanged -= TelemetriaContinua_PropertyChanged;
                            //REGISTRAR EVENTO
                            colecao.PropertyChanged += TelemetriaContinua_PropertyChanged;
                            // LegendaSecao selects exactly one inner handler here and, below, the
                            // matching draw call. True uses the per-section handler and
                            // CriarOuReemplazarTelemetriaContinuaPorSecao; false uses the plain
                            // pair.
                            if (colecao.LegendaSecao)
                            {
                                colecao.Telemetrias.CollectionChanged += TelemetriasContinuasSecao_CollectionChanged;
                            }
                            else
                            {
                                colecao.Telemetrias.CollectionChanged += TelemetriasContinuas_CollectionChanged;
                            }

                            // The flag is read again for the draw call. The handler and the layer
                            // type agree as long as LegendaSecao does not change between the two
                            // reads.
                            if (colecao.LegendaSecao) MapaComponentMaquina.CriarOuReemplazarTelemetriaContinuaPorSecao(colecao);
                            else MapaComponentMaquina.CriarOuReemplazarTelemetriaContinua(colecao);
                        }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    // One polygon layer is cleared per event, at OldStartingIndex, whichever of
                    // the two kinds it was drawn as.
                    MapaComponentMaquina.ClearSpecificLayerPolygonKdTreeTelemetriaContinua(e.OldStartingIndex);
                    break;
                // Only Add, Remove, Reset and Replace are handled here. A Move leaves the layers as
                // they are.
                case NotifyCollectionChangedAction.Reset:
                    MapaComponentMaquina.ClearAllLayerPolygonKdTreeTelemetriaContinua();
                    break;
                // Replace detaches the outgoing collection and builds the layers again, as above.
                case NotifyCollectionChangedAction.Replace:
                    // Both inner handlers are removed from the outgoing collection for the same
                    // reason as in the Add case: the one attached depends on LegendaSecao when it
                    // was wired.
                    foreach (ColecaoTelemetriaContinua colecao in e.OldItems!)
                    {
                        colecao.Telemetrias.CollectionChanged -= TelemetriasContinuasSecao_CollectionChanged;
                        colecao.Telemetrias.CollectionChanged -= TelemetriasContinuas_CollectionChanged;
                        colecao.PropertyChanged -= TelemetriaContinua_PropertyChanged;
                    }
                    MapaComponentMaquina.ClearAllLayerPolygonKdTreeTelemetriaContinua();
                    // The remaining entries are drawn again through the Add case, each one
                    // choosing its handler and layer type from its current LegendaSecao.
                    ColecaoTelemetriaContinuas_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ColecaoDeColecaoTelemetriaContinua.ToList(), 0));
                    break;
            }
        }
    }


    /// <summary>
    ///     Evento que observa a colecao de telemetria pontual resumida.
    /// </summary>
    private void ColecaoTelemetriaPontualResumida_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Summarized point telemetry follows the same pattern. A null or empty collection of
        // collections clears every summarized point layer, whatever the action.
        if (ColecaoDeColecaoTelemetriaPontualResumida == null || ColecaoDeColecaoTelemetriaPontualResumida.Count == 0)
        {
            MapaComponentMaquina.ClearAllLayerPontosKdTreeTelemetriaPontualResumida();
        }
        else
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Add ignores NewStartingIndex. Each incoming collection is wired and then
                    // drawn, in NewItems order.
                    if (e.NewItems is not null)
                        foreach (ColecaoTelemetriaPontualResumida colecao in e.NewItems)
                        {
                            //REMOVE (IMPORTANTE SE FAZ O ADD E REMOVE BASTANTE)
                            colecao.Telemetrias.CollectionChanged -= TelemetriaPontualResumida_CollectionChanged;
                            colecao.PropertyChanged -= TelemetriaPontualResumida_PropertyChanged;
                            //REGISTRAR EVENTO
                            colecao.Telemetrias.CollectionChanged += TelemetriaPontualResumida_CollectionChanged;
                            colecao.PropertyChanged += TelemetriaPontualResumida_PropertyChanged;
                            MapaComponentMaquina.CriarOuReemplazarTelemetriaPontualResumida(colecao);
                        }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    // One summarized point layer is cleared per event, at OldStartingIndex.
                    MapaComponentMaquina.ClearSpecificLayerPontosKdTreeTelemetriaPontualResumida(e.OldStartingIndex);
                    break;
                // Only Add, Remove, Reset and Replace are handled. A Move does not touch the
                // summarized point layers.
                case NotifyCollectionChangedAction.Reset:
                    MapaComponentMaquina.ClearAllLayerPontosKdTreeTelemetriaPontualResumida();
                    break;
                // Replace detaches the outgoing collection and builds the layers again, as above.
                case NotifyCollectionChangedAction.Replace:
                    // Only the replaced collection is detached. The entries that stay are wired
                    // again by the Add pass below.
                    foreach (ColecaoTelemetriaPontualResumida colecao in e.OldItems!)
                    {
                        colecao.Telemetrias.CollectionChanged -= TelemetriaPontualResumida_CollectionChanged;
                        colecao.PropertyChanged -= TelemetriaPontualResumida_PropertyChanged;
                    }
                    MapaComponentMaquina.ClearAllLayerPontosKdTreeTelemetriaPontualResumida();
                    // A snapshot of all current entries goes back through this handler as an Add
                    // starting at index 0, so the layers are rebuilt in collection order.
                    ColecaoTelemetriaPontualResumida_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ColecaoDeColecaoTelemetriaPontualResumida.ToList(), 0));
                    break;
            }
        }
    }

    /// <summary>
    ///     Evento que observa a colecao de telemetria intermitente resumida.
    /// </summary>
    private void ColecaoTelemetriaIntermitenteResumida_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Summarized intermittent telemetry uses polyline KdTree layers. A null or empty
        // collection of collections clears all of them, whatever the action.
        if (ColecaoDeColecaoTelemetriaIntermitenteResumida == null || ColecaoDeColecaoTelemetriaIntermitenteResumida.Count == 0)
        {
            MapaComponentMaquina.ClearAllLayerPolylineKdTreeTelemetriaIntermitenteResumida();
        }
        else
        {
            // Only Add, Remove, Reset and Replace have cases. A Move leaves the summarized
            // intermittent layers unchanged.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems is not null)
                        foreach (ColecaoTelemetriaIntermitenteResumida colecao in e.NewItems)
                        {
                            //REMOVE (IMPORTANTE SE FAZ O ADD E REMOVE BASTANTE)
                            colecao.Telemetrias.CollectionChanged -= TelemetriaIntermitenteResumida_CollectionChanged;
                            colecao.PropertyChanged -= TelemetriaIntermitenteResumida_PropertyChanged;
                            //REGISTRAR EVENTO
                            colecao.Telemetrias.CollectionChanged += TelemetriaIntermitenteResumida_CollectionChanged;
                            colecao.PropertyChanged += TelemetriaIntermitenteResumida_PropertyChanged;
                            // The collection is drawn after its handlers are in place, one call
                            // per incoming collection.
                            MapaComponentMaquina.CriarOuReemplazarTelemetriaIntermitenteResumida(colecao);
                        }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    // One summarized polyline layer is cleared per event, at OldStartingIndex.
                    MapaComponentMaquina.ClearSpecificLayerPolylineKdTreeTelemetriaIntermitenteResumida(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // This case is reached only while entries remain. An emptying Reset is caught
                    // by the guard.
                    MapaComponentMaquina.ClearAllLayerPolylineKdTreeTelemetriaIntermitenteResumida();
                    break;
                // Replace detaches the outgoing collection and builds the layers again, as above.
                case NotifyCollectionChangedAction.Replace:
                    // Only the outgoing collection loses its handlers here. The Add pass below
                    // re-wires the rest.
                    foreach (ColecaoTelemetriaIntermitenteResumida colecao in e.OldItems!)
                    {
                        colecao.Telemetrias.CollectionChanged -= TelemetriaIntermitenteResumida_CollectionChanged;
                        colecao.PropertyChanged -= TelemetriaIntermitenteResumida_PropertyChanged;
                    }
                    MapaComponentMaquina.ClearAllLayerPolylineKdTreeTelemetriaIntermitenteResumida();
                    // After the full clear, all current entries are drawn again through the Add
                    // case, starting at index 0.
                    ColecaoTelemetriaIntermitenteResumida_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ColecaoDeColecaoTelemetriaIntermitenteResumida.ToList(), 0));
                    break;
            }
        }
    }

    /// <summary>
    ///     Evento que observa a colecao de telemetria continua resumida.
    /// </summary>
    private void ColecaoTelemetriaContinuaResumida_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Summarized continuous telemetry uses polygon KdTree layers. A null or empty collection
        // of collections clears all of them, whatever the action.
        if (ColecaoDeColecaoTelemetriaContinuaResumida == null || ColecaoDeColecaoTelemetriaContinuaResumida.Count == 0)
        {
            MapaComponentMaquina.ClearAllLayerPolygonKdTreeTelemetriaContinuaResumida();
        }
        else
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Unlike the non-summarized continuous handler, this one has a single inner
                    // handler and a single draw call, with no LegendaSecao choice.
                    if (e.NewItems is not null)
                        foreach (ColecaoTelemetriaContinuaResumida colecao in e.NewItems)
                        {
                            //REMOVE (IMPORTANTE SE FAZ O ADD E REMOVE BASTANTE)
                            colecao.Telemetrias.CollectionChanged -= TelemetriaContinuaResumida_CollectionChanged;
                            colecao.PropertyChanged -= TelemetriaContinuaResumida_PropertyChanged;
                            //REGISTRAR EVENTO
                            colecao.Telemetrias.CollectionChanged += TelemetriaContinuaResumida_CollectionChanged;
                            colecao.PropertyChanged += TelemetriaContinuaResumida_PropertyChanged;
                            MapaComponentMaquina.CriarOuReemplazarTelemetriaContinuaResumida(colecao);
                        }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    // One summarized polygon layer is cleared per event, at OldStartingIndex.
                    MapaComponentMaquina.ClearSpecificLayerPolygonKdTreeTelemetriaContinuaResumida(e.OldStartingIndex);
                    break;
                // Only Add, Remove, Reset and Replace are handled. A Move does not touch the
                // summarized continuous layers.
                case NotifyCollectionChangedAction.Reset:
                    MapaComponentMaquina.ClearAllLayerPolygonKdTreeTelemetriaContinuaResumida();
                    break;
                // Replace detaches the outgoing collection and builds the layers again, as above.
                case NotifyCollectionChangedAction.Replace:
                    // Only the replaced collection is detached. The entries that stay are wired
                    // again by the Add pass below.
                    foreach (ColecaoTelemetriaContinuaResumida colecao in e.OldItems!)
                    {
                        colecao.Telemetrias.CollectionChanged -= TelemetriaContinuaResumida_CollectionChanged;
                        colecao.PropertyChanged -= TelemetriaContinuaResumida_PropertyChanged;
                    }
                    MapaComponentMaquina.ClearAllLayerPolygonKdTreeTelemetriaContinuaResumida();
                    // A snapshot of the current entries is passed back as an Add starting at index
                    // 0. The layers are rebuilt in collection order, and each entry ends with a
                    // single handler of each kind.
                    ColecaoTelemetriaContinuaResumida_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ColecaoDeColecaoTelemetriaContinuaResumida.ToList(), 0));
                    break;
            }
        }
    }

    #endregion
}
