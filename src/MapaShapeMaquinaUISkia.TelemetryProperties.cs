/*
 * Binds a machine map control to observable telemetry, alarm, shape and vehicle data and forwards
 * that data to a MapaComponentMaquina that does the drawing. Each bindable property stores its
 * value through Avalonia's SetAndRaise. When a telemetry or alarm collection property is replaced,
 * a static handler moves event subscriptions from the old collection and its items to the new
 * ones, clears the matching map layer and redraws it from the new items. The clear methods empty
 * every layer, icon and vehicle on that shared component, and the constructor has to run first so
 * that the component is set.
 */
using Avalonia;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Solribex.Apresentacao.Graficos.Avalonia;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloVeiculo.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitente;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontual;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Maquina.Cadastro.Mapas.MapaShape;
using Solribex.Drawing.Engine.SkiaSharp.Screens.SinglePrecision;
using Solribex.Drawing.Engine.SkiaSharp;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia;

public partial class MapaShapeMaquinaUISkia : MapaShapeSkia
{
    private Dictionary<string, NotifyCollectionChangedEventHandler> eventCollectionHandlerDictionary = new();
    private Dictionary<string, PropertyChangedEventHandler> eventPropertyHandlerDictionary = new();

    /// <summary>
    /// The component is built here and handed to the base class, so the map and this control share
    /// one MapaComponentMaquina from the start.
    /// </summary>
    public MapaShapeMaquinaUISkia() : base(new MapaComponentMaquina(new SkiaSinglePrecisionScreenFactory(),
        new SkiaImageFactory()))
    {
        // The cast works because MapaComponent holds the instance passed to the base constructor
        // just above. Keeping it typed lets the rest of the class reach the machine-specific layer
        // methods without casting each time.
        MapaComponentMaquina = (MapaComponentMaquina)MapaComponent;
        // The component raises this event when a geometry is clicked, and the handler takes the
        // values it reports.
        MapaComponentMaquina.SetValoresGeometriaClickada += SetValoresGeometriaClickada;
    }

    public MapaComponentMaquina MapaComponentMaquina { get; }

    /// <summary>
    /// SetAndRaise stores the value in the backing field and raises the change notification only
    /// when the new value differs from the old one, so assigning the same vehicle twice does
    /// nothing. The same rule holds for every property below.
    /// </summary>
    public DispositivoTrabalhando SelectedVehicle
    {
        get => selectedVehicle;
        set => SetAndRaise(SelectedVehicleProperty, ref selectedVehicle, value);
    }

    /// <summary>
    /// Nullable, so it can be set to null when no flag position applies.
    /// </summary>
    public Position2D? Bandeiras
    {
        get => bandeiras;
        set => SetAndRaise(BandeirasProperty, ref bandeiras, value);
    }

    /// <summary>
    /// Replacing the collection raises a notification for the property, but edits made inside the
    /// same collection do not go through this setter.
    /// </summary>
    public ObservableCollection<DispositivoTrabalhando> Veiculos
    {
        get => veiculos;
        set => SetAndRaise(VeiculosProperty, ref veiculos, value);
    }

    public ObservableCollection<Controlador> Implements
    {
        get => implements;
        set => SetAndRaise(ImplementsProperty, ref implements, value);
    }

    public ObservableCollection<InformacaoShapePonto> ColecaoDeInformacaoShapePonto
    {
        get => colecaoDeInformacaoShapePonto;
        set => SetAndRaise(ColecaoDeInformacaoShapePontoProperty, ref colecaoDeInformacaoShapePonto, value);
    }

    public ObservableCollection<InformacaoShapeLinha> ColecaoDeInformacaoShapeLinha
    {
        get => colecaoDeInformacaoShapeLinha;
        set => SetAndRaise(ColecaoDeInformacaoShapeLinhaProperty, ref colecaoDeInformacaoShapeLinha, value);
    }

