/*
 * Declares a map control, derived from MapaShapeUI, that exposes vehicles, implements, alarm
 * flags, alarm and telemetry collections and point, line and polygon shape collections as Avalonia
 * properties read and written through GetValue and SetValue. The static constructor attaches one
 * class handler per property, so any later assignment on any instance runs the matching change
 * method with that instance as sender. The instance constructor passes the base a
 * MapaComponentMaquina built from Avalonia single-precision screen and image factories, then keeps
 * a typed reference to it. It also assigns a fresh device list, and that assignment already goes
 * through the handlers registered beforehand.
 */
using Avalonia;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Solribex.Apresentacao.Graficos.Avalonia;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitente;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitenteResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontual;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontualResumida;
using Solribex.Maquina.Cadastro.Mapas.MapaShape;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia;

public partial class MapaShapeMaquinaUI : MapaShapeUI
{
    /// <summary>
    /// Full alarm and telemetry data, one collection of collections per kind. They are private, but
    /// backing them with Avalonia properties means each assignment still raises Changed and reaches
    /// the handlers registered in the static constructor.
    /// </summary>
    private ObservableCollection<ColecaoApontamentoAlarme> ColecaoDeColecaoApontamentoAlarme { get => GetValue(ColecaoDeColecaoApontamentoAlarmeProperty); set => SetValue(ColecaoDeColecaoApontamentoAlarmeProperty, value); }
    private ObservableCollection<ColecaoTelemetriaPontual> ColecaoDeColecaoTelemetriaPontual { get => GetValue(ColecaoDeColecaoTelemetriaPontualProperty); set => SetValue(ColecaoDeColecaoTelemetriaPontualProperty, value); }
    private ObservableCollection<ColecaoTelemetriaIntermitente> ColecaoDeColecaoTelemetriaIntermitente { get => GetValue(ColecaoDeColecaoTelemetriaIntermitenteProperty); set => SetValue(ColecaoDeColecaoTelemetriaIntermitenteProperty, value); }
    private ObservableCollection<ColecaoTelemetriaContinua> ColecaoDeColecaoTelemetriaContinua { get => GetValue(ColecaoDeColecaoTelemetriaContinuaProperty); set => SetValue(ColecaoDeColecaoTelemetriaContinuaProperty, value); }

    /// <summary>
    /// Summarized counterparts of the four collections above, each with its own change handler.
    /// </summary>
    private ObservableCollection<ColecaoApontamentoAlarmeResumido> ColecaoDeColecaoApontamentoAlarmeResumido { get => GetValue(ColecaoDeColecaoApontamentoAlarmeResumidoProperty); set => SetValue(ColecaoDeColecaoApontamentoAlarmeResumidoProperty, value); }
    private ObservableCollection<ColecaoTelemetriaPontualResumida> ColecaoDeColecaoTelemetriaPontualResumida { get => GetValue(ColecaoDeColecaoTelemetriaPontualResumidaProperty); set => SetValue(ColecaoDeColecaoTelemetriaPontualResumidaProperty, value); }
    private ObservableCollection<ColecaoTelemetriaIntermitenteResumida> ColecaoDeColecaoTelemetriaIntermitenteResumida { get => GetValue(ColecaoDeColecaoTelemetriaIntermitenteResumidaProperty); set => SetValue(ColecaoDeColecaoTelemetriaIntermitenteResumidaProperty, value); }
    private ObservableCollection<ColecaoTelemetriaContinuaResumida> ColecaoDeColecaoTelemetriaContinuaResumida { get => GetValue(ColecaoDeColecaoTelemetriaContinuaResumidaProperty); set => SetValue(ColecaoDeColecaoTelemetriaContinuaResumidaProperty, value); }

    /// <summary>
    /// Get-only, so it is assigned only in the instance constructor and keeps the same component
    /// for the life of the control.
    /// </summary>
    public MapaComponentMaquina MapaComponentMaquina { get; }

    /// <summary>
    /// Collection-changed handlers stored under string keys; the dictionary starts empty for each
    /// instance.
    /// </summary>
    Dictionary<string, NotifyCollectionChangedEventHandler> eventCollectionHandlerDictionary = [];

