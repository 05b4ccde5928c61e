/*
 * Keeps a machine map's layers in step with observable collections of alarm points, several kinds
 * of telemetry, alarm flags, vehicles and implements. The CollectionChanged handlers mostly react
 * to Add by passing the new items as a typed array to MapaComponentMaquina, or to this class's own
 * add, remove and clear methods for flags, vehicles and implements. The PropertyChanged handlers
 * look up the sending collection's layer index by its Identidade in a dictionary held by
 * MapaComponentMaquina, then forward Visivel, Legenda or IdentidadeSensor changes to that one
 * layer. Implements also get a per-controller handler on their Secoes, cached in
 * eventCollectionHandlerDictionary so it can be detached later.
 */
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitente;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitenteResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontual;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontualResumida;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontualResumida.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinuaResumida.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitente.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitenteResumida.Dados;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Solribex.Apresentacao.Graficos.Avalonia;
using System.Linq;


namespace Solribex.Maquina.Cadastro.Mapas.Avalonia
{
    public partial class MapaShapeMaquinaUI
        : MapaShapeUI
    {
        /// <summary>
        /// Handles changes to an inner alarm collection. While ColecaoDeColecaoApontamentoAlarme is
        /// null, any action clears every alarm point layer. Otherwise only Add reaches the map, and
        /// Remove, Replace, Move and Reset leave the drawn points as they are.
        /// </summary>
        private void ApontamentoAlarme_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (ColecaoDeColecaoApontamentoAlarme == null)
                MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarme();
            else
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:

                        // The lifted comparison is false when NewItems is null, so a null or empty
                        // list does nothing.
                        if (e.NewItems?.Count > 0)
                        {
                            // Only the first item's exact runtime type is tested, so an instance
                            // of a subclass fails the check. If the first item passes, Cast and
                            // ToArray convert every item, and a later item of an unrelated type
                            // throws InvalidCastException.
                            if (e.NewItems[0]?.GetType() == typeof(ApontamentoAlarme))
                                MapaComponentMaquina.AddToApontamentoAlarme(e.NewItems.Cast<ApontamentoAlarme>().ToArray());
                        }
                        break;
                }
        }
        /// <summary>
        /// Same Add-only pattern as the alarm handler, but with no null check on an outer
        /// collection, so the points are drawn whatever state it is in.
        /// </summary>
        private void TelemetriasPontoal_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems?.Count > 0)
                    {
                        // The Dados namespace of this type is not among the usings, so its full
                        // name is written out in both the check and the cast.
                        if (e.NewItems[0]?.GetType() == typeof(Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontual.Dados.TelemetriaPontual))
                            MapaComponentMaquina.AddToTelemetriaPontoal(e.NewItems.Cast<Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontual.Dados.TelemetriaPontual>().ToArray());
                    }

                    break;
            }
        }
        /// <summary>
        /// Draws added intermittent telemetry items. Other actions, and an Add whose first item has
        /// a different exact type, change nothing.
        /// </summary>
        private void TelemetriasIntermitente_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems?.Count > 0)
                    {
                        if (e.NewItems[0]?.GetType() == typeof(TelemetriaIntermitente))
                            MapaComponentMaquina.AddToTelemetriaIntermitente(e.NewItems.Cast<TelemetriaIntermitente>().ToArray());
                    }
                    break;
            }
        }
        /// <summary>
        /// Takes the same item type as TelemetriasContinuas_CollectionChanged. The collection this
        /// handler is attached to decides whether the items go to the per-section layer here or to
        /// the main continuous layer there.
        /// </summary>
        private void TelemetriasContinuasSecao_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems?.Count > 0)
                    {
                        if (e.NewItems[0]?.GetType() == typeof(TelemetriaContinuaGeometria))
                            MapaComponentMaquina.AddToTelemetriaContinuaPorSecao(e.NewItems.Cast<TelemetriaContinuaGeometria>().ToArray());
                    }
                    break;
            }
        }
        private void TelemetriasContinuas_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems?.Count > 0)
                    {
                        if (e.NewItems[0]?.GetType() == typeof(TelemetriaContinuaGeometria))
                            MapaComponentMaquina.AddToTelemetriaContinua(e.NewItems.Cast<TelemetriaContinuaGeometria>().ToArray());
                    }
                    break;
            }
        }
        /// <summary>
        /// Draws added summarised alarm points, with the same first-item type test and the same
        /// Add-only rule as the handlers above.
        /// </summary>
        private void ApontamentoAlarmeResumido_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems?.Count > 0)
                    {
                        if (e.NewItems[0]?.GetType() == typeof(ApontamentoAlarmeResumido))
                            MapaComponentMaquina.AddToApontamentoAlarmeResumido(e.NewItems.Cast<ApontamentoAlarmeResumido>().ToArray());
                    }
                    break;
            }
        }
        private void BandeirasAlarmes_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // A null Bandeiras removes all flag images whatever the action. Otherwise only Add and
            // Reset are handled, and only for a collection still in Bandeiras: one taken off by a
            // Clear keeps this handler but changes no flag.
            if (Bandeiras?.Any(b => b.Alarmes == sender) == false) return;
            // A null Bandeiras reaches this line because the lifted Any above yields null, which
            // is not equal to false.
            if (Bandeiras == null)
                ClearAllImages();
            else
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:

                        if (e.NewItems != null)
                        {
                            foreach (var newItem in e.NewItems)
                            {
                                // Unlike the telemetry handlers, there is no first-item type test
                                // and items are added one by one. An item that is not
                                // ApontamentoAlarmeResumido throws InvalidCastException here,
                                // after the earlier items have already been added.
                                AddBandeira((ApontamentoAlarmeResumido)newItem);
                            }
                        }
                        break;

                    // Reset is the only action besides Add that changes flags. Remove, Replace and
                    // Move leave the images in place.
                    case NotifyCollectionChangedAction.Reset:
                        ClearAllImages();
                        break;
                }
        }
        /// <summary>
        /// Draws added summarised point telemetry items. Only the first item's exact type is
        /// checked before the whole list is cast.
        /// </summary>
        private void TelemetriaPontualResumida_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems?.Count > 0)
                    {
                        if (e.NewItems[0]?.GetType() == typeof(TelemetriaPontualResumida))
                            MapaComponentMaquina.AddToTelemetriaPontualResumida(e.NewItems.Cast<TelemetriaPontualResumida>().ToArray());
                    }
                    break;
            }
        }
        /// <summary>
        /// Draws added summarised intermittent telemetry items, following the same rules as the
        /// other Add-only handlers.
        /// </summary>
        private void TelemetriaIntermitenteResumida_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems?.Count > 0)
                    {
                        if (e.NewItems[0]?.GetType() == typeof(TelemetriaIntermitenteResumida))
                            MapaComponentMaquina.AddTelemetriaIntermitenteResumida(e.NewItems.Cast<TelemetriaIntermitenteResumida>().ToArray());
                    }
                    break;
            }
        }
        private void TelemetriaContinuaResumida_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems?.Count > 0)
                    {
                        if (e.NewItems[0]?.GetType() == typeof(TelemetriaContinuaResumidaGeometria))
                        {
                            // The new items are passed on only when
                            // LayerPolygonoKdTreeTelemetriaContinuaResumida already holds at least
                            // one entry. While that layer is empty, an Add is dropped by this
                            // handler and those items are not drawn.
                            if (this.MapaComponentMaquina.LayerPrimitiveKdTree.LayerPolygonoKdTreeTelemetriaContinuaResumida.Count > 0)
                                MapaComponentMaquina.AddTelemetriaContinuaResumida(e.NewItems.Cast<TelemetriaContinuaResumidaGeometria>().ToArray());
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies a change to one alarm collection's visibility, legend or sensor to the map layer
        /// stored for that collection.
        /// </summary>
        private void ApontamentoAlarme_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The guard returns only when the outer collection exists and is empty. For example,
            // with three inner collections it proceeds; with zero it returns; and when the outer
            // collection is null, Count?. gives null, null == 0 is false, and the handler still
            // runs.
            if (ColecaoDeColecaoApontamentoAlarme?.Count == 0) return;
            var colecaoApontamentoAlarme = (ColecaoApontamentoAlarme)sender!;
            // The cast above throws InvalidCastException if the sender is not a
            // ColecaoApontamentoAlarme.
            // A collection with no layer index (never added, or taken off the map) is left alone.
            if (!MapaComponentMaquina.IndexApontamentoAlarmeDictionary.TryGetValue(colecaoApontamentoAlarme.Identidade, out var index)) return;
            // Property names are matched as plain strings. Any other name, including a null or
            // empty name, changes nothing.
            switch (e.PropertyName)
            {
                case "Visivel":
                    MapaComponentMaquina.ShowHideSpecificLayerApontamentoAlarme(index, colecaoApontamentoAlarme.Visivel);
                    break;
                case "Legenda":
                    // The legend setters take the legend first and the index second, the reverse
                    // of the show/hide call above.
                    MapaComponentMaquina.SetNewLegendaTelemetriaApontamentoAlarme(colecaoApontamentoAlarme.Legenda, index);
                    break;
                case "IdentidadeSensor":
                    // The whole collection is passed, not just the new sensor identity, so the
                    // component reads the value it needs from it.
                    MapaComponentMaquina.SetNewSensorIndexApontamentoAlarme(colecaoApontamentoAlarme, index);
                    break;
            }
        }

        private void ColecaoTelemetriaPontual_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Same guard as the alarm handler: it returns only for an existing, empty outer
            // collection.
            if (ColecaoDeColecaoTelemetriaPontual?.Count == 0) return;
            // As with the alarm handler, a sender of any other type throws InvalidCastException at
            // this cast.
            var colecaoTelemetriaPontual = (ColecaoTelemetriaPontual)sender!;
            // The index comes from the pontual dictionary, so a collection registered only under
            // another kind of layer is ignored here.
            if (!MapaComponentMaquina.IndexTelemetriaPontualDictionary.TryGetValue(colecaoTelemetriaPontual.Identidade, out var index)) return;
            switch (e.PropertyName)
            {
                case "Visivel":
                    MapaComponentMaquina.ShowHideSpecificLayerTelemetriaPontual(index, colecaoTelemetriaPontual.Visivel);
                    break;
                case "Legenda":
                    MapaComponentMaquina.SetNewLegendaTelemetriaPontual(colecaoTelemetriaPontual.Legenda, index);
                    break;
                case "IdentidadeSensor":
                    MapaComponentMaquina.SetNewSensorIndexTelemetriaPontual(colecaoTelemetriaPontual, index);
                    break;
            }
        }

        private void TelemetriaIntermitente_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Same guard and lookup rules as the alarm handler.
            if (ColecaoDeColecaoTelemetriaIntermitente?.Count == 0) return;
            var colecaoTelemetriaIntermitente = (ColecaoTelemetriaIntermitente)sender!;
            if (!MapaComponentMaquina.IndexTelemetriaIntermitenteDictionary.TryGetValue(colecaoTelemetriaIntermitente.Identidade, out var index)) return;
            switch (e.PropertyName)
            {
                case "Visivel":
                    MapaComponentMaquina.ShowHideSpecificLayerTelemetriaIntermitente(index, colecaoTelemetriaIntermitente.Visivel);
                    break;
                case "Legenda":
                    MapaComponentMaquina.SetNewLegendaTelemetriaIntermitente(colecaoTelemetriaIntermitente.Legenda, index);
                    break;
                case "IdentidadeSensor":
                    MapaComponentMaquina.SetNewSensorIndexTelemetriaIntermitente(colecaoTelemetriaIntermitente, index);
                    break;
            }
        }

        /// <summary>
        /// Applies visibility, legend and sensor changes of one continuous telemetry collection to
        /// its layer.
        /// </summary>
        private void TelemetriaContinua_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Same guard and lookup rules as the alarm handler.
            if (ColecaoDeColecaoTelemetriaContinua?.Count == 0) return;
            var colecaoTelemetriaContinua = (ColecaoTelemetriaContinua)sender!;
            if (!MapaComponentMaquina.IndexTelemetriaContinuaDictionary.TryGetValue(colecaoTelemetriaContinua.Identidade, out var index)) return;
            switch (e.PropertyName)
            {
                case "Visivel":
                    MapaComponentMaquina.ShowHideSpecificLayerTelemetriaContinua(index, colecaoTelemetriaContinua.Visivel);
                    break;
                case "Legenda":
                    MapaComponentMaquina.SetNewLegendaTelemetriaContinua(colecaoTelemetriaContinua.Legenda, index);
                    break;
                case "IdentidadeSensor":
                    MapaComponentMaquina.SetNewSensorIndexTelemetriaContinua(colecaoTelemetriaContinua, index);
                    break;
                // A LegendaSecao change is matched but leaves the layers unchanged, the same as an
                // unlisted property name.
                case "LegendaSecao":
                    break;
            }
        }

        /// <summary>
        /// Applies visibility, legend and sensor changes of one summarised alarm collection to its
        /// layer. The index is looked up in IndexApontametoAlarmeResumidoDictionary under the
        /// collection's Identidade.
        /// </summary>
        private void ApontamentoAlarmeResumido_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (ColecaoDeColecaoApontamentoAlarmeResumido?.Count == 0) return;
            var colecaoAlarmeResumido = (ColecaoApontamentoAlarmeResumido)sender!;
            if (!MapaComponentMaquina.IndexApontametoAlarmeResumidoDictionary.TryGetValue(colecaoAlarmeResumido.Identidade, out var index)) return;
            switch (e.PropertyName)
            {
                case "Visivel":
                    MapaComponentMaquina.ShowHideSpecificLayerApontamentoAlarmeResumido(index, colecaoAlarmeResumido.Visivel);
                    break;
                case "Legenda":
                    MapaComponentMaquina.SetNewLegendaTelemetriaApontamentoAlarmeResumido(colecaoAlarmeResumido.Legenda, index);
                    break;
                case "IdentidadeSensor":
                    MapaComponentMaquina.SetNewSensorIndexApontamentoAlarmeResumido(colecaoAlarmeResumido, index);
                    break;
            }
        }
        private void Bandeiras_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // An empty Bandeiras collection stops flag visibility changes.
            if (Bandeiras?.Count == 0) return;
            // With Bandeiras null, both guards let the event through, so the flag visibility still
            // follows the sender.
            var bandeiras = (ColecaoApontamentoAlarmeResumido)sender!;
            // A collection taken off Bandeiras by a Clear keeps this handler but changes nothing.
            if (Bandeiras?.Contains(bandeiras) == false) return;
            // Only Visivel affects the flags. A Legenda change is accepted and does nothing, like
            // any unlisted name.
            switch (e.PropertyName)
            {
                case "Visivel":
                    HideShowAllImages(bandeiras.Visivel);
                    break;
                case "Legenda":
                    break;

            }
        }
        /// <summary>
        /// Applies visibility, legend and sensor changes of one summarised point telemetry
        /// collection to its layer.
        /// </summary>
        private void TelemetriaPontualResumida_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Same guard and lookup rules as the alarm handler.
            if (ColecaoDeColecaoTelemetriaPontualResumida?.Count == 0) return;
            var colecaoTelemetriaPontualResumida = (ColecaoTelemetriaPontualResumida)sender!;
            if (!MapaComponentMaquina.IndexTelemetriaPontualResumidoDictionary.TryGetValue(colecaoTelemetriaPontualResumida.Identidade, out var index)) return;
            switch (e.PropertyName)
            {
                case "Visivel":
                    MapaComponentMaquina.ShowHideSpecificLayerTelementriaPontualResumida(index, colecaoTelemetriaPontualResumida.Visivel);
                    break;
                case "Legenda":
                    MapaComponentMaquina.SetNewLegendaTelemetriaPontualResumido(colecaoTelemetriaPontualResumida.Legenda, index);
                    break;
                case "IdentidadeSensor":
                    MapaComponentMaquina.SetNewSensorIndexTelemetriaPontualResumida(colecaoTelemetriaPontualResumida, index);
                    break;
            }
        }
        /// <summary>
        /// Applies visibility, legend and sensor changes of one summarised intermittent telemetry
        /// collection to its layer.
        /// </summary>
        private void TelemetriaIntermitenteResumida_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Same guard and lookup rules as the alarm handler.
            if (ColecaoDeColecaoTelemetriaIntermitenteResumida?.Count == 0) return;
            var colecaoTelemetriaIntermitenteResumida = (ColecaoTelemetriaIntermitenteResumida)sender!;
            if (!MapaComponentMaquina.IndexTelemetriaIntermitenteResumidoDictionary.TryGetValue(colecaoTelemetriaIntermitenteResumida.Identidade, out var index)) return;
            switch (e.PropertyName)
            {
                case "Visivel":
                    MapaComponentMaquina.ShowHideSpecificLayerTelemetriaIntermitenteResumida(index, colecaoTelemetriaIntermitenteResumida.Visivel);
                    break;
                case "Legenda":
                    MapaComponentMaquina.SetNewLegendaTelemetriaIntermitenteResumida(colecaoTelemetriaIntermitenteResumida.Legenda, index);
                    break;
                case "IdentidadeSensor":
                    MapaComponentMaquina.SetNewSensorIndexTelemetriaIntermitenteResumida(colecaoTelemetriaIntermitenteResumida, index);
                    break;
            }
        }
        /// <summary>
        /// Applies visibility, legend and sensor changes of one summarised continuous telemetry
        /// collection to its layer.
        /// </summary>
        private void TelemetriaContinuaResumida_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Same guard and lookup rules as the alarm handler.
            if (ColecaoDeColecaoTelemetriaContinuaResumida?.Count == 0) return;
            var colecaoTelemetriaContinuaResumida = (ColecaoTelemetriaContinuaResumida)sender!;
            if (!MapaComponentMaquina.IndexTelemetriaContinuaResumidoDictionary.TryGetValue(colecaoTelemetriaContinuaResumida.Identidade, out var index)) return;
            switch (e.PropertyName)
            {
                case "Visivel":
                    MapaComponentMaquina.ShowHideSpecificLayerTelemetriaContinuaResumida(index, colecaoTelemetriaContinuaResumida.Visivel);
                    break;
                case "Legenda":
                    MapaComponentMaquina.SetNewLegendaTelemetriaContinuaResumida(colecaoTelemetriaContinuaResumida.Legenda, index);
                    break;
                case "IdentidadeSensor":
                    MapaComponentMaquina.SetNewSensorIndexTelemetriaContinuaResumida(colecaoTelemetriaContinuaResumida, index);
                    break;
            }
        }
        /// <summary>
        /// Mirrors the vehicle collection on the map. Add draws each new vehicle, Remove takes away
        /// the vehicles that left, and Reset clears them all. Replace and Move change nothing.
        /// </summary>
        private void Veiculos_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (var newItem in e.NewItems)
                        {
                            // Each item is cast to DispositivoTrabalhando, and an item of another
                            // type throws InvalidCastException after the earlier ones have been
                            // drawn.
                            AddVehicle((DispositivoTrabalhando)newItem);
                        }
                    }
                    break;
                // Only vehicles that appear in OldItems and not in NewItems are removed. For a
                // Remove built by the standard constructors NewItems is null, so every old item is
                // removed.
                case NotifyCollectionChangedAction.Remove:
                    Collection<DispositivoTrabalhando> onlyNew = [];

                    if (e.NewItems != null)
                        foreach (DispositivoTrabalhando newItem in e.NewItems)
                            onlyNew.Add(newItem);

                    Collection<DispositivoTrabalhando> onlyOld = new();

                    if (e.OldItems != null)
                        foreach (DispositivoTrabalhando oldItem in e.OldItems)
                            onlyOld.Add(oldItem);

                    // Except uses the default equality comparer and yields distinct items. For
                    // example, OldItems [A, B, A] with NewItems [B] removes only A, and A only
                    // once. Removal is by Identidade, so vehicles sharing an identity are affected
                    // together.
                    foreach (var vehicleRemoved in onlyOld.Except(onlyNew))
                    {
                        RemoveSpecificVehicle(vehicleRemoved.Identidade);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    ClearAllVehicles();
                    break;
            }
        }
        /// <summary>
        /// Mirrors the implement collection on the map and keeps exactly one section-change handler
        /// on each controller that is present.
        /// </summary>
        private void Implements_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        // The -= before += uses the cached delegate for the same identity, so
                        // adding a controller that is already subscribed still leaves a single
                        // subscription. A Secoes that does not implement INotifyCollectionChanged
                        // throws InvalidCastException at the cast.
                        foreach (Controlador newItem in e.NewItems)
                        {
                            ((INotifyCollectionChanged)newItem.Secoes).CollectionChanged -= OnSecoesControlador_CollectionChanged(newItem.Identidade);
                            ((INotifyCollectionChanged)newItem.Secoes).CollectionChanged += OnSecoesControlador_CollectionChanged(newItem.Identidade);

                            AddImplement(newItem);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // The removed controllers' section handlers are detached. A single removal
                    // rebuilds every implement. The layer is cleared and then refilled from the
                    // current Implements collection, and section handlers are attached again for
                    // each controller that remains.
                    foreach (Controlador removido in e.OldItems!)
                        ((INotifyCollectionChanged)removido.Secoes).CollectionChanged -= OnSecoesControlador_CollectionChanged(removido.Identidade);
                    // OldItems is dereferenced with the null-forgiving operator, so a Remove event
                    // without OldItems throws before the layer is cleared.
                    ClearAllImplements();

                    // When Implements is null or empty, the layer stays empty after the clear.
                    if (Implements == null || Implements.Count == 0) break;
                    foreach (var implement in Implements)
                    {
                        ((INotifyCollectionChanged)implement.Secoes).CollectionChanged -= OnSecoesControlador_CollectionChanged(implement.Identidade);
                        ((INotifyCollectionChanged)implement.Secoes).CollectionChanged += OnSecoesControlador_CollectionChanged(implement.Identidade);
                        
                        // Implements are redrawn in the order of the current collection. The
                        // detach and attach just before this keeps their section handlers at one
                        // each.
                        AddImplement(implement);
                    }
                    break;
                // Reset clears only the implement images and does not touch section handlers. An
                // implement added later gets the same cached closure for its identity, so the -=
                // and += pair still leaves one subscription.
                case NotifyCollectionChangedAction.Reset:
                    ClearAllImplements();
                    break;
            }
        }

         /// <summary>
         /// Returns the closure bound to one controller's identity, so the shared
         /// OnSecoesControladorCollectionChanged knows which implement's sections changed. The
         /// closure is kept under the identity, so a later -= removes the one += attached.
         /// </summary>
         private NotifyCollectionChangedEventHandler OnSecoesControlador_CollectionChanged(IdentidadeDispositivoControlando identidadeControlador)
         {
             // The key joins the method name with the identity's string form. Two identities with
             // the same string form therefore share one key and one closure.
             var key = $"{nameof(OnSecoesControlador_CollectionChanged)}{identidadeControlador}";
             // Returning the same delegate instance is what lets -= match the delegate that +=
             // attached earlier. A fresh lambda on each call would never equal the attached one,
             // so it would not detach.
             if (eventCollectionHandlerDictionary.TryGetValue(key, out var handler)) return handler;
             // The assignment stores the new closure and returns it in a single expression. The
             // closure captures identidadeControlador, so each controller's events reach the
             // shared handler tagged with that controller's identity.
             return eventCollectionHandlerDictionary[key] = (sender, args) =>
             {
                 // Events raised with a null sender are dropped and do not reach
                 // OnSecoesControladorCollectionChanged.
                 if (sender != null)
                 {
                     OnSecoesControladorCollectionChanged(sender, args, identidadeControlador);
                 }
    
             };
         }


    }
}
