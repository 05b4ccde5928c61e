/*
 * Keeps a map control in step with its bindable collection properties. Each static callback runs
 * when one collection property is replaced. It moves the collection-level handler from the old
 * collection to the new one, moves any per-item handlers, then clears the matching map layer and
 * redraws it from the property's current value. The two telemetry callbacks attach fixed instance
 * handlers to each item. The four shape callbacks build per-item handlers from factories that take
 * the item's index and a string key, and detach old ones by looking that key up in two
 * dictionaries. Vehicles are only redrawn, while controllers also get a handler on their sections.
 */
using Solribex.Apresentacao.Graficos.Avalonia;
using System.Collections.ObjectModel;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Avalonia;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitenteResumida;
using System.Collections.Specialized;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using System.ComponentModel;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia;

public partial class MapaShapeMaquinaUI : MapaShapeUI
{
    #region Collection of ColecaoTelemetriaIntermitenteResumida

    /// <summary>
    /// Runs when the collection of intermittent telemetry groups is swapped. It keeps this order:
    /// detach the old subscriptions, attach the new ones, clear the polyline layer, then redraw
    /// every group.
    /// </summary>
    private static void ColecaoDeColecaoTelemetriaIntermitenteResumidaPropertyChanged(
        MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        // An explicit cast lets a null value through as null, but any value that is not this exact
        // collection type throws InvalidCastException; the null-forgiving operator only silences
        // the compiler warning.
        var newValue = (ObservableCollection<ColecaoTelemetriaIntermitenteResumida>)e.NewValue!;
        var oldValue = (ObservableCollection<ColecaoTelemetriaIntermitenteResumida>)e.OldValue!;

        // ObservableCollection always implements INotifyCollectionChanged, so in practice this
        // test only skips a null old value.
        if (oldValue is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoTelemetriaIntermitenteResumida_CollectionChanged;
        }

        if (newValue is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged += mapaShapeMaquinaUi.ColecaoTelemetriaIntermitenteResumida_CollectionChanged;
        }

        // Each group's inner Telemetrias collection and the group itself carry their own handlers,
        // so swapping the outer collection must also release them item by item. A null item, or a
        // Telemetrias that does not implement INotifyCollectionChanged, throws here.
        if (oldValue is not null)
        {
            for (var i = 0; i < oldValue.Count; i++)
            {
                var item = oldValue[i];

                ((INotifyCollectionChanged)item.Telemetrias).CollectionChanged -= mapaShapeMaquinaUi.TelemetriaIntermitenteResumida_CollectionChanged;
                item.PropertyChanged -= mapaShapeMaquinaUi.TelemetriaIntermitenteResumida_PropertyChanged;
            }

        }

        // Mirrors the detach loop with the same two instance handlers, so each group in the new
        // collection reports both changes to its points and changes to its own properties.
        if (newValue is not null)
        {
            for (var i = 0; i < newValue.Count; i++)
            {
                var item = newValue[i];

                ((INotifyCollectionChanged)item.Telemetrias).CollectionChanged += mapaShapeMaquinaUi.TelemetriaIntermitenteResumida_CollectionChanged;
                item.PropertyChanged += mapaShapeMaquinaUi.TelemetriaIntermitenteResumida_PropertyChanged;
            }

        }

        // The layer is cleared before the null check below, so assigning null to the property
        // leaves the polyline layer empty rather than showing stale groups.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPolylineKdTreeTelemetriaIntermitenteResumida();

        // The redraw reads the property getter, not newValue.
        if (mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaIntermitenteResumida is null)
            return;

        // Each group goes through CriarOuReemplazarTelemetriaIntermitenteResumida one at a time.
        // For a collection of three groups, that means three calls after one clear.
        foreach (var colecaoTelemetriaIntermitenteResumida in mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaIntermitenteResumida)
        {
            mapaShapeMaquinaUi.MapaComponentMaquina.CriarOuReemplazarTelemetriaIntermitenteResumida(colecaoTelemetriaIntermitenteResumida);
        }
    }

    #endregion

    #region Collection of ColecaoTelemetriaContinuaResumida

