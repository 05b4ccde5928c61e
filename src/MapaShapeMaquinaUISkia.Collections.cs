/*
 * Turns change notifications from the map's observable collections into layer work, either on
 * MapaComponentMaquina or on this class's own layer builders. Six handlers follow outer
 * collections of telemetry and alarm groups. They wire each added group's inner collection and
 * property events, clear one layer position on Remove, clear all on Reset, and on Replace detach
 * the outgoing group and run their own Add path again over the whole collection. Five more follow
 * shape collections, where each item's handlers are made for its position and found again later
 * through string keys in eventCollectionHandlerDictionary and eventPropertyHandlerDictionary.
 * Shape layers are built and cleared by collection index, so layer i is meant to show the item at
 * index i.
 */
using System.Collections.Specialized;
using System.ComponentModel;

using Solribex.Apresentacao.Graficos.Avalonia;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitente;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitenteResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontualResumida;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia;

public partial class MapaShapeMaquinaUISkia : MapaShapeSkia
{
    #region Events Handlers

    /// <summary>
    /// Keeps the intermittent-telemetry polyline layers in step with the outer collection. Add
    /// subscribes and builds, Remove clears one position, Reset clears all, and Replace detaches
    /// the outgoing item and builds the layers again.
    /// </summary>
    private void ColecaoTelemetriaIntermitente_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // The emptiness test runs before the action switch. When the outer collection is null, or
        // has just lost its last group, every layer of this kind is cleared whatever the action.
        // For example, a Remove that leaves Count at 0 takes this branch instead of the
        // one-position clear below.
        if (ColecaoDeColecaoTelemetriaIntermitente == null || ColecaoDeColecaoTelemetriaIntermitente.Count == 0)
            MapaComponentMaquina.ClearAllLayerPolylinesKdTreeTelemetriaIntermitente();
        else
        {
            // Only Add, Remove, Reset and Replace have cases; any other action, such as Move,
            // falls through without touching the layers.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Besides real insertions, this branch also receives the synthetic Add built
                    // by the Replace case, whose NewItems holds the whole outer collection.
                    if (e.NewItems != null)
                    {
                        // Each group is wired in two places: its inner Telemetrias collection,
                        // reached through the INotifyCollectionChanged cast, and the group's own
                        // PropertyChanged. Each handler is removed before it is added, so a group
                        // that comes through here again, as every group does after a Replace,
                        // keeps a single subscription of each.
                        foreach (ColecaoTelemetriaIntermitente ColecaoTelemetria in e.NewItems)
                        {
                            ((INotifyCollectionChanged)ColecaoTelemetria.Telemetrias).CollectionChanged -= TelemetriasIntermitente_CollectionChanged;
                            ColecaoTelemetria.PropertyChanged -= TelemetriaIntermitente_PropertyChanged;
                            ((INotifyCollectionChanged)ColecaoTelemetria.Telemetrias).CollectionChanged += TelemetriasIntermitente_CollectionChanged;
                            ColecaoTelemetria.PropertyChanged += TelemetriaIntermitente_PropertyChanged;
                            // The layer is built only after both handlers are attached. The call
                            // takes the group alone, with no position argument.
                            MapaComponentMaquina.CriarOuReemplazarTelemetriaIntermitente(ColecaoTelemetria);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // OldStartingIndex is the index the group held before removal. For example,
                    // removing the third group of five passes 2. Only that one layer position is
                    // cleared.
                    MapaComponentMaquina.ClearSpecificLayerPolylinesKdTreeTelemetriaIntermitente(e.OldStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Clear() on an ObservableCollection raises Reset and leaves Count at 0, so
                    // that case is already taken by the emptiness test above. This branch is
                    // reached only by a Reset that leaves groups in the collection.
                    MapaComponentMaquina.ClearAllLayerPolylinesKdTreeTelemetriaIntermitente();
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // The outgoing item is detached. The layers are then built again in the
                    // collection's order through the Add path, which wires each item.
                    foreach (ColecaoTelemetriaIntermitente antiga in e.OldItems!)
                    {
                        ((INotifyCollectionChanged)antiga.Telemetrias).CollectionChanged -= TelemetriasIntermitente_CollectionChanged;
                        antiga.PropertyChanged -= TelemetriaIntermitente_PropertyChanged;
                    }
                    // Every layer of this kind is cleared, not only the replaced slot, because the
                    // Add pass that follows draws every group again starting from index 0.
                    MapaComponentMaquina.ClearAllLayerPolylinesKdTreeTelemetriaIntermitente();
                    // The call recurses directly into this handler with an Add that carries a List
                    // snapshot of the outer collection, so the loop does not enumerate the live
                    // collection. With three groups where the second was replaced, all three are
                    // unwired, rewired and rebuilt in their current order, the new group included.
                    ColecaoTelemetriaIntermitente_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ColecaoDeColecaoTelemetriaIntermitente.ToList(), 0));
                    break;
            }
        }
    }

    /// <summary>
    /// Keeps the continuous-telemetry polygon layers in step with the outer collection. Add
    /// subscribes and builds, Remove clears one position, Reset clears all, and Replace detaches the
    /// outgoing item and builds the layers again.
    /// </summary>
    private void ColecaoTelemetriaContinuas_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Same emptiness test as the intermittent handler: a null or empty outer collection clears
        // every continuous polygon layer regardless of the action.
        if (ColecaoDeColecaoTelemetriaContinua == null || ColecaoDeColecaoTelemetriaContinua.Count == 0)
            MapaComponentMaquina.ClearAllLayerPolygonKdTreeTelemetriaContinua();
        else
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        // A continuous group can feed one of two inner handlers, so both are
                        // detached before the one that matches the group is attached.
                        foreach (ColecaoTelemetriaContinua ColecaoTelemetria in e.NewItems)
                        {
                            // Detach-then-attach keeps one subscription of each handler even if
                            // the same item is added again.
                            ColecaoTelemetria.PropertyChanged -= TelemetriaContinua_PropertyChanged;
                            ((INotifyCollectionChanged)ColecaoTelemetria.Telemetrias).CollectionChanged -= TelemetriasContinuasSecao_CollectionChanged;
                            ((INotifyCollectionChanged)ColecaoTelemetria.Telemetrias).CollectionChanged -= TelemetriasContinuas_CollectionChanged;
                            ColecaoTelemetria.PropertyChanged += TelemetriaContinua_PropertyChanged;
                            // LegendaSecao picks the handler for the group's Telemetrias: the
                            // section handler when true, the plain one when false. Both were
                            // removed just above, so a group whose flag changed between two Adds
                            // ends up on the handler that matches its current value only.
                            if (ColecaoTelemetria.LegendaSecao)
                                ((INotifyCollectionChanged)ColecaoTelemetria.Telemetrias).CollectionChanged += TelemetriasContinuasSecao_CollectionChanged;
                            else
                                ((INotifyCollectionChanged)ColecaoTelemetria.Telemetrias).CollectionChanged += TelemetriasContinuas_CollectionChanged;
                            // The same flag picks the builder, so on this path the layer is drawn
                            // by the builder that pairs with the handler just attached.
                            if (ColecaoTelemetria.LegendaSecao)
                                MapaComponentMaquina.CriarOuReemplazarTelemetriaContinuaPorSecao(ColecaoTelemetria);
                            else
                                MapaComponentMaquina.CriarOuReemplazarTelemetriaContinua(ColecaoTelemetria);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // One polygon layer is cleared at the group's former index; for example,
                    // removing index 0 clears the first layer.
                    MapaComponentMaquina.ClearSpecificLayerPolygonKdTreeTelemetriaContinua(e.OldStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    MapaComponentMaquina.ClearAllLayerPolygonKdTreeTelemetriaContinua();
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // The outgoing item is detached. The layers are then built again in the
                    // collection's order through the Add path, which wires each item.
                    foreach (ColecaoTelemetriaContinua antiga in e.OldItems!)
                    {
                        // Both inner handlers are removed from the outgoing group, because the
                        // handler it received depended on its LegendaSecao value when it was added
                        // and that choice is not recorded here.
                        antiga.PropertyChanged -= TelemetriaContinua_PropertyChanged;
                        ((INotifyCollectionChanged)antiga.Telemetrias).CollectionChanged -= TelemetriasContinuasSecao_CollectionChanged;
                        ((INotifyCollectionChanged)antiga.Telemetrias).CollectionChanged -= TelemetriasContinuas_CollectionChanged;
                    }
                    // Clearing all polygon layers first keeps the rebuild below from drawing over
                    // layers left from the old order.
                    MapaComponentMaquina.ClearAllLayerPolygonKdTreeTelemetriaContinua();
                    // Rebuilding through the Add path runs the LegendaSecao choice again for every
                    // group, so the incoming group gets the section or plain handler and builder
                    // by its own flag.
                    ColecaoTelemetriaContinuas_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ColecaoDeColecaoTelemetriaContinua.ToList(), 0));
                    break;
            }
        }
    }

    /// <summary>
    /// Keeps the point-telemetry summary layers in step with the outer collection. Add subscribes
    /// and builds, Remove clears one position, Reset clears all, and Replace detaches the outgoing
    /// item and builds the layers again.
    /// </summary>
    private void ColecaoTelemetriaPontualResumida_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // A null or empty outer collection clears every point-summary layer before any action is
        // looked at.
        if (ColecaoDeColecaoTelemetriaPontualResumida == null || ColecaoDeColecaoTelemetriaPontualResumida.Count == 0)
            MapaComponentMaquina.ClearAllLayerPontosKdTreeTelemetriaPontualResumida();
        else
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        // Each point-summary group has its Telemetrias changes and its property
                        // changes wired, with removal first so repeated Adds do not stack
                        // handlers.
                        foreach (ColecaoTelemetriaPontualResumida ColecaoTelemetria in e.NewItems)
                        {
                            ((INotifyCollectionChanged)ColecaoTelemetria.Telemetrias).CollectionChanged -= TelemetriaPontualResumida_CollectionChanged;
                            ColecaoTelemetria.PropertyChanged -= TelemetriaPontualResumida_PropertyChanged;
                            ((INotifyCollectionChanged)ColecaoTelemetria.Telemetrias).CollectionChanged += TelemetriaPontualResumida_CollectionChanged;
                            ColecaoTelemetria.PropertyChanged += TelemetriaPontualResumida_PropertyChanged;
                            // Builds the point layer for the group after its handlers are in
                            // place; no index is passed.
                            MapaComponentMaquina.CriarOuReemplazarTelemetriaPontualResumida(ColecaoTelemetria);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Clears the point-summary layer at the group's former index.
                    MapaComponentMaquina.ClearSpecificLayerPontosKdTreeTelemetriaPontualResumida(e.OldStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    MapaComponentMaquina.ClearAllLayerPontosKdTreeTelemetriaPontualResumida();
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // The outgoing item is detached. The layers are then built again in the
                    // collection's order through the Add path, which wires each item.
                    foreach (ColecaoTelemetriaPontualResumida antiga in e.OldItems!)
                    {
                        ((INotifyCollectionChanged)antiga.Telemetrias).CollectionChanged -= TelemetriaPontualResumida_CollectionChanged;
                        antiga.PropertyChanged -= TelemetriaPontualResumida_PropertyChanged;
                    }
                    // All point-summary layers go before the full rebuild that follows.
                    MapaComponentMaquina.ClearAllLayerPontosKdTreeTelemetriaPontualResumida();
                    // A List copy of the outer collection, starting at index 0, drives the Add
                    // case again, so every group, the incoming one included, is rewired and drawn.
                    ColecaoTelemetriaPontualResumida_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ColecaoDeColecaoTelemetriaPontualResumida.ToList(), 0));
                    break;
            }
        }
    }

    /// <summary>
    /// Keeps the intermittent-telemetry summary polyline layers in step with the outer collection.
    /// Add subscribes and builds, Remove clears one position, Reset clears all, and Replace detaches
    /// the outgoing item and builds the layers again.
    /// </summary>
    private void ColecaoTelemetriaIntermitenteResumida_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // A null or empty outer collection clears all intermittent summary polylines before the
        // switch is reached.
        if (ColecaoDeColecaoTelemetriaIntermitenteResumida == null || ColecaoDeColecaoTelemetriaIntermitenteResumida.Count == 0)
            MapaComponentMaquina.ClearAllLayerPolylineKdTreeTelemetriaIntermitenteResumida();
        else
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        // The group's Telemetrias and its own property changes each get one
                        // handler, detached first so a group seen again is not wired twice.
                        foreach (ColecaoTelemetriaIntermitenteResumida ColecaoTelemetria in e.NewItems)
                        {
                            ((INotifyCollectionChanged)ColecaoTelemetria.Telemetrias).CollectionChanged -= TelemetriaIntermitenteResumida_CollectionChanged;
                            ColecaoTelemetria.PropertyChanged -= TelemetriaIntermitenteResumida_PropertyChanged;
                            ((INotifyCollectionChanged)ColecaoTelemetria.Telemetrias).CollectionChanged += TelemetriaIntermitenteResumida_CollectionChanged;
                            ColecaoTelemetria.PropertyChanged += TelemetriaIntermitenteResumida_PropertyChanged;
                            // The polyline layer for this group is created or replaced once wiring
                            // is done.
                            MapaComponentMaquina.CriarOuReemplazarTelemetriaIntermitenteResumida(ColecaoTelemetria);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Removes only the polyline layer at the group's former index, e.g. index 1
                    // for the second group.
                    MapaComponentMaquina.ClearSpecificLayerPolylineKdTreeTelemetriaIntermitenteResumida(e.OldStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    MapaComponentMaquina.ClearAllLayerPolylineKdTreeTelemetriaIntermitenteResumida();
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // The outgoing item is detached. The layers are then built again in the
                    // collection's order through the Add path, which wires each item.
                    foreach (ColecaoTelemetriaIntermitenteResumida antiga in e.OldItems!)
                    {
                        ((INotifyCollectionChanged)antiga.Telemetrias).CollectionChanged -= TelemetriaIntermitenteResumida_CollectionChanged;
                        antiga.PropertyChanged -= TelemetriaIntermitenteResumida_PropertyChanged;
                    }
                    MapaComponentMaquina.ClearAllLayerPolylineKdTreeTelemetriaIntermitenteResumida();
                    // The Add case is re-entered over a snapshot of the whole outer collection,
                    // rebuilding every summary polyline in the current order.
                    ColecaoTelemetriaIntermitenteResumida_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ColecaoDeColecaoTelemetriaIntermitenteResumida.ToList(), 0));
                    break;
            }
        }
    }

    /// <summary>
    /// Keeps the continuous-telemetry summary polygon layers in step with the outer collection. Add
    /// subscribes and builds, Remove clears one position, Reset clears all, and Replace detaches the
    /// outgoing item and builds the layers again.
    /// </summary>
    private void ColecaoTelemetriaContinuaResumida_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // When the outer collection is null or empty, all continuous summary polygon layers are
        // cleared and the action is ignored.
        if (ColecaoDeColecaoTelemetriaContinuaResumida == null || ColecaoDeColecaoTelemetriaContinuaResumida.Count == 0)
            MapaComponentMaquina.ClearAllLayerPolygonKdTreeTelemetriaContinuaResumida();
        else
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        // Unlike the full continuous handler, this one attaches a single inner
                        // handler, with no LegendaSecao choice.
                        foreach (ColecaoTelemetriaContinuaResumida ColecaoTelemetria in e.NewItems)
                        {
                            ((INotifyCollectionChanged)ColecaoTelemetria.Telemetrias).CollectionChanged -= TelemetriaContinuaResumida_CollectionChanged;
                            ColecaoTelemetria.PropertyChanged -= TelemetriaContinuaResumida_PropertyChanged;
                            ((INotifyCollectionChanged)ColecaoTelemetria.Telemetrias).CollectionChanged += TelemetriaContinuaResumida_CollectionChanged;
                            ColecaoTelemetria.PropertyChanged += TelemetriaContinuaResumida_PropertyChanged;
                            // The polygon layer for the group is built after both subscriptions
                            // are set.
                            MapaComponentMaquina.CriarOuReemplazarTelemetriaContinuaResumida(ColecaoTelemetria);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Clears the summary polygon layer at the position the group left.
                    MapaComponentMaquina.ClearSpecificLayerPolygonKdTreeTelemetriaContinuaResumida(e.OldStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    MapaComponentMaquina.ClearAllLayerPolygonKdTreeTelemetriaContinuaResumida();
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // The outgoing item is detached. The layers are then built again in the
                    // collection's order through the Add path, which wires each item.
                    foreach (ColecaoTelemetriaContinuaResumida antiga in e.OldItems!)
                    {
                        ((INotifyCollectionChanged)antiga.Telemetrias).CollectionChanged -= TelemetriaContinuaResumida_CollectionChanged;
                        antiga.PropertyChanged -= TelemetriaContinuaResumida_PropertyChanged;
                    }
                    MapaComponentMaquina.ClearAllLayerPolygonKdTreeTelemetriaContinuaResumida();
                    // Running the Add case again over a List snapshot redraws each summary polygon
                    // group from index 0.
                    ColecaoTelemetriaContinuaResumida_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ColecaoDeColecaoTelemetriaContinuaResumida.ToList(), 0));
                    break;
            }
        }
    }
    /// <summary>
    /// Keeps the alarm summary point layers in step with the outer collection. Add subscribes and
    /// builds, Remove clears one position, Reset clears all, and Replace detaches the outgoing
    /// item and builds the layers again.
    /// </summary>
    private void ColecaoApontamentoAlarmeResumido_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // A null or empty alarm collection clears all alarm point layers whatever the action.
        if (ColecaoDeColecaoApontamentoAlarmeResumido == null || ColecaoDeColecaoApontamentoAlarmeResumido.Count == 0)
            MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarmeResumido();
        else
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        // Alarm groups expose their entries as Alarmes rather than Telemetrias;
                        // that collection and the group's property changes are each wired once.
                        foreach (ColecaoApontamentoAlarmeResumido ColecaoTelemetria in e.NewItems)
                        {
                            ((INotifyCollectionChanged)ColecaoTelemetria.Alarmes).CollectionChanged -= ApontamentoAlarmeResumido_CollectionChanged;
                            ColecaoTelemetria.PropertyChanged -= ApontamentoAlarmeResumido_PropertyChanged;
                            ((INotifyCollectionChanged)ColecaoTelemetria.Alarmes).CollectionChanged += ApontamentoAlarmeResumido_CollectionChanged;
                            ColecaoTelemetria.PropertyChanged += ApontamentoAlarmeResumido_PropertyChanged;
                            // Builds the alarm point layer for the group once its handlers are
                            // attached.
                            MapaComponentMaquina.CriarOuReemplazarApontamentoAlarmeResumido(ColecaoTelemetria);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // The alarm layer at the removed group's former index is cleared.
                    MapaComponentMaquina.ClearSpecificLayerPontosKdTreeApontamentoAlarmeResumido(e.OldStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarmeResumido();
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // The outgoing item is detached. The layers are then built again in the
                    // collection's order through the Add path, which wires each item.
                    foreach (ColecaoApontamentoAlarmeResumido antiga in e.OldItems!)
                    {
                        ((INotifyCollectionChanged)antiga.Alarmes).CollectionChanged -= ApontamentoAlarmeResumido_CollectionChanged;
                        antiga.PropertyChanged -= ApontamentoAlarmeResumido_PropertyChanged;
                    }
                    MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarmeResumido();
                    // The whole alarm collection is fed back through the Add case, so every alarm
                    // group is rewired and drawn again after the full clear above.
                    ColecaoApontamentoAlarmeResumido_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ColecaoDeColecaoApontamentoAlarmeResumido.ToList(), 0));
                    break;
            }
        }
    }
    /// <summary>
    /// Mirrors a shape-point collection onto point layers by index. Each item's Pontos collection
    /// and property events get handlers made for its position, and the layer at index i is built
    /// from ColecaoDeInformacaoShapePonto[i].
    /// </summary>
    private void ColecaoInformacaoShapePonto_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Each key is the handler's name with the index appended, so position 3 gives
        // "InformacaoShapePonto_CollectionChanged3". They are built from NewStartingIndex, which
        // serves Add and Replace. A Remove has NewStartingIndex -1, so that case builds its own
        // keys from OldStartingIndex.
        string key = $"{nameof(InformacaoShapePonto_CollectionChanged)}{e.NewStartingIndex}";
        // Collection and property handlers live in two separate dictionaries, so each gets its own
        // key.
        string keyChanged = $"{nameof(InformacaoShapePonto_PropertyChanged)}{e.NewStartingIndex}";
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems != null)
                {
                    // Every item in one event is given the same position, NewStartingIndex, and
                    // the same pair of keys.
                    foreach (InformacaoShapePonto newItem in e.NewItems)
                    {
                        // An item back on the map may still hold an equal handler from before; it comes off first.
                        ((INotifyCollectionChanged)newItem.Pontos).CollectionChanged -= InformacaoShapePonto_CollectionChanged(e.NewStartingIndex, key);
                        ((INotifyCollectionChanged)newItem.Pontos).CollectionChanged += InformacaoShapePonto_CollectionChanged(e.NewStartingIndex, key);
                        // The item's property changes are wired the same way as its Pontos, with
                        // keyChanged in place of key, so both subscriptions carry the same
                        // position.
                        newItem.PropertyChanged -= InformacaoShapePonto_PropertyChanged(e.NewStartingIndex, keyChanged);
                        newItem.PropertyChanged += InformacaoShapePonto_PropertyChanged(e.NewStartingIndex, keyChanged);
                    }
                    // An Insert moves the later items up one, so the layers from NewStartingIndex
                    // on are rebuilt in place; the last one is appended.
                    for (int i = e.NewStartingIndex; i < ColecaoDeInformacaoShapePonto.Count; i++)
                        CriarOuReemplazarLayerShapePontosKdTree(ColecaoDeInformacaoShapePonto[i], i);
                }
                break;
            case NotifyCollectionChangedAction.Remove:
                // The layer at the removed position is cleared first. This needs only
                // OldStartingIndex, so it runs even when OldItems is null.
                MapaComponentMaquina.ClearSpecificLayerPontosKdTreeShapePontos(e.OldStartingIndex);
                if (e.OldItems != null)
                {
                    // The keys made before the switch would end in -1 here. These use the index
                    // the item left instead, e.g. "InformacaoShapePonto_CollectionChanged2" for an
                    // item removed from position 2.
                    string keyOld = $"{nameof(InformacaoShapePonto_CollectionChanged)}{e.OldStartingIndex}";
                    string keyChangedOld = $"{nameof(InformacaoShapePonto_PropertyChanged)}{e.OldStartingIndex}";

                    foreach (InformacaoShapePonto item in e.OldItems)
                    {
                        // If no collection delegate is stored under the old position's key, the
                        // item's Pontos is left as it is.
                        if (eventCollectionHandlerDictionary.TryGetValue(keyOld, out NotifyCollectionChangedEventHandler? deleg))
                            ((INotifyCollectionChanged)item.Pontos).CollectionChanged -= deleg;
                        if (eventPropertyHandlerDictionary.TryGetValue(keyChangedOld, out PropertyChangedEventHandler? delegatePropert))
                            item.PropertyChanged -= delegatePropert;
                    }
                }
                break;
            case NotifyCollectionChangedAction.Reset:
                // Every shape-point layer is cleared. No per-item handlers are detached because a
                // Reset event carries no OldItems to detach from.
                MapaComponentMaquina.ClearAllLayerPontosKdTreeShapePontos();
                break;
            // Only the span between the two indexes changes contents in a move. For a Move from 1
            // to 4, the loop below rebuilds 1, 2, 3 and 4 and leaves the other layers alone.
            case NotifyCollectionChangedAction.Move:
                // The layers between the two positions are built again from the items now there.
                for (int i = Math.Min(e.OldStartingIndex, e.NewStartingIndex); i <= Math.Max(e.OldStartingIndex, e.NewStartingIndex); i++)
                    CriarOuReemplazarLayerShapePontosKdTree(ColecaoDeInformacaoShapePonto[i], i);
                break;
            case NotifyCollectionChangedAction.Replace:
                if (e.NewItems != null)
                {
                    foreach (InformacaoShapePonto newItem in e.NewItems)
                    {

                        // For a Replace, NewStartingIndex is the replaced slot, so this key finds
                        // the delegates stored for that position. They are detached from the
                        // outgoing item, which OldItems holds.
                        var oldItem = (InformacaoShapePonto)e.OldItems[0];
                        // The delegate stored for this slot is looked up with the NewStartingIndex
                        // key. If none is found, the outgoing item's Pontos is not touched.
                        if (eventCollectionHandlerDictionary.TryGetValue(key, out NotifyCollectionChangedEventHandler? deleg))
                        {
                            ((INotifyCollectionChanged)oldItem.Pontos).CollectionChanged -= deleg;
                        }


                        // The stored property delegate for the same slot comes off the outgoing
                        // item in the same way.
                        if (eventPropertyHandlerDictionary.TryGetValue(keyChanged, out PropertyChangedEventHandler? delegatePropert))
                        {
                            oldItem.PropertyChanged -= delegatePropert;
                        }


                        ((INotifyCollectionChanged)newItem.Pontos).CollectionChanged -= InformacaoShapePonto_CollectionChanged(e.NewStartingIndex, key);
                        ((INotifyCollectionChanged)newItem.Pontos).CollectionChanged += InformacaoShapePonto_CollectionChanged(e.NewStartingIndex, key);
                        // The incoming item is wired under the same key as the outgoing one, since
                        // both hold the same position.
                        newItem.PropertyChanged -= InformacaoShapePonto_PropertyChanged(e.NewStartingIndex, keyChanged);
                        newItem.PropertyChanged += InformacaoShapePonto_PropertyChanged(e.NewStartingIndex, keyChanged);
                        // Replace passes the item's position so the layer in that slot is rebuilt.
                        CriarOuReemplazarLayerShapePontosKdTree(newItem, e.NewStartingIndex);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Same position-keyed scheme as the point handler, applied to ColecaoDeInformacaoShapeLinha:
    /// each item's Linhas collection is watched, and layer i is drawn as a polyline from the item
    /// at index i.
    /// </summary>
    private void ColecaoInformacaoShapeLinha_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // For the item at index 0 these keys are "InformacaoShapeLinha_CollectionChanged0" and
        // "InformacaoShapeLinha_PropertyChanged0".
        string key = $"{nameof(InformacaoShapeLinha_CollectionChanged)}{e.NewStartingIndex}";
        string keyChanged = $"{nameof(InformacaoShapeLinha_PropertyChanged)}{e.NewStartingIndex}";
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems != null)
                {
                    foreach (InformacaoShapeLinha newItem in e.NewItems)
                    {
                        // An item back on the map may still hold an equal handler from before; it comes off first.
                        ((INotifyCollectionChanged)newItem.Linhas).CollectionChanged -= InformacaoShapeLinha_CollectionChanged(e.NewStartingIndex, key);
                        ((INotifyCollectionChanged)newItem.Linhas).CollectionChanged += InformacaoShapeLinha_CollectionChanged(e.NewStartingIndex, key);
                        newItem.PropertyChanged -= InformacaoShapeLinha_PropertyChanged(e.NewStartingIndex, keyChanged);
                        newItem.PropertyChanged += InformacaoShapeLinha_PropertyChanged(e.NewStartingIndex, keyChanged);
                    }
                    // Example: an insert at index 1 into a list that now has 4 items rebuilds
                    // layers 1, 2 and 3, so the items pushed up by the insert are redrawn at their
                    // new positions.
                    for (int i = e.NewStartingIndex; i < ColecaoDeInformacaoShapeLinha.Count; i++)
                        CriarOuReemplazarLayerShapePolyLineKdTree(ColecaoDeInformacaoShapeLinha[i], i);
                }
                break;
            case NotifyCollectionChangedAction.Remove:
                // The polyline layer at the old index is cleared before the stored delegates are
                // looked up.
                MapaComponentMaquina.ClearSpecificLayerLinhasKdTreeShapeLinha(e.OldStartingIndex);
                if (e.OldItems != null)
                {
                    // Removal keys come from OldStartingIndex because NewStartingIndex is -1 for a
                    // Remove.
                    string keyOld = $"{nameof(InformacaoShapeLinha_CollectionChanged)}{e.OldStartingIndex}";
                    string keyChangedOld = $"{nameof(InformacaoShapeLinha_PropertyChanged)}{e.OldStartingIndex}";

                    foreach (InformacaoShapeLinha item in e.OldItems)
                    {
                        if (eventCollectionHandlerDictionary.TryGetValue(keyOld, out NotifyCollectionChangedEventHandler? deleg))
                            ((INotifyCollectionChanged)item.Linhas).CollectionChanged -= deleg;
                        if (eventPropertyHandlerDictionary.TryGetValue(keyChangedOld, out PropertyChangedEventHandler? delegatePropert))
                            item.PropertyChanged -= delegatePropert;
                    }
                }
                break;
            case NotifyCollectionChangedAction.Reset:
                // Reset clears every shape-line layer; this is the one call used for all of them.
                MapaComponentMaquina.ClearAllLayerPontosKdTreeShapeLinha();
                break;
            case NotifyCollectionChangedAction.Move:
                // The layers between the two positions are built again from the items now there.
                for (int i = Math.Min(e.OldStartingIndex, e.NewStartingIndex); i <= Math.Max(e.OldStartingIndex, e.NewStartingIndex); i++)
                    CriarOuReemplazarLayerShapePolyLineKdTree(ColecaoDeInformacaoShapeLinha[i], i);
                break;
            case NotifyCollectionChangedAction.Replace:
                if (e.NewItems != null)
                {
                    foreach (InformacaoShapeLinha newItem in e.NewItems)
                    {

                        // The outgoing line item is taken from OldItems so the delegates stored
                        // for this slot can be removed from its Linhas and its property events.
                        var oldItem = (InformacaoShapeLinha)e.OldItems[0];
                        if (eventCollectionHandlerDictionary.TryGetValue(key, out NotifyCollectionChangedEventHandler? deleg))
                        {
                            ((INotifyCollectionChanged)oldItem.Linhas).CollectionChanged -= deleg;
                        }


                        if (eventPropertyHandlerDictionary.TryGetValue(keyChanged, out PropertyChangedEventHandler? delegatePropert))
                        {
                            oldItem.PropertyChanged -= delegatePropert;
                        }


                        ((INotifyCollectionChanged)newItem.Linhas).CollectionChanged -= InformacaoShapeLinha_CollectionChanged(e.NewStartingIndex, key);
                        ((INotifyCollectionChanged)newItem.Linhas).CollectionChanged += InformacaoShapeLinha_CollectionChanged(e.NewStartingIndex, key);
                        newItem.PropertyChanged -= InformacaoShapeLinha_PropertyChanged(e.NewStartingIndex, keyChanged);
                        newItem.PropertyChanged += InformacaoShapeLinha_PropertyChanged(e.NewStartingIndex, keyChanged);
                        // The polyline layer is rebuilt at the replaced slot's index from the
                        // incoming item.
                        CriarOuReemplazarLayerShapePolyLineKdTree(newItem, e.NewStartingIndex);
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Position-keyed handling for ColecaoDeInformacaoShapePoligono: each item's Poligonos
    /// collection and property changes get per-index handlers, and layer i is drawn as polygons
    /// from the item at index i.
    /// </summary>
    private void ColecaoInformacaoShapePoligono_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        string key = $"{nameof(InformacaoShapePoligono_CollectionChanged)}{e.NewStartingIndex}";
        string keyChanged = $"{nameof(InformacaoShapePoligono_PropertyChanged)}{e.NewStartingIndex}";
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems != null)
                {
                    foreach (InformacaoShapePoligono newItem in e.NewItems)
                    {
                        // An item back on the map may still hold an equal handler from before; it comes off first.
                        ((INotifyCollectionChanged)newItem.Poligonos).CollectionChanged -= InformacaoShapePoligono_CollectionChanged(e.NewStartingIndex, key);
                        ((INotifyCollectionChanged)newItem.Poligonos).CollectionChanged += InformacaoShapePoligono_CollectionChanged(e.NewStartingIndex, key);
                        newItem.PropertyChanged -= InformacaoShapePoligono_PropertyChanged(e.NewStartingIndex, keyChanged);
                        newItem.PropertyChanged += InformacaoShapePoligono_PropertyChanged(e.NewStartingIndex, keyChanged);
                    }
                    // Rebuilds the polygon layers from the insert position to the end of the list.
                    // For an append at the last index this is a single layer.
                    for (int i = e.NewStartingIndex; i < ColecaoDeInformacaoShapePoligono.Count; i++)
                        CriarOuReemplazarLayerShapePolygonosKdTree(ColecaoDeInformacaoShapePoligono[i], i);
                }
                break;
            case NotifyCollectionChangedAction.Remove:
                // Clears the polygon layer at the index the item left.
                MapaComponentMaquina.ClearSpecificLayerPolygonKdTreeShapePolygon(e.OldStartingIndex);
                if (e.OldItems != null)
                {
                    // Keys for the removed item use OldStartingIndex, e.g.
                    // "InformacaoShapePoligono_PropertyChanged4" for an item removed from index 4.
                    string keyOld = $"{nameof(InformacaoShapePoligono_CollectionChanged)}{e.OldStartingIndex}";
                    string keyChangedOld = $"{nameof(InformacaoShapePoligono_PropertyChanged)}{e.OldStartingIndex}";

                    foreach (InformacaoShapePoligono item in e.OldItems)
                    {
                        if (eventCollectionHandlerDictionary.TryGetValue(keyOld, out NotifyCollectionChangedEventHandler? deleg))
                            ((INotifyCollectionChanged)item.Poligonos).CollectionChanged -= deleg;
                        if (eventPropertyHandlerDictionary.TryGetValue(keyChangedOld, out PropertyChangedEventHandler? delegatePropert))
                            item.PropertyChanged -= delegatePropert;
                    }
                }
                break;
            case NotifyCollectionChangedAction.Reset:
                // All shape-polygon layers are cleared at once.
                MapaComponentMaquina.ClearAllLayerPolygonsKdTreeShapePolygon();
                break;
            case NotifyCollectionChangedAction.Move:
                // The layers between the two positions are built again from the items now there.
                for (int i = Math.Min(e.OldStartingIndex, e.NewStartingIndex); i <= Math.Max(e.OldStartingIndex, e.NewStartingIndex); i++)
                    CriarOuReemplazarLayerShapePolygonosKdTree(ColecaoDeInformacaoShapePoligono[i], i);
                break;
            case NotifyCollectionChangedAction.Replace:
                if (e.NewItems != null)
                {
                    foreach (InformacaoShapePoligono newItem in e.NewItems)
                    {

                        // The outgoing polygon item is read from OldItems, and the delegates
                        // stored under this slot's keys are detached from it.
                        var oldItem = (InformacaoShapePoligono)e.OldItems[0];
                        if (eventCollectionHandlerDictionary.TryGetValue(key, out NotifyCollectionChangedEventHandler? deleg))
                        {
                            ((INotifyCollectionChanged)oldItem.Poligonos).CollectionChanged -= deleg;
                        }


                        if (eventPropertyHandlerDictionary.TryGetValue(keyChanged, out PropertyChangedEventHandler? delegatePropert))
                        {
                            oldItem.PropertyChanged -= delegatePropert;
                        }


                        ((INotifyCollectionChanged)newItem.Poligonos).CollectionChanged -= InformacaoShapePoligono_CollectionChanged(e.NewStartingIndex, key);
                        ((INotifyCollectionChanged)newItem.Poligonos).CollectionChanged += InformacaoShapePoligono_CollectionChanged(e.NewStartingIndex, key);
                        newItem.PropertyChanged -= InformacaoShapePoligono_PropertyChanged(e.NewStartingIndex, keyChanged);
                        newItem.PropertyChanged += InformacaoShapePoligono_PropertyChanged(e.NewStartingIndex, keyChanged);
                        // The incoming item's polygon layer is built at the replaced index.
                        CriarOuReemplazarLayerShapePolygonosKdTree(newItem, e.NewStartingIndex);
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Works like the point handler, but for ColecaoDeInformacaoShapePontoMutable. The items are
    /// still InformacaoShapePonto, while the handler factories, the keys and the layer calls are
    /// the Mutable ones. Its key strings carry a different name prefix, so they never collide with
    /// the plain point handler's entries in the shared dictionaries.
    /// </summary>
    private void ColecaoInformacaoShapePontoMutable_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // For position 0 the keys are "InformacaoShapePontoMutable_CollectionChanged0" and
        // "InformacaoShapePontoMutable_PropertyChanged0".
        string key = $"{nameof(InformacaoShapePontoMutable_CollectionChanged)}{e.NewStartingIndex}";
        string keyChanged = $"{nameof(InformacaoShapePontoMutable_PropertyChanged)}{e.NewStartingIndex}";
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems != null)
                {
                    foreach (InformacaoShapePonto newItem in e.NewItems)
                    {
                        // An item back on the map may still hold an equal handler from before; it comes off first.
                        ((INotifyCollectionChanged)newItem.Pontos).CollectionChanged -= InformacaoShapePontoMutable_CollectionChanged(e.NewStartingIndex, key);
                        ((INotifyCollectionChanged)newItem.Pontos).CollectionChanged += InformacaoShapePontoMutable_CollectionChanged(e.NewStartingIndex, key);
                        newItem.PropertyChanged -= InformacaoShapePontoMutable_PropertyChanged(e.NewStartingIndex, keyChanged);
                        newItem.PropertyChanged += InformacaoShapePontoMutable_PropertyChanged(e.NewStartingIndex, keyChanged);
                    }
                    // From the insert index to the end, each mutable point layer is rebuilt from
                    // the item now at that index.
                    for (int i = e.NewStartingIndex; i < ColecaoDeInformacaoShapePontoMutable.Count; i++)
                        CriarOuReemplazarLayerPontosMutable(ColecaoDeInformacaoShapePontoMutable[i], i);
                }
                break;
            case NotifyCollectionChangedAction.Remove:
                // Clears the mutable point layer at the old index, even if OldItems is null.
                MapaComponentMaquina.ClearSpecificLayerPontosMutable(e.OldStartingIndex);
                if (e.OldItems != null)
                {
                    string keyOld = $"{nameof(InformacaoShapePontoMutable_CollectionChanged)}{e.OldStartingIndex}";
                    string keyChangedOld = $"{nameof(InformacaoShapePontoMutable_PropertyChanged)}{e.OldStartingIndex}";

                    foreach (InformacaoShapePonto item in e.OldItems)
                    {
                        if (eventCollectionHandlerDictionary.TryGetValue(keyOld, out NotifyCollectionChangedEventHandler? deleg))
                            ((INotifyCollectionChanged)item.Pontos).CollectionChanged -= deleg;
                        if (eventPropertyHandlerDictionary.TryGetValue(keyChangedOld, out PropertyChangedEventHandler? delegatePropert))
                            item.PropertyChanged -= delegatePropert;
                    }
                }
                break;
            case NotifyCollectionChangedAction.Reset:
                // Reset clears every mutable point layer through the mutable-specific call.
                MapaComponentMaquina.ClearAllLayersPontosPrimitivesMutable();
                break;
            case NotifyCollectionChangedAction.Move:
                // The layers between the two positions are built again from the items now there.
                for (int i = Math.Min(e.OldStartingIndex, e.NewStartingIndex); i <= Math.Max(e.OldStartingIndex, e.NewStartingIndex); i++)
                    CriarOuReemplazarLayerPontosMutable(ColecaoDeInformacaoShapePontoMutable[i], i);
                break;
            case NotifyCollectionChangedAction.Replace:
                if (e.NewItems != null)
                {
                    foreach (InformacaoShapePonto newItem in e.NewItems)
                    {

                        // The outgoing item is read from OldItems and has the stored Mutable
                        // delegates for this slot removed.
                        var oldItem = (InformacaoShapePonto)e.OldItems[0];
                        if (eventCollectionHandlerDictionary.TryGetValue(key, out NotifyCollectionChangedEventHandler? deleg))
                        {
                            ((INotifyCollectionChanged)oldItem.Pontos).CollectionChanged -= deleg;
                        }


                        if (eventPropertyHandlerDictionary.TryGetValue(keyChanged, out PropertyChangedEventHandler? delegatePropert))
                        {
                            oldItem.PropertyChanged -= delegatePropert;
                        }


                        ((INotifyCollectionChanged)newItem.Pontos).CollectionChanged -= InformacaoShapePontoMutable_CollectionChanged(e.NewStartingIndex, key);
                        ((INotifyCollectionChanged)newItem.Pontos).CollectionChanged += InformacaoShapePontoMutable_CollectionChanged(e.NewStartingIndex, key);
                        newItem.PropertyChanged -= InformacaoShapePontoMutable_PropertyChanged(e.NewStartingIndex, keyChanged);
                        newItem.PropertyChanged += InformacaoShapePontoMutable_PropertyChanged(e.NewStartingIndex, keyChanged);
                        // Builds the mutable point layer for the incoming item at the replaced
                        // index.
                        CriarOuReemplazarLayerPontosMutable(newItem, e.NewStartingIndex);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// The line counterpart of the mutable point handler. InformacaoShapeLinha items from
    /// ColecaoDeInformacaoShapeLinhaMutable get Mutable handlers keyed by position, and their
    /// layers go through the mutable polyline calls.
    /// </summary>
    private void ColecaoInformacaoShapeLinhaMutable_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        string key = $"{nameof(InformacaoShapeLinhaMutable_CollectionChanged)}{e.NewStartingIndex}";
        string keyChanged = $"{nameof(InformacaoShapeLinhaMutable_PropertyChanged)}{e.NewStartingIndex}";

        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems != null)
                {
                    foreach (InformacaoShapeLinha newItem in e.NewItems)
                    {
                        // An item back on the map may still hold an equal handler from before; it comes off first.
                        ((INotifyCollectionChanged)newItem.Linhas).CollectionChanged -= InformacaoShapeLinhaMutable_CollectionChanged(e.NewStartingIndex, key);
                        ((INotifyCollectionChanged)newItem.Linhas).CollectionChanged += InformacaoShapeLinhaMutable_CollectionChanged(e.NewStartingIndex, key);
                        newItem.PropertyChanged -= InformacaoShapeLinhaMutable_PropertyChanged(e.NewStartingIndex, keyChanged);
                        newItem.PropertyChanged += InformacaoShapeLinhaMutable_PropertyChanged(e.NewStartingIndex, keyChanged);
                    }
                    // As in the other shape handlers, every layer from the insert index to the end
                    // is rebuilt so items moved up by the insert are redrawn where they now sit.
                    for (int i = e.NewStartingIndex; i < ColecaoDeInformacaoShapeLinhaMutable.Count; i++)
                        CriarOuReemplazarLayerPolyLineMutable(ColecaoDeInformacaoShapeLinhaMutable[i], i);
                }
                break;
            case NotifyCollectionChangedAction.Remove:
                // The mutable polyline layer at the removed index is cleared before the handlers
                // are detached.
                MapaComponentMaquina.ClearSpecificLayerPolylineMutable(e.OldStartingIndex);
                if (e.OldItems != null)
                {
                    string keyOld = $"{nameof(InformacaoShapeLinhaMutable_CollectionChanged)}{e.OldStartingIndex}";
                    string keyChangedOld = $"{nameof(InformacaoShapeLinhaMutable_PropertyChanged)}{e.OldStartingIndex}";

                    foreach (InformacaoShapeLinha item in e.OldItems)
                    {
                        if (eventCollectionHandlerDictionary.TryGetValue(keyOld, out NotifyCollectionChangedEventHandler? deleg))
                            ((INotifyCollectionChanged)item.Linhas).CollectionChanged -= deleg;
                        if (eventPropertyHandlerDictionary.TryGetValue(keyChangedOld, out PropertyChangedEventHandler? delegatePropert))
                            item.PropertyChanged -= delegatePropert;
                    }
                }
                break;
            case NotifyCollectionChangedAction.Reset:
                // Every mutable polyline layer is cleared at once.
                MapaComponentMaquina.ClearAllLayersPolyLinePrimitivesMutable();
                break;
            case NotifyCollectionChangedAction.Move:
                // The layers between the two positions are built again from the items now there.
                for (int i = Math.Min(e.OldStartingIndex, e.NewStartingIndex); i <= Math.Max(e.OldStartingIndex, e.NewStartingIndex); i++)
                    CriarOuReemplazarLayerPolyLineMutable(ColecaoDeInformacaoShapeLinhaMutable[i], i);
                break;
            case NotifyCollectionChangedAction.Replace:

                if (e.NewItems != null)
                {
                    foreach (InformacaoShapeLinha newItem in e.NewItems)
                    {

                        // OldItems supplies the outgoing line item so the Mutable delegates stored
                        // for this slot can be detached from its Linhas and property events.
                        var oldItem = (InformacaoShapeLinha)e.OldItems[0];
                        if (eventCollectionHandlerDictionary.TryGetValue(key, out NotifyCollectionChangedEventHandler? deleg))
                        {
                            ((INotifyCollectionChanged)oldItem.Linhas).CollectionChanged -= deleg;
                        }


                        if (eventPropertyHandlerDictionary.TryGetValue(keyChanged, out PropertyChangedEventHandler? delegatePropert))
                        {
                            oldItem.PropertyChanged -= delegatePropert;
                        }


                        ((INotifyCollectionChanged)newItem.Linhas).CollectionChanged -= InformacaoShapeLinhaMutable_CollectionChanged(e.NewStartingIndex, key);
                        ((INotifyCollectionChanged)newItem.Linhas).CollectionChanged += InformacaoShapeLinhaMutable_CollectionChanged(e.NewStartingIndex, key);
                        newItem.PropertyChanged -= InformacaoShapeLinhaMutable_PropertyChanged(e.NewStartingIndex, keyChanged);
                        newItem.PropertyChanged += InformacaoShapeLinhaMutable_PropertyChanged(e.NewStartingIndex, keyChanged);
                        // Rebuilds the mutable polyline layer at the replaced index from the
                        // incoming item.
                        CriarOuReemplazarLayerPolyLineMutable(newItem, e.NewStartingIndex);
                    }
                }
                break;
        }
    }
    #endregion
}