    public ObservableCollection<InformacaoShapePoligono> ColecaoDeInformacaoShapePoligono
    {
        get => colecaoDeInformacaoShapePoligono;
        set => SetAndRaise(ColecaoDeInformacaoShapePoligonoProperty, ref colecaoDeInformacaoShapePoligono, value);
    }

    /// <summary>
    /// Kept apart from ColecaoDeInformacaoShapePonto, so point data in this collection can be
    /// edited without replacing that one.
    /// </summary>
    public ObservableCollection<InformacaoShapePonto> ColecaoDeInformacaoShapePontoMutable
    {
        get => colecaoDeInformacaoShapePontoMutable;
        set => SetAndRaise(ColecaoDeInformacaoShapePontoMutableProperty, ref colecaoDeInformacaoShapePontoMutable,
            value);
    }

    public ObservableCollection<InformacaoShapeLinha> ColecaoDeInformacaoShapeLinhaMutable
    {
        get => colecaoDeInformacaoShapeLinhaMutable;
        set => SetAndRaise(ColecaoDeInformacaoShapeLinhaMutableProperty, ref colecaoDeInformacaoShapeLinhaMutable,
            value);
    }

    public ObservableCollection<InformacaoShapePoligono> ColecaoDeInformacaoShapePoligonoMutable
    {
        get => colecaoDeInformacaoShapePoligonoMutable;
        set => SetAndRaise(ColecaoDeInformacaoShapePoligonoMutableProperty, ref colecaoDeInformacaoShapePoligonoMutable,
            value);
    }

    /// <summary>
    /// Filled from the component's SetValoresGeometriaClickada event hooked in the constructor.
    /// </summary>
    public ObservableCollection<float> ValoresGeometriaClickada
    {
        get => valoresGeometriaClickada;
        set => SetAndRaise(ValoresGeometriaClickadaProperty, ref valoresGeometriaClickada, value);
    }

    public ManobraInfo ManobraInfo
    {
        get => manobraInfo;
        set => SetAndRaise(ManobraInfoProperty, ref manobraInfo, value);
    }

    public ObservableCollection<DispositivoTrabalhandoPorAplicacao> DispositivosTrabalhandoPorAplicacao
    {
        get => dispositivosTrabalhandoPorAplicacao;
        set => SetAndRaise(DispositivosTrabalhandoPorAplicacaoProperty, ref dispositivosTrabalhandoPorAplicacao, value);
    }

    /// <summary>
    /// A bool that bindings can set to ask for a refresh of the selected vehicle's status.
    /// </summary>
    public bool UpdateSelectedVehicleStatus
    {
        get => updateSelectedVehicleStatus;
        set => SetAndRaise(UpdateSelectedVehicleStatusProperty, ref updateSelectedVehicleStatus, value);
    }

    public bool SetUpdateSelectedVehicleFloorLines
    {
        get => setUpdateSelectedVehicleFloorLines;
        set => SetAndRaise(SetUpdateSelectedVehicleFloorLinesProperty, ref setUpdateSelectedVehicleFloorLines, value);
    }

    /// <summary>
    /// An int rather than a bool, so a binding can change it to a new value and raise a
    /// notification each time; setting the same number again raises nothing.
    /// </summary>
    public int ForceVistaAerea
    {
        get => forceVistaAerea;
        set => SetAndRaise(ForceVistaAereaProperty, ref forceVistaAerea, value);
    }

    public bool SetMostrarGloboClickado
    {
        get => setMostrarGloboClickado;
        set => SetAndRaise(SetMostrarGloboClickadoProperty, ref setMostrarGloboClickado, value);
    }

    /// <summary>
    /// Passes the flag straight to the component and touches every image, with no filter.
    /// </summary>
    public void HideShowAllImages(bool show)
    {
        MapaComponentMaquina.HideShowAllImages(show);
    }