    /// <summary>
    /// Same sequence as the intermittent callback, applied to continuous telemetry groups, which
    /// are drawn on the polygon layer instead of the polyline one.
    /// </summary>
    private static void ColecaoDeColecaoTelemetriaContinuaResumidaPropertyChanged(
        MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        // A value of any other type throws InvalidCastException; null passes through as null.
        var newValue = (ObservableCollection<ColecaoTelemetriaContinuaResumida>)e.NewValue!;
        var oldValue = (ObservableCollection<ColecaoTelemetriaContinuaResumida>)e.OldValue!;

        if (oldValue is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoTelemetriaContinuaResumida_CollectionChanged;
        }

        if (newValue is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged += mapaShapeMaquinaUi.ColecaoTelemetriaContinuaResumida_CollectionChanged;
        }

        // Releases both the inner Telemetrias handler and the PropertyChanged handler of each old
        // group before the new groups are wired.
        if (oldValue is not null)
        {
            for (var i = 0; i < oldValue.Count; i++)
            {
                var item = oldValue[i];

                ((INotifyCollectionChanged)item.Telemetrias).CollectionChanged -= mapaShapeMaquinaUi.TelemetriaContinuaResumida_CollectionChanged;
                item.PropertyChanged -= mapaShapeMaquinaUi.TelemetriaContinuaResumida_PropertyChanged;
            }

        }

        if (newValue is not null)
        {
            for (var i = 0; i < newValue.Count; i++)
            {
                var item = newValue[i];

                ((INotifyCollectionChanged)item.Telemetrias).CollectionChanged += mapaShapeMaquinaUi.TelemetriaContinuaResumida_CollectionChanged;
                item.PropertyChanged += mapaShapeMaquinaUi.TelemetriaContinuaResumida_PropertyChanged;
            }

        }

        // Clearing happens even when the new value is null, so the polygon layer ends up empty in
        // that case.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPolygonKdTreeTelemetriaContinuaResumida();

        if (mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaContinuaResumida is null)
            return;

        // Redraws from the property's current contents, one
        // CriarOuReemplazarTelemetriaContinuaResumida call per group.
        foreach (var colecaoTelemetriaContinuaResumida in mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaContinuaResumida)
        {
            mapaShapeMaquinaUi.MapaComponentMaquina.CriarOuReemplazarTelemetriaContinuaResumida(colecaoTelemetriaContinuaResumida);
        }
    }

    #endregion

    #region Collection of DispositivoTrabalhando
    
    /// <summary>
    /// Handles a swap of the vehicle collection. Unlike the telemetry and shape callbacks, it
    /// subscribes only to the collection itself, not to each vehicle.
    /// </summary>
    private static void VeiculosPropertyChanged(MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        var newValue = (ObservableCollection<DispositivoTrabalhando>)e.NewValue!;
        var oldValue = (ObservableCollection<DispositivoTrabalhando>)e.OldValue!;

        // The handler is moved before redrawing, so later adds and removes on the new collection
        // reach Veiculos_CollectionChanged.
        if (oldValue is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= mapaShapeMaquinaUi.Veiculos_CollectionChanged;
        }

        if (newValue is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged += mapaShapeMaquinaUi.Veiculos_CollectionChanged;
        }

        // All vehicles are removed first, so a vehicle present only in the old collection does not
        // stay on the map.
        mapaShapeMaquinaUi.ClearAllVehicles();

        // A null collection leaves the map with no vehicles.
        if (mapaShapeMaquinaUi.Veiculos is null)
            return;

        foreach (var veiculo in mapaShapeMaquinaUi.Veiculos)
        {
            mapaShapeMaquinaUi.AddVehicle(veiculo);
        }
    }

    #endregion

    #region Collection of Controlador

