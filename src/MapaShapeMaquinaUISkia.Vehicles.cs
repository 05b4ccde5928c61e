/*
 * Keeps the map component's vehicles, implements and section states in step with the domain
 * objects shown on the map. AddVehicle and AddImplement register objects with the map component
 * and record each identity against a running counter; later handlers use those dictionaries to
 * turn an identity into the map index they pass back to the component. Section collection changes
 * and vehicle Status changes are pushed to the map only for objects that already have an index.
 */
using System.Collections.ObjectModel;
using Solribex.Apresentacao.Graficos.Avalonia;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using System.Collections.Specialized;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia
{
    public partial class MapaShapeMaquinaUISkia : MapaShapeSkia
    {
        /// <summary>
        /// Each new section is matched to its positions in the sender's sequence, and the flattened
        /// array must hold exactly one position per new item so that columns[i] lines up with
        /// NewItems[i]. For example, two new sections found at positions 3 and 5 give columns [3,
        /// 5], and NewItems[0] sets the status of column 3. Implements without an index, and events
        /// with no new items, are ignored.
        /// </summary>
        private void OnSecoesControladorCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e, IdentidadeDispositivoControlando identidadeControlador)
        {
            if (!MapaComponentMaquina.ImplementIndexDictionary.TryGetValue(identidadeControlador, out int implementIndex))
                return;

            if (sender is not IEnumerable<ControladorSecao> secoes)
                return;

            Collection<ControladorSecao> columnsChanged = new();
            if (e.NewItems == null)
                return;

            foreach (ControladorSecao secao in e.NewItems)
                columnsChanged.Add(secao);

            int[] columns = columnsChanged.Select(x => secoes.IndexesOf(y => y.Equals(x))).Flatten().ToArray();

            // A section that is missing from the sender, or found more than once, changes the
            // count, and the event is dropped rather than applying statuses to the wrong columns.
            if (columns.Length != e.NewItems.Count)
                return;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    break;
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < columns.Length; i++)
                    {
                        int index = columns[i];
                        ControladorSecao? secao = (ControladorSecao?)e.NewItems[i];
                        // A null section or a false Status turns the column off.
                        MapaComponentMaquina.SetStatusFromSectionFromSelectedVehicle(implementIndex, index, secao?.Status == true);
                    }
                    break;

                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Remove:
                    break;
                case NotifyCollectionChangedAction.Replace:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        int index = columns[i];
                        ControladorSecao? secao = (ControladorSecao?)e.NewItems[i];
                        MapaComponentMaquina.SetStatusFromSectionFromSelectedVehicle(implementIndex, index, secao?.Status == true);
                    }
                    break;
            }
        }

        /// <summary>
        /// The map component is called before the counter and dictionary change, so if that call
        /// throws, no index is recorded. The stored index is the counter after the increment: with
        /// the counter at 2, the vehicle is stored under 3.
        /// </summary>
        private void AddVehicle(DispositivoTrabalhando vehicle)
        {
            if (vehicle is null)
            {
                throw new Exception("Dispositivo Trabalhando is null");
            }

            if (MapaComponentMaquina.VehiclesIndexDictionary.ContainsKey(vehicle.Identidade))
            {
                throw new Exception("You are trying to add the same vehicle twice");
            }

            MapaComponentMaquina.AddVehicle(vehicle);

            CurrentVehiclesIndex++;
            MapaComponentMaquina.VehiclesIndexDictionary.Add(vehicle.Identidade, CurrentVehiclesIndex);
        }

        private void RemoveSpecificVehicle(int index)
        {
            // Dictionary lookup is by value; when no entry has this index, FirstOrDefault yields a
            // default pair whose Key is null, and the method returns without touching the map.
            IdentidadeDispositivo? key = MapaComponentMaquina.VehiclesIndexDictionary.FirstOrDefault(x => x.Value == index).Key;
            if (key == null)
            {
                return;
            }

            MapaComponentMaquina.RemoveSpecificVehicle(index);

            // Removing decrements the counter; the map renumbers the stored indexes above the
            // removed one, so the next add gets the first free index.
            CurrentVehiclesIndex--;
            if (!MapaComponentMaquina.VehiclesIndexDictionary.Remove(key))
                throw new Exception("Could not remove vehicle");
        }

        /// <summary>
        /// Same pattern as AddVehicle, using the implement counter and dictionary that the section
        /// handler reads.
        /// </summary>
        private void AddImplement(Controlador implement)
        {
            if (implement is null)
            {
                throw new Exception("Controlador is null");
            }

            if (MapaComponentMaquina.ImplementIndexDictionary.ContainsKey(implement.Identidade))
            {
                throw new Exception("You are trying to add the same controlador twice");
            }

            MapaComponentMaquina.CreateVehicleImplement(implement);

            CurrentImplementIndex++;
            MapaComponentMaquina.ImplementIndexDictionary.Add(implement.Identidade, CurrentImplementIndex);
        }

        /// <summary>
        /// A null selection clears every selection on the map.
        /// </summary>
        private void SetSelectedVehicle()
        {
            if (SelectedVehicle is null)
            {
                MapaComponentMaquina.UnselectAllVehicles();
                return;
            }
            if (MapaComponentMaquina.VehiclesIndexDictionary.TryGetValue(SelectedVehicle.Identidade, out int index))
            {
                MapaComponentMaquina.SelectVehicle(index);
                // The value passes through false before ending at true, so the setter sees a
                // change even when navigation mode was already on.
                NavigationMode = false;
                NavigationMode = true;
            }
            else
            {
                // An unknown selected vehicle is an error only when the vehicle list has entries;
                // a null or empty list lets it pass.
                if (Veiculos?.Count > 0)
                {
                    throw new Exception("The selected vehicle is not in the vehicle list");
                }
            }
        }

        private void VeiculoPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only an empty list stops processing; a null list does not.
            if (Veiculos != null && Veiculos.Count == 0)
            {
                return;
            }
            DispositivoTrabalhando? veiculo = sender as DispositivoTrabalhando;
            if (e.PropertyName != nameof(DispositivoTrabalhando.Status) || veiculo is null)
            {
                return;
            }
            // The selected vehicle moves through its own setter, and only while
            // UpdateSelectedVehicleStatus is set; the position and heading are read from
            // SelectedVehicle, which here has the same identity as the sender.
            if (SelectedVehicle != null && SelectedVehicle.Identidade == veiculo.Identidade && UpdateSelectedVehicleStatus)
            {
                SetSelectedVehiclePositionAndHeading(SelectedVehicle.Status.StatusSensorPosicao.Posicao,
                    SelectedVehicle.Status.StatusSensorPosicao.Heading);
            }

            // A vehicle that is not on the map (never added, removed or cleared) has no index and
            // is left alone.
            if ((SelectedVehicle is null || SelectedVehicle.Identidade != veiculo.Identidade)
                && MapaComponentMaquina.VehiclesIndexDictionary.TryGetValue(veiculo.Identidade, out int index))
            {
                SetVehiclePositionAndHeading(veiculo.Status.StatusSensorPosicao.Posicao, veiculo.Status.StatusSensorPosicao.Heading, index);
            }
        }

        private void SetValoresGeometriaClickada(float[] sensorValues)
        {
            // Each call builds a new collection from the array instead of changing the existing
            // one, so the property gets a new instance every time.
            ValoresGeometriaClickada = new ObservableCollection<float>(sensorValues);
        }
    }
}