    /// <summary>
    /// Property-changed handlers stored under string keys, kept per instance like the dictionary
    /// above.
    /// </summary>
    Dictionary<string, PropertyChangedEventHandler> eventPropertyHandlerDictionary = [];

    private float velocidadeMinima = 1f;

    /// <summary>
    /// Changing the selected vehicle goes through SelectedVehiclePropertyChanged, which is
    /// registered in the static constructor.
    /// </summary>
    public DispositivoTrabalhando SelectedVehicle { get => GetValue(SelectedVehicleProperty); set => SetValue(SelectedVehicleProperty, value); }

    /// <summary>
    /// Same element type as the private summarized alarm collection, but public and wired to its
    /// own handler, BandeirasPropertyChanged.
    /// </summary>
    public ObservableCollection<ColecaoApontamentoAlarmeResumido> Bandeiras { get => GetValue(BandeirasProperty); set => SetValue(BandeirasProperty, value); }

    /// <summary>
    /// Working devices shown as vehicles; SelectedVehicle is a single DispositivoTrabalhando, the
    /// same type as these items.
    /// </summary>
    public ObservableCollection<DispositivoTrabalhando> Veiculos { get => GetValue(VeiculosProperty); set => SetValue(VeiculosProperty, value); }

    /// <summary>
    /// Controllers shown as implements; assigning a new collection runs ImplementsPropertyChanged.
    /// </summary>
    public ObservableCollection<Controlador> Implements { get => GetValue(ImplementsProperty); set => SetValue(ImplementsProperty, value); }

    /// <summary>
    /// Shape information split by geometry into points, lines and polygons, each with its own
    /// change handler.
    /// </summary>
    public ObservableCollection<InformacaoShapePonto> ColecaoDeInformacaoShapePonto { get => GetValue(ColecaoDeInformacaoShapePontoProperty); set => SetValue(ColecaoDeInformacaoShapePontoProperty, value); }
    public ObservableCollection<InformacaoShapeLinha> ColecaoDeInformacaoShapeLinha { get => GetValue(ColecaoDeInformacaoShapeLinhaProperty); set => SetValue(ColecaoDeInformacaoShapeLinhaProperty, value); }
    public ObservableCollection<InformacaoShapePoligono> ColecaoDeInformacaoShapePoligono { get => GetValue(ColecaoDeInformacaoShapePoligonoProperty); set => SetValue(ColecaoDeInformacaoShapePoligonoProperty, value); }

    /// <summary>
    /// Mutable variants of the three shape collections. They have the same element types but
    /// separate properties and handlers, so assigning one does not affect the collections above.
    /// </summary>
    public ObservableCollection<InformacaoShapePonto> ColecaoDeInformacaoShapePontoMutable { get => GetValue(ColecaoDeInformacaoShapePontoMutableProperty); set => SetValue(ColecaoDeInformacaoShapePontoMutableProperty, value); }
    public ObservableCollection<InformacaoShapeLinha> ColecaoDeInformacaoShapeLinhaMutable { get => GetValue(ColecaoDeInformacaoShapeLinhaMutableProperty); set => SetValue(ColecaoDeInformacaoShapeLinhaMutableProperty, value); }
    public ObservableCollection<InformacaoShapePoligono> ColecaoDeInformacaoShapePoligonoMutable { get => GetValue(ColecaoDeInformacaoShapePoligonoMutableProperty); set => SetValue(ColecaoDeInformacaoShapePoligonoMutableProperty, value); }

    #region Construtores
    /// <summary>
    /// The base constructor runs before this body, so the component exists by the time the body
    /// reads MapaComponent. It uses single-precision screens from the Avalonia factory together
    /// with the Avalonia image factory.
    /// </summary>
    public MapaShapeMaquinaUI() : base(new MapaComponentMaquina(new Drawing.Engine.Avn.Screens.SinglePrecision.AvaloniaSinglePrecisionScreenFactory(), new Drawing.Engine.Avn.AvaloniaImageFactory()))
    {
        // The base was handed a MapaComponentMaquina, and this recovers that type. If
        // MapaComponent held any other type, the explicit cast would throw InvalidCastException.
        MapaComponentMaquina = (MapaComponentMaquina)MapaComponent;
        // Each control gets its own device list, subscribed as an assigned one is, so items added
        // to it show on this map only.
        DispositivosTrabalhandoPorAplicacao = [];
    }