    /// <summary>
    /// Handles a swap of the controller collection. Besides redrawing, it wires each controller's
    /// Secoes collection to a handler built from that controller's Identidade.
    /// </summary>
    private static void ImplementsPropertyChanged(MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        var newValue = (ObservableCollection<Controlador>)e.NewValue!;
        var oldValue = (ObservableCollection<Controlador>)e.OldValue!;

        if (oldValue is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= mapaShapeMaquinaUi.Implements_CollectionChanged;
        }

        if (newValue is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged += mapaShapeMaquinaUi.Implements_CollectionChanged;
        }

        // Every controller is cleared before the new set is added, including when the property
        // becomes null.
        mapaShapeMaquinaUi.ClearAllImplements();

        if (mapaShapeMaquinaUi.Implements is null)
            return;

        // For each controller, the handler produced for its Identidade is removed and then added
        // again. When the factory returns equal delegates, a repeated swap leaves at most one such
        // handler per Secoes.
        foreach (var implement in mapaShapeMaquinaUi.Implements)
        {
            // The controller is added to the map before its section handler is attached.
            mapaShapeMaquinaUi.AddImplement(implement);

            ((INotifyCollectionChanged)implement.Secoes).CollectionChanged -= mapaShapeMaquinaUi.OnSecoesControlador_CollectionChanged(implement.Identidade);
            ((INotifyCollectionChanged)implement.Secoes).CollectionChanged += mapaShapeMaquinaUi.OnSecoesControlador_CollectionChanged(implement.Identidade);
        }
    }

    #endregion
    
    #region Collection of InformacaoShapePonto

