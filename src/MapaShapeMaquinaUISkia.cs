/*
 * Declares the bindable state of a Skia map control that extends MapaShapeSkia: backing fields for
 * point, line and polygon shape collections in two parallel sets, vehicles, controllers, alarm and
 * telemetry records in full and summarized form, and a few flags. Each field is paired with a
 * static Avalonia DirectProperty key, which bindings and styles use to reach the value. The eight
 * alarm and telemetry collections also get private CLR wrappers. Their setters go through
 * SetAndRaise, so replacing one of those collections with a new instance raises a property-changed
 * notification for its key.
 */
using System.Collections.ObjectModel;
using Solribex.Apresentacao.Graficos.Avalonia;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloVeiculo.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitente;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitenteResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontual;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontualResumida;
using Solribex.Mathematics.Model.Geographic;
using Avalonia;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia
{
    public partial class MapaShapeMaquinaUISkia : MapaShapeSkia
    {  

        /// <summary>
        /// All three shape collections start null, so code reading them must check for null until a
        /// value is assigned.
        /// </summary>
        private ObservableCollection<InformacaoShapePonto>? colecaoDeInformacaoShapePonto;
        private ObservableCollection<InformacaoShapeLinha>? colecaoDeInformacaoShapeLinha;
        private ObservableCollection<InformacaoShapePoligono>? colecaoDeInformacaoShapePoligono;

        /// <summary>
        /// A second set with the same element types as the three fields above, kept in separate
        /// fields with separate keys; these also start null.
        /// </summary>
        private ObservableCollection<InformacaoShapePonto>? colecaoDeInformacaoShapePontoMutable;
        private ObservableCollection<InformacaoShapeLinha>? colecaoDeInformacaoShapeLinhaMutable;
        private ObservableCollection<InformacaoShapePoligono>? colecaoDeInformacaoShapePoligonoMutable;

        /// <summary>
        /// Unlike most collection fields here, this one is non-null from the start and holds three
        /// elements, each 0f. Indexes 0 to 2 stay valid until the collection is replaced or its
        /// items are removed.
        /// </summary>
        private ObservableCollection<float> valoresGeometriaClickada = [0f, 0f, 0f];
        private ManobraInfo manobraInfo;

        /// <summary>
        /// Starts null; no default collection is created for it.
        /// </summary>
        private ObservableCollection<DispositivoTrabalhandoPorAplicacao>? dispositivosTrabalhandoPorAplicacao;

        /// <summary>
        /// A single nullable position, not a collection; it stays null until assigned.
        /// </summary>
        private Position2D? bandeiras;
        /// <summary>
        /// Both the vehicle and controller collections start null.
        /// </summary>
        private ObservableCollection<DispositivoTrabalhando>? veiculos;
        private ObservableCollection<Controlador>? implements;

        /// <summary>
        /// Starts null. It is a separate reference from the items in veiculos, and nothing here
        /// checks that it belongs to that collection.
        /// </summary>
        private DispositivoTrabalhando? selectedVehicle;

        /// <summary>
        /// Although the type is nullable, the field starts as an empty collection, so reads return
        /// an empty list rather than null until another value is assigned.
        /// </summary>
        private ObservableCollection<ColecaoApontamentoAlarme>? colecaoDeColecaoApontamentoAlarme = new ObservableCollection<ColecaoApontamentoAlarme>();
        /// <summary>
        /// Full telemetry collections, one each for pontual, intermitente and continua; each starts
        /// empty rather than null.
        /// </summary>
        private ObservableCollection<ColecaoTelemetriaPontual> colecaoDeColecaoTelemetriaPontual = new ObservableCollection<ColecaoTelemetriaPontual>();
        private ObservableCollection<ColecaoTelemetriaIntermitente> colecaoDeColecaoTelemetriaIntermitente = new ObservableCollection<ColecaoTelemetriaIntermitente>();
        private ObservableCollection<ColecaoTelemetriaContinua> colecaoDeColecaoTelemetriaContinua = new ObservableCollection<ColecaoTelemetriaContinua>();

        /// <summary>
        /// Summarized counterparts of the four collections above, also starting empty, so full and
        /// summarized data are held side by side in separate fields.
        /// </summary>
        private ObservableCollection<ColecaoApontamentoAlarmeResumido>? colecaoDeColecaoApontamentoAlarmeResumido = new ObservableCollection<ColecaoApontamentoAlarmeResumido>();
        private ObservableCollection<ColecaoTelemetriaPontualResumida> colecaoDeColecaoTelemetriaPontualResumida = new ObservableCollection<ColecaoTelemetriaPontualResumida>();
        private ObservableCollection<ColecaoTelemetriaIntermitenteResumida> colecaoDeColecaoTelemetriaIntermitenteResumida = new ObservableCollection<ColecaoTelemetriaIntermitenteResumida>();
        private ObservableCollection<ColecaoTelemetriaContinuaResumida> colecaoDeColecaoTelemetriaContinuaResumida = new ObservableCollection<ColecaoTelemetriaContinuaResumida>();

        /// <summary>
        /// Both flags start false.
        /// </summary>
        private bool updateSelectedVehicleStatus = false;
        private bool setUpdateSelectedVehicleFloorLines = false;

        /// <summary>
        /// Starts at 0; as an int it can carry more than two states, unlike the bool flags around
        /// it.
        /// </summary>
        private int forceVistaAerea= 0;
        private bool setMostrarGloboClickado=false;

        /// <summary>
        /// All direct properties here are registered once, in the static constructor, through the
        /// CLR wrappers, which call SetAndRaise and so raise a property-changed notification.
        /// </summary>
        public static readonly DirectProperty<MapaShapeMaquinaUISkia, DispositivoTrabalhando?> SelectedVehicleProperty;

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, Position2D?> BandeirasProperty;


        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<DispositivoTrabalhando>?> VeiculosProperty;


        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<Controlador>?> ImplementsProperty;


        /// <summary>
        /// Shape collection properties have no CLR wrapper in this part of the class.
        /// </summary>
        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapePonto>?> ColecaoDeInformacaoShapePontoProperty;

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapeLinha>?> ColecaoDeInformacaoShapeLinhaProperty;

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapePoligono>?> ColecaoDeInformacaoShapePoligonoProperty;



        /// <summary>
        /// Keys for the second shape set. Their type parameters match the first set exactly, so the
        /// two sets are told apart only by which key is used.
        /// </summary>
        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapePonto>?> ColecaoDeInformacaoShapePontoMutableProperty;

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapeLinha>?> ColecaoDeInformacaoShapeLinhaMutableProperty;

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapePoligono>?> ColecaoDeInformacaoShapePoligonoMutableProperty;

        /// <summary>
        /// Unlike most keys in this class, the value type is non-nullable, which matches the field
        /// that starts filled.
        /// </summary>
        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<float>> ValoresGeometriaClickadaProperty;


        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ManobraInfo?> ManobraInfoProperty;

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<DispositivoTrabalhandoPorAplicacao>?> DispositivosTrabalhandoPorAplicacaoProperty;

        /// <summary>
        /// Keys for the eight alarm and telemetry collections; these are the ones wrapped by the
        /// private CLR properties below.
        /// </summary>
        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoApontamentoAlarme>?> ColecaoDeColecaoApontamentoAlarmeProperty;

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaPontual>?> ColecaoDeColecaoTelemetriaPontualProperty;

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaIntermitente>?> ColecaoDeColecaoTelemetriaIntermitenteProperty;

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaContinua>?> ColecaoDeColecaoTelemetriaContinuaProperty;

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoApontamentoAlarmeResumido>?> ColecaoDeColecaoApontamentoAlarmeResumidoProperty;

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaPontualResumida>?> ColecaoDeColecaoTelemetriaPontualResumidaProperty;

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaIntermitenteResumida>?> ColecaoDeColecaoTelemetriaIntermitenteResumidaProperty;

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaContinuaResumida>?> ColecaoDeColecaoTelemetriaContinuaResumidaProperty;

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, bool> UpdateSelectedVehicleStatusProperty;

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, bool> SetUpdateSelectedVehicleFloorLinesProperty;

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, int> ForceVistaAereaProperty;

        /// <summary>
        /// A plain bool flag with default false.
        /// </summary>
        public static readonly DirectProperty<MapaShapeMaquinaUISkia, bool> SetMostrarGloboClickadoProperty;

        /// <summary>
        /// The wrapper is private, so code outside the class reaches this value only through
        /// ColecaoDeColecaoApontamentoAlarmeProperty.
        /// </summary>
        private ObservableCollection<ColecaoApontamentoAlarme>? ColecaoDeColecaoApontamentoAlarme
        {
            get => colecaoDeColecaoApontamentoAlarme;
            // SetAndRaise receives the field by ref and compares the old and new values. Only when
            // they differ does it store the new value and raise the notification. A collection is
            // compared by reference, so assigning the same instance again raises nothing.
            set => SetAndRaise(ColecaoDeColecaoApontamentoAlarmeProperty, ref colecaoDeColecaoApontamentoAlarme, value);
        }

        /// <summary>
        /// Adding or removing items on an existing instance bypasses these setters; only the
        /// collection's own CollectionChanged event reports such edits.
        /// </summary>
        private ObservableCollection<ColecaoTelemetriaPontual>? ColecaoDeColecaoTelemetriaPontual
        {
            get => colecaoDeColecaoTelemetriaPontual;
            // Replacing the instance notifies listeners of
            // ColecaoDeColecaoTelemetriaPontualProperty.
            set => SetAndRaise(ColecaoDeColecaoTelemetriaPontualProperty, ref colecaoDeColecaoTelemetriaPontual, value);
        }

        private ObservableCollection<ColecaoTelemetriaIntermitente>? ColecaoDeColecaoTelemetriaIntermitente
        {
            get => colecaoDeColecaoTelemetriaIntermitente;
            // Same pattern for the intermitente telemetry, tied to its own key.
            set => SetAndRaise(ColecaoDeColecaoTelemetriaIntermitenteProperty, ref colecaoDeColecaoTelemetriaIntermitente, value);
        }

        private ObservableCollection<ColecaoTelemetriaContinua>? ColecaoDeColecaoTelemetriaContinua
        {
            get => colecaoDeColecaoTelemetriaContinua;
            // Same pattern for the continua telemetry; a listener on one key is not notified when
            // another collection changes.
            set => SetAndRaise(ColecaoDeColecaoTelemetriaContinuaProperty, ref colecaoDeColecaoTelemetriaContinua, value);
        }

        /// <summary>
        /// Same SetAndRaise pattern as above, applied to the summarized alarm records.
        /// </summary>
        private ObservableCollection<ColecaoApontamentoAlarmeResumido>? ColecaoDeColecaoApontamentoAlarmeResumido
        {
            // The field starts as an empty collection, so this getter returns that instance, not
            // null, until it is replaced.
            get => colecaoDeColecaoApontamentoAlarmeResumido;
            set => SetAndRaise(ColecaoDeColecaoApontamentoAlarmeResumidoProperty, ref colecaoDeColecaoApontamentoAlarmeResumido, value);
        }

        private ObservableCollection<ColecaoTelemetriaPontualResumida>? ColecaoDeColecaoTelemetriaPontualResumida
        {
            get => colecaoDeColecaoTelemetriaPontualResumida;
            // Replacing the summarized pontual collection raises a notification for its own key
            // only; the full pontual collection is not touched.
            set => SetAndRaise(ColecaoDeColecaoTelemetriaPontualResumidaProperty, ref colecaoDeColecaoTelemetriaPontualResumida, value);
        }

        private ObservableCollection<ColecaoTelemetriaIntermitenteResumida>? ColecaoDeColecaoTelemetriaIntermitenteResumida
        {
            get => colecaoDeColecaoTelemetriaIntermitenteResumida;
            // The full and summarized collections are independent fields, so updating one never
            // updates the other.
            set => SetAndRaise(ColecaoDeColecaoTelemetriaIntermitenteResumidaProperty, ref colecaoDeColecaoTelemetriaIntermitenteResumida, value);
        }

        private ObservableCollection<ColecaoTelemetriaContinuaResumida>? ColecaoDeColecaoTelemetriaContinuaResumida
        {
            get => colecaoDeColecaoTelemetriaContinuaResumida;
            // For example, assigning a new empty collection over the initial empty one still
            // raises a notification, because they are different instances even though both hold
            // zero items.
            set => SetAndRaise(ColecaoDeColecaoTelemetriaContinuaResumidaProperty, ref colecaoDeColecaoTelemetriaContinuaResumida, value);
        }

    }
}
