/*
 * Keeps the map component's layers in step with the widget's Avalonia properties that hold shape
 * collections, per-device telemetry and alarm data, and a few flags. For each shape collection
 * property, a static handler moves the collection-level CollectionChanged handler from the old
 * collection to the new one. It then detaches per-item handlers, found by name-plus-index keys in
 * two dictionaries, and attaches new ones for the incoming items. Finally it clears the matching
 * layers and rebuilds them from the property's current value. Setting the device property replaces
 * eight collection-of-collection properties, and instance handlers turn Add, Remove, Reset and
 * Replace notifications on the alarm and point-telemetry collections into layer creation or
 * removal.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using global::Avalonia;
using Solribex.Apresentacao.Graficos.Avalonia;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloVeiculo.Dados;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitente;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitenteResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontual;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontualResumida;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia;

public partial class MapaShapeMaquinaUISkia : MapaShapeSkia
{
    /// <summary>Manipula o evento PropertyChanged da coleção para shapes poligonais.</summary>
    /// <param name="mapaShapeMaquinaUi">Instância do widget que recebeu a notificação.</param>
    /// <param name="e">Argumentos com os itens antigos e novos da coleção.</param>
    static void ColecaoDeInformacaoShapePoligonoPropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi,
        AvaloniaPropertyChangedEventArgs e)
    {
        // This is a direct cast, so a null old or new value becomes null, while a value of any
        // other type throws InvalidCastException before any handler is touched.
        var newCollection = (ObservableCollection<InformacaoShapePoligono>)e.NewValue;
        var oldCollection = (ObservableCollection<InformacaoShapePoligono>)e.OldValue;

        // The collection-level handler comes off the outgoing collection so that later edits to it
        // no longer rebuild this widget's layers. ObservableCollection always implements
        // INotifyCollectionChanged, so this pattern test only filters out null.
        if (oldCollection is INotifyCollectionChanged oldNotifyCollectionChanged)
            oldNotifyCollectionChanged.CollectionChanged -=
                mapaShapeMaquinaUi.ColecaoInformacaoShapePoligono_CollectionChanged;
        if (newCollection is INotifyCollectionChanged notifyCollectionChanged)
        {
            // Removing before adding leaves exactly one subscription even when the same collection
            // instance is assigned again, because -= of a delegate that is not subscribed does
            // nothing.
            notifyCollectionChanged.CollectionChanged -= mapaShapeMaquinaUi.ColecaoInformacaoShapePoligono_CollectionChanged;
            notifyCollectionChanged.CollectionChanged += mapaShapeMaquinaUi.ColecaoInformacaoShapePoligono_CollectionChanged;
        }

        // Detaching works by position: the handler attached to the item at index i is the one
        // stored under the key ending in i. An index with no stored entry is skipped by
        // TryGetValue.
        if (oldCollection is not null)
            for (var i = 0; i < oldCollection.Count; i++)
            {
                var old = oldCollection[i];
                // For the item at index 2, the key is the handler method's name followed by "2".
                // The collection and property keys differ only in that name, so both dictionaries
                // can be indexed the same way.
                var keyCollection = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePoligono_CollectionChanged)}{i}";

                if (mapaShapeMaquinaUi.eventCollectionHandlerDictionary.TryGetValue(keyCollection, out var collectionHandler))
                    old.Poligonos.CollectionChanged -= collectionHandler;

                // This key is built from the PropertyChanged factory's name, so it cannot match
                // the Poligonos collection key for the same position.
                var keyProperty = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePoligono_PropertyChanged)}{i}";

                if (mapaShapeMaquinaUi.eventPropertyHandlerDictionary.TryGetValue(keyProperty, out var propertyHandler))
                    old.PropertyChanged -= propertyHandler;
            }

        if (newCollection is not null)
            for (var i = 0; i < newCollection.Count; i++)
            {
                // Items are read by index instead of with foreach because the index goes into both
                // the keys and the handler factories.
                var newItem = newCollection[i];

                // These keys are built exactly as in the detach loop above, so the next assignment
                // of this property finds these handlers by the item's position.
                var keyCollection = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePoligono_CollectionChanged)}{i}";
                var keyProperty = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePoligono_PropertyChanged)}{i}";

                // The factory call creates a handler and keeps it under the key for position i.
                // An item back on the map may still hold an equal handler from before; it comes off first.
                newItem.Poligonos.CollectionChanged -= mapaShapeMaquinaUi.InformacaoShapePoligono_CollectionChanged(i, keyCollection);
                newItem.Poligonos.CollectionChanged += mapaShapeMaquinaUi.InformacaoShapePoligono_CollectionChanged(i, keyCollection);
                newItem.PropertyChanged -= mapaShapeMaquinaUi.InformacaoShapePoligono_PropertyChanged(i, keyProperty);
                newItem.PropertyChanged += mapaShapeMaquinaUi.InformacaoShapePoligono_PropertyChanged(i, keyProperty);
            }

        // Every polygon KD-tree layer is cleared before rebuilding, so no layer from the old
        // collection survives. This happens even when the new value is null, which leaves the map
        // without polygon layers.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPolygonsKdTreeShapePolygon();
        // A null property ends the handler here, after the layers have already been cleared.
        if (mapaShapeMaquinaUi.ColecaoDeInformacaoShapePoligono is null)
        {
            return;
        }

        // The rebuild reads the widget's property rather than the local newCollection, and passes
        // -1 as the second argument for every item.
        foreach (var informacaoShapePoligono in mapaShapeMaquinaUi.ColecaoDeInformacaoShapePoligono)
            mapaShapeMaquinaUi.CriarOuReemplazarLayerShapePolygonosKdTree(informacaoShapePoligono, -1);

    }

    /// <summary>Manipula o evento PropertyChanged da coleção para pontos mutáveis.</summary>
    /// <param name="mapaShapeMaquinaUi">Instância do widget que recebeu a notificação.</param>
    /// <param name="e">Argumentos com os itens antigos e novos da coleção.</param>
    static void ColecaoDeInformacaoPontoMutablePropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi,
        AvaloniaPropertyChangedEventArgs e)
    {
        // As in the polygon handler, a value that is not an ObservableCollection of
        // InformacaoShapePonto throws here.
        var newCollection = (ObservableCollection<InformacaoShapePonto>)e.NewValue;
        var oldCollection = (ObservableCollection<InformacaoShapePonto>)e.OldValue;

        // The point collection's own handler is moved off the old collection, using the same
        // remove-then-add pattern as the other shape properties.
        if (oldCollection is INotifyCollectionChanged oldNotifyCollectionChanged)
            oldNotifyCollectionChanged.CollectionChanged -=
                mapaShapeMaquinaUi.ColecaoInformacaoShapePontoMutable_CollectionChanged;
        if (newCollection is INotifyCollectionChanged notifyCollectionChanged)
        {
            // The -= comes first so that reassigning the same instance does not leave a second
            // subscription.
            notifyCollectionChanged.CollectionChanged -= mapaShapeMaquinaUi.ColecaoInformacaoShapePontoMutable_CollectionChanged;
            notifyCollectionChanged.CollectionChanged += mapaShapeMaquinaUi.ColecaoInformacaoShapePontoMutable_CollectionChanged;
        }

        // Each old item's handlers are found under the same index-based keys that the attach loop
        // below uses for the new items.
        if (oldCollection is not null)
            for (var i = 0; i < oldCollection.Count; i++)
            {
                var old = oldCollection[i];
                var keyCollection = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePontoMutable_CollectionChanged)}{i}";
                // Both keys are built before either lookup here. The result is the same as
                // building each one just before its own lookup.
                var keyProperty = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePontoMutable_PropertyChanged)}{i}";

                // Only the Pontos collection of each item is unsubscribed here; the item's
                // PropertyChanged handler is handled in the next lookup.
                if (mapaShapeMaquinaUi.eventCollectionHandlerDictionary.TryGetValue(keyCollection, out var collectionHandler))
                    old.Pontos.CollectionChanged -= collectionHandler;

                if (mapaShapeMaquinaUi.eventPropertyHandlerDictionary.TryGetValue(keyProperty, out var propertyHandler))
                    old.PropertyChanged -= propertyHandler;
            }

        if (newCollection is not null)
            for (var i = 0; i < newCollection.Count; i++)
            {
                var newItem = newCollection[i];
                // Keys carry the point factories' names, so they never collide with the polygon or
                // line entries kept in the same two dictionaries.
                var keyCollection = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePontoMutable_CollectionChanged)}{i}";
                var keyProperty = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePontoMutable_PropertyChanged)}{i}";

                // Each handler is stored under the key built above, which is the key the detach
                // loop looks up later.
                // An item back on the map may still hold an equal handler from before; it comes off first.
                newItem.Pontos.CollectionChanged -= mapaShapeMaquinaUi.InformacaoShapePontoMutable_CollectionChanged(i, keyCollection);
                newItem.Pontos.CollectionChanged += mapaShapeMaquinaUi.InformacaoShapePontoMutable_CollectionChanged(i, keyCollection);
                newItem.PropertyChanged -= mapaShapeMaquinaUi.InformacaoShapePontoMutable_PropertyChanged(i, keyProperty);
                newItem.PropertyChanged += mapaShapeMaquinaUi.InformacaoShapePontoMutable_PropertyChanged(i, keyProperty);
            }

        // All mutable point layers go before any are rebuilt, so a shorter new collection leaves
        // no stale points behind.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayersPontosPrimitivesMutable();
        if (mapaShapeMaquinaUi.ColecaoDeInformacaoShapePontoMutable is null)
        {
            return;
        }

        // Each point item is recreated with -1 as the second argument, the same call shape as the
        // other shape rebuilds.
        foreach (var informacaoShapePonto in mapaShapeMaquinaUi.ColecaoDeInformacaoShapePontoMutable)
            mapaShapeMaquinaUi.CriarOuReemplazarLayerPontosMutable(informacaoShapePonto, -1);

    }

    /// <summary>Manipula o evento PropertyChanged da coleção para linhas mutáveis.</summary>
    /// <param name="mapaShapeMaquinaUi">Instância do widget que recebeu a notificação.</param>
    /// <param name="e">Argumentos com os itens antigos e novos da coleção.</param>
    static void ColecaoDeInformacaoShapeLinhaMutablePropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi,
        AvaloniaPropertyChangedEventArgs e)
    {
        // A null old or new value casts to null; any other type throws.
        var newCollection = (ObservableCollection<InformacaoShapeLinha>)e.NewValue;
        var oldCollection = (ObservableCollection<InformacaoShapeLinha>)e.OldValue;

        // The line collection's handler leaves the old collection before any per-item work, so an
        // edit to the old list cannot trigger a rebuild.
        if (oldCollection is INotifyCollectionChanged oldNotifyCollectionChanged)
            oldNotifyCollectionChanged.CollectionChanged -=
                mapaShapeMaquinaUi.ColecaoInformacaoShapeLinhaMutable_CollectionChanged;
        if (newCollection is INotifyCollectionChanged notifyCollectionChanged)
        {
            // Removing first keeps a single subscription if the same list is assigned twice.
            notifyCollectionChanged.CollectionChanged -= mapaShapeMaquinaUi.ColecaoInformacaoShapeLinhaMutable_CollectionChanged;
            notifyCollectionChanged.CollectionChanged += mapaShapeMaquinaUi.ColecaoInformacaoShapeLinhaMutable_CollectionChanged;
        }

        // The detach loop walks the old list by position, because handlers are stored under
        // position-based keys.
        if (oldCollection is not null)
            for (var i = 0; i < oldCollection.Count; i++)
            {
                var old = oldCollection[i];
                // For the first line item, the key is the factory's name followed by "0".
                var keyCollection = $"{nameof(mapaShapeMaquinaUi.InformacaoShapeLinhaMutable_CollectionChanged)}{i}";

                // Only the Linhas collection of the item is unsubscribed here; the item's own
                // PropertyChanged handler is looked up just below.
                if (mapaShapeMaquinaUi.eventCollectionHandlerDictionary.TryGetValue(keyCollection, out var collectionHandler))
                    old.Linhas.CollectionChanged -= collectionHandler;

                var keyProperty = $"{nameof(mapaShapeMaquinaUi.InformacaoShapeLinhaMutable_PropertyChanged)}{i}";

                if (mapaShapeMaquinaUi.eventPropertyHandlerDictionary.TryGetValue(keyProperty, out var propertyHandler))
                    old.PropertyChanged -= propertyHandler;
            }

        if (newCollection is not null)
            for (var i = 0; i < newCollection.Count; i++)
            {
                var newItem = newCollection[i];

                // Both keys are built with the line factories' names, so they differ from the
                // polygon and point keys in the shared dictionaries.
                var keyCollection = $"{nameof(mapaShapeMaquinaUi.InformacaoShapeLinhaMutable_CollectionChanged)}{i}";
                var keyProperty = $"{nameof(mapaShapeMaquinaUi.InformacaoShapeLinhaMutable_PropertyChanged)}{i}";

                // The keys follow the item's position in the list.
                // An item back on the map may still hold an equal handler from before; it comes off first.
                newItem.Linhas.CollectionChanged -= mapaShapeMaquinaUi.InformacaoShapeLinhaMutable_CollectionChanged(i, keyCollection);
                newItem.Linhas.CollectionChanged += mapaShapeMaquinaUi.InformacaoShapeLinhaMutable_CollectionChanged(i, keyCollection);
                newItem.PropertyChanged -= mapaShapeMaquinaUi.InformacaoShapeLinhaMutable_PropertyChanged(i, keyProperty);
                newItem.PropertyChanged += mapaShapeMaquinaUi.InformacaoShapeLinhaMutable_PropertyChanged(i, keyProperty);
            }

        // Mutable polyline layers are cleared even when the new value is null.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayersPolyLinePrimitivesMutable();
        if (mapaShapeMaquinaUi.ColecaoDeInformacaoShapeLinhaMutable is null)
        {
            return;
        }

        // The rebuild iterates the widget property, giving one
        // CriarOuReemplazarLayerPolyLineMutable call per line item.
        foreach (var informacaoShapeLinhaMutable in mapaShapeMaquinaUi.ColecaoDeInformacaoShapeLinhaMutable)
            mapaShapeMaquinaUi.CriarOuReemplazarLayerPolyLineMutable(informacaoShapeLinhaMutable, -1);

    }

    /// <summary>Manipula o evento PropertyChanged da coleção para polígonos mutáveis.</summary>
    /// <param name="mapaShapeMaquinaUi">Instância do widget que recebeu a notificação.</param>
    /// <param name="e">Argumentos com os itens antigos e novos da coleção.</param>
    static void ColecaoDeInformacaoShapePoligonoMutablePropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi,
        AvaloniaPropertyChangedEventArgs e)
    {
        // The item type is the same as in the first polygon handler, but every key below uses the
        // mutable factories' names. Entries for the two polygon properties therefore never
        // overwrite each other in the shared dictionaries.
        var newCollection = (ObservableCollection<InformacaoShapePoligono>)e.NewValue;
        var oldCollection = (ObservableCollection<InformacaoShapePoligono>)e.OldValue;

        // The mutable polygon collection handler is moved from the old collection to the new one,
        // independently of the non-mutable polygon property.
        if (oldCollection is INotifyCollectionChanged oldNotifyCollectionChanged)
            oldNotifyCollectionChanged.CollectionChanged -=
                mapaShapeMaquinaUi.ColecaoInformacaoShapePoligonoMutable_CollectionChanged;
        if (newCollection is INotifyCollectionChanged notifyCollectionChanged)
        {
            notifyCollectionChanged.CollectionChanged -= mapaShapeMaquinaUi.ColecaoInformacaoShapePoligonoMutable_CollectionChanged;
            notifyCollectionChanged.CollectionChanged += mapaShapeMaquinaUi.ColecaoInformacaoShapePoligonoMutable_CollectionChanged;
        }

        // Old items are detached by position, using the keys stored when they were attached.
        if (oldCollection is not null)
            for (var i = 0; i < oldCollection.Count; i++)
            {
                var old = oldCollection[i];
                var keyCollection = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePoligonoMutable_CollectionChanged)}{i}";
                var keyProperty = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePoligonoMutable_PropertyChanged)}{i}";

                // The lookup finds a handler only if one was stored at this position, and that
                // handler comes off the item's Poligonos collection.
                if (mapaShapeMaquinaUi.eventCollectionHandlerDictionary.TryGetValue(keyCollection, out var collectionHandler))
                    old.Poligonos.CollectionChanged -= collectionHandler;

                if (mapaShapeMaquinaUi.eventPropertyHandlerDictionary.TryGetValue(keyProperty, out var propertyHandler))
                    old.PropertyChanged -= propertyHandler;
            }

        if (newCollection is not null)
            for (var i = 0; i < newCollection.Count; i++)
            {
                var newItem = newCollection[i];

                // These keys are the ones the old-collection loop rebuilds on the next assignment,
                // so they must stay in the same format.
                var keyCollection = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePoligonoMutable_CollectionChanged)}{i}";
                var keyProperty = $"{nameof(mapaShapeMaquinaUi.InformacaoShapePoligonoMutable_PropertyChanged)}{i}";

                // The handlers are stored under keys that the old-collection loop uses to detach
                // them later.
                // An item back on the map may still hold an equal handler from before; it comes off first.
                newItem.Poligonos.CollectionChanged -= mapaShapeMaquinaUi.InformacaoShapePoligonoMutable_CollectionChanged(i, keyCollection);
                newItem.Poligonos.CollectionChanged += mapaShapeMaquinaUi.InformacaoShapePoligonoMutable_CollectionChanged(i, keyCollection);
                newItem.PropertyChanged -= mapaShapeMaquinaUi.InformacaoShapePoligonoMutable_PropertyChanged(i, keyProperty);
                newItem.PropertyChanged += mapaShapeMaquinaUi.InformacaoShapePoligonoMutable_PropertyChanged(i, keyProperty);
            }

        // Only the mutable polygon primitive layers are cleared; the KD-tree polygon layers of the
        // other property are untouched.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayersPolygonoPrimitivesMutable();
        if (mapaShapeMaquinaUi.ColecaoDeInformacaoShapePoligonoMutable is null)
        {
            return;
        }

        // Each mutable polygon is recreated in list order, with -1 as the second argument.
        foreach (var informacaoShapePoligonoMutable in mapaShapeMaquinaUi.ColecaoDeInformacaoShapePoligonoMutable)
            mapaShapeMaquinaUi.CriarOuReemplazarLayerPolygonosMutable(informacaoShapePoligonoMutable, -1);

    }

    /// <summary>Trata alterações em ManobraInfoProperty para atualizar a interface gráfica.</summary>
    /// <param name="mapaShapeMaquinaUi">Instância do widget que recebeu a notificação.</param>
    /// <param name="e">Argumentos do evento PropertyChanged.</param>
    static void ManobraInfoPropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        // Only a ManobraInfo value is applied. Null or any other value returns early and leaves
        // the manoeuvre last set on the map unchanged.
        if (e.NewValue is not ManobraInfo manobraInfo) return;

        // This goes through MapaComponent rather than MapaComponentMaquina, passing the size,
        // paint, position, angle and side flag unchanged.
        mapaShapeMaquinaUi.MapaComponent.SetManobra(manobraInfo.Size, manobraInfo.Paint, manobraInfo.Position, manobraInfo.Angle, manobraInfo.Direita);
    }

    /// <summary>Manipula o evento PropertyChanged da coleção para dispositivos que estão trabalhando por aplicação.</summary>
    /// <param name="mapaShapeMaquinaUi">Instância do widget que recebeu a notificação.</param>
    /// <param name="e">Argumentos com os itens antigos e novos da coleção.</param>
    static void DispositivosTrabalhandoPorAplicacaoPropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi,
        AvaloniaPropertyChangedEventArgs e)
    {
        // A null old or new value becomes null; a value of another type throws
        // InvalidCastException.
        var newCollection = (ObservableCollection<DispositivoTrabalhandoPorAplicacao>)e.NewValue;
        var oldCollection = (ObservableCollection<DispositivoTrabalhandoPorAplicacao>)e.OldValue;

        // The device collection's own handler is moved from the old list to the new one before the
        // derived collections are rebuilt.
        if (oldCollection is INotifyCollectionChanged oldNotifyCollectionChanged)
            oldNotifyCollectionChanged.CollectionChanged -=
                mapaShapeMaquinaUi.DispositivoTrabalhandoPorAplicacao_CollectionChanged;
        if (newCollection is INotifyCollectionChanged notifyCollectionChanged)
        {
            // The -= before += keeps one subscription when the same device list is assigned again.
            notifyCollectionChanged.CollectionChanged -=
                mapaShapeMaquinaUi.DispositivoTrabalhandoPorAplicacao_CollectionChanged;
            notifyCollectionChanged.CollectionChanged +=
                mapaShapeMaquinaUi.DispositivoTrabalhandoPorAplicacao_CollectionChanged;
        }


        // With no device list, all eight derived properties are set to null, so nothing from the
        // previous devices stays reachable through them.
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
            // Each derived property gets a new, empty collection rather than the old one being
            // cleared, so anything bound to the old instance no longer sees it change.
            mapaShapeMaquinaUi.ColecaoDeColecaoApontamentoAlarme = new ObservableCollection<ColecaoApontamentoAlarme>();
            mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaPontual = new ObservableCollection<ColecaoTelemetriaPontual>();
            mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaIntermitente = new ObservableCollection<ColecaoTelemetriaIntermitente>();
            mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaContinua = new ObservableCollection<ColecaoTelemetriaContinua>();

            mapaShapeMaquinaUi.ColecaoDeColecaoApontamentoAlarmeResumido =
                new ObservableCollection<ColecaoApontamentoAlarmeResumido>();
            mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaPontualResumida =
                new ObservableCollection<ColecaoTelemetriaPontualResumida>();
            mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaIntermitenteResumida =
                new ObservableCollection<ColecaoTelemetriaIntermitenteResumida>();
            mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaContinuaResumida =
                new ObservableCollection<ColecaoTelemetriaContinuaResumida>();

            // Every device adds one entry to each of the eight collections, so entry k in each
            // list belongs to device k. For example, with two devices every list ends with two
            // entries, and the alarm list's entry 1 is the second device's
            // ColecaoApontamentoAlarme.
            foreach (var dispositivoTrabalhandoPorAplicacao in mapaShapeMaquinaUi
                         .DispositivosTrabalhandoPorAplicacao)
            {
                // Filling happens after the assignment, so each new collection raises one Add
                // notification per device to any handler subscribed to it. The ?. only guards a
                // read-back that yields null.
                mapaShapeMaquinaUi.ColecaoDeColecaoApontamentoAlarme?.Add(dispositivoTrabalhandoPorAplicacao.ColecaoApontamentoAlarme);
                mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaPontual?.Add(dispositivoTrabalhandoPorAplicacao.ColecaoTelemetriaPontual);
                mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaIntermitente?.Add(dispositivoTrabalhandoPorAplicacao.ColecaoTelemetriaIntermitente);
                mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaContinua?.Add(dispositivoTrabalhandoPorAplicacao.ColecaoTelemetriaContinua);

                // The summarised collections are filled in the same device order as the full ones,
                // so the full and summarised entries line up by index.
                mapaShapeMaquinaUi.ColecaoDeColecaoApontamentoAlarmeResumido?.Add(dispositivoTrabalhandoPorAplicacao.ColecaoApontamentoAlarmeResumido);
                mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaPontualResumida?.Add(dispositivoTrabalhandoPorAplicacao.ColecaoTelemetriaPontualResumida);
                mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaIntermitenteResumida?.Add(
                    dispositivoTrabalhandoPorAplicacao.ColecaoTelemetriaIntermitenteResumida);
                mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaContinuaResumida?.Add(
                    dispositivoTrabalhandoPorAplicacao.ColecaoTelemetriaContinuaResumida);
            }
        }
    }

    /// <summary>Handles property changed events to trigger corresponding logic.</summary>
    /// <param name="sender">The event source for this operation.</param>
    /// <param name="e">The event data associated with this operation.</param>
    static void SetUpdateSelectedVehicleFloorLinesPropertyChanged(MapaShapeMaquinaUISkia sender,
        AvaloniaPropertyChangedEventArgs e)
    {
        // A value that is not a bool, including null, is ignored and the current floor-line
        // setting stays as it was.
        if (e.NewValue is not bool flag) return;
        sender.MapaComponentMaquina.SetUpdateSelectedVehicleFloorLines(flag);
    }

    /// <summary>Manipula o evento PropertyChanged para ForceVistaAerea.</summary>
    /// <param name="sender">Instância do widget que originou o evento.</param>
    /// <param name="avaloniaPropertyChangedEventArgs">Argumentos do evento PropertyChanged.</param>
    static void ForceVistaAereaPropertyChanged(MapaShapeMaquinaUISkia sender, AvaloniaPropertyChangedEventArgs avaloniaPropertyChangedEventArgs)
    {
        // The new value is never read: any change of the property, whether to true or to false,
        // moves the map to the aerial view.
        sender.MapaComponentMaquina.VistaAerea();
    }

    /// <summary>Manipula o evento PropertyChanged para SetMostrarGloboClickado.</summary>
    /// <param name="sender">Instância do widget que originou o evento.</param>
    /// <param name="e">Argumentos do evento PropertyChanged.</param>
    static void SetMostrarGloboClickadoPropertyChanged(MapaShapeMaquinaUISkia sender, AvaloniaPropertyChangedEventArgs e)
    {
        // Only a bool is applied; null leaves MostrarGloboClickado as it was.
        if (e.NewValue is not bool flag) return;
        sender.MapaComponentMaquina.MostrarGloboClickado = flag;
    }

    /// <summary>Remove todos os implementos carregados do mapa.</summary>
    private void ClearAllImplements()
    {
        // The implement layers are removed first, and then the index dictionary is emptied so it
        // holds no entries for implements that are gone.
        MapaComponentMaquina.ClearAllImplements();
        MapaComponentMaquina.ImplementIndexDictionary.Clear();
        // The current index goes back to -1 along with the clear, so it does not keep referring to
        // an implement that was removed.
        CurrentImplementIndex = -1;
    }

    /// <summary>Atualiza os alarmes exibidos no mapa quando a coleção muda.</summary>
    /// <param name="sender">Objeto que disparou o evento CollectionChanged.</param>
    /// <param name="e">Argumentos com os itens antigos e novos da coleção.</param>
    private void ColecaoApontamentoAlarme_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // A null or empty outer collection clears every alarm layer, whatever the action. For
        // example, removing the only item lands here instead of in the Remove case.
        if (ColecaoDeColecaoApontamentoAlarme is null || ColecaoDeColecaoApontamentoAlarme.Count == 0)
        {
            MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarme();
        }
        else
        {
            switch (e.Action)
            {
                // Add wires each incoming collection and draws it; the other items already have
                // their layers.
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        // NewItems is an untyped list, so foreach casts each element, and a
                        // non-alarm element would throw.
                        foreach (ColecaoApontamentoAlarme colecaoApontamentoAlarme in e.NewItems)
                        {

                            ((INotifyCollectionChanged)colecaoApontamentoAlarme.Alarmes).CollectionChanged -=
                                ApontamentoAlarme_CollectionChanged;
                            // Removing before adding keeps one subscription on both the inner
                            // Alarmes list and the item itself when the same collection is added
                            // more than once.
                            colecaoApontamentoAlarme.PropertyChanged -= ApontamentoAlarme_PropertyChanged;

                            ((INotifyCollectionChanged)colecaoApontamentoAlarme.Alarmes).CollectionChanged +=
                                ApontamentoAlarme_CollectionChanged;
                            colecaoApontamentoAlarme.PropertyChanged += ApontamentoAlarme_PropertyChanged;

                            // The layer is created, or replaced if it exists, only after the
                            // handlers are attached.
                            MapaComponentMaquina.CriarOuReemplazarApontamentoAlarme(colecaoApontamentoAlarme);
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Remove clears only the layer at OldStartingIndex, which assumes the layers
                    // are laid out in the same order as the outer collection. For example,
                    // removing index 1 from three collections clears layer 1.
                    MapaComponentMaquina.ClearSpecificLayerPontosKdTreeApontamentoAlarme(e.OldStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Reset drops every alarm layer. Because the outer collection is not empty in
                    // this branch, nothing is redrawn here.
                    MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarme();
                    break;
                // A Replace detaches the outgoing collection, then builds the layers again in the
                // collection's order, each collection wired as Add wires it.
                case NotifyCollectionChangedAction.Replace:
                    // OldItems is taken as non-null for Replace; a null value would throw here.
                    foreach (ColecaoApontamentoAlarme antiga in e.OldItems!)
                    {
                        ((INotifyCollectionChanged)antiga.Alarmes).CollectionChanged -= ApontamentoAlarme_CollectionChanged;
                        antiga.PropertyChanged -= ApontamentoAlarme_PropertyChanged;
                    }
                    MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarme();
                    // The recursive call receives a snapshot list taken with ToList, with starting
                    // index 0. The outer collection is non-empty in this branch, so the call
                    // always takes the Add path and redraws every alarm collection.
                    ColecaoApontamentoAlarme_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ColecaoDeColecaoApontamentoAlarme.ToList(), 0));
                    break;
                // Move and any other action leave the layers and subscriptions unchanged.
                default:
                    return;
            }
        }

    }

    /// <summary>Atualiza as telemetrias pontuais exibidas no mapa quando a coleção muda.</summary>
    /// <param name="sender">Objeto que disparou o evento CollectionChanged.</param>
    /// <param name="e">Argumentos com os itens antigos e novos da coleção.</param>
    private void ColecaoTelemetriaPontual_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // A null or empty outer collection clears all point-telemetry layers. This covers removing
        // the last item, whatever the action reports.
        if (ColecaoDeColecaoTelemetriaPontual is null || ColecaoDeColecaoTelemetriaPontual.Count == 0)
        {
            MapaComponentMaquina.ClearAllLayerPontosKdTreeTelemetriaPontual();
        }
        else
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        // NewItems elements are cast one by one to ColecaoTelemetriaPontual.
                        foreach (ColecaoTelemetriaPontual colecaoTelemetriaPontual in e.NewItems)
                        {

                            ((INotifyCollectionChanged)colecaoTelemetriaPontual.Telemetrias).CollectionChanged -=
                                TelemetriasPontoal_CollectionChanged;
                            // The handlers are detached and then attached on both the inner
                            // Telemetrias list and the item, which keeps one subscription each
                            // even if the item is added again.
                            colecaoTelemetriaPontual.PropertyChanged -= ColecaoTelemetriaPontual_PropertyChanged;

                            ((INotifyCollectionChanged)colecaoTelemetriaPontual.Telemetrias).CollectionChanged +=
                                TelemetriasPontoal_CollectionChanged;
                            colecaoTelemetriaPontual.PropertyChanged += ColecaoTelemetriaPontual_PropertyChanged;

                            // The point telemetry layer for this collection is drawn only after
                            // its handlers are in place.
                            MapaComponentMaquina.CriarOuReemplazarTelemetriaPontoal(colecaoTelemetriaPontual);

                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Only the layer at OldStartingIndex is cleared, relying on the layers
                    // following the outer collection's order.
                    MapaComponentMaquina.ClearSpecificLayerPontosKdTreeTelemetriaPontual(e.OldStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Reset clears every point-telemetry layer and redraws none here.
                    MapaComponentMaquina.ClearAllLayerPontosKdTreeTelemetriaPontual();
                    break;
                // A Replace detaches the outgoing collection and builds the layers again, as above.
                case NotifyCollectionChangedAction.Replace:
                    // OldItems is assumed non-null for Replace.
                    foreach (ColecaoTelemetriaPontual antiga in e.OldItems!)
                    {
                        ((INotifyCollectionChanged)antiga.Telemetrias).CollectionChanged -= TelemetriasPontoal_CollectionChanged;
                        antiga.PropertyChanged -= ColecaoTelemetriaPontual_PropertyChanged;
                    }
                    MapaComponentMaquina.ClearAllLayerPontosKdTreeTelemetriaPontual();
                    // The current outer collection is replayed as one Add starting at index 0,
                    // which rewires and redraws every point-telemetry collection in order.
                    ColecaoTelemetriaPontual_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ColecaoDeColecaoTelemetriaPontual.ToList(), 0));
                    break;
                // Move and other actions are ignored.
                default:
                    return;
            }
        }
    }
}