    /// <summary>
    /// Order matters here: implements go first, then every KdTree layer and polygon array, then
    /// icons and vehicles, and ClearAllPrimitives runs last so no layer is left pointing at
    /// primitives that are already gone.
    /// </summary>
    public void ClearAllPrimitivesAndVehicles()
    {
        // Runs before the layer clears so implements are gone before the shared primitives are
        // removed.
        ClearAllImplements();

        MapaComponentMaquina.ClearAllLayerPontosKdTreeTelemetriaPontual();
        MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarme();
        MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarmeResumido();
        MapaComponentMaquina.ClearAllLayerPontosKdTreeShapePontos();
        MapaComponentMaquina.ClearAllLayerPolylinesKdTreeTelemetriaIntermitente();
        MapaComponentMaquina.ClearAllLayerPontosKdTreeShapeLinha();
        MapaComponentMaquina.ClearAllLayerPolygonKdTreeTelemetriaContinua();
        MapaComponentMaquina.ClearAllLayerPolygonKdTreeTelemetriaContinuaResumida();
        MapaComponentMaquina.ClearAllLayerPolygonsKdTreeShapePolygon();
        MapaComponentMaquina.ClearAllLayerPontosKdTreeTelemetriaPontualResumida();
        MapaComponentMaquina.ClearAllLayerPontosKdTreeShapePontosArray();
        MapaComponentMaquina.ClearAllLayerPolylineKdTreeTelemetriaIntermitenteResumida();
        MapaComponentMaquina.ClearAllLayerPolylineKdTreeShapePolylineArray();
        MapaComponentMaquina.ClearAllPolygonArrayPrimitives();

        MapaComponentMaquina.ClearIcons();
        // Calls the override below, which also resets the vehicle index dictionary and the current
        // index.
        ClearAllVehicles();
        MapaComponentMaquina.ClearAllPrimitives();
    }

    /// <summary>
    /// Affects only the image stored under the key "Bandeira". If that key is not in
    /// ImageIndexDictionary, the call does nothing and throws nothing.
    /// </summary>
    public void HideShowBandera(bool show)
    {
        if (MapaComponentMaquina.ImageIndexDictionary.TryGetValue("Bandeira", out var imageIndex))
        {
            MapaComponentMaquina.HideShowSpecificImage(show, imageIndex);
        }
    }

    /// <summary>
    /// Clears the drawn vehicles, then the name-to-index map, then sets CurrentVehiclesIndex to -1.
    /// All three are reset together so later vehicle lookups don't find an index from before the
    /// clear.
    /// </summary>
    protected override void ClearAllVehicles()
    {
        MapaComponentMaquina.ClearAllVehicles();
        MapaComponentMaquina.VehiclesIndexDictionary.Clear();
        CurrentVehiclesIndex = -1;
    }