    /// <summary>
    /// Handles a swap of the point-shape collection. Per-item handlers here are not fixed methods.
    /// They are built per index by InformacaoShapePonto_CollectionChanged and
    /// InformacaoShapePonto_PropertyChanged, which take the index and a string key.
    /// </summary>
    private static void ColecaoDeInformacaoShapePontoPropertyChanged(MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        var newValue = (ObservableCollection<InformacaoShapePonto>)e.NewValue!;
        var oldValue = (ObservableCollection<InformacaoShapePonto>)e.OldValue!;

        if (oldValue is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoInformacaoShapePonto_CollectionChanged;
        }

        if (newValue is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged += mapaShapeMaquinaUi.ColecaoInformacaoShapePonto_CollectionChanged;
        }

        // To detach, the code looks up each old item's handlers under string keys in
        // eventCollectionHandlerDictionary and eventPropertyHandlerDictionary, since a newly built
        // delegate could not be matched directly.
        if (oldValue is not null)
        {
            for (var i = 0; i < oldValue.Count; i++)
            {
                var item = oldValue[i];

                // The key is the handler's simple name followed by the index. For example, index 2
                // gives "InformacaoShapePonto_CollectionChanged2", so distinct indexes never share
                // a key.
                var eventCollectionHandlerKey = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePonto_CollectionChanged)}{i}";
                var eventPropertyHandlerKey = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePonto_PropertyChanged)}{i}";

                // When no handler is stored under the key, the detach for that item's Pontos is
                // silently skipped.
                if (mapaShapeMaquinaUi.eventCollectionHandlerDictionary.TryGetValue(eventCollectionHandlerKey, out NotifyCollectionChangedEventHandler? fromDictionaryEventCollectionHandler))
                {
                    ((INotifyCollectionChanged)item.Pontos).CollectionChanged -= fromDictionaryEventCollectionHandler;
                }

                // The PropertyChanged handler is detached only when one is found under its own
                // key; a missing entry skips it without error.
                if (mapaShapeMaquinaUi.eventPropertyHandlerDictionary.TryGetValue(eventPropertyHandlerKey, out PropertyChangedEventHandler? fromDictionaryEventPropertyChangedHandler))
                {
                    item.PropertyChanged -= fromDictionaryEventPropertyChangedHandler;
                }
            }

        }

        // Each new item gets handlers built from its index i and the same key format the detach
        // loop uses, so a later swap looks them up under matching strings.
        if (newValue is not null)
        {
            for (var i = 0; i < newValue.Count; i++)
            {
                var item = newValue[i];
                // This produces the same string as the detach loop above for the same index, for
                // example "InformacaoShapePonto_CollectionChanged0" for the first item.
                var eventCollectionHandlerKey = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePonto_CollectionChanged)}{i}";
                var eventPropertyHandlerKey = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePonto_PropertyChanged)}{i}";
                // An item back on the map may still hold an equal handler from before; it comes off first.
                ((INotifyCollectionChanged)item.Pontos).CollectionChanged -= mapaShapeMaquinaUi.InformacaoShapePonto_CollectionChanged(i, eventCollectionHandlerKey);
                ((INotifyCollectionChanged)item.Pontos).CollectionChanged += mapaShapeMaquinaUi.InformacaoShapePonto_CollectionChanged(i, eventCollectionHandlerKey);
                item.PropertyChanged -= mapaShapeMaquinaUi.InformacaoShapePonto_PropertyChanged(i, eventPropertyHandlerKey);
                item.PropertyChanged += mapaShapeMaquinaUi.InformacaoShapePonto_PropertyChanged(i, eventPropertyHandlerKey);
            }

        }

        // Clears the point-shape layer before redrawing, also when the property has become null.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPontosKdTreeShapePontos();

        if (mapaShapeMaquinaUi.ColecaoDeInformacaoShapePonto is null)
            return;

        // Each collection is redrawn through the control's own
        // CriarOuReemplazarLayerShapePontosKdTree, not directly through MapaComponentMaquina as
        // the telemetry callbacks do.
        foreach (var colecaoInformacaoShapePonto in mapaShapeMaquinaUi.ColecaoDeInformacaoShapePonto)
        {
            mapaShapeMaquinaUi.CriarOuReemplazarLayerShapePontosKdTree(colecaoInformacaoShapePonto);
        }
    }

    #endregion

    #region Collection of InformacaoShapeLinha

    /// <summary>
    /// Same flow as the point-shape callback, applied to line shapes. Here the inner collection is
    /// Linhas and the keys are built from the InformacaoShapeLinha handler names.
    /// </summary>
    private static void ColecaoDeInformacaoShapeLinhaPropertyChanged(MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        var newValue = (ObservableCollection<InformacaoShapeLinha>)e.NewValue!;
        var oldValue = (ObservableCollection<InformacaoShapeLinha>)e.OldValue!;

        if (oldValue is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoInformacaoShapeLinha_CollectionChanged;
        }

        if (newValue is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged += mapaShapeMaquinaUi.ColecaoInformacaoShapeLinha_CollectionChanged;
        }

        // Old line items are detached through the handlers stored under their index keys; a key
        // with no entry is skipped.
        if (oldValue is not null)
        {
            for (var i = 0; i < oldValue.Count; i++)
            {
                var item = oldValue[i];

                // Index 0 yields "InformacaoShapeLinha_CollectionChanged0" and
                // "InformacaoShapeLinha_PropertyChanged0". These keys cannot collide with
                // point-shape keys because the handler names differ.
                var eventCollectionHandlerKey = $"{nameof(mapaShapeMaquinaUi.InformacaoShapeLinha_CollectionChanged)}{i}";
                var eventPropertyHandlerKey = $"{nameof(mapaShapeMaquinaUi.InformacaoShapeLinha_PropertyChanged)}{i}";

                if (mapaShapeMaquinaUi.eventCollectionHandlerDictionary.TryGetValue(eventCollectionHandlerKey, out NotifyCollectionChangedEventHandler? fromDictionaryEventCollectionHandler))
                {
                    ((INotifyCollectionChanged)item.Linhas).CollectionChanged -= fromDictionaryEventCollectionHandler;
                }

                if (mapaShapeMaquinaUi.eventPropertyHandlerDictionary.TryGetValue(eventPropertyHandlerKey, out PropertyChangedEventHandler? fromDictionaryEventPropertyChangedHandler))
                {
                    item.PropertyChanged -= fromDictionaryEventPropertyChangedHandler;
                }
            }

        }

        // Builds per-index handlers for every new line item, passing along the key the detach loop
        // will later search for.
        if (newValue is not null)
        {
            for (var i = 0; i < newValue.Count; i++)
            {
                var item = newValue[i];

                var eventCollectionHandlerKey = $"{nameof(mapaShapeMaquinaUi.InformacaoShapeLinha_CollectionChanged)}{i}";
                var eventPropertyHandlerKey = $"{nameof(mapaShapeMaquinaUi.InformacaoShapeLinha_PropertyChanged)}{i}";
                // An item back on the map may still hold an equal handler from before; it comes off first.
                ((INotifyCollectionChanged)item.Linhas).CollectionChanged -= mapaShapeMaquinaUi.InformacaoShapeLinha_CollectionChanged(i, eventCollectionHandlerKey);
                ((INotifyCollectionChanged)item.Linhas).CollectionChanged += mapaShapeMaquinaUi.InformacaoShapeLinha_CollectionChanged(i, eventCollectionHandlerKey);
                item.PropertyChanged -= mapaShapeMaquinaUi.InformacaoShapeLinha_PropertyChanged(i, eventPropertyHandlerKey);
                item.PropertyChanged += mapaShapeMaquinaUi.InformacaoShapeLinha_PropertyChanged(i, eventPropertyHandlerKey);
            }

        }
        // The line layer is cleared before the null check, so a null collection removes all drawn
        // lines.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPontosKdTreeShapeLinha();

        if (mapaShapeMaquinaUi.ColecaoDeInformacaoShapeLinha is null)
            return;

        foreach (var colecaoInformacaoShapeLinha in mapaShapeMaquinaUi.ColecaoDeInformacaoShapeLinha)
        {
            mapaShapeMaquinaUi.CriarOuReemplazarLayerShapePolyLineKdTree(colecaoInformacaoShapeLinha);
        }
    }

    #endregion

    #region Collection of InformacaoShapePoligono

    /// <summary>
    /// Same flow again, for polygon shapes. Here the inner collection is Poligonos and the keys
    /// come from the InformacaoShapePoligono handler names.
    /// </summary>
    private static void ColecaoDeInformacaoShapePoligonoPropertyChanged(MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        var newValue = (ObservableCollection<InformacaoShapePoligono>)e.NewValue!;
        var oldValue = (ObservableCollection<InformacaoShapePoligono>)e.OldValue!;

        if (oldValue is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoInformacaoShapePoligono_CollectionChanged;
        }

        if (newValue is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged += mapaShapeMaquinaUi.ColecaoInformacaoShapePoligono_CollectionChanged;
        }

        // Handlers of old polygon items are found by index key in the two dictionaries and
        // removed. Items with no stored handler are left as they are.
        if (oldValue is not null)
        {
            for (var i = 0; i < oldValue.Count; i++)
            {
                var item = oldValue[i];

                var eventCollectionHandlerKey = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePoligono_CollectionChanged)}{i}";
                var eventPropertyHandlerKey = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePoligono_PropertyChanged)}{i}";

                if (mapaShapeMaquinaUi.eventCollectionHandlerDictionary.TryGetValue(eventCollectionHandlerKey, out NotifyCollectionChangedEventHandler? fromDictionaryEventCollectionHandler))
                {
                    ((INotifyCollectionChanged)item.Poligonos).CollectionChanged -= fromDictionaryEventCollectionHandler;
                }

                if (mapaShapeMaquinaUi.eventPropertyHandlerDictionary.TryGetValue(eventPropertyHandlerKey, out PropertyChangedEventHandler? fromDictionaryEventPropertyChangedHandler))
                {
                    item.PropertyChanged -= fromDictionaryEventPropertyChangedHandler;
                }
            }

        }

        // Each new polygon item is wired with handlers built from its index, using keys that match
        // the lookup in the detach loop.
        if (newValue is not null)
        {
            for (var i = 0; i < newValue.Count; i++)
            {
                var item = newValue[i];

                var eventCollectionHandlerKey = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePoligono_CollectionChanged)}{i}";
                var eventPropertyHandlerKey = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePoligono_PropertyChanged)}{i}";
                // An item back on the map may still hold an equal handler from before; it comes off first.
                ((INotifyCollectionChanged)item.Poligonos).CollectionChanged -= mapaShapeMaquinaUi.InformacaoShapePoligono_CollectionChanged(i, eventCollectionHandlerKey);
                ((INotifyCollectionChanged)item.Poligonos).CollectionChanged += mapaShapeMaquinaUi.InformacaoShapePoligono_CollectionChanged(i, eventCollectionHandlerKey);
                item.PropertyChanged -= mapaShapeMaquinaUi.InformacaoShapePoligono_PropertyChanged(i, eventPropertyHandlerKey);
                item.PropertyChanged += mapaShapeMaquinaUi.InformacaoShapePoligono_PropertyChanged(i, eventPropertyHandlerKey);
            }

        }

        // Clears the polygon shape layer before redrawing, also when the new value is null.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPolygonsKdTreeShapePolygon();

        if (mapaShapeMaquinaUi.ColecaoDeInformacaoShapePoligono is null)
            return;

        foreach (var colecaoInformacaoShapePoligono in mapaShapeMaquinaUi.ColecaoDeInformacaoShapePoligono)
        {
            mapaShapeMaquinaUi.CriarOuReemplazarLayerShapePolygonosKdTree(colecaoInformacaoShapePoligono);
        }
    }

    #endregion

    #region Collection of InformacaoShapePontoMutable

    /// <summary>
    /// Handles the mutable point collection. It holds InformacaoShapePonto items like the
    /// point-shape callback, but uses its own handler names and its own layer,
    /// ClearAllLayersPontosPrimitivesMutable.
    /// </summary>
    private static void ColecaoDeInformacaoPontoMutablePropertyChanged(MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        var newValue = (ObservableCollection<InformacaoShapePonto>)e.NewValue!;
        var oldValue = (ObservableCollection<InformacaoShapePonto>)e.OldValue!;

        if (oldValue is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoInformacaoShapePontoMutable_CollectionChanged;
        }

        if (newValue is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged += mapaShapeMaquinaUi.ColecaoInformacaoShapePontoMutable_CollectionChanged;
        }

        // Detaches old items through keys built from the PontoMutable handler names. Even an item
        // that also belongs to the point-shape collection is looked up under different keys.
        if (oldValue is not null)
        {
            for (var i = 0; i < oldValue.Count; i++)
            {
                var item = oldValue[i];

                // For example, index 1 gives "InformacaoShapePontoMutable_CollectionChanged1",
                // which differs from "InformacaoShapePonto_CollectionChanged1" used by the
                // point-shape callback.
                var eventCollectionHandlerKey = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePontoMutable_CollectionChanged)}{i}";
                var eventPropertyHandlerKey = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePontoMutable_PropertyChanged)}{i}";

                if (mapaShapeMaquinaUi.eventCollectionHandlerDictionary.TryGetValue(eventCollectionHandlerKey, out NotifyCollectionChangedEventHandler? fromDictionaryEventCollectionHandler))
                {
                    ((INotifyCollectionChanged)item.Pontos).CollectionChanged -= fromDictionaryEventCollectionHandler;
                }

                if (mapaShapeMaquinaUi.eventPropertyHandlerDictionary.TryGetValue(eventPropertyHandlerKey, out PropertyChangedEventHandler? fromDictionaryEventPropertyChangedHandler))
                {
                    item.PropertyChanged -= fromDictionaryEventPropertyChangedHandler;
                }
            }

        }

        // Wires each new mutable point item with index-based handlers, in the same remove-then-add
        // pattern as the other shape callbacks.
        if (newValue is not null)
        {
            for (var i = 0; i < newValue.Count; i++)
            {
                var item = newValue[i];

                // The key carries the index i, so the handler built for this item is stored under
                // its position in this collection.
                var eventCollectionHandlerKey = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePontoMutable_CollectionChanged)}{i}";
                var eventPropertyHandlerKey = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePontoMutable_PropertyChanged)}{i}";
                // An item back on the map may still hold an equal handler from before; it comes off first.
                ((INotifyCollectionChanged)item.Pontos).CollectionChanged -= mapaShapeMaquinaUi.InformacaoShapePontoMutable_CollectionChanged(i, eventCollectionHandlerKey);
                ((INotifyCollectionChanged)item.Pontos).CollectionChanged += mapaShapeMaquinaUi.InformacaoShapePontoMutable_CollectionChanged(i, eventCollectionHandlerKey);
                item.PropertyChanged -= mapaShapeMaquinaUi.InformacaoShapePontoMutable_PropertyChanged(i, eventPropertyHandlerKey);
                item.PropertyChanged += mapaShapeMaquinaUi.InformacaoShapePontoMutable_PropertyChanged(i, eventPropertyHandlerKey);
            }

        }

        // Empties the mutable point layers before redrawing. A null collection leaves them empty.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayersPontosPrimitivesMutable();

        if (mapaShapeMaquinaUi.ColecaoDeInformacaoShapePontoMutable is null)
            return;

        // Each collection in the current property value is redrawn through
        // CriarOuReemplazarLayerPontosMutable, one call per collection.
        foreach (var colecaoInformacaoShapePontoMutable in mapaShapeMaquinaUi.ColecaoDeInformacaoShapePontoMutable)
        {
            mapaShapeMaquinaUi.CriarOuReemplazarLayerPontosMutable(colecaoInformacaoShapePontoMutable);
        }
    }

    #endregion
}
