/*
 * Forwards changes from the machine's observable collections to layer operations on
 * MapaComponentMaquina, and builds polygon layers from shape data. The CollectionChanged handlers
 * pass on only Add batches whose first item has the exact expected type, so each batch arrives as
 * one typed array. The PropertyChanged handlers find a layer index by the sender's Identidade in
 * dictionaries held by MapaComponentMaquina, then route Visivel, Legenda and IdentidadeSensor
 * changes to that layer. Vehicles and implements are added to and removed from the map item by
 * item. Each implement's Secoes collection gets its own handler, stored in
 * eventCollectionHandlerDictionary under the controller identity string so it can be detached
 * later.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Solribex.Apresentacao.Graficos.Avalonia;
using Solribex.Apresentacao.Graficos.MapaShape;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontual;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontualResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitente;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitenteResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinuaResumida.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitente.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitenteResumida.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontual.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontualResumida.Dados;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia
{
    public partial class MapaShapeMaquinaUISkia : MapaShapeSkia
    {
        /// <summary>
        /// Builds two parallel arrays from informacaoShapePoligono.Poligonos, one of geometries and
        /// one of sensor values, and passes them to MapaComponentMaquina. Element i of each array
        /// describes the same polygon, because both come from the same sequence in the same order.
        /// When the caller gives no existingIndex, -1 is passed through unchanged.
        /// </summary>
        private void CriarOuReemplazarLayerPolygonosMutable(InformacaoShapePoligono informacaoShapePoligono, int existingIndex = -1)
        {
            // Select is lazy here and in the sensor projection below, so Poligonos is enumerated
            // once for each ToArray call in the final call.
            var poligonos = informacaoShapePoligono.Poligonos.Select(x => x.Poligono);

            // The five values are stored in column order, Coluna1 at position 0 through Coluna5 at
            // position 4. That order must match colunaIndex below. For example, Coluna4 selects
            // index 3, which reads x.Coluna4.
            var sensores = informacaoShapePoligono.Poligonos.Select(x => new Sensors(new List<float>()
            {
                x.Coluna1,
                x.Coluna2,
                x.Coluna3,

                x.Coluna4,
                x.Coluna5
            }));

            // The selected column becomes a zero-based index, for example Coluna3 gives 2. Any
            // value not listed, Coluna1 included, gives 0.
            var colunaIndex = informacaoShapePoligono.Coluna switch
            {
                ColunaSelecionada.Coluna2 => 1,
                ColunaSelecionada.Coluna3 => 2,
                ColunaSelecionada.Coluna4 => 3,
                ColunaSelecionada.Coluna5 => 4,
                _ => 0
            };

            // Passes the geometry array, the sensor array, the legend, the selected column index,
            // the target index and the visibility flag, in that order.
            MapaComponentMaquina.CriarOuReemplazarLayerPolygonosMutable(
            new(poligonos.ToArray()),
            new(sensores.ToArray()), informacaoShapePoligono.Legenda,
                colunaIndex, existingIndex, informacaoShapePoligono.Visivel);
        }
        /// <summary>
        /// Keeps the alarm point layers in step with ColecaoDeColecaoApontamentoAlarme. When that
        /// outer collection is null, any event, whatever its Action, clears every alarm KD-tree
        /// point layer. Otherwise only Add is handled.
        /// </summary>
        private void ApontamentoAlarme_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ColecaoDeColecaoApontamentoAlarme == null)
            {
                MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarme();
            }
            else
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // The null-conditional makes a null NewItems compare as false, so an empty
                        // or missing batch is skipped.
                        if (e.NewItems?.Count > 0)
                        {
                            // Only the first item's runtime type is checked, and the match is
                            // exact, so an instance of a subclass fails the check. The whole batch
                            // is then cast, so every item in it is expected to be an
                            // ApontamentoAlarme.
                            if (e.NewItems[0]?.GetType() == typeof(ApontamentoAlarme))
                            {
                                MapaComponentMaquina.AddToApontamentoAlarme(e.NewItems.Cast<ApontamentoAlarme>().ToArray());
                            }
                        }
                        break;


                    // Remove, Replace, Move and Reset change nothing on the map here. Points
                    // already added stay until the outer collection becomes null.
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Sends added point telemetry to the map in one batch. The first-item exact type check and
        /// the Add-only rule are the same as for alarms. There is no null check on an outer
        /// collection.
        /// </summary>
        private void TelemetriasPontoal_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems?.Count > 0)
                    {
                        if (e.NewItems[0]?.GetType() == typeof(TelemetriaPontual))
                        {
                            MapaComponentMaquina.AddToTelemetriaPontoal(e.NewItems.Cast<TelemetriaPontual>().ToArray());
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Same pattern for intermittent telemetry. Only Add batches whose first item is exactly
        /// TelemetriaIntermitente reach AddToTelemetriaIntermitente.
        /// </summary>
        private void TelemetriasIntermitente_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems?.Count > 0)
                    {
                        if (e.NewItems[0]?.GetType() == typeof(TelemetriaIntermitente))
                        {
                            MapaComponentMaquina.AddToTelemetriaIntermitente(e.NewItems.Cast<TelemetriaIntermitente>().ToArray());
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Takes the same item type as TelemetriasContinuas_CollectionChanged below. The only
        /// difference is that the batch goes to AddToTelemetriaContinuaPorSecao, so one type feeds
        /// two separate map targets.
        /// </summary>
        private void TelemetriasContinuasSecao_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems?.Count > 0)
                    {
                        if (e.NewItems[0]?.GetType() == typeof(TelemetriaContinuaGeometria))
                        {
                            MapaComponentMaquina.AddToTelemetriaContinuaPorSecao(e.NewItems.Cast<TelemetriaContinuaGeometria>().ToArray());
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Sends continuous telemetry geometries to AddToTelemetriaContinua. Other actions are
        /// ignored.
        /// </summary>
        private void TelemetriasContinuas_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems?.Count > 0)
                    {
                        if (e.NewItems[0]?.GetType() == typeof(TelemetriaContinuaGeometria))
                        {
                            MapaComponentMaquina.AddToTelemetriaContinua(e.NewItems.Cast<TelemetriaContinuaGeometria>().ToArray());
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same Add-only forwarding for summarized alarm records.
        /// </summary>
        private void ApontamentoAlarmeResumido_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems?.Count > 0)
                    {
                        if (e.NewItems[0]?.GetType() == typeof(ApontamentoAlarmeResumido))
                        {
                            MapaComponentMaquina.AddToApontamentoAlarmeResumido(e.NewItems.Cast<ApontamentoAlarmeResumido>().ToArray());
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Same Add-only forwarding for summarized point telemetry.
        /// </summary>
        private void TelemetriaPontualResumida_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems?.Count > 0)
                    {
                        if (e.NewItems[0]?.GetType() == typeof(TelemetriaPontualResumida))
                        {
                            MapaComponentMaquina.AddToTelemetriaPontualResumida(e.NewItems.Cast<TelemetriaPontualResumida>().ToArray());
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Same Add-only forwarding for summarized intermittent telemetry.
        /// </summary>
        private void TelemetriaIntermitenteResumida_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems?.Count > 0)
                    {
                        if (e.NewItems[0]?.GetType() == typeof(TelemetriaIntermitenteResumida))
                        {
                            MapaComponentMaquina.AddTelemetriaIntermitenteResumida(e.NewItems.Cast<TelemetriaIntermitenteResumida>().ToArray());
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Unlike the other Add handlers, this one also requires at least one summarized continuous
        /// polygon layer to exist.
        /// </summary>
        private void TelemetriaContinuaResumida_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems?.Count > 0)
                    {
                        if (e.NewItems[0]?.GetType() == typeof(TelemetriaContinuaResumidaGeometria))
                        {
                            // With no layer yet, the added items are dropped rather than kept
                            // here, so items added before a layer exists never reach the map
                            // through this path.
                            if (MapaComponentMaquina.LayerPrimitiveKdTree.LayerPolygonoKdTreeTelemetriaContinuaResumida.Count > 0)
                            {
                                MapaComponentMaquina.AddTelemetriaContinuaResumida(e.NewItems.Cast<TelemetriaContinuaResumidaGeometria>().ToArray());
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// The early return fires only when the outer collection exists and is empty. A null outer
        /// collection lets the handler go on.
        /// </summary>
        private void ApontamentoAlarme_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ColecaoDeColecaoApontamentoAlarme != null && ColecaoDeColecaoApontamentoAlarme.Count == 0) return;

            // The sender must be a ColecaoApontamentoAlarme, because the direct cast throws for
            // any other type.
            var apontamentoAlarme = (ColecaoApontamentoAlarme)sender;
            // A collection with no layer index (never added, or taken off the map) is left alone.
            if (!MapaComponentMaquina.IndexApontamentoAlarmeDictionary.TryGetValue(apontamentoAlarme.Identidade, out var index)) return;

            // Property names are matched as string literals. If a property is renamed, its change
            // is silently ignored here.
            switch (e.PropertyName)
            {
                case "Visivel":
                    MapaComponentMaquina.ShowHideSpecificLayerApontamentoAlarme(index, apontamentoAlarme.Visivel);
                    break;
                case "Legenda":
                    MapaComponentMaquina.SetNewLegendaTelemetriaApontamentoAlarme(apontamentoAlarme.Legenda, index);
                    break;
                case "IdentidadeSensor":
                    // The whole collection is passed, not just the new sensor identity, so the
                    // component reads whatever it needs from it.
                    MapaComponentMaquina.SetNewSensorIndexApontamentoAlarme(apontamentoAlarme, index);
                    break;
            }
        }
        /// <summary>
        /// Routes property changes of a point telemetry collection to the layer found by its
        /// Identidade. It uses the same empty-outer-collection guard as the alarm handler.
        /// </summary>
        private void ColecaoTelemetriaPontual_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ColecaoDeColecaoTelemetriaPontual != null && ColecaoDeColecaoTelemetriaPontual.Count == 0) return;

            var telemetriaPontual = (ColecaoTelemetriaPontual)sender;
            // Same rule: a collection with no layer index is left alone.
            if (!MapaComponentMaquina.IndexTelemetriaPontualDictionary.TryGetValue(telemetriaPontual.Identidade, out var index)) return;
            switch (e.PropertyName)
            {
                case "Visivel":
                    MapaComponentMaquina.ShowHideSpecificLayerTelemetriaPontual(index, telemetriaPontual.Visivel);
                    break;
                case "Legenda":
                    MapaComponentMaquina.SetNewLegendaTelemetriaPontual(telemetriaPontual.Legenda, index);
                    break;
                case "IdentidadeSensor":
                    MapaComponentMaquina.SetNewSensorIndexTelemetriaPontual(telemetriaPontual, index);
                    break;
            }
        }
        /// <summary>
        /// Routes property changes of an intermittent telemetry collection to its indexed layer.
        /// </summary>
        private void TelemetriaIntermitente_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ColecaoDeColecaoTelemetriaIntermitente != null && ColecaoDeColecaoTelemetriaIntermitente.Count == 0) return;

            var telemetriaIntermitente = (ColecaoTelemetriaIntermitente)sender;
            // Same rule: a collection with no layer index is left alone.
            if (!MapaComponentMaquina.IndexTelemetriaIntermitenteDictionary.TryGetValue(telemetriaIntermitente.Identidade, out var index)) return;
            switch (e.PropertyName)
            {
                case "Visivel":
                    MapaComponentMaquina.ShowHideSpecificLayerTelemetriaIntermitente(index, telemetriaIntermitente.Visivel);
                    break;
                case "Legenda":
                    MapaComponentMaquina.SetNewLegendaTelemetriaIntermitente(telemetriaIntermitente.Legenda, index);
                    break;
                case "IdentidadeSensor":
                    MapaComponentMaquina.SetNewSensorIndexTelemetriaIntermitente(telemetriaIntermitente, index);
                    break;
            }
        }
        /// <summary>
        /// Routes property changes of a continuous telemetry collection to its indexed layer.
        /// </summary>
        private void TelemetriaContinua_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ColecaoDeColecaoTelemetriaContinua != null && ColecaoDeColecaoTelemetriaContinua.Count == 0) return;

            var telemetriaContinua = (ColecaoTelemetriaContinua)sender;
            // Same rule: a collection with no layer index is left alone.
            if (!MapaComponentMaquina.IndexTelemetriaContinuaDictionary.TryGetValue(telemetriaContinua.Identidade, out var index)) return;
            switch (e.PropertyName)
            {
                case "Visivel":
                    MapaComponentMaquina.ShowHideSpecificLayerTelemetriaContinua(index, telemetriaContinua.Visivel);
                    break;
                case "Legenda":
                    MapaComponentMaquina.SetNewLegendaTelemetriaContinua(telemetriaContinua.Legenda, index);
                    break;
                case "IdentidadeSensor":
                    MapaComponentMaquina.SetNewSensorIndexTelemetriaContinua(telemetriaContinua, index);
                    break;
                // LegendaSecao is recognised but changes nothing, the same as any name not listed.
                case "LegendaSecao":

                    break;

            }
        }
        /// <summary>
        /// Routes property changes of a summarized alarm collection. Note that the lookup goes
        /// through IndexApontametoAlarmeResumidoDictionary, spelled as it stands.
        /// </summary>
        private void ApontamentoAlarmeResumido_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ColecaoDeColecaoApontamentoAlarmeResumido != null && ColecaoDeColecaoApontamentoAlarmeResumido.Count == 0) return;

            var apontamentoAlarmeResumido = (ColecaoApontamentoAlarmeResumido)sender;
            // Same rule: a collection with no layer index is left alone.
            if (!MapaComponentMaquina.IndexApontametoAlarmeResumidoDictionary.TryGetValue(apontamentoAlarmeResumido.Identidade, out var index)) return;

            switch (e.PropertyName)
            {
                case "Visivel":
                    MapaComponentMaquina.ShowHideSpecificLayerApontamentoAlarmeResumido(index, apontamentoAlarmeResumido.Visivel);
                    break;
                case "Legenda":
                    MapaComponentMaquina.SetNewLegendaTelemetriaApontamentoAlarmeResumido(apontamentoAlarmeResumido.Legenda, index);
                    break;
                case "IdentidadeSensor":
                    MapaComponentMaquina.SetNewSensorIndexApontamentoAlarmeResumido(apontamentoAlarmeResumido, index);
                    break;
            }
        }
        /// <summary>
        /// Takes the same sender type and outer-collection guard as the summarized alarm handler,
        /// but does no index lookup. A Visivel change shows or hides all images at once rather than
        /// one layer, and a Legenda change has no effect.
        /// </summary>
        private void Bandeiras_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ColecaoDeColecaoApontamentoAlarmeResumido != null && ColecaoDeColecaoApontamentoAlarmeResumido.Count == 0) return;
            var apontamentoAlarmeResumido = (ColecaoApontamentoAlarmeResumido)sender;
            switch (e.PropertyName)
            {
                case "Visivel":

                    HideShowAllImages(apontamentoAlarmeResumido.Visivel);
                    break;
                case "Legenda":
                    break;

            }
        }
        /// <summary>
        /// Routes property changes of a summarized point telemetry collection to its indexed layer.
        /// </summary>
        private void TelemetriaPontualResumida_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ColecaoDeColecaoTelemetriaPontualResumida != null && ColecaoDeColecaoTelemetriaPontualResumida.Count == 0) return;

            var telemetriaPontualResumida = (ColecaoTelemetriaPontualResumida)sender;
            // Same rule: a collection with no layer index is left alone.
            if (!MapaComponentMaquina.IndexTelemetriaPontualResumidoDictionary.TryGetValue(telemetriaPontualResumida.Identidade, out var index)) return;
            switch (e.PropertyName)
            {
                case "Visivel":
                    MapaComponentMaquina.ShowHideSpecificLayerTelementriaPontualResumida(index, telemetriaPontualResumida.Visivel);
                    break;
                case "Legenda":
                    MapaComponentMaquina.SetNewLegendaTelemetriaPontualResumido(telemetriaPontualResumida.Legenda, index);
                    break;
                case "IdentidadeSensor":
                    MapaComponentMaquina.SetNewSensorIndexTelemetriaPontualResumida(telemetriaPontualResumida, index);
                    break;
            }
        }
        /// <summary>
        /// Routes property changes of a summarized intermittent telemetry collection to its indexed
        /// layer.
        /// </summary>
        private void TelemetriaIntermitenteResumida_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ColecaoDeColecaoTelemetriaIntermitenteResumida != null && ColecaoDeColecaoTelemetriaIntermitenteResumida.Count == 0) return;

            var telemetriaIntermitenteResumida = (ColecaoTelemetriaIntermitenteResumida)sender;
            // Same rule: a collection with no layer index is left alone.
            if (!MapaComponentMaquina.IndexTelemetriaIntermitenteResumidoDictionary.TryGetValue(telemetriaIntermitenteResumida.Identidade, out var index)) return;
            switch (e.PropertyName)
            {
                case "Visivel":
                    MapaComponentMaquina.ShowHideSpecificLayerTelemetriaIntermitenteResumida(index, telemetriaIntermitenteResumida.Visivel);
                    break;
                case "Legenda":
                    MapaComponentMaquina.SetNewLegendaTelemetriaIntermitenteResumida(telemetriaIntermitenteResumida.Legenda, index);
                    break;
                case "IdentidadeSensor":
                    MapaComponentMaquina.SetNewSensorIndexTelemetriaIntermitenteResumida(telemetriaIntermitenteResumida, index);
                    break;
            }
        }
        /// <summary>
        /// Routes property changes of a summarized continuous telemetry collection to its indexed
        /// layer.
        /// </summary>
        private void TelemetriaContinuaResumida_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ColecaoDeColecaoTelemetriaContinuaResumida != null && ColecaoDeColecaoTelemetriaContinuaResumida.Count == 0) return;

            var telemetriaContinuaResumida = (ColecaoTelemetriaContinuaResumida)sender;
            // Same rule: a collection with no layer index is left alone.
            if (!MapaComponentMaquina.IndexTelemetriaContinuaResumidoDictionary.TryGetValue(telemetriaContinuaResumida.Identidade, out var index)) return;
            switch (e.PropertyName)
            {
                case "Visivel":
                    MapaComponentMaquina.ShowHideSpecificLayerTelemetriaContinuaResumida(index, telemetriaContinuaResumida.Visivel);
                    break;
                case "Legenda":
                    MapaComponentMaquina.SetNewLegendaTelemetriaContinuaResumida(telemetriaContinuaResumida.Legenda, index);
                    break;
                case "IdentidadeSensor":
                    MapaComponentMaquina.SetNewSensorIndexTelemetriaContinuaResumida(telemetriaContinuaResumida, index);
                    break;
            }
        }

        /// <summary>
        /// Mirrors the vehicle collection on the map. Replace and Move are not handled.
        /// </summary>
        private void Veiculos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (DispositivoTrabalhando veiculo in e.NewItems)
                        {
                            // The vehicle is drawn first, and then its property changes are
                            // subscribed.
                            AddVehicle(veiculo);
                            // Unsubscribing before subscribing keeps exactly one
                            // VeiculoPropertyChanged subscription, even if the same vehicle
                            // instance is added twice.
                            veiculo.PropertyChanged -= VeiculoPropertyChanged;
                            veiculo.PropertyChanged += VeiculoPropertyChanged;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Only e.OldStartingIndex is passed, so removal is by position. A removal of
                    // several items passes only the first position.
                    RemoveSpecificVehicle(e.OldStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Reset removes every vehicle from the map without looking at the collection
                    // contents.
                    ClearAllVehicles();
                    break;
            }
        }
        /// <summary>
        /// Mirrors the implement collection on the map and keeps one Secoes handler per controller.
        /// Replace and Move are not handled.
        /// </summary>
        private void Implements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (Controlador newItem in e.NewItems)
                        {
                            // The old handler must be detached before
                            // OnSecoesControlador_CollectionChanged runs. That call overwrites the
                            // dictionary entry, and after that the old delegate could no longer be
                            // found to unsubscribe it. If the order is reversed, two handlers fire
                            // for one Secoes change.
                            if (eventCollectionHandlerDictionary.TryGetValue(newItem.Identidade.ToString(), out var handlerAnterior))
                                ((INotifyCollectionChanged)newItem.Secoes).CollectionChanged -= handlerAnterior;
                            ((INotifyCollectionChanged)newItem.Secoes).CollectionChanged += OnSecoesControlador_CollectionChanged(newItem.Identidade);

                            // AddImplement runs after the handler is attached, so section changes
                            // raised during or after drawing are caught.
                            AddImplement(newItem);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // The removed items' section handlers are detached. All implements are cleared
                    // and every one still in Implements is added again, so the map always mirrors
                    // the current collection.
                    foreach (Controlador removido in e.OldItems!)
                        if (eventCollectionHandlerDictionary.Remove(removido.Identidade.ToString(), out var handlerRemovido))
                            ((INotifyCollectionChanged)removido.Secoes).CollectionChanged -= handlerRemovido;
                    // Clears and rebuilds rather than removing a single implement. Each remaining
                    // implement gets its handler refreshed the same way as on Add.
                    ClearAllImplements();
                    // Implements may be null or empty after the removal, and in that case the map
                    // is left with no implements.
                    if (Implements != null && Implements.Count > 0)
                    {
                        foreach (Controlador implementedItem in Implements)
                        {
                            if (eventCollectionHandlerDictionary.TryGetValue(implementedItem.Identidade.ToString(), out var handlerAnterior))
                                ((INotifyCollectionChanged)implementedItem.Secoes).CollectionChanged -= handlerAnterior;
                            ((INotifyCollectionChanged)implementedItem.Secoes).CollectionChanged += OnSecoesControlador_CollectionChanged(implementedItem.Identidade);

                            AddImplement(implementedItem);
                        }
                    }
                    break;
                // Reset clears the map's implements only. eventCollectionHandlerDictionary and the
                // Secoes subscriptions are not touched here.
                case NotifyCollectionChangedAction.Reset:
                    ClearAllImplements();
                    break;
            }
        }
        /// <summary>
        /// Creates a handler that captures identidadeControlador, so the shared
        /// OnSecoesControladorCollectionChanged knows which controller's sections changed. It
        /// records the handler under the identity string, replacing any earlier entry, and returns
        /// the same delegate it stored, so the caller subscribes exactly what can later be
        /// unsubscribed.
        /// </summary>
        private NotifyCollectionChangedEventHandler OnSecoesControlador_CollectionChanged(IdentidadeDispositivoControlando identidadeControlador)
        {
            NotifyCollectionChangedEventHandler eventCollectionHandler = (object? sender, NotifyCollectionChangedEventArgs? args) =>
            {
                // Events with a null sender are dropped. Args are passed on as they arrive, null
                // included.
                if (sender != null) OnSecoesControladorCollectionChanged(sender, args, identidadeControlador);
            };

            // TryAdd fails only when the key already exists. The remove-then-add in the else
            // branch replaces the stored handler, so the dictionary always holds the newest
            // delegate for each identity.
            if (eventCollectionHandlerDictionary.TryAdd(identidadeControlador.ToString(), eventCollectionHandler))
            {
                return eventCollectionHandler;
            }
            else
            {
                eventCollectionHandlerDictionary.Remove(identidadeControlador.ToString());
                eventCollectionHandlerDictionary.Add(identidadeControlador.ToString(), eventCollectionHandler);
                return eventCollectionHandler;
            }

        }

    }
}
