/*
 * Turns change notifications from the bound vehicle and the bound observable collections into
 * updates of the map's scene and drawing lists. A Status change on the vehicle moves the cursor
 * models, turns them when fast enough and sets their speed. The alarm collections place, hide or
 * show the single flag. The mutable line and polygon collections keep lines, polygons and colors
 * aligned entry for entry with their source items, and the telemetry collections rebuild the flat
 * list of immutable areas. Outer handlers attach nested handlers to incoming items, and nested
 * handlers first look up their sender in the bound collection, detaching themselves when it is
 * gone.
 */
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Alarmes;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinuaResumida.Dados;
using Solribex.Mathematics.Model.Geographic;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia;

public partial class Mapa3DComponent
{

    // ========== Controller Veículo Selecionado PropertyChanged ==========

    #region Controller Veículo Selecionado PropertyChanged
    private void VeiculoSelecionadoPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // The handler reads SelectedVehicle rather than sender, so it stops here once the property
        // is cleared; every read below goes through that property.
        if (SelectedVehicle == null)
            return;

        // Only a change of the Status property reaches the scene; other property changes of the
        // vehicle are ignored.
        if (e.PropertyName == "Status")
        {
            // Velocidade.Value is compared in its own unit against velocidadeMinima, which is 1
            // unless changed. Above it the models move and turn to the reported heading; at or
            // below it they only move and keep their last rotation.
            if (SelectedVehicle.Status.StatusSensorPosicao.Velocidade.Value > velocidadeMinima)
            {
                SetVehiclePosition(SelectedVehicle.Status.StatusSensorPosicao.Posicao);
                SetVehicleHeading(SelectedVehicle.Status.StatusSensorPosicao.Heading);
            }
            else
            {
                SetVehiclePosition(SelectedVehicle.Status.StatusSensorPosicao.Posicao);
            }

            // The speed is converted to metres per second and doubled, and SetVelocity scales it
            // again by dataScale: 5 m/s gives 10 here, and 10 × 0.3 = 3 reaches each model's
            // controller.
            SetVelocity((float)Solribex.Mathematics.Model.Dimensions.Speed.Conversion.ToMetrePerSecond(SelectedVehicle.Status.StatusSensorPosicao.Velocidade).Value * 2);
        }
    }

    #endregion

    // ========== Controller Bandeiras ==========

    #region Controller Bandeiras
    private void Bandeiras_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Also called directly, with the collection as sender and a synthetic Add of all its
        // items, by BandeirasPropertyChanged and by OnInit.
        switch (e.Action)
        {
            // Replace wires the incoming items as Add does.
            case NotifyCollectionChangedAction.Add:
            case NotifyCollectionChangedAction.Replace:
                if (e.NewItems is not null)
                {
                    foreach (ColecaoApontamentoAlarmeResumido item in e.NewItems)
                    {
                        ((INotifyCollectionChanged)item.Alarmes).CollectionChanged -= BandeirasAlarmes_CollectionChanged;
                        // Removing before adding leaves each item with one handler of each kind,
                        // even when the same item is announced again by a synthetic Add after
                        // rebinding or initialisation.
                        item.PropertyChanged -= Bandeiras_PropertyChanged;

                        ((INotifyCollectionChanged)item.Alarmes).CollectionChanged += BandeirasAlarmes_CollectionChanged;
                        item.PropertyChanged += Bandeiras_PropertyChanged;

                        // Only alarms with the flag identity move the flag; as there is one flag
                        // entity, when several match, the last one visited sets its position.
                        foreach (ApontamentoAlarmeResumido item2 in item.Alarmes)
                        {
                            if (item2.Identidade.IdentidadeAlarme == FabricaIdentidadeAlarmeVeiculo.Bandeira)
                            {
                                SetFlagPosition(item2.Geometria);
                            }
                        }
                    }
                }
                break;
            // Remove leaves the flag where it is; only Reset hides it.
            case NotifyCollectionChangedAction.Reset:
                ClearFlag();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Listens on the Alarmes collection of each item in Bandeiras and keeps the flag in step with
    /// additions and resets there.
    /// </summary>
    private void BandeirasAlarmes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // With no Bandeiras bound, any alarm change just hides the flag.
        if (Bandeiras is null)
        {
            ClearFlag();
            return;
        }
        // An item that has left Bandeiras (removed, replaced or cleared out) is detached instead.
        if (!Bandeiras.Any(x => x.Alarmes == sender))
        {
            ((INotifyCollectionChanged)sender).CollectionChanged -= BandeirasAlarmes_CollectionChanged;
            return;
        }

        // Remove, Replace and Move in an item's alarms leave the flag where it is.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems is not null)
                {
                    foreach (ApontamentoAlarmeResumido item in e.NewItems)
                    {
                        if (item.Identidade.IdentidadeAlarme == FabricaIdentidadeAlarmeVeiculo.Bandeira)
                        {
                            // As in the outer handler, the last flag alarm in the batch decides
                            // the position.
                            SetFlagPosition(item.Geometria);
                        }
                    }
                }
                break;
            // A reset of any one item's alarms hides the shared flag, whatever the other items
            // still hold.
            case NotifyCollectionChangedAction.Reset:
                ClearFlag();
                break;
            default:
                break;
        }
    }

    private void Bandeiras_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var colecaoApontamentoAlarmeResumido = (ColecaoApontamentoAlarmeResumido)sender;
        // Comparing with true treats an unbound Bandeiras the same as an item no longer in it, so
        // the handler detaches in both cases.
        if (Bandeiras?.Contains(colecaoApontamentoAlarmeResumido) != true)
        {
            colecaoApontamentoAlarmeResumido.PropertyChanged -= Bandeiras_PropertyChanged;
            return;
        }
        switch (e.PropertyName)
        {
            // The Visivel of whichever item changed last sets the visibility of the one shared
            // flag.
            case nameof(ColecaoApontamentoAlarmeResumido.Visivel):
                SetFlagVisible(colecaoApontamentoAlarmeResumido.Visivel);
                break;
            // A Legenda change falls through with no effect on the scene.
            case nameof(ColecaoApontamentoAlarmeResumido.Legenda):
            default:
                break;
        }
    }

    #endregion

    // ========== Controller Shape Linha Mutable ==========

    #region Controller Shape Linha Mutable
    private void ColecaoInformacaoShapeLinhaMutable_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Each handled action edits lines the way the collection was edited, so lines[i] holds the
        // polylines of item i; the inner handlers and ChangeLine rely on this alignment.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems is not null)
                {
                    foreach (InformacaoShapeLinha item in e.NewItems)
                    {
                        ((INotifyCollectionChanged)item.Linhas).CollectionChanged -= InformacaoShapeLinhaMutable_CollectionChanged;
                        item.PropertyChanged -= InformacaoShapeLinhaMutable_PropertyChanged;

                        ((INotifyCollectionChanged)item.Linhas).CollectionChanged += InformacaoShapeLinhaMutable_CollectionChanged;
                        item.PropertyChanged += InformacaoShapeLinhaMutable_PropertyChanged;

                        // The entry goes at NewStartingIndex, so the drawn order matches the source.
                        lines.Insert(e.NewStartingIndex, []);
                        // The empty placeholder gives SetLine a slot to overwrite with the item's
                        // painted polylines.
                        SetLine(item, e.NewStartingIndex);
                    }
                }
                break;
            case NotifyCollectionChangedAction.Remove:
                // Only the entry at OldStartingIndex is dropped. The removed item's handlers stay
                // attached until they next fire, find no index and detach themselves.
                RemoveLine(e.OldStartingIndex);
                break;
            case NotifyCollectionChangedAction.Reset:
                ClearLines();
                break;
            case NotifyCollectionChangedAction.Move:
                // The entry moves with its item, so lines[i] stays aligned with item i.
                var moved = lines[e.OldStartingIndex];
                lines.RemoveAt(e.OldStartingIndex);
                lines.Insert(e.NewStartingIndex, moved);
                break;
            // Replace keeps the slot and redraws it from the incoming item; the outgoing item's
            // handlers detach themselves on their next event, as after Remove.
            case NotifyCollectionChangedAction.Replace:
                if (e.NewItems is not null)
                {
                    foreach (InformacaoShapeLinha item in e.NewItems)
                    {
                        ((INotifyCollectionChanged)item.Linhas).CollectionChanged -= InformacaoShapeLinhaMutable_CollectionChanged;
                        item.PropertyChanged -= InformacaoShapeLinhaMutable_PropertyChanged;

                        ((INotifyCollectionChanged)item.Linhas).CollectionChanged += InformacaoShapeLinhaMutable_CollectionChanged;
                        item.PropertyChanged += InformacaoShapeLinhaMutable_PropertyChanged;

                        SetLine(item, e.NewStartingIndex);
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Finds the item's current position when it fires. An item that has left the collection
    /// (removed, replaced or cleared out) has the handler detached instead.
    /// </summary>
    private void InformacaoShapeLinhaMutable_PropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        // A null collection is treated like an absent item: the index is -1 and the handler
        // detaches.
        var index = ColecaoDeInformacaoShapeLinhaMutable?.IndexOf((InformacaoShapeLinha)sender) ?? -1;
        if (index < 0)
            ((InformacaoShapeLinha)sender).PropertyChanged -= InformacaoShapeLinhaMutable_PropertyChanged;
        else
            InformacaoShapeLinhaMutablePropertyChanged(sender, args, index);
    }

    /// <summary>
    /// Each recognised property is matched but nothing is redrawn, so a new Visivel, Legenda or
    /// Coluna shows only once the entry is rebuilt, for example by rebinding the collection.
    /// </summary>
    private void InformacaoShapeLinhaMutablePropertyChanged(object sender, PropertyChangedEventArgs e, int index)
    {
        var informacaoShapeLinha = (InformacaoShapeLinha)sender;
        switch (e.PropertyName)
        {
            case nameof(InformacaoShapeLinha.Visivel):
                break;
            case nameof(InformacaoShapeLinha.Legenda):
                break;
            case nameof(InformacaoShapeLinha.Coluna):
                break;
            default:
                break;
        }
    }

    private void InformacaoShapeLinhaMutable_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
        // The sender is an item's Linhas collection, matched by reference against each item;
        // ToList copies the outer collection on every event so FindIndex can be used.
        var index = ColecaoDeInformacaoShapeLinhaMutable?.ToList().FindIndex(x => x.Linhas == sender) ?? -1;
        if (index < 0)
            ((INotifyCollectionChanged)sender).CollectionChanged -= InformacaoShapeLinhaMutable_CollectionChanged;
        else
            InformacaoShapeLinhaMutableCollectionChanged(sender, args, index);
    }

    /// <summary>
    /// index is the position of the owning item in the outer collection when the event fires.
    /// </summary>
    private void InformacaoShapeLinhaMutableCollectionChanged(object sender, NotifyCollectionChangedEventArgs e, int index)
    {
        if (ColecaoDeInformacaoShapeLinhaMutable is null)
        {
            ClearLines();
            return;
        }

        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                // Only the newly added polylines are passed on. ChangeLine appends them to the
                // entry, each painted for its own value.
                var items = new Collection<ShapeLinha>();
                if (e.NewItems is not null)
                {
                    foreach (ShapeLinha item in e.NewItems)
                    {
                        items.Add(item);
                    }
                }
                ChangeLine(items, index);
                break;
            case NotifyCollectionChangedAction.Remove:
                // Drops only the removed polyline from that item's line set.
                lines[index].RemoveAt(e.OldStartingIndex);
                break;
            case NotifyCollectionChangedAction.Reset:
                // Reset empties the item's entry but keeps its slot, so the entries after it keep
                // their indices.
                lines[index].Clear();
                break;
            case NotifyCollectionChangedAction.Replace:
                if (e.NewItems is not null)
                {
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        var item = (ShapeLinha)e.NewItems[i];
                        if (item is not null)
                        {
                            // Polylines are replaced in place from NewStartingIndex onward:
                            // replacing two at index 3 redraws slots 3 and 4. ChangeLine reuses
                            // the colour and thickness already in that slot rather than asking the
                            // legend again.
                            ChangeLine(index, item.Linha, e.NewStartingIndex + i);
                        }
                    }
                }
                break;
            default:
                break;
        }
    }
    #endregion

    // ========== Controller Shape Polígono Mutable ==========

    #region Controller Shape Polígono Mutable
    private void ColecaoInformacaoShapePoligonoMutable_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Mirrors the lines controller, with colors kept as a second list parallel to polygons so
        // that ChangePolygon can paint by the legend stored for each entry.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems is not null)
                {
                    foreach (InformacaoShapePoligono item in e.NewItems)
                    {
                        ((INotifyCollectionChanged)item.Poligonos).CollectionChanged -= InformacaoShapePoligonoMutable_CollectionChanged;
                        item.PropertyChanged -= InformacaoShapePoligonoMutable_PropertyChanged;

                        ((INotifyCollectionChanged)item.Poligonos).CollectionChanged += InformacaoShapePoligonoMutable_CollectionChanged;
                        item.PropertyChanged += InformacaoShapePoligonoMutable_PropertyChanged;

                        // Inserts both the geometry and the legend at NewStartingIndex of polygons
                        // and colors.
                        polygons.Insert(e.NewStartingIndex, []);
                        colors.Insert(e.NewStartingIndex, item.Legenda);
                        // SetPolygon then overwrites both placeholders, storing the item's legend
                        // again in colors.
                        SetPolygon(item, e.NewStartingIndex);
                    }
                }
                break;
            case NotifyCollectionChangedAction.Remove:
                // RemovePolygon drops the slot from polygons and colors together; the removed
                // item's handlers detach on their next event.
                RemovePolygon(e.OldStartingIndex);
                break;
            case NotifyCollectionChangedAction.Reset:
                ClearPolygons();
                break;
            case NotifyCollectionChangedAction.Move:
                // Both the geometry and the legend are read before RemovePolygon drops them, then
                // reinserted at NewStartingIndex. Moving index 0 to 2 in [a, b, c] removes to [b,
                // c] and inserts to give [b, c, a], as the collection itself does.
                var moved = polygons[e.OldStartingIndex];
                var legend = colors[e.OldStartingIndex];
                RemovePolygon(e.OldStartingIndex);
                polygons.Insert(e.NewStartingIndex, moved);
                colors.Insert(e.NewStartingIndex, legend);
                break;
            case NotifyCollectionChangedAction.Replace:
                if (e.NewItems is not null)
                {
                    foreach (InformacaoShapePoligono item in e.NewItems)
                    {
                        ((INotifyCollectionChanged)item.Poligonos).CollectionChanged -= InformacaoShapePoligonoMutable_CollectionChanged;
                        item.PropertyChanged -= InformacaoShapePoligonoMutable_PropertyChanged;

                        ((INotifyCollectionChanged)item.Poligonos).CollectionChanged += InformacaoShapePoligonoMutable_CollectionChanged;
                        item.PropertyChanged += InformacaoShapePoligonoMutable_PropertyChanged;

                        // The incoming item's geometry and legend overwrite the slot at
                        // NewStartingIndex.
                        SetPolygon(item, e.NewStartingIndex);
                    }
                }
                break;
            default:
                break;
        }
    }

    private void InformacaoShapePoligonoMutable_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
        // As for lines, the sender is matched by reference against each item's Poligonos, on a
        // copy of the outer collection.
        var index = ColecaoDeInformacaoShapePoligonoMutable?.ToList().FindIndex(x => x.Poligonos == sender) ?? -1;
        if (index < 0)
            ((INotifyCollectionChanged)sender).CollectionChanged -= InformacaoShapePoligonoMutable_CollectionChanged;
        else
            InformacaoShapePoligonoMutableCollectionChanged(sender, args, index);
    }

    private void InformacaoShapePoligonoMutableCollectionChanged(object sender, NotifyCollectionChangedEventArgs e, int index)
    {
        if (ColecaoDeInformacaoShapePoligonoMutable is null)
        {
            ClearPolygons();
            return;
        }

        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                var items = new Collection<ShapePoligono>();
                if (e.NewItems is not null)
                {
                    foreach (ShapePoligono item in e.NewItems)
                    {
                        items.Add(item);
                    }
                }
                // The added polygons are appended to the entry, each painted with the legend
                // colour for its own value.
                ChangePolygon(items, index);
                break;
            case NotifyCollectionChangedAction.Remove:
                // Removes only the removed polygon from that item's entry.
                polygons[index].RemoveAt(e.OldStartingIndex);
                break;
            case NotifyCollectionChangedAction.Reset:
                // Reset empties the item's geometry list but keeps its slot and its legend in
                // colors.
                polygons[index].Clear();
                break;
            case NotifyCollectionChangedAction.Replace:
                if (e.NewItems is not null)
                {
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        var item = (ShapePoligono)e.NewItems[i];
                        if (item is not null)
                        {
                            // ChangePolygon keeps the colour of the polygon already in that slot.
                            ChangePolygon(index, item.Poligono, e.NewStartingIndex + i);
                        }
                    }
                }
                break;
            default:
                break;
        }
    }

    private void InformacaoShapePoligonoMutable_PropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        var index = ColecaoDeInformacaoShapePoligonoMutable?.IndexOf((InformacaoShapePoligono)sender) ?? -1;
        if (index < 0)
            ((InformacaoShapePoligono)sender).PropertyChanged -= InformacaoShapePoligonoMutable_PropertyChanged;
        else
            InformacaoShapePoligonoMutable_PropertyChanged(sender, args, index);
    }

    /// <summary>
    /// Visivel, Legenda and Coluna are matched but nothing is redrawn.
    /// </summary>
    private void InformacaoShapePoligonoMutable_PropertyChanged(object sender, PropertyChangedEventArgs e, int index)
    {
        var informacaoShapePoligono = (InformacaoShapePoligono)sender;
        switch (e.PropertyName)
        {
            case nameof(InformacaoShapePoligono.Visivel):
                break;
            case nameof(InformacaoShapePoligono.Legenda):
                break;
            case nameof(InformacaoShapePoligono.Coluna):
                break;
            default:
                break;
        }
    }

    #endregion

    // ========== Controller Telemetria Continua Resumida ==========

    #region Controller Telemetria Continua Resumida
    private void ColecaoTelemetriaContinuaResumida_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Unlike lines and polygons, telemetry areas go into one flat list with no entry per
        // collection, so removals and replacements rebuild the whole list.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems is not null)
                {
                    foreach (ColecaoTelemetriaContinuaResumida item in e.NewItems)
                    {
                        ((INotifyCollectionChanged)item.Telemetrias).CollectionChanged -= TelemetriaContinuaResumida_CollectionChanged;
                        item.PropertyChanged -= TelemetriaContinuaResumida_PropertyChanged;

                        ((INotifyCollectionChanged)item.Telemetrias).CollectionChanged += TelemetriaContinuaResumida_CollectionChanged;
                        item.PropertyChanged += TelemetriaContinuaResumida_PropertyChanged;

                        // New collections append their areas.
                        AddPolygonImutable(item);
                    }
                }
                break;
            case NotifyCollectionChangedAction.Remove:
            case NotifyCollectionChangedAction.Replace:
                // For a Remove, NewItems is null, so newItems stays empty and every removed
                // collection counts as leaving.
                var newItems = new Collection<ColecaoTelemetriaContinuaResumida>();
                if (e.NewItems is not null)
                {
                    foreach (ColecaoTelemetriaContinuaResumida item in e.NewItems)
                    {
                        ((INotifyCollectionChanged)item.Telemetrias).CollectionChanged -= TelemetriaContinuaResumida_CollectionChanged;
                        item.PropertyChanged -= TelemetriaContinuaResumida_PropertyChanged;

                        ((INotifyCollectionChanged)item.Telemetrias).CollectionChanged += TelemetriaContinuaResumida_CollectionChanged;
                        item.PropertyChanged += TelemetriaContinuaResumida_PropertyChanged;

                        newItems.Add(item);
                    }
                }

                var oldItems = new Collection<ColecaoTelemetriaContinuaResumida>();
                if (e.OldItems is not null)
                {
                    foreach (ColecaoTelemetriaContinuaResumida item in e.OldItems)
                    {
                        oldItems.Add(item);
                    }
                }

                // The removed collections are detached and the incoming ones of a Replace attached.
                // The areas are one list, so those of the collections that remain are drawn again.
                var difference = oldItems.Except(newItems);
                // Except compares with the items' default equality, so a collection present among
                // both the old and new items of a Replace keeps its handlers.
                foreach (ColecaoTelemetriaContinuaResumida item in difference)
                {
                    ((INotifyCollectionChanged)item.Telemetrias).CollectionChanged -= TelemetriaContinuaResumida_CollectionChanged;
                    item.PropertyChanged -= TelemetriaContinuaResumida_PropertyChanged;
                }
                // The rebuild walks the bound collection as it stands after the change, so the
                // areas follow its order.
                ClearPolygonsImutables();
                foreach (var item in ColecaoDeColecaoTelemetriaContinuaResumida)
                {
                    AddPolygonImutable(item);
                }
                break;
            case NotifyCollectionChangedAction.Reset:
                // Reset only clears the areas; the cleared collections' Telemetrias handlers
                // detach themselves on their next event.
                ClearPolygonsImutables();
                break;
            // Move changes nothing drawn, as the areas keep no position per collection.
            case NotifyCollectionChangedAction.Move:
            default:
                break;
        }
    }

    /// <summary>
    /// Listens on each collection's Telemetrias and appends the areas of new entries.
    /// </summary>
    private void TelemetriaContinuaResumida_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (ColecaoDeColecaoTelemetriaContinuaResumida is null)
        {
            ClearPolygonsImutables();
            return;
        }
        // A collection that has left the bound one (removed, replaced or cleared out) is detached
        // instead.
        if (!ColecaoDeColecaoTelemetriaContinuaResumida.Any(x => x.Telemetrias == sender))
        {
            ((INotifyCollectionChanged)sender).CollectionChanged -= TelemetriaContinuaResumida_CollectionChanged;
            return;
        }

        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if(e.NewItems is not null && e.NewItems.Count > 0)
                {
                    // Only the first new item's exact runtime type is checked (GetType, so a
                    // derived type does not match); the whole batch is then cast and drawn.
                    if (e.NewItems[0]?.GetType() == typeof(TelemetriaContinuaResumidaGeometria))
                    {
                        var newItems = e.NewItems.Cast<TelemetriaContinuaResumidaGeometria>().ToArray();
                        for (int i = 0; i < newItems.Length; i++)
                        {
                            // Each area is appended white, and GeoPolygonToPolygon3D then sets its
                            // alpha to 0.5.
                            AddPolygonImutable(newItems[i]);
                        }
                    }
                }
                break;
            // These actions leave the drawn areas as they are until the outer collection is
            // changed or rebound.
            case NotifyCollectionChangedAction.Remove:
            case NotifyCollectionChangedAction.Replace:
            case NotifyCollectionChangedAction.Move:
            case NotifyCollectionChangedAction.Reset:
            default:
                break;
        }
    }

    /// <summary>
    /// Visivel, Legenda and IdentidadeSensor are matched but nothing is redrawn.
    /// </summary>
    private void TelemetriaContinuaResumida_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var colecaoTelemetriaContinuaResumida = (ColecaoTelemetriaContinuaResumida)sender;
        switch (e.PropertyName)
        {
            case nameof(ColecaoTelemetriaContinuaResumida.Visivel):
                break;
            case nameof(ColecaoTelemetriaContinuaResumida.Legenda):
                break;
            case nameof(ColecaoTelemetriaContinuaResumida.IdentidadeSensor):
                break;
            default:
                break;
        }
    }

    #endregion
}