    /// <summary>
    /// A static constructor runs once, before the first instance is created or any static member is
    /// used, so every instance constructor runs with all handlers already attached.
    /// </summary>
    static MapaShapeMaquinaUI()
    {
        // Changed is one stream shared by every instance of the property, and AddClassHandler
        // filters only by sender type. Because each lambda forwards sender, every handler acts on
        // the control whose value changed. The handlers are added once, for the class.
        SelectedVehicleProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => SelectedVehiclePropertyChanged(sender, e));
        // Each of the private full-data collections gets its own handler: alarm, punctual,
        // intermittent and continuous telemetry, in that order.
        ColecaoDeColecaoApontamentoAlarmeProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => ColecaoDeColecaoApontamentoAlarmePropertyChanged(sender, e));
        ColecaoDeColecaoTelemetriaPontualProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => ColecaoDeColecaoTelemetriaPontualPropertyChanged(sender, e));
        ColecaoDeColecaoTelemetriaIntermitenteProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => ColecaoDeColecaoTelemetriaIntermitentePropertyChanged(sender, e));
        ColecaoDeColecaoTelemetriaContinuaProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => ColecaoDeColecaoTelemetriaContinuaPropertyChanged(sender, e));
        ColecaoDeColecaoApontamentoAlarmeResumidoProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => ColecaoDeColecaoApontamentoAlarmeResumidoPropertyChanged(sender, e));
        // Bandeiras is registered between the summarized alarm collection and the summarized
        // telemetry ones; as with the others, its handler runs only when a new collection is
        // assigned.
        BandeirasProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => BandeirasPropertyChanged(sender, e));
        ColecaoDeColecaoTelemetriaPontualResumidaProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => ColecaoDeColecaoTelemetriaPontualResumidaPropertyChanged(sender, e));
        ColecaoDeColecaoTelemetriaIntermitenteResumidaProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => ColecaoDeColecaoTelemetriaIntermitenteResumidaPropertyChanged(sender, e));
        ColecaoDeColecaoTelemetriaContinuaResumidaProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => ColecaoDeColecaoTelemetriaContinuaResumidaPropertyChanged(sender, e));
        // Vehicles and implements each get a handler of their own, so replacing either collection
        // runs only that handler.
        VeiculosProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => VeiculosPropertyChanged(sender, e));
        ImplementsProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => ImplementsPropertyChanged(sender, e));

        // The shape collections are wired after the vehicle, implement and telemetry collections.
        // All of them are in place before any instance exists, so any assignment is seen.
        ColecaoDeInformacaoShapePontoProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => ColecaoDeInformacaoShapePontoPropertyChanged(sender, e));
        ColecaoDeInformacaoShapeLinhaProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => ColecaoDeInformacaoShapeLinhaPropertyChanged(sender, e));
        ColecaoDeInformacaoShapePoligonoProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => ColecaoDeInformacaoShapePoligonoPropertyChanged(sender, e));
        // The point handler for the mutable collection is named
        // ColecaoDeInformacaoPontoMutablePropertyChanged, without the Shape found in the other
        // five shape handler names.
        ColecaoDeInformacaoShapePontoMutableProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => ColecaoDeInformacaoPontoMutablePropertyChanged(sender, e));
        ColecaoDeInformacaoShapeLinhaMutableProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => ColecaoDeInformacaoShapeLinhaMutablePropertyChanged(sender, e));
        ColecaoDeInformacaoShapePoligonoMutableProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => ColecaoDeInformacaoShapePoligonoMutablePropertyChanged(sender, e));
        ManobraInfoProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => ManobraInfoPropertyChanged(sender, e));
        // Because this is registered before any instance exists, the device list assigned in the
        // instance constructor passes through DispositivosTrabalhandoPorAplicacaoPropertyChanged,
        // the same path as a list assigned later.
        DispositivosTrabalhandoPorAplicacaoProperty.Changed.AddClassHandler<MapaShapeMaquinaUI>((sender, e) => DispositivosTrabalhandoPorAplicacaoPropertyChanged(sender, e));
    }

    #endregion Construtores
}
