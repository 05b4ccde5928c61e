/*
 * Registers the Avalonia styled properties of the map control, one per value it exposes: a
 * selected working device, collections of devices, controllers, alarm and telemetry records and
 * shape information, and maneuver data. Each registration runs once, when the type is initialized,
 * and binds a name and value type to this owner class. The value for each control is stored per
 * instance and can come from a local set, a binding or a style. Only two registrations supply a
 * default; every other property reads as null until something assigns a value.
 */
using Avalonia;
using System.Collections.ObjectModel;
using Solribex.Apresentacao.Graficos.Avalonia;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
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

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia
{
    public partial class MapaShapeMaquinaUI : MapaShapeUI
    {

        #region StyleProperties

        /// <summary>
        /// Same element type as the Veiculos collection, but no coerce or validate callback is
        /// registered, so the selected device is not required to be a member of that collection.
        /// </summary>
        public static readonly StyledProperty<DispositivoTrabalhando> SelectedVehicleProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, DispositivoTrabalhando>("SelectedVehicle");

        /// <summary>
        /// Because no default is given, the value is null until a collection is assigned. A
        /// property change is raised only when the collection reference itself is replaced; adding
        /// or removing items raises CollectionChanged on the collection instead.
        /// </summary>
        public static readonly StyledProperty<ObservableCollection<ColecaoApontamentoAlarmeResumido>> BandeirasProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, ObservableCollection<ColecaoApontamentoAlarmeResumido>>("Bandeiras");

        /// <summary>
        /// The name passed to Register is how Avalonia finds this property in XAML and bindings, so
        /// renaming it breaks any markup that uses the old name.
        /// </summary>
        public static readonly StyledProperty<ObservableCollection<DispositivoTrabalhando>> VeiculosProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, ObservableCollection<DispositivoTrabalhando>>("Veiculos");

        /// <summary>
        /// Holds controllers as elements, not working devices, and like the other collections here
        /// starts as null.
        /// </summary>
        public static readonly StyledProperty<ObservableCollection<Controlador>> ImplementsProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, ObservableCollection<Controlador>>("Implements");

        /// <summary>
        /// The point, line and polygon shape collections are three separate properties, each
        /// holding its own independent value and each starting as null.
        /// </summary>
        public static readonly StyledProperty<ObservableCollection<InformacaoShapePonto>> ColecaoDeInformacaoShapePontoProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, ObservableCollection<InformacaoShapePonto>>("ColecaoDeInformacaoShapePonto");

        public static readonly StyledProperty<ObservableCollection<InformacaoShapeLinha>> ColecaoDeInformacaoShapeLinhaProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, ObservableCollection<InformacaoShapeLinha>>("ColecaoDeInformacaoShapeLinha");

        public static readonly StyledProperty<ObservableCollection<InformacaoShapePoligono>> ColecaoDeInformacaoShapePoligonoProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, ObservableCollection<InformacaoShapePoligono>>("ColecaoDeInformacaoShapePoligono");

        /// <summary>
        /// Same element type as ColecaoDeInformacaoShapePonto, but a separately registered
        /// property, so assigning one leaves the other unchanged.
        /// </summary>
        public static readonly StyledProperty<ObservableCollection<InformacaoShapePonto>> ColecaoDeInformacaoShapePontoMutableProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, ObservableCollection<InformacaoShapePonto>>("ColecaoDeInformacaoShapePontoMutable");

        /// <summary>
        /// Independent of ColecaoDeInformacaoShapeLinha even though both hold InformacaoShapeLinha
        /// items.
        /// </summary>
        public static readonly StyledProperty<ObservableCollection<InformacaoShapeLinha>> ColecaoDeInformacaoShapeLinhaMutableProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, ObservableCollection<InformacaoShapeLinha>>("ColecaoDeInformacaoShapeLinhaMutable");

        /// <summary>
        /// Independent of ColecaoDeInformacaoShapePoligono; each polygon property keeps its own
        /// collection.
        /// </summary>
        public static readonly StyledProperty<ObservableCollection<InformacaoShapePoligono>> ColecaoDeInformacaoShapePoligonoMutableProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, ObservableCollection<InformacaoShapePoligono>>("ColecaoDeInformacaoShapePoligonoMutable");

        /// <summary>
        /// The default ManobraInfo is constructed once, during registration, rather than for each
        /// control, and is what a control returns while no value has been set on it.
        /// </summary>
        public static readonly StyledProperty<ManobraInfo> ManobraInfoProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, ManobraInfo>("ManobraInfo", new ManobraInfo());

        /// <summary>
        /// This registered default is a single instance shared across all controls, but no control
        /// keeps it: each constructor assigns its own list, so items added without first assigning
        /// a new collection show on that map only.
        /// </summary>
        public static readonly StyledProperty<ObservableCollection<DispositivoTrabalhandoPorAplicacao>> DispositivosTrabalhandoPorAplicacaoProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, ObservableCollection<DispositivoTrabalhandoPorAplicacao>>("DispositivosTrabalhandoPorAplicacao", new ObservableCollection<DispositivoTrabalhandoPorAplicacao>());

        //Variaveis da camada UI
        private static readonly StyledProperty<ObservableCollection<ColecaoApontamentoAlarme>>
            ColecaoDeColecaoApontamentoAlarmeProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, ObservableCollection<ColecaoApontamentoAlarme>>("ColecaoDeColecaoApontamentoAlarme");

        /// <summary>
        /// Private field: only code in this class can pass it to GetValue or SetValue. The
        /// collection starts as null because no default is registered.
        /// </summary>
        private static readonly StyledProperty<ObservableCollection<ColecaoTelemetriaPontual>>
            ColecaoDeColecaoTelemetriaPontualProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, ObservableCollection<ColecaoTelemetriaPontual>>("ColecaoDeColecaoTelemetriaPontual");

        /// <summary>
        /// Private and null by default, like the other telemetry collection properties below it.
        /// </summary>
        private static readonly StyledProperty<ObservableCollection<ColecaoTelemetriaIntermitente>>
            ColecaoDeColecaoTelemetriaIntermitenteProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, ObservableCollection<ColecaoTelemetriaIntermitente>>("ColecaoDeColecaoTelemetriaIntermitente");

        /// <summary>
        /// Private and registered without a default, so its value is null until this class assigns
        /// one.
        /// </summary>
        private static readonly StyledProperty<ObservableCollection<ColecaoTelemetriaContinua>>
            ColecaoDeColecaoTelemetriaContinuaProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, ObservableCollection<ColecaoTelemetriaContinua>>("ColecaoDeColecaoTelemetriaContinua");

        /// <summary>
        /// Same value type as the public Bandeiras property, but a separate registration, so the
        /// two hold independent values.
        /// </summary>
        private static readonly StyledProperty<ObservableCollection<ColecaoApontamentoAlarmeResumido>>
            ColecaoDeColecaoApontamentoAlarmeResumidoProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, ObservableCollection<ColecaoApontamentoAlarmeResumido>>("ColecaoDeColecaoApontamentoAlarmeResumido");

        /// <summary>
        /// Private and null until this class assigns a collection; item changes are reported
        /// through the collection's own events, not as a property change.
        /// </summary>
        private static readonly StyledProperty<ObservableCollection<ColecaoTelemetriaPontualResumida>>
            ColecaoDeColecaoTelemetriaPontualResumidaProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, ObservableCollection<ColecaoTelemetriaPontualResumida>>("ColecaoDeColecaoTelemetriaPontualResumida");

        /// <summary>
        /// Private and null by default; a property change is raised only when a new collection
        /// reference is assigned.
        /// </summary>
        private static readonly StyledProperty<ObservableCollection<ColecaoTelemetriaIntermitenteResumida>>
            ColecaoDeColecaoTelemetriaIntermitenteResumidaProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, ObservableCollection<ColecaoTelemetriaIntermitenteResumida>>("ColecaoDeColecaoTelemetriaIntermitenteResumida");

        /// <summary>
        /// Last of the private properties; it too has no default and reads as null until this class
        /// sets it.
        /// </summary>
        private static readonly StyledProperty<ObservableCollection<ColecaoTelemetriaContinuaResumida>>
            ColecaoDeColecaoTelemetriaContinuaResumidaProperty =
            AvaloniaProperty.Register<MapaShapeMaquinaUI, ObservableCollection<ColecaoTelemetriaContinuaResumida>>("ColecaoDeColecaoTelemetriaContinuaResumida");

        #endregion

    }
}
