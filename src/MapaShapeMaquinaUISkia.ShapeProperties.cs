/*
 * Static callbacks that take Avalonia property-change arguments and keep a Skia map control in
 * step with its bindable properties: alarm notes, three kinds of telemetry, vehicles, controllers,
 * point and line shapes, and a flag position. Each collection callback moves the control's
 * CollectionChanged handler from the old collection to the new one and moves per-item handlers the
 * same way. These per-item handlers sit on each item's inner list and on its own PropertyChanged.
 * The callback then rebuilds the matching map layer by clearing it and re-adding each item of the
 * current property value. The flag callback only adds a flag. For controllers and shapes, the
 * per-item handlers come from factory methods and are found again for removal through the
 * control's two handler dictionaries, keyed by controller identity or by item index.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Solribex.Apresentacao.Graficos.Avalonia;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitenteResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontualResumida;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia;

public partial class MapaShapeMaquinaUISkia : MapaShapeSkia
{
    /// <summary>
    /// Runs when the alarm collection property changes; e carries both the previous and the new
    /// collection, and either one may be null.
    /// </summary>
    private static void ColecaoDeColecaoApontamentoAlarmeResumidoPropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi, global::Avalonia.AvaloniaPropertyChangedEventArgs e)
    {
        // Casting null to a reference type yields null, so a property cleared to null gives a null
        // newValue or oldValue rather than an exception.
        var newValue = (ObservableCollection<ColecaoApontamentoAlarmeResumido>?)e.NewValue;

        var oldValue = (ObservableCollection<ColecaoApontamentoAlarmeResumido>?)e.OldValue;

        // The type test also acts as a null check, so a first assignment with no old collection
        // skips the unsubscribe.
        if (oldValue is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoApontamentoAlarmeResumido_CollectionChanged;
        }

        if (newValue is INotifyCollectionChanged newCollection)
        {
            // Removing before adding keeps the handler from being attached twice, for example when
            // a collection that already holds it is assigned again; removing a handler that is not
            // attached does nothing.
            newCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoApontamentoAlarmeResumido_CollectionChanged;
            newCollection.CollectionChanged += mapaShapeMaquinaUi.ColecaoApontamentoAlarmeResumido_CollectionChanged;
        }

        // Detaching each old item keeps items that leave the map from still calling back into this
        // control.
        if (oldValue != null)
        {
            for (var i = 0; i < oldValue.Count; i++)
            {
                // Each item has two hooks: its Alarmes list, cast explicitly to
                // INotifyCollectionChanged (the cast throws if the list is not one), and its own
                // PropertyChanged.
                var colecaoApontamentoAlarmeResumido = oldValue[i];
                ((INotifyCollectionChanged)colecaoApontamentoAlarmeResumido.Alarmes).CollectionChanged -= mapaShapeMaquinaUi.ApontamentoAlarmeResumido_CollectionChanged;
                colecaoApontamentoAlarmeResumido.PropertyChanged -= mapaShapeMaquinaUi.ApontamentoAlarmeResumido_PropertyChanged;
            }
        }

        // Only items present at assignment time are subscribed here; an item held by both the old
        // and the new collection is detached above and reattached in this loop.
        if (newValue != null)
        {
            for (var i = 0; i < newValue.Count; i++)
            {
                var colecaoApontamentoAlarmeResumido = newValue[i];
                ((INotifyCollectionChanged)colecaoApontamentoAlarmeResumido.Alarmes).CollectionChanged += mapaShapeMaquinaUi.ApontamentoAlarmeResumido_CollectionChanged;
                colecaoApontamentoAlarmeResumido.PropertyChanged += mapaShapeMaquinaUi.ApontamentoAlarmeResumido_PropertyChanged;
            }
        }

        // The layer is wiped before refilling, so no points from the old collection remain; with a
        // null or empty new collection it stays empty.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarmeResumido();

        // Reads the current property value rather than newValue; returning on null leaves the
        // cleared layer empty.
        if (mapaShapeMaquinaUi.ColecaoDeColecaoApontamentoAlarmeResumido is null)
            return;

        // Each inner collection is handed to the map component for create-or-replace, so three
        // inner collections give three calls.
        foreach (var colecaoApontamentoAlarmeResumido in mapaShapeMaquinaUi.ColecaoDeColecaoApontamentoAlarmeResumido)
        {
            mapaShapeMaquinaUi.MapaComponentMaquina.CriarOuReemplazarApontamentoAlarmeResumido(colecaoApontamentoAlarmeResumido);
        }
    }

    /// <summary>
    /// Adds a flag at the new position each time the property changes; a null new value does
    /// nothing, and the old position is neither read nor removed here.
    /// </summary>
    private static void BandeirasPropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi, global::Avalonia.AvaloniaPropertyChangedEventArgs e)
    {
        // Position2D? is a nullable struct, so the cast unboxes the new value and gives null when
        // none was set.
        var positions2D = (Position2D?)e.NewValue;
        if (positions2D is not null)
        {
            mapaShapeMaquinaUi.AddBandeira(positions2D.Value);
        }
    }

    /// <summary>
    /// Same steps as the alarm callback, applied to point telemetry: move the outer handler, move
    /// the per-item hooks on Telemetrias and PropertyChanged, then clear and refill the point
    /// layer.
    /// </summary>
    private static void ColecaoDeColecaoTelemetriaPontualResumidaPropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi, global::Avalonia.AvaloniaPropertyChangedEventArgs e)
    {
        var newValue = (ObservableCollection<ColecaoTelemetriaPontualResumida>?)e.NewValue;

        var oldValue = (ObservableCollection<ColecaoTelemetriaPontualResumida>?)e.OldValue;

        if (oldValue is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoTelemetriaPontualResumida_CollectionChanged;
        }

        if (newValue is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoTelemetriaPontualResumida_CollectionChanged;
            newCollection.CollectionChanged += mapaShapeMaquinaUi.ColecaoTelemetriaPontualResumida_CollectionChanged;
        }

        if (oldValue != null)
        {
            for (var i = 0; i < oldValue.Count; i++)
            {
                // Each old item is unhooked from both its Telemetrias list and its own property
                // changes, mirroring the two hooks added below.
                var colecaoTelemetriaPontual = oldValue[i];
                ((INotifyCollectionChanged)colecaoTelemetriaPontual.Telemetrias).CollectionChanged -= mapaShapeMaquinaUi.TelemetriaPontualResumida_CollectionChanged;
                colecaoTelemetriaPontual.PropertyChanged -= mapaShapeMaquinaUi.TelemetriaPontualResumida_PropertyChanged;
            }
        }

        if (newValue != null)
        {
            for (var i = 0; i < newValue.Count; i++)
            {
                var colecaoTelemetriaPontual = newValue[i];
                ((INotifyCollectionChanged)colecaoTelemetriaPontual.Telemetrias).CollectionChanged += mapaShapeMaquinaUi.TelemetriaPontualResumida_CollectionChanged;
                colecaoTelemetriaPontual.PropertyChanged += mapaShapeMaquinaUi.TelemetriaPontualResumida_PropertyChanged;
            }
        }

        // The point-telemetry layer is cleared even when the new collection is null, so clearing
        // the property removes these points from the map.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPontosKdTreeTelemetriaPontualResumida();

        if (mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaPontualResumida is null)
            return;

        // One create-or-replace call per inner collection rebuilds the whole layer.
        foreach (var colecaoTelemetriaPontualResumida in mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaPontualResumida)
        {
            mapaShapeMaquinaUi.MapaComponentMaquina.CriarOuReemplazarTelemetriaPontualResumida(colecaoTelemetriaPontualResumida);
        }
    }

    /// <summary>
    /// Same pattern for intermittent telemetry, but the layer cleared and refilled is a polyline
    /// layer rather than a point layer.
    /// </summary>
    private static void ColecaoDeColecaoTelemetriaIntermitenteResumidaPropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi, global::Avalonia.AvaloniaPropertyChangedEventArgs e)
    {
        var newValue = (ObservableCollection<ColecaoTelemetriaIntermitenteResumida>?)e.NewValue;

        var oldValue = (ObservableCollection<ColecaoTelemetriaIntermitenteResumida>?)e.OldValue;

        if (oldValue is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoTelemetriaIntermitenteResumida_CollectionChanged;
        }

        if (newValue is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoTelemetriaIntermitenteResumida_CollectionChanged;
            newCollection.CollectionChanged += mapaShapeMaquinaUi.ColecaoTelemetriaIntermitenteResumida_CollectionChanged;
        }

        if (oldValue != null)
        {
            for (var i = 0; i < oldValue.Count; i++)
            {
                // Both hooks come off each old item before the new items are hooked.
                var colecaoTelemetriaIntermitenteResumida = oldValue[i];
                ((INotifyCollectionChanged)colecaoTelemetriaIntermitenteResumida.Telemetrias).CollectionChanged -= mapaShapeMaquinaUi.TelemetriaIntermitenteResumida_CollectionChanged;
                colecaoTelemetriaIntermitenteResumida.PropertyChanged -= mapaShapeMaquinaUi.TelemetriaIntermitenteResumida_PropertyChanged;
            }
        }

        if (newValue != null)
        {
            for (var i = 0; i < newValue.Count; i++)
            {
                var colecaoTelemetriaIntermitenteResumida = newValue[i];
                ((INotifyCollectionChanged)colecaoTelemetriaIntermitenteResumida.Telemetrias).CollectionChanged += mapaShapeMaquinaUi.TelemetriaIntermitenteResumida_CollectionChanged;
                colecaoTelemetriaIntermitenteResumida.PropertyChanged += mapaShapeMaquinaUi.TelemetriaIntermitenteResumida_PropertyChanged;
            }
        }

        // Only the intermittent-telemetry polyline layer is cleared here; the point and polygon
        // layers of the other telemetry kinds are untouched.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPolylineKdTreeTelemetriaIntermitenteResumida();

        if (mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaIntermitenteResumida is null)
            return;

        foreach (var colecaoTelemetriaIntermitenteResumida in mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaIntermitenteResumida)
        {
            mapaShapeMaquinaUi.MapaComponentMaquina.CriarOuReemplazarTelemetriaIntermitenteResumida(colecaoTelemetriaIntermitenteResumida);
        }
    }

    /// <summary>
    /// Same pattern for continuous telemetry, whose map layer is a polygon layer.
    /// </summary>
    private static void ColecaoDeColecaoTelemetriaContinuaResumidaPropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi, global::Avalonia.AvaloniaPropertyChangedEventArgs e)
    {
        var newValue = (ObservableCollection<ColecaoTelemetriaContinuaResumida>?)e.NewValue;
        var oldValue = (ObservableCollection<ColecaoTelemetriaContinuaResumida>?)e.OldValue;

        if (oldValue is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoTelemetriaContinuaResumida_CollectionChanged;
        }

        if (newValue is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoTelemetriaContinuaResumida_CollectionChanged;
            newCollection.CollectionChanged += mapaShapeMaquinaUi.ColecaoTelemetriaContinuaResumida_CollectionChanged;
        }

        if (oldValue != null)
        {
            // Old items lose both their Telemetrias hook and their PropertyChanged hook before the
            // polygon layer is rebuilt.
            for (var i = 0; i < oldValue.Count; i++)
            {
                var colecaoTelemetriaContinua = oldValue[i];
                ((INotifyCollectionChanged)colecaoTelemetriaContinua.Telemetrias).CollectionChanged -= mapaShapeMaquinaUi.TelemetriaContinuaResumida_CollectionChanged;
                colecaoTelemetriaContinua.PropertyChanged -= mapaShapeMaquinaUi.TelemetriaContinuaResumida_PropertyChanged;
            }
        }

        if (newValue != null)
        {
            for (var i = 0; i < newValue.Count; i++)
            {
                var colecaoTelemetriaContinua = newValue[i];
                ((INotifyCollectionChanged)colecaoTelemetriaContinua.Telemetrias).CollectionChanged += mapaShapeMaquinaUi.TelemetriaContinuaResumida_CollectionChanged;
                colecaoTelemetriaContinua.PropertyChanged += mapaShapeMaquinaUi.TelemetriaContinuaResumida_PropertyChanged;
            }
        }

        // Cleared before refilling so that polygons from a replaced collection do not stay on the
        // map.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPolygonKdTreeTelemetriaContinuaResumida();

        if (mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaContinuaResumida is null)
            return;

        foreach (var colecaoTelemetriaContinuaResumida in mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaContinuaResumida)
        {
            mapaShapeMaquinaUi.MapaComponentMaquina.CriarOuReemplazarTelemetriaContinuaResumida(colecaoTelemetriaContinuaResumida);
        }
    }

    /// <summary>
    /// Vehicles have no inner list, so each one is hooked only through PropertyChanged, and the
    /// vehicle set is rebuilt by this control itself rather than by the map component.
    /// </summary>
    private static void VeiculosPropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi, global::Avalonia.AvaloniaPropertyChangedEventArgs e)
    {
        var newValue = (ObservableCollection<DispositivoTrabalhando>?)e.NewValue;
        var oldValue = (ObservableCollection<DispositivoTrabalhando>?)e.OldValue;

        if (oldValue is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= mapaShapeMaquinaUi.Veiculos_CollectionChanged;
        }

        if (newValue is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged -= mapaShapeMaquinaUi.Veiculos_CollectionChanged;
            newCollection.CollectionChanged += mapaShapeMaquinaUi.Veiculos_CollectionChanged;
        }

        if (oldValue != null)
        {
            for (var i = 0; i < oldValue.Count; i++)
            {
                var veiculo = oldValue[i];
                // Unhooking old vehicles stops a vehicle that is no longer shown from triggering
                // updates through VeiculoPropertyChanged.
                veiculo.PropertyChanged -= mapaShapeMaquinaUi.VeiculoPropertyChanged;
            }
        }

        if (newValue != null)
        {
            for (var i = 0; i < newValue.Count; i++)
            {
                var veiculo = newValue[i];
                veiculo.PropertyChanged += mapaShapeMaquinaUi.VeiculoPropertyChanged;
            }
        }

        // All vehicles are removed, then each one in the current property value is added again,
        // one AddVehicle call per vehicle.
        mapaShapeMaquinaUi.ClearAllVehicles();

        if (mapaShapeMaquinaUi.Veiculos is null)
            return;

        foreach (var veiculo in mapaShapeMaquinaUi.Veiculos)
        {
            mapaShapeMaquinaUi.AddVehicle(veiculo);
        }
    }

    /// <summary>
    /// Controllers follow a different order: their drawing is cleared first, old section handlers
    /// are found by controller identity in eventCollectionHandlerDictionary, and new handlers come
    /// from a factory keyed by identity.
    /// </summary>
    private static void ImplementsPropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi, global::Avalonia.AvaloniaPropertyChangedEventArgs e)
    {
        var newValue = (ObservableCollection<Controlador>?)e.NewValue;
        var oldValue = (ObservableCollection<Controlador>?)e.OldValue;

        if (oldValue is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= mapaShapeMaquinaUi.Implements_CollectionChanged;
        }

        if (newValue is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged -= mapaShapeMaquinaUi.Implements_CollectionChanged;
            newCollection.CollectionChanged += mapaShapeMaquinaUi.Implements_CollectionChanged;
        }

        // Clearing comes before the old handlers are removed and before the null check, so a null
        // new value still leaves no controllers drawn.
        mapaShapeMaquinaUi.ClearAllImplements();

        if (oldValue != null)
            foreach (var controlador in oldValue)
            {
                // The key is the string form of the controller's Identidade; if nothing is stored
                // under it, that controller's Secoes list is left as it is.
                if (mapaShapeMaquinaUi.eventCollectionHandlerDictionary.TryGetValue($"{controlador.Identidade}", out var handler))
                {
                    ((INotifyCollectionChanged)controlador.Secoes).CollectionChanged -= handler;
                }
            }

        // When the new value is null, the method returns here, once the old controllers' section
        // handlers are removed.
        if (mapaShapeMaquinaUi.Implements is null)
            return;

        // Each controller's Secoes list gets the handler that
        // OnSecoesControlador_CollectionChanged builds for its identity.
        if (newValue != null)
            foreach (var controlador in newValue)
            {
                ((INotifyCollectionChanged)controlador.Secoes).CollectionChanged += mapaShapeMaquinaUi.OnSecoesControlador_CollectionChanged(controlador.Identidade);
            }

        // Every controller in the current property value is drawn again through AddImplement.
        foreach (var implemento in mapaShapeMaquinaUi.Implements)
        {
            mapaShapeMaquinaUi.AddImplement(implemento);
        }
    }

    /// <summary>
    /// Point shapes use per-item handlers built by factory methods from the item's index; keys
    /// built from that index let a later change find those handlers again for removal.
    /// </summary>
    private static void ColecaoDeInformacaoShapePontoPropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi, global::Avalonia.AvaloniaPropertyChangedEventArgs e)
    {
        var newValue = (ObservableCollection<InformacaoShapePonto>?)e.NewValue;
        var oldValue = (ObservableCollection<InformacaoShapePonto>?)e.OldValue;

        if (oldValue is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoInformacaoShapePonto_CollectionChanged;
        }

        if (newValue is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoInformacaoShapePonto_CollectionChanged;
            newCollection.CollectionChanged += mapaShapeMaquinaUi.ColecaoInformacaoShapePonto_CollectionChanged;
        }

        if (oldValue != null)
        {
            for (var i = 0; i < oldValue.Count; i++)
            {
                var informacaoShapePonto = oldValue[i];

                // The key holds the item's index in the old collection. For example, item 2 is
                // looked up under the method name followed by 2.
                var eventDictionaryKeyCollection = $"{nameof(InformacaoShapePonto_CollectionChanged)}{i}";
                var eventDictionaryKeyProperty = $"{nameof(InformacaoShapePonto_PropertyChanged)}{i}";

                // When the key is absent from the collection-handler dictionary, removal for this
                // item is skipped and its Pontos list keeps whatever handlers it has.
                if (mapaShapeMaquinaUi.eventCollectionHandlerDictionary.TryGetValue(eventDictionaryKeyCollection, out var handlerCollection))
                {
                    // Remove a assinatura anterior
                    ((INotifyCollectionChanged)informacaoShapePonto.Pontos).CollectionChanged -= handlerCollection;
                }

                // Property handlers are looked up in the separate property-handler dictionary
                // under their own key, so each item can have both kinds removed.
                if (mapaShapeMaquinaUi.eventPropertyHandlerDictionary.TryGetValue(eventDictionaryKeyProperty, out var handlerProperty))
                {
                    // Remove a assinatura anterior
                    informacaoShapePonto.PropertyChanged -= handlerProperty;
                }
            }
        }

        if (newValue != null)
        {
            // Index-based keys tie each handler to a position in the collection; an item at index
            // 4 is handled under names ending in 4.
            for (var index = 0; index < newValue.Count; index++)
            {
                var informacaoShapePonto = newValue[index];

                // These keys are passed to the handler factories with the index. For example,
                // index 0 gives the handler name followed by 0.
                var eventDictionaryKeyCollection = $"{nameof(InformacaoShapePonto_CollectionChanged)}{index}";
                var eventDictionaryKeyProperty = $"{nameof(InformacaoShapePonto_PropertyChanged)}{index}";

                // An item back on the map may still hold an equal handler from before; it comes off first.
                ((INotifyCollectionChanged)informacaoShapePonto.Pontos).CollectionChanged -= mapaShapeMaquinaUi.InformacaoShapePonto_CollectionChanged(index,
                    eventDictionaryKeyCollection);
                ((INotifyCollectionChanged)informacaoShapePonto.Pontos).CollectionChanged += mapaShapeMaquinaUi.InformacaoShapePonto_CollectionChanged(index,
                    eventDictionaryKeyCollection);

                // Each item gets its own handler instance, stored under the key for its index.
                informacaoShapePonto.PropertyChanged -= mapaShapeMaquinaUi.InformacaoShapePonto_PropertyChanged(index, eventDictionaryKeyProperty);
                informacaoShapePonto.PropertyChanged += mapaShapeMaquinaUi.InformacaoShapePonto_PropertyChanged(index, eventDictionaryKeyProperty);
            }
        }

        // The shape-point layer is cleared after all handler moves and then refilled from the
        // current property value.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPontosKdTreeShapePontos();

        if (mapaShapeMaquinaUi.ColecaoDeInformacaoShapePonto is null)
            return;

        foreach (var informacaoShapePontoMap in mapaShapeMaquinaUi.ColecaoDeInformacaoShapePonto)
        {
            // Each point shape is created in the layer or replaces its existing entry, one call
            // per item.
            mapaShapeMaquinaUi.CriarOuReemplazarLayerShapePontosKdTree(informacaoShapePontoMap, -1);
        }
    }

    /// <summary>
    /// Line shapes repeat the point-shape steps with the Linhas list, the InformacaoShapeLinha
    /// handler factories and a polyline layer.
    /// </summary>
    private static void ColecaoDeInformacaoShapeLinhaPropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi, global::Avalonia.AvaloniaPropertyChangedEventArgs e)
    {
        var newValue = (ObservableCollection<InformacaoShapeLinha>?)e.NewValue;
        var oldValue = (ObservableCollection<InformacaoShapeLinha>?)e.OldValue;

        if (oldValue is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoInformacaoShapeLinha_CollectionChanged;
        }

        if (newValue is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged -= mapaShapeMaquinaUi.ColecaoInformacaoShapeLinha_CollectionChanged;
            newCollection.CollectionChanged += mapaShapeMaquinaUi.ColecaoInformacaoShapeLinha_CollectionChanged;
        }

        if (oldValue != null)
        {
            for (var i = 0; i < oldValue.Count; i++)
            {
                var informacaoShapeLinha = oldValue[i];

                // For example, the old item at index 0 is looked up under
                // InformacaoShapeLinha_CollectionChanged0.
                var eventDictionaryKeyCollection = $"{nameof(InformacaoShapeLinha_CollectionChanged)}{i}";

                if (mapaShapeMaquinaUi.eventCollectionHandlerDictionary.TryGetValue(eventDictionaryKeyCollection, out var handlerCollection))
                {
                    // Remove a assinatura anterior
                    ((INotifyCollectionChanged)informacaoShapeLinha.Linhas).CollectionChanged -= handlerCollection;
                }

                // The property key is built from the other handler's name, so the two dictionaries
                // hold separate entries for the same index.
                var eventDictionaryKeyProperty = $"{nameof(InformacaoShapeLinha_PropertyChanged)}{i}";

                if (mapaShapeMaquinaUi.eventPropertyHandlerDictionary.TryGetValue(eventDictionaryKeyProperty, out var handlerProperty))
                {
                    // Remove a assinatura anterior
                    informacaoShapeLinha.PropertyChanged -= handlerProperty;
                }
            }
        }

        if (newValue != null)
        {
            // The loop index becomes both the factory argument and the key suffix, so the handler
            // for an item is stored under the number that the removal loop will later rebuild.
            for (var index = 0; index < newValue.Count; index++)
            {
                var informacaoShapeLinha = newValue[index];

                // These keys are the ones the removal loop above looks up.
                var eventDictionaryKeyCollection = $"{nameof(InformacaoShapeLinha_CollectionChanged)}{index}";
                var eventDictionaryKeyProperty = $"{nameof(InformacaoShapeLinha_PropertyChanged)}{index}";

                // An item back on the map may still hold an equal handler from before; it comes off first.
                ((INotifyCollectionChanged)informacaoShapeLinha.Linhas).CollectionChanged -= mapaShapeMaquinaUi.InformacaoShapeLinha_CollectionChanged(index,
                    eventDictionaryKeyCollection);
                ((INotifyCollectionChanged)informacaoShapeLinha.Linhas).CollectionChanged += mapaShapeMaquinaUi.InformacaoShapeLinha_CollectionChanged(index,
                    eventDictionaryKeyCollection);

                informacaoShapeLinha.PropertyChanged -= mapaShapeMaquinaUi.InformacaoShapeLinha_PropertyChanged(index, eventDictionaryKeyProperty);
                informacaoShapeLinha.PropertyChanged += mapaShapeMaquinaUi.InformacaoShapeLinha_PropertyChanged(index, eventDictionaryKeyProperty);
            }
        }

        // The shape-line layer is cleared even when the new collection is null, so every line
        // leaves the map.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPontosKdTreeShapeLinha();

        if (mapaShapeMaquinaUi.ColecaoDeInformacaoShapeLinha is null)
            return;

        foreach (var informacaoShapeLinhaMap in mapaShapeMaquinaUi.ColecaoDeInformacaoShapeLinha)
        {
            // Each line shape goes through create-or-replace into the polyline layer, one call per
            // item.
            mapaShapeMaquinaUi.CriarOuReemplazarLayerShapePolyLineKdTree(informacaoShapeLinhaMap, -1);
        }
    }
}
