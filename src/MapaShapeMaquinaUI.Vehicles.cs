/*
 * Keeps the machine map in step with the vehicle, implement, alarm and selection data of the
 * screen. Vehicles and implements are added to MapaComponentMaquina and given positions from the
 * shared counters CurrentVehiclesIndex and CurrentImplementIndex, which are stored in
 * VehiclesIndexDictionary and ImplementIndexDictionary. Section collection changes look up an
 * implement's position in ImplementIndexDictionary to set section status on the map. The selected
 * vehicle is looked up the same way, and its Status changes then move the marker on the map.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Solribex.Apresentacao.Graficos.Avalonia;
using Solribex.Apresentacao.Graficos.MapaShape;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Alarmes;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;

#endregion

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia;

public partial class MapaShapeMaquinaUI : MapaShapeUI
{
    private void OnSecoesControladorCollectionChanged(
        object? sender,
        NotifyCollectionChangedEventArgs e,
        IdentidadeDispositivoControlando identidadeControlador)
    {

        // Changes for a controller that was never added through AddImplement have no map position
        // and are ignored.
        if (!MapaComponentMaquina.ImplementIndexDictionary.TryGetValue(identidadeControlador, out var index))
        {
            return;
        }

        if (sender is not IEnumerable<ControladorSecao> secoes)
        {
            return;
        }

        var columnsChanged = new Collection<ControladorSecao>();

        if (e.NewItems != null)
        {
            foreach (ControladorSecao item in e.NewItems)
            {
                columnsChanged.Add(item);
            }

            // Finds the position of each changed section in the sender's current sequence; these
            // positions are the columns on the map.
            var columns = columnsChanged
                .Select(x => secoes.IndexesOf(y => y.Equals(x)))
                .Flatten()
                .ToArray();


            // Updates only when the lookup gives exactly one position per new item, so each column
            // can be paired with its item by index.
            if (columns.Length != e.NewItems.Count)
            {
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (var i = 0; i < columns.Length; i++)
                    {
                        var column = columns[i];
                        // Pairs columns[i] with NewItems[i], so the column order must follow the
                        // order of NewItems.
                        var newItem = (ControladorSecao)e.NewItems[i]!;
                        // The section shows as active only for a non-null item whose Status is
                        // true.
                        this.MapaComponentMaquina.SetStatusFromSectionFromSelectedVehicle(index, column,
                            (newItem is not null && newItem.Status));
                    }

                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Remove:
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Looping to NewItems.Count is within the columns array, because the check
                    // above made both lengths equal.
                    for (var i = 0; i < e.NewItems.Count; i++)
                    {
                        var column = columns[i];
                        var newItem = (ControladorSecao)e.NewItems[i]!;
                        this.MapaComponentMaquina.SetStatusFromSectionFromSelectedVehicle(index, column,
                            (newItem is not null && newItem.Status));
                    }

                    break;
                case NotifyCollectionChangedAction.Reset:

                    break;
            }
        }
    }

    private void AddBandeira(ApontamentoAlarmeResumido apontamentoAlarmeResumido)
    {
        // Only the flag alarm kind draws a flag; every other alarm is ignored.
        if (apontamentoAlarmeResumido.Identidade.IdentidadeAlarme != FabricaIdentidadeAlarmeVeiculo.Bandeira)
        {
            return;
        }
        base.AddBandeira(apontamentoAlarmeResumido.Geometria);
    }

    private void AddVehicle(DispositivoTrabalhando vehicle)
    {
        if (vehicle == null)
        {
            // Null input and duplicates throw before the map is touched, so a failed call leaves
            // the counter and dictionary unchanged.
            throw new Exception("Dispositivo Trabalhando is null");
        }

        if (MapaComponentMaquina.VehiclesIndexDictionary.ContainsKey(vehicle.Identidade))
        {
            throw new Exception("You are trying to add the same vehicle twice");
        }

        MapaComponentMaquina.AddVehicle(vehicle);
        // The counter is raised before it is stored. If it was 0, this vehicle is stored under 1.
        base.CurrentVehiclesIndex++;
        // The dictionary entry is written last, so if MapaComponentMaquina.AddVehicle throws, no
        // index is recorded.
        MapaComponentMaquina.VehiclesIndexDictionary.Add(vehicle.Identidade, CurrentVehiclesIndex);
    }

    private void AddImplement(Controlador implement)
    {
        if (implement == null)
        {
            throw new Exception("Controlador is null");
        }

        if (MapaComponentMaquina.ImplementIndexDictionary.ContainsKey(implement.Identidade))
        {
            throw new Exception("You are trying to add the same controlador twice");
        }

        MapaComponentMaquina.CreateVehicleImplement(implement);
        // Follows the same order as AddVehicle. If the counter was 2, this implement is stored
        // under 3.
        base.CurrentImplementIndex++;
        MapaComponentMaquina.ImplementIndexDictionary.Add(implement.Identidade, CurrentImplementIndex);
    }

    private void RemoveSpecificVehicle(IdentidadeDispositivo identidadeDispositivo)
    {
        // A vehicle the map no longer holds, for example after a clear, leaves the counter as it is.
        if (!MapaComponentMaquina.VehiclesIndexDictionary.ContainsKey(identidadeDispositivo)) return;
        MapaComponentMaquina.RemoveSpecificVehicle(identidadeDispositivo);
        // Undoes the increment made in AddVehicle.
        base.CurrentVehiclesIndex--;
    }

    private void SetSelectedVehicle()
    {
        if (SelectedVehicle == null)
        {
            // A null selection clears every selection on the map.
            MapaComponentMaquina.UnselectAllVehicles();
            return;
        }

        if (MapaComponentMaquina.VehiclesIndexDictionary.TryGetValue(SelectedVehicle.Identidade,
                out int vehicleIndex))
        {
            // Removing the handler before adding it means repeated calls from here leave one
            // subscription from this method, not several.
            SelectedVehicle.PropertyChanged -= VeiculoSelecionadoPropertyChanged;
            SelectedVehicle.PropertyChanged += VeiculoSelecionadoPropertyChanged;
            MapaComponentMaquina.SelectVehicle(vehicleIndex);
        }
        else
        {
            // An unknown selection throws only when Veiculos has items. With a null or empty list
            // it is ignored.
            if (Veiculos is {Count: > 0 })
            {
                throw new Exception("The selected vehicle is not in the vehicle list");
            }
        }

    }

    private void VeiculoSelecionadoPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (SelectedVehicle == null) return;
        // Reacts only to changes of the Status property.
        if(e.PropertyName is not nameof(SelectedVehicle.Status)) return;
        // Heading is applied only above velocidadeMinima. For example, with a minimum of 0.5 and a
        // speed of 0.3, only the position moves and the last heading stays.
        if (SelectedVehicle.Status.StatusSensorPosicao.Velocidade.Value>velocidadeMinima)
        {
            base.SetSelectedVehiclePositionAndHeading(SelectedVehicle.Status.StatusSensorPosicao.Posicao,
                SelectedVehicle.Status.StatusSensorPosicao.Heading);
        }
        else
        {
            base.MapaComponent.SetSelectedVehiclePosition(SelectedVehicle.Status.StatusSensorPosicao.Posicao);
        }
    }
}