    /// <summary>
    /// Static, with the control passed in, which suits a class-level Avalonia property-changed
    /// callback. It ignores the event values and calls SetSelectedVehicle, which reads the current
    /// property.
    /// </summary>
    private static void SelectedVehiclePropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi,
        AvaloniaPropertyChangedEventArgs e)
    {
        mapaShapeMaquinaUi.SetSelectedVehicle();
    }

    /// <summary>
    /// Runs when the alarm collection property is replaced. It unhooks the old collection, hooks
    /// the new one, moves the per-item handlers and then rebuilds the alarm layer. Example: going
    /// from 3 old items to 2 new ones unhooks 3 items, hooks 2, clears the layer and draws 2.
    /// </summary>
    private static void ColecaoDeColecaoApontamentoAlarmePropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi,
        AvaloniaPropertyChangedEventArgs e)
    {
        // Either value can be null, for example on the first assignment or when the binding is
        // cleared, so each use below is guarded.
        var newColecaoApontamentosAlarme = (ObservableCollection<ColecaoApontamentoAlarme>)e.NewValue;
        var oldColecaoApontamentosAlarme =
            (ObservableCollection<ColecaoApontamentoAlarme>)e.OldValue;

        if (oldColecaoApontamentosAlarme != null)
            oldColecaoApontamentosAlarme.CollectionChanged -=
                mapaShapeMaquinaUi.ColecaoApontamentoAlarme_CollectionChanged;
        if (newColecaoApontamentosAlarme != null)
        {
            // Removing before adding keeps one handler in place if this collection was hooked
            // already; removing a handler that isn't attached does nothing.
            newColecaoApontamentosAlarme.CollectionChanged -=
                mapaShapeMaquinaUi.ColecaoApontamentoAlarme_CollectionChanged;
            newColecaoApontamentosAlarme.CollectionChanged +=
                mapaShapeMaquinaUi.ColecaoApontamentoAlarme_CollectionChanged;
        }

        // Per-item handlers catch edits inside each item's Alarmes list and changes to the item's
        // properties. Only items in the collection at this moment are hooked here.
        if (oldColecaoApontamentosAlarme != null)
        {
            for (var j = 0; j < oldColecaoApontamentosAlarme.Count; j++)
            {
                var item = oldColecaoApontamentosAlarme[j];
                item.Alarmes.CollectionChanged -= mapaShapeMaquinaUi.ApontamentoAlarme_CollectionChanged;
                item.PropertyChanged -= mapaShapeMaquinaUi.ApontamentoAlarme_PropertyChanged;
            }
        }

        if (newColecaoApontamentosAlarme != null)
        {
            for (var j = 0; j < newColecaoApontamentosAlarme.Count; j++)
            {
                var item = newColecaoApontamentosAlarme[j];
                item.Alarmes.CollectionChanged += mapaShapeMaquinaUi.ApontamentoAlarme_CollectionChanged;
                item.PropertyChanged += mapaShapeMaquinaUi.ApontamentoAlarme_PropertyChanged;
            }
        }


        // The layer is always emptied, even when the new value is null, so alarms from the
        // replaced collection don't stay on the map.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarme();

        // Reads the property rather than e.NewValue; after the change the two hold the same
        // collection.
        if (mapaShapeMaquinaUi.ColecaoDeColecaoApontamentoAlarme == null)
            return;

        foreach (var apontamentoAlarme in mapaShapeMaquinaUi.ColecaoDeColecaoApontamentoAlarme)
        {
            // The name says create-or-replace, so each item is drawn once into the layer cleared
            // above.
            mapaShapeMaquinaUi.MapaComponentMaquina.CriarOuReemplazarApontamentoAlarme(apontamentoAlarme);
        }
    }

    /// <summary>
    /// Same steps as the alarm handler, for point telemetry: move the collection and item
    /// subscriptions from the old value to the new one, then clear and rebuild the point telemetry
    /// layer.
    /// </summary>
    private static void ColecaoDeColecaoTelemetriaPontualPropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi,
        AvaloniaPropertyChangedEventArgs e)
    {
        var newColecaoTelemetriasPontual = (ObservableCollection<ColecaoTelemetriaPontual>)e.NewValue;
        var oldColecaoTelemetriasPontual =
            (ObservableCollection<ColecaoTelemetriaPontual>)
            e.OldValue;

        if (oldColecaoTelemetriasPontual != null)
            oldColecaoTelemetriasPontual.CollectionChanged -=
                mapaShapeMaquinaUi.ColecaoTelemetriaPontual_CollectionChanged;
        if (newColecaoTelemetriasPontual != null)
        {
            // Removing before adding keeps one handler in place if this collection was hooked
            // already.
            newColecaoTelemetriasPontual.CollectionChanged -=
                mapaShapeMaquinaUi.ColecaoTelemetriaPontual_CollectionChanged;
            newColecaoTelemetriasPontual.CollectionChanged +=
                mapaShapeMaquinaUi.ColecaoTelemetriaPontual_CollectionChanged;
        }

        // Each item's Telemetrias list and its own property changes get their own handlers, moved
        // here from old items to new ones.
        if (oldColecaoTelemetriasPontual != null)
        {
            for (var j = 0; j < oldColecaoTelemetriasPontual.Count; j++)
            {
                var item = oldColecaoTelemetriasPontual[j];
                item.Telemetrias.CollectionChanged -= mapaShapeMaquinaUi.TelemetriasPontoal_CollectionChanged;
                item.PropertyChanged -= mapaShapeMaquinaUi.ColecaoTelemetriaPontual_PropertyChanged;
            }
        }

        if (newColecaoTelemetriasPontual != null)
        {
            for (var j = 0; j < newColecaoTelemetriasPontual.Count; j++)
            {
                var item = newColecaoTelemetriasPontual[j];
                item.Telemetrias.CollectionChanged += mapaShapeMaquinaUi.TelemetriasPontoal_CollectionChanged;
                item.PropertyChanged += mapaShapeMaquinaUi.ColecaoTelemetriaPontual_PropertyChanged;
            }
        }

        // Cleared whether or not a new collection exists, so a null assignment leaves the layer
        // empty.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPontosKdTreeTelemetriaPontual();

        if (mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaPontual == null)
            return;

        foreach (var telemetriaPontual in mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaPontual)
        {
            mapaShapeMaquinaUi.MapaComponentMaquina.CriarOuReemplazarTelemetriaPontoal(telemetriaPontual);
        }
    }

    /// <summary>
    /// Same steps for intermittent telemetry, which the component draws as polylines in their own
    /// KdTree layer.
    /// </summary>
    private static void ColecaoDeColecaoTelemetriaIntermitentePropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi,
        AvaloniaPropertyChangedEventArgs e)
    {
        var newColecaoTelemetriasIntermitente = (ObservableCollection<ColecaoTelemetriaIntermitente>)e.NewValue;
        var oldColecaoTelemetriasIntermitente =
            (ObservableCollection<ColecaoTelemetriaIntermitente>)
            e.OldValue;

        if (oldColecaoTelemetriasIntermitente != null)
            oldColecaoTelemetriasIntermitente.CollectionChanged -=
                mapaShapeMaquinaUi.ColecaoTelemetriaIntermitente_CollectionChanged;
        if (newColecaoTelemetriasIntermitente != null)
        {
            // Removing before adding keeps one handler in place if this collection was hooked
            // already.
            newColecaoTelemetriasIntermitente.CollectionChanged -=
                mapaShapeMaquinaUi.ColecaoTelemetriaIntermitente_CollectionChanged;
            newColecaoTelemetriasIntermitente.CollectionChanged +=
                mapaShapeMaquinaUi.ColecaoTelemetriaIntermitente_CollectionChanged;
        }

        // Moves the per-item Telemetrias and property-change handlers from the old items to the
        // new ones.
        if (oldColecaoTelemetriasIntermitente != null)
        {
            for (var j = 0; j < oldColecaoTelemetriasIntermitente.Count; j++)
            {
                var item = oldColecaoTelemetriasIntermitente[j];
                item.Telemetrias.CollectionChanged -=
                    mapaShapeMaquinaUi.TelemetriasIntermitente_CollectionChanged;
                item.PropertyChanged -= mapaShapeMaquinaUi.TelemetriaIntermitente_PropertyChanged;
            }
        }

        if (newColecaoTelemetriasIntermitente != null)
        {
            for (var j = 0; j < newColecaoTelemetriasIntermitente.Count; j++)
            {
                var item = newColecaoTelemetriasIntermitente[j];
                item.Telemetrias.CollectionChanged +=
                    mapaShapeMaquinaUi.TelemetriasIntermitente_CollectionChanged;
                item.PropertyChanged += mapaShapeMaquinaUi.TelemetriaIntermitente_PropertyChanged;
            }
        }

        // The polyline layer is emptied before the rebuild, and stays empty when the new value is
        // null.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPolylinesKdTreeTelemetriaIntermitente();

        if (mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaIntermitente == null)
            return;

        foreach (var telemetriaIntermitente in mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaIntermitente)
        {
            mapaShapeMaquinaUi.MapaComponentMaquina.CriarOuReemplazarTelemetriaIntermitente(telemetriaIntermitente);
        }
    }

    /// <summary>
    /// Same steps for continuous telemetry, drawn as polygons, with one extra rule. The
    /// LegendaSecao flag on each item decides which handler its Telemetrias list gets and which
    /// component method draws it.
    /// </summary>
    private static void ColecaoDeColecaoTelemetriaContinuaPropertyChanged(MapaShapeMaquinaUISkia mapaShapeMaquinaUi,
        AvaloniaPropertyChangedEventArgs e)
    {
        var newColecaoTelemetriasContinua = (ObservableCollection<ColecaoTelemetriaContinua>)e.NewValue;
        var oldColecaoTelemetriasContinua =
            (ObservableCollection<ColecaoTelemetriaContinua>)
            e.OldValue;

        if (oldColecaoTelemetriasContinua != null)
            oldColecaoTelemetriasContinua.CollectionChanged -=
                mapaShapeMaquinaUi.ColecaoTelemetriaContinuas_CollectionChanged;
        if (newColecaoTelemetriasContinua != null)
        {
            // Removing before adding keeps one handler in place if this collection was hooked
            // already.
            newColecaoTelemetriasContinua.CollectionChanged -=
                mapaShapeMaquinaUi.ColecaoTelemetriaContinuas_CollectionChanged;
            newColecaoTelemetriasContinua.CollectionChanged +=
                mapaShapeMaquinaUi.ColecaoTelemetriaContinuas_CollectionChanged;
        }

        if (oldColecaoTelemetriasContinua != null)
        {
            for (var j = 0; j < oldColecaoTelemetriasContinua.Count; j++)
            {
                var item = oldColecaoTelemetriasContinua[j];
                // The handler to remove is chosen from the item's LegendaSecao value now, so it
                // matches the one attached earlier only while the flag reads the same as it did
                // when the item was hooked.
                if (item.LegendaSecao)
                {
                    item.Telemetrias.CollectionChanged -=
                        mapaShapeMaquinaUi.TelemetriasContinuasSecao_CollectionChanged;
                }
                else
                {
                    item.Telemetrias.CollectionChanged -=
                        mapaShapeMaquinaUi.TelemetriasContinuas_CollectionChanged;
                }

                item.PropertyChanged -= mapaShapeMaquinaUi.TelemetriaContinua_PropertyChanged;
            }
        }

        if (newColecaoTelemetriasContinua != null)
        {
            for (var j = 0; j < newColecaoTelemetriasContinua.Count; j++)
            {
                var item = newColecaoTelemetriasContinua[j];
                // Items with LegendaSecao set get the section handler and the rest get the plain
                // one, so each list has exactly one of the two attached.
                if (item.LegendaSecao)
                {
                    item.Telemetrias.CollectionChanged +=
                        mapaShapeMaquinaUi.TelemetriasContinuasSecao_CollectionChanged;
                }
                else
                {
                    item.Telemetrias.CollectionChanged +=
                        mapaShapeMaquinaUi.TelemetriasContinuas_CollectionChanged;
                }

                item.PropertyChanged += mapaShapeMaquinaUi.TelemetriaContinua_PropertyChanged;
            }
        }

        // One clear covers both the per-section and the plain drawings, since both are rebuilt
        // below.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPolygonKdTreeTelemetriaContinua();

        if (mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaContinua == null)
            return;

        foreach (var telemetriaContinua in mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaContinua)
        {
            // Uses the same flag test as the hookup above, so an item is drawn per section exactly
            // when its list has the section handler attached.
            if (telemetriaContinua.LegendaSecao)
            {
                mapaShapeMaquinaUi.MapaComponentMaquina.CriarOuReemplazarTelemetriaContinuaPorSecao(telemetriaContinua);
            }
            else
            {
                mapaShapeMaquinaUi.MapaComponentMaquina.CriarOuReemplazarTelemetriaContinua(telemetriaContinua);
            }
        }
    }
}
