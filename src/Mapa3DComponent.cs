/*
 * Draws a 3D map around a working vehicle: a grid, coloured polylines and translucent polygons
 * from bound shape collections, white telemetry areas, marks A and B, a flag, and a cursor shown
 * as an arrow, tractor or sprayer model. Styled properties drive static class handlers that move
 * subscriptions and rebuild the drawing lists. Scene entities exist only after OnInit, so entity
 * methods return early until componentInitialized is set, and OnInit then applies PontoA, PontoB,
 * Bandeiras and PerspectiveMode. Positions are projected to metres relative to the first one
 * received, mapped onto scene X and Z and scaled by dataScale.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Numerics;
using SolribexEngine;
using SolribexEngine.Components;
using SolribexEngine.Renderer;
using SolribexEngine.Systems;
using SolribexEngine.Geometry;
using Avalonia;
using Arch.Core;
using Arch.Core.Extensions;
using System.Collections.Generic;
using Avalonia.Controls;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using Solribex.Maquina.Cadastro.Mapas;   
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinuaResumida.Dados;
using Solribex.Apresentacao.Graficos.Legendas;
using Solribex.Apresentacao.Graficos.MapaShape;
using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia;

public partial class Mapa3DComponent : GPUAcceleratedComponent
{
    // ========== Avalonia Properties ==========

    #region StyledProperties

    public static readonly StyledProperty<DispositivoTrabalhando> SelectedVehicleProperty =
        AvaloniaProperty.Register<Mapa3DComponent, DispositivoTrabalhando>(nameof(SelectedVehicle));
    /// <summary>
    /// PontoA and PontoB default to null, which keeps their marks hidden.
    /// </summary>
    public static readonly StyledProperty<Position2D?> PontoAProperty =
        AvaloniaProperty.Register<Mapa3DComponent, Position2D?>(nameof(PontoA));
    public static readonly StyledProperty<Position2D?> PontoBProperty =
        AvaloniaProperty.Register<Mapa3DComponent, Position2D?>(nameof(PontoB));
    /// <summary>
    /// Each collection here holds alarms; only those with the flag identity place the flag.
    /// </summary>
    public static readonly StyledProperty<ObservableCollection<ColecaoApontamentoAlarmeResumido>> BandeirasProperty =
        AvaloniaProperty.Register<Mapa3DComponent, ObservableCollection<ColecaoApontamentoAlarmeResumido>>(nameof(Bandeiras));
    /// <summary>
    /// true is the perspective view the camera starts in, false (or null) the top view. A change
    /// between the two toggles the camera; a value set before OnInit is applied there.
    /// </summary>
    public static readonly StyledProperty<bool?> PerspectiveModeProperty =
        AvaloniaProperty.Register<Mapa3DComponent, bool?>(nameof(PerspectiveMode), true);
    /// <summary>
    /// Each item of this collection gets its own entry in lines, in the same order.
    /// </summary>
    public static readonly StyledProperty<ObservableCollection<InformacaoShapeLinha>> ColecaoDeInformacaoShapeLinhaMutableProperty =
        AvaloniaProperty.Register<Mapa3DComponent, ObservableCollection<InformacaoShapeLinha>>(nameof(ColecaoDeInformacaoShapeLinhaMutable));
    /// <summary>
    /// Each item gets an entry in polygons and its legend in colors, in the same order.
    /// </summary>
    public static readonly StyledProperty<ObservableCollection<InformacaoShapePoligono>> ColecaoDeInformacaoShapePoligonoMutableProperty =
        AvaloniaProperty.Register<Mapa3DComponent, ObservableCollection<InformacaoShapePoligono>>(nameof(ColecaoDeInformacaoShapePoligonoMutable));
    /// <summary>
    /// The areas of all these collections are drawn from one flat list, polygonsImutables.
    /// </summary>
    public static readonly StyledProperty<ObservableCollection<ColecaoTelemetriaContinuaResumida>> ColecaoDeColecaoTelemetriaContinuaResumidaProperty =
        AvaloniaProperty.Register<Mapa3DComponent, ObservableCollection<ColecaoTelemetriaContinuaResumida>>(nameof(ColecaoDeColecaoTelemetriaContinuaResumida));
   public static readonly StyledProperty<ReadOnlyObservableCollection<ControladorSecao>> SecoesProperty =
        AvaloniaProperty.Register<Mapa3DComponent, ReadOnlyObservableCollection<ControladorSecao>>(nameof(Secoes));

    /// <summary>
    /// Runs on every reassignment. The previous vehicle is unsubscribed, and the -= before += keeps
    /// a vehicle that is assigned again from getting two handlers.
    /// </summary>
    private static void SelectedVehiclePropertyChanged(Mapa3DComponent map3d, AvaloniaPropertyChangedEventArgs e)
    {
        // The old vehicle comes from e.OldValue, since SelectedVehicle already returns the new one
        // when this runs.
        if (e.OldValue is DispositivoTrabalhando oldVehicle)
            oldVehicle.PropertyChanged -= map3d.VeiculoSelecionadoPropertyChanged;

        if (map3d.SelectedVehicle is null)
            return;

        map3d.SelectedVehicle.PropertyChanged -= map3d.VeiculoSelecionadoPropertyChanged;
        map3d.SelectedVehicle.PropertyChanged += map3d.VeiculoSelecionadoPropertyChanged;
    }

    /// <summary>
    /// A null value hides mark A. A value set before OnInit is placed when OnInit runs.
    /// </summary>
    private static void PontoAPropertyChanged(Mapa3DComponent map3d, AvaloniaPropertyChangedEventArgs e)
    {
        // Before OnInit both ClearPointA and SetPointAPosition return at their
        // componentInitialized check, so only the replay in OnInit places the mark.
        if (!map3d.PontoA.HasValue)
        {
            map3d.ClearPointA();
            return;
        }

        map3d.SetPointAPosition(map3d.PontoA.Value);
    }

    /// <summary>
    /// Same rules as PontoA, for mark B.
    /// </summary>
    private static void PontoBPropertyChanged(Mapa3DComponent map3d, AvaloniaPropertyChangedEventArgs e)
    {
        if (!map3d.PontoB.HasValue)
        {
            map3d.ClearPointB();
            return;
        }

        map3d.SetPointBPosition(map3d.PontoB.Value);
    }

    /// <summary>
    /// Moves both the outer collection subscription and the per-item subscriptions from the old
    /// value to the new one. Items already present in the new collection go through the Add path,
    /// so their flags are placed; a null value hides the flag.
    /// </summary>
    private static void BandeirasPropertyChanged(Mapa3DComponent map3d, AvaloniaPropertyChangedEventArgs e)
    {
        var newItems = (ObservableCollection<ColecaoApontamentoAlarmeResumido>)e.NewValue;
        var oldItems = (ObservableCollection<ColecaoApontamentoAlarmeResumido>)e.OldValue;

        // The pattern match also skips a null old or new value.
        if (oldItems is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= map3d.Bandeiras_CollectionChanged;
        }
        if (newItems is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged += map3d.Bandeiras_CollectionChanged;
        }
        // Items of the old collection lose their alarm and property handlers, so edits to a
        // collection that is no longer bound do not reach the flag through this path.
        if (oldItems is not null)
        {
            foreach (var item in oldItems)
            {
                ((INotifyCollectionChanged)item.Alarmes).CollectionChanged -= map3d.BandeirasAlarmes_CollectionChanged;
                item.PropertyChanged -= map3d.Bandeiras_PropertyChanged;
            }
        }
        if (newItems is not null)
        {
            // An empty new collection places nothing and leaves the flag as it was, whereas null
            // hides it.
            map3d.Bandeiras_CollectionChanged(newItems, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems));
        }
        else
        {
            map3d.ClearFlag();
        }
    }

    private static void PerspectiveModePropertyChanged(Mapa3DComponent map3d, AvaloniaPropertyChangedEventArgs e)
    {
        // Both values are reduced to whether they equal true, so null and false count as the same
        // view: true to null calls ChangeView, null to false does not.
        if ((e.GetOldValue<bool?>() == true) != (e.GetNewValue<bool?>() == true))
            map3d.ChangeView();
    }

    /// <summary>
    /// Moves each item's inner handlers from the old value to the new one. The handlers find their
    /// item's position when they fire; removing before adding keeps an item from getting two.
    /// </summary>
    private static void ColecaoDeInformacaoShapeLinhaMutablePropertyChanged(Mapa3DComponent map3D, AvaloniaPropertyChangedEventArgs e)
    {
        var newItems = (ObservableCollection<InformacaoShapeLinha>)e.NewValue;
        var oldItems = (ObservableCollection<InformacaoShapeLinha>)e.OldValue;

        if (oldItems is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= map3D.ColecaoInformacaoShapeLinhaMutable_CollectionChanged;
        }
        if (newItems is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged += map3D.ColecaoInformacaoShapeLinhaMutable_CollectionChanged;
        }
        if (oldItems is not null)
        {
            for (int i = 0; i < oldItems.Count; i++)
            {
                var linha = oldItems[i];
                ((INotifyCollectionChanged)linha.Linhas).CollectionChanged -= map3D.InformacaoShapeLinhaMutable_CollectionChanged;
                linha.PropertyChanged -= map3D.InformacaoShapeLinhaMutable_PropertyChanged;
            }
        }
        if (newItems is not null)
        {
            for (int i = 0; i < newItems.Count; i++)
            {
                var linha = newItems[i];
                ((INotifyCollectionChanged)linha.Linhas).CollectionChanged -= map3D.InformacaoShapeLinhaMutable_CollectionChanged;
                linha.PropertyChanged -= map3D.InformacaoShapeLinhaMutable_PropertyChanged;
                ((INotifyCollectionChanged)linha.Linhas).CollectionChanged += map3D.InformacaoShapeLinhaMutable_CollectionChanged;
                linha.PropertyChanged += map3D.InformacaoShapeLinhaMutable_PropertyChanged;
            }
        }
        // Both branches clear, and the rebuild appends in collection order, so lines[i] again
        // matches item i as ChangeLine and the inner handlers expect.
        if (map3D.ColecaoDeInformacaoShapeLinhaMutable is null)
        {
            map3D.ClearLines();
            return;
        }

        map3D.ClearLines();
        foreach (var item in map3D.ColecaoDeInformacaoShapeLinhaMutable)
        {
            map3D.AddLine(item);
        }
    }

    private static void ColecaoDeInformacaoShapePoligonoMutablePropertyChanged(Mapa3DComponent map3D, AvaloniaPropertyChangedEventArgs e)
    {
        var newItems = (ObservableCollection<InformacaoShapePoligono>)e.NewValue;
        var oldItems = (ObservableCollection<InformacaoShapePoligono>)e.OldValue;

        if (oldItems is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= map3D.ColecaoInformacaoShapePoligonoMutable_CollectionChanged;
        }
        if (newItems is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged += map3D.ColecaoInformacaoShapePoligonoMutable_CollectionChanged;
        }
        if (oldItems is not null)
        {
            for (int i = 0; i < oldItems.Count; i++)
            {
                var poligono = oldItems[i];
                ((INotifyCollectionChanged)poligono.Poligonos).CollectionChanged -= map3D.InformacaoShapePoligonoMutable_CollectionChanged;
                poligono.PropertyChanged -= map3D.InformacaoShapePoligonoMutable_PropertyChanged;
            }
        }
        if (newItems is not null)
        {
            for (int i = 0; i < newItems.Count; i++)
            {
                var poligono = newItems[i];
                ((INotifyCollectionChanged)poligono.Poligonos).CollectionChanged -= map3D.InformacaoShapePoligonoMutable_CollectionChanged;
                poligono.PropertyChanged -= map3D.InformacaoShapePoligonoMutable_PropertyChanged;
                ((INotifyCollectionChanged)poligono.Poligonos).CollectionChanged += map3D.InformacaoShapePoligonoMutable_CollectionChanged;
                poligono.PropertyChanged += map3D.InformacaoShapePoligonoMutable_PropertyChanged;
            }
        }
        if (map3D.ColecaoDeInformacaoShapePoligonoMutable is null)
        {
            map3D.ClearPolygons();
            return;
        }

        // AddPolygon appends to polygons and colors together, so the rebuild leaves both aligned
        // with the collection.
        map3D.ClearPolygons();
        foreach (var item in map3D.ColecaoDeInformacaoShapePoligonoMutable)
        {
            map3D.AddPolygon(item);
        }
    }

    /// <summary>
    /// As for lines and polygons, both branches clear, so reassigning draws only the new value's
    /// telemetry areas.
    /// </summary>
    private static void ColecaoDeColecaoTelemetriaContinuaResumidaPropertyChanged(Mapa3DComponent map3d, AvaloniaPropertyChangedEventArgs e)
    {
        var newItems = (ObservableCollection<ColecaoTelemetriaContinuaResumida>)e.NewValue;
        var oldItems = (ObservableCollection<ColecaoTelemetriaContinuaResumida>)e.OldValue;

        if (oldItems is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= map3d.ColecaoTelemetriaContinuaResumida_CollectionChanged;
        }
        if (newItems is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged += map3d.ColecaoTelemetriaContinuaResumida_CollectionChanged;
        }
        if (oldItems is not null)
        {
            foreach (var item in oldItems)
            {
                ((INotifyCollectionChanged)item.Telemetrias).CollectionChanged -= map3d.TelemetriaContinuaResumida_CollectionChanged;
                item.PropertyChanged -= map3d.TelemetriaContinuaResumida_PropertyChanged;
            }
        }
        if (newItems is not null)
        {
            foreach (var item in newItems)
            {
                ((INotifyCollectionChanged)item.Telemetrias).CollectionChanged += map3d.TelemetriaContinuaResumida_CollectionChanged;
                item.PropertyChanged += map3d.TelemetriaContinuaResumida_PropertyChanged;
            }
        }
        if (map3d.ColecaoDeColecaoTelemetriaContinuaResumida is null)
        {
            map3d.ClearPolygonsImutables();
            return;
        }

        map3d.ClearPolygonsImutables();
        foreach (var item in map3d.ColecaoDeColecaoTelemetriaContinuaResumida)
        {
            map3d.AddPolygonImutable(item);
        }
    }
    #endregion

    #region Properties
    public DispositivoTrabalhando SelectedVehicle
    {
        get => GetValue(SelectedVehicleProperty);
        set => SetValue(SelectedVehicleProperty, value);
    }

    public Position2D? PontoA
    {
        get => GetValue(PontoAProperty);
        set => SetValue(PontoAProperty, value);
    }

    public Position2D? PontoB
    {
        get => GetValue(PontoBProperty);
        set => SetValue(PontoBProperty, value);
    }

    public ObservableCollection<ColecaoApontamentoAlarmeResumido> Bandeiras
    {
        get => GetValue(BandeirasProperty);
        set => SetValue(BandeirasProperty, value);
    }

    public bool? PerspectiveMode
    {
        get => GetValue(PerspectiveModeProperty);
        set => SetValue(PerspectiveModeProperty, value);
    }

    public ObservableCollection<InformacaoShapeLinha> ColecaoDeInformacaoShapeLinhaMutable
    {
        get => GetValue(ColecaoDeInformacaoShapeLinhaMutableProperty);
        set => SetValue(ColecaoDeInformacaoShapeLinhaMutableProperty, value);
    }

    public ObservableCollection<InformacaoShapePoligono> ColecaoDeInformacaoShapePoligonoMutable
    {
        get => GetValue(ColecaoDeInformacaoShapePoligonoMutableProperty);
        set => SetValue(ColecaoDeInformacaoShapePoligonoMutableProperty, value);
    }

    public ObservableCollection<ColecaoTelemetriaContinuaResumida> ColecaoDeColecaoTelemetriaContinuaResumida
    {
        get => GetValue(ColecaoDeColecaoTelemetriaContinuaResumidaProperty);
        set => SetValue(ColecaoDeColecaoTelemetriaContinuaResumidaProperty, value);
    }

    public ReadOnlyObservableCollection<ControladorSecao> Secoes
    {
        get => GetValue(SecoesProperty);
        set => SetValue(SecoesProperty, value);
    }

    #endregion

    // ========== Evento ==========

    #region Evento

    public event EventHandler Map3DInitialized;

    #endregion

    // ========== Variáveis Privadas ==========

    #region Variáveis privadas para a Engine
    
    private Entity arrow;
    /// <summary>
    /// arrow, genericTractor and sprayer are the three cursor models that move together;
    /// ChangeCursor decides which one is visible.
    /// </summary>
    private Entity genericTractor;
    private Entity sprayer;
    /// <summary>
    /// Which model the next ChangeCursor call shows: 0 the tractor, 1 the sprayer, 2 the arrow.
    /// </summary>
    private int currentCursor = 0;
    private Entity markA;
    private Entity markB;
    private Entity flag;
    private Scene scene;
    private Entity camera;
    private Shader gridShader;
    private Shader particleShader;
    private Shader particleRenderShader;
    /// <summary>
    /// Set at the end of scene setup in OnInit; until then the methods that touch entities return
    /// without effect.
    /// </summary>
    private bool componentInitialized = false;
    private Emitter emitter;
    private Texture particleTexture;

    /// <summary>
    /// Stays null until the first position of any kind is converted; that position becomes the
    /// origin of every later projection.
    /// </summary>
    private UtmZoneRelative currentReferencePosition;

    #endregion

    #region Variáveis privadas

    /// <summary>
    /// One inner list per item of ColecaoDeInformacaoShapeLinhaMutable, in the same order, each
    /// holding the drawn form of that item's polylines in their order.
    /// </summary>
    private List<List<Polyline3D>> lines = [];
    /// <summary>
    /// Same layout as lines, for the polygon collection.
    /// </summary>
    private List<List<Polygon3D>> polygons = [];
    /// <summary>
    /// The legend of each polygon item, kept at the same index as its entry in polygons.
    /// </summary>
    private List<LegendWithPaint> colors = [];
    /// <summary>
    /// Telemetry areas from all bound collections, in the order they were appended.
    /// </summary>
    private List<Polygon3D> polygonsImutables = [];

    /// <summary>
    /// History of recent vehicle positions in unscaled scene-plane coordinates; SetVehiclePosition
    /// reads four of them to estimate the turn.
    /// </summary>
    private CircularArray circularArray = new CircularArray();
    /// <summary>
    /// Every projected metre is multiplied by this before entering the scene, and so is the speed
    /// passed to the models: a point 100 m from the origin sits 30 units away.
    /// </summary>
    private float dataScale = 0.3f;
    /// <summary>
    /// Speed, in the unit of the vehicle's Velocidade, above which the heading is applied.
    /// </summary>
    private float velocidadeMinima = 1f;

    #endregion

    // ========== Construtor ==========

    #region Construtor

    static Mapa3DComponent()
    {
        // Registered once per type in the static constructor, so every instance has these handlers
        // before any of its properties can change.
        SelectedVehicleProperty.Changed.AddClassHandler<Mapa3DComponent>(SelectedVehiclePropertyChanged);
        PontoAProperty.Changed.AddClassHandler<Mapa3DComponent>(PontoAPropertyChanged);
        PontoBProperty.Changed.AddClassHandler<Mapa3DComponent>(PontoBPropertyChanged);
        BandeirasProperty.Changed.AddClassHandler<Mapa3DComponent>(BandeirasPropertyChanged);
        PerspectiveModeProperty.Changed.AddClassHandler<Mapa3DComponent>(PerspectiveModePropertyChanged);
        ColecaoDeInformacaoShapeLinhaMutableProperty.Changed.AddClassHandler<Mapa3DComponent>(ColecaoDeInformacaoShapeLinhaMutablePropertyChanged);
        ColecaoDeInformacaoShapePoligonoMutableProperty.Changed.AddClassHandler<Mapa3DComponent>(ColecaoDeInformacaoShapePoligonoMutablePropertyChanged);
        ColecaoDeColecaoTelemetriaContinuaResumidaProperty.Changed.AddClassHandler<Mapa3DComponent>(ColecaoDeColecaoTelemetriaContinuaResumidaPropertyChanged);
    }

    public Mapa3DComponent()
    {
        // Registers this assembly with ResourceLoader before OnInit loads the shaders, models and
        // texture by their Assets paths.
        ResourceLoader.Init(typeof(Mapa3DComponent).Assembly);

        // An empty handler, so raising Map3DInitialized at the end of OnInit needs no null check.
        Map3DInitialized += delegate { };
    }

    #endregion

    // ========== Método Herdados ==========

    #region Métodos Herdados

    protected override void OnInit()
    {
        gridShader = new Shader(ResourceLoader.LoadText("Assets/Grid.vs"), ResourceLoader.LoadText("Assets/Grid.fs"));
        particleRenderShader = new Shader(ResourceLoader.LoadText("Assets/ParticleRender.vs"), ResourceLoader.LoadText("Assets/ParticleRender.fs"));
        particleShader = new Shader(ResourceLoader.LoadText("Assets/Particle.vs"), ResourceLoader.LoadText("Assets/Particle.fs"), ["outType", "outPosition", "outVelocity", "outLifetime", "outSize", "outLife", "outColor", "outAngularVelocity", "outRotation"]);
        particleTexture = new Texture(ResourceLoader.LoadImage("Assets/smoke.png"), TextureSampling.Smooth());

        scene = new Scene();
        scene.Bind();

        camera = scene.CreateEntity("Camera");
        // The aspect ratio uses the bounds converted to whole pixels: 800 × 600 at a pixel density
        // of 1.5 gives 1200 / 900 ≈ 1.33. The far plane here is 1000; OnResize replaces the camera
        // with one reaching 1,000,000.
        camera.Add<Camera>(new PerspectiveCamera(MathF.PI / 4, (float)(Math.Round(Bounds.Width * ScreenMetrics.PixelDensity) / Math.Round(Bounds.Height * ScreenMetrics.PixelDensity)), 0.1f, 1000f));
        camera.Add(new ScriptComponet());
        ref var cameraScript = ref camera.Get<ScriptComponet>();
        // The behaviour receives its entity before OnCreate, the same order used for the tractor
        // and the sprayer below.
        cameraScript.behaviour = new CameraController();
        cameraScript.behaviour.SetEntity(camera);
        cameraScript.behaviour.OnCreate();
        scene.MainCamera = camera;

        var arrowprefabs = ResourceLoader.LoadModel("Assets/Arrow.gltf");
        arrow = scene.Append(arrowprefabs);
        scene.MakeParent(arrow, camera);

        var genericTractorPrefabs = ResourceLoader.LoadModel("Assets/Tractor.gltf");
        genericTractor = scene.Append(genericTractorPrefabs);
        genericTractor.Add(new ScriptComponet());
        ref var tractorScript = ref genericTractor.Get<ScriptComponet>();
        tractorScript.behaviour = new TractorController();
        tractorScript.behaviour.SetEntity(genericTractor);
        tractorScript.behaviour.OnCreate();

        var sprayerPrefabs = ResourceLoader.LoadModel("Assets/Spider3000.gltf");
        sprayer = scene.Append(sprayerPrefabs);
        sprayer.Add(new ScriptComponet());
        ref var sprayerScript = ref sprayer.Get<ScriptComponet>();
        // The sprayer also uses TractorController, so SetVelocity and SetAngleAxis drive both
        // models alike.
        sprayerScript.behaviour = new TractorController();
        sprayerScript.behaviour.SetEntity(sprayer);
        sprayerScript.behaviour.OnCreate();

        // Every entity under the sprayer whose name starts with Point gets its own emitter with
        // the shared smoke texture, created stopped and hidden.
        var bico = scene.FindEntitiesStartsWith(sprayer, "Point");
        for (int i = 0; i < bico.Count; i++)
        {
            bico[i].Add(new EmitterComponent());
            bico[i].Get<EmitterComponent>().Emitter = new Emitter(50);
            bico[i].Get<EmitterComponent>().Texture = particleTexture;

            bico[i].Get<EmitterComponent>().Color = new Vector4(1);

            bico[i].Get<EmitterComponent>().MinPosition = new Vector3(0);
            bico[i].Get<EmitterComponent>().PositionRange = new Vector3(0);

            bico[i].Get<EmitterComponent>().MinLife = 2;
            bico[i].Get<EmitterComponent>().LifeRange = 1;

            bico[i].Get<EmitterComponent>().MinVelocity = new Vector3(-0.2f, 1.0f, -0.2f);
            bico[i].Get<EmitterComponent>().VelocityRange = new Vector3(0.8f, 0.2f, 0.4f);

            bico[i].Get<EmitterComponent>().MinSize = 0.1f;
            bico[i].Get<EmitterComponent>().SizeRange = 0.03f;
            bico[i].Get<EmitterComponent>().Running = false;
            bico[i].Get<EmitterComponent>().Visible = false;

            // direcionando bico do Spider para o solo
            bico[i].Get<TransformComponent>().localTransform.Rotation = Quaternion.CreateFromYawPitchRoll(0, MathF.PI, 0);

        }

        // The arrow is not hidden, which matches currentCursor starting at 0: the first
        // ChangeCursor call then shows the tractor.
        scene.SetVisible(genericTractor, false);
        scene.SetVisible(sprayer, false);

        var markprefabs = ResourceLoader.LoadModel("Assets/Mark.gltf");
        // Appending the same prefab twice gives two separate mark entities.
        markA = scene.Append(markprefabs);
        markB = scene.Append(markprefabs);

        var flagprefabs = ResourceLoader.LoadModel("Assets/Flag.gltf");
        flag = scene.Append(flagprefabs);

        scene.SetVisible(markA, false);
        scene.SetVisible(markB, false);
        scene.SetVisible(flag, false);

        // Set before the replay below, since the setters it calls return early while this is
        // false.
        componentInitialized = true;
        emitter = new Emitter(50);

        // Values bound before OnInit take effect now.
        if (PontoA.HasValue)
            SetPointAPosition(PontoA.Value);
        if (PontoB.HasValue)
            SetPointBPosition(PontoB.Value);
        // Lines, polygons and telemetry areas need no replay, as their handlers fill the lists
        // without checking componentInitialized.
        if (Bandeiras is not null)
            Bandeiras_CollectionChanged(Bandeiras, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, Bandeiras));
        // PerspectiveMode defaults to true; null or false here calls ChangeView once.
        if (PerspectiveMode != true)
            ChangeView();

        // Raised last, once the scene and the bound values are in place.
        Map3DInitialized(this, System.EventArgs.Empty);
    }

    protected override void OnRender()
    {
        // Clears to a dark grey, 22 on each colour channel, fully opaque.
        RendererCommand.ClearBuffers(22, 22, 22, 255);

        // With depth testing off, the grid and 2D shapes draw in submission order: polygons, then
        // telemetry areas, then lines on top. It is switched back on before the engine systems
        // run.
        GPUContext.GL.Disable(Silk.NET.OpenGLES.GLEnum.DepthTest);
        
        gridShader.Bind();
        // The grid shader receives the camera's projection-view matrix and world position each
        // frame before its two triangles are dispatched.
        gridShader.SetMatrix4f("projectionView", camera.Get<Camera>().GetProjectionViewMatrix(camera.Get<TransformComponent>().worldTransform));
        gridShader.SetVector4f("cameraPos", new Vector4(camera.Get<TransformComponent>().worldTransform.Position, 1f));
        RendererCommand.DispatchTriangles(2);
        gridShader.Unbind();

        Renderer2D.Begin(camera.Get<Camera>(), camera.Get<TransformComponent>().worldTransform);
        
        for (int i = 0; i < polygons.Count; i++)
        {
            for (int j = 0; j < polygons[i].Count; j++)
            {
                // Null or empty vertex arrays are skipped.
                if(polygons[i][j].Vertices is not null && polygons[i][j].Vertices.Length != 0)
                    Renderer2D.DrawTriangles(polygons[i][j].Vertices);
            }
        }

        for (int i = 0; i < polygonsImutables.Count; i++)
        {
            // Telemetry areas are drawn without that check.
            Renderer2D.DrawTriangles(polygonsImutables[i].Vertices);
        }

        for (int i = 0; i < lines.Count; i++)
        {
            for (int j = 0; j < lines[i].Count; j++)
            {
                if(lines[i][j].Vertices is not null && lines[i][j].Vertices.Length != 0)
                    Renderer2D.DrawTriangles(lines[i][j].Vertices);
            }
        }

        Renderer2D.Draw();
        Renderer2D.End();
        GPUContext.GL.Enable(Silk.NET.OpenGLES.GLEnum.DepthTest);
        // The engine systems run last, with depth testing restored, after the grid and the 2D
        // shapes.
        ScriptSystem.Update();
        RenderSystem.Update();
    }



    protected override void OnResize(float width, float height)
    {
        // A fresh perspective camera replaces the old one, with the new aspect ratio in whole
        // pixels and a far plane of 1,000,000.
        Camera cam = new PerspectiveCamera(MathF.PI / 4, MathF.Round(width * ScreenMetrics.PixelDensity) / MathF.Round(height * ScreenMetrics.PixelDensity), 0.1f, 1000000f);
        camera.Set(cam);
    }

    #endregion

    // ========== Métodos de Controle Veículo ==========

    #region Métodos controle Veículo

    public void SetVehiclePosition(Position2D position)
    {
        // Before OnInit the models do not exist, so the position is dropped and not stored in the
        // history.
        if (!componentInitialized)
            return;

        // The first position converted, whether of the vehicle, a mark, the flag or a shape
        // vertex, fixes the projection origin.
        UpdateReferencePositionIfNull(position);

        if (currentReferencePosition == null)
            return;

        // The position is projected to metres relative to that origin and reduced to single
        // precision.
        var singlePoint = Point2DConversion.ToSinglePrecision(currentReferencePosition.ConvertGeoToUtm(position).ToMetrePoint());

        // Point Y becomes negative scene X and point X negative scene Z, then the result is
        // scaled: (10, 20) m gives (-20, 0, -10) × 0.3 = (-6, 0, -3). All three models share the
        // position.
        arrow.Get<TransformComponent>().localTransform.Position = new Vector3(-singlePoint.Y, 0f, -singlePoint.X) * dataScale;
        genericTractor.Get<TransformComponent>().localTransform.Position = new Vector3(-singlePoint.Y, 0f, -singlePoint.X) * dataScale;
        sprayer.Get<TransformComponent>().localTransform.Position = new Vector3(-singlePoint.Y, 0f, -singlePoint.X) * dataScale;

        // The history keeps the same swapped, negated coordinates, without dataScale.
        circularArray.Add(new System.Numerics.Vector2(-singlePoint.Y, -singlePoint.X));

        if (circularArray.Enable())
        {
            var positions = circularArray.Get();
            // The turn compares the segment between the first two stored positions with the one
            // between the last two.
            var vector1 = positions[1] - positions[0];
            var vector2 = positions[3] - positions[2];

            // Acos yields an angle in 0..π with no sign; the sign of the 2D cross product of the
            // two segments gives the direction of the turn.
            var angle = AngleBetweenVectors(vector1, vector2);
            if (vector1.X * vector2.Y - vector1.Y * vector2.X < 0)
                angle = -angle;

            // NaN comes from a zero-length segment, when two compared positions coincide, and the
            // models' angle is then left as it was. For (1, 0) then (0, 1): the dot product is 0,
            // acos gives π/2, the cross product is 1, so +π/2.
            if (!float.IsNaN(angle))
                SetAngleAxis(angle);
        }
    }

    public void SetVehicleHeading(ArcDegree heading)
    {
        if (!componentInitialized)
            return;

        // The heading is turned to radians, reduced by π/2 and negated as yaw: 90° gives 0, 0°
        // gives π/2, 180° gives -π/2.
        arrow.Get<TransformComponent>().localTransform.Rotation = Quaternion.CreateFromYawPitchRoll(-((float)Conversion.ToRadian(heading).Value - (MathF.PI / 2)), 0, 0);
        genericTractor.Get<TransformComponent>().localTransform.Rotation = Quaternion.CreateFromYawPitchRoll(-((float)Conversion.ToRadian(heading).Value - (MathF.PI / 2)), 0, 0);
        sprayer.Get<TransformComponent>().localTransform.Rotation = Quaternion.CreateFromYawPitchRoll(-((float)Conversion.ToRadian(heading).Value - (MathF.PI / 2)), 0, 0);
    }

    #endregion

    // ========== Métodos de Controle de Pontos selecionados ==========

    #region Métodos controle de pontos

    public void SetPointAPosition(Position2D position)
    {
        if (!componentInitialized)
            return;

        UpdateReferencePositionIfNull(position);

        if (currentReferencePosition == null)
            return;

        var singlePoint = Point2DConversion.ToSinglePrecision(currentReferencePosition.ConvertGeoToUtm(position).ToMetrePoint());

        ref var transformComponent = ref markA.Get<TransformComponent>();
        transformComponent.localTransform.Position = new Vector3(-singlePoint.Y, 0f, -singlePoint.X) * dataScale;
        // The mark takes the arrow's rotation at the moment it is placed and keeps it when the
        // arrow turns later.
        transformComponent.localTransform.Rotation = arrow.Get<TransformComponent>().localTransform.Rotation;

        scene.SetVisible(markA, true);
    }

    public void SetPointBPosition(Position2D position)
    {
        if (!componentInitialized)
            return;

        UpdateReferencePositionIfNull(position);

        if (currentReferencePosition == null)
            return;

        var singlePoint = Point2DConversion.ToSinglePrecision(currentReferencePosition.ConvertGeoToUtm(position).ToMetrePoint());

        ref var transformComponent = ref markB.Get<TransformComponent>();
        transformComponent.localTransform.Position = new Vector3(-singlePoint.Y, 0f, -singlePoint.X) * dataScale;
        transformComponent.localTransform.Rotation = arrow.Get<TransformComponent>().localTransform.Rotation;

        scene.SetVisible(markB, true);
    }

    public void SetFlagPosition(Position2D position)
    {
        if (!componentInitialized)
            return;

        UpdateReferencePositionIfNull(position);

        if (currentReferencePosition == null)
            return;

        var singlePoint = Point2DConversion.ToSinglePrecision(currentReferencePosition.ConvertGeoToUtm(position).ToMetrePoint());

        ref var transformComponent = ref flag.Get<TransformComponent>();
        transformComponent.localTransform.Position = new Vector3(-singlePoint.Y, 0f, -singlePoint.X) * dataScale;
        transformComponent.localTransform.Rotation = arrow.Get<TransformComponent>().localTransform.Rotation;

        scene.SetVisible(flag, true);
    }

    public void ClearPointA()
    {
        if (!componentInitialized)
            return;

        // Clearing only hides the mark; its last position stays until a new point is set.
        scene.SetVisible(markA, false);
    }

    public void ClearPointB()
    {
        if (!componentInitialized)
            return;

        scene.SetVisible(markB, false);
    }

    public void ClearFlag()
    {
        if (!componentInitialized)
            return;

        scene.SetVisible(flag, false);
    }

    #endregion

    // ========== Métodos Controle de Linhas ==========

    #region Métodos controle de linhas

    public void AddLine(InformacaoShapeLinha informacaoShapeLinha)
    {
        // Builds the item's drawn polylines and appends them as one new entry at the end of lines.
        if (informacaoShapeLinha is null)
            return;

        var items = informacaoShapeLinha.Linhas.Select(x => x.Linha);
        var sensors = informacaoShapeLinha.Linhas.Select(x => new Sensors(new float[] { x.Coluna1, x.Coluna2, x.Coluna3, x.Coluna4, x.Coluna5 }));

        // Coluna picks which of the five values decides each polyline's paint: Coluna3 maps to 2
        // and so reads x.Coluna3; Coluna1 and any value not listed map to 0.
        var index = informacaoShapeLinha.Coluna switch
        {
            ColunaSelecionada.Coluna2 => 1,
            ColunaSelecionada.Coluna3 => 2,
            ColunaSelecionada.Coluna4 => 3,
            ColunaSelecionada.Coluna5 => 4,
            _ => 0
        };

        var geoPolyline = items.ToArray();
        var geometries = new List<Polyline3D>();
        var sensorsCollection = sensors.ToArray();
        for (int i = 0; i < geoPolyline.Length; i++)
        {
            // The legend turns that value into a paint whose colour and size become the polyline's
            // colour and thickness.
            var paint = informacaoShapeLinha.Legenda.GetPaint(sensorsCollection[i].SensorsValue[index]);

            geometries.Add(GeoPolyLineToPolyline3D(geoPolyline[i], paint));
        }

        // Always appends; an item added to the collection gets its entry at its index instead.
        lines.Add(geometries);
    }

    /// <summary>
    /// Paints exactly as AddLine does but writes into an existing slot, so lines must already have
    /// an entry at index.
    /// </summary>
    public void SetLine(InformacaoShapeLinha informacaoShapeLinha, int index)
    {
        if (informacaoShapeLinha is null)
            return;

        var items = informacaoShapeLinha.Linhas.Select(x => x.Linha);
        var sensors = informacaoShapeLinha.Linhas.Select(x => new Sensors(new float[] { x.Coluna1, x.Coluna2, x.Coluna3, x.Coluna4, x.Coluna5 }));

        var indexCut = informacaoShapeLinha.Coluna switch
        {
            ColunaSelecionada.Coluna2 => 1,
            ColunaSelecionada.Coluna3 => 2,
            ColunaSelecionada.Coluna4 => 3,
            ColunaSelecionada.Coluna5 => 4,
            _ => 0
        };

        var geoPolyline = items.ToArray();
        var sensorsCollection = sensors.ToArray();
        var geometries = new List<Polyline3D>();
        for (int i = 0; i < geoPolyline.Length; i++)
        {
            var paint = informacaoShapeLinha.Legenda.GetPaint(sensorsCollection[i].SensorsValue[indexCut]);

            geometries.Add(GeoPolyLineToPolyline3D(geoPolyline[i], paint));
        }

        lines[index] = geometries;
    }

    /// <summary>
    /// Appends the polylines to lines[index], each painted as SetLine paints it: with the legend of
    /// the item at index, for the polyline's own value in the item's column.
    /// </summary>
    public void ChangeLine(Collection<ShapeLinha> polylines, int index)
    {
        // Needs both the item at index in the bound collection and the entry lines[index]; the
        // caller takes both from the same index.
        var informacaoShapeLinha = ColecaoDeInformacaoShapeLinhaMutable[index];
        var indexCut = informacaoShapeLinha.Coluna switch
        {
            ColunaSelecionada.Coluna2 => 1,
            ColunaSelecionada.Coluna3 => 2,
            ColunaSelecionada.Coluna4 => 3,
            ColunaSelecionada.Coluna5 => 4,
            _ => 0
        };

        var geoPolyline = polylines.ToArray();
        // The entry list is extended in place; the assignment below stores that same list.
        var geometries = lines[index];
        for (int i = 0; i < geoPolyline.Length; i++)
        {
            var paint = informacaoShapeLinha.Legenda.GetPaint(new Sensors(new float[] { geoPolyline[i].Coluna1, geoPolyline[i].Coluna2, geoPolyline[i].Coluna3, geoPolyline[i].Coluna4, geoPolyline[i].Coluna5 }).SensorsValue[indexCut]);

            geometries.Add(GeoPolyLineToPolyline3D(geoPolyline[i].Linha, paint));
        }

        lines[index] = geometries;
    }

    public void ChangeLine(int index, GeoPolyLine2D polyline, int lineIdex)
    {
        // Rebuilds a paint from the polyline now in that slot: its 0..1 colour channels return to
        // 0..255 by multiplying by 255.999 and truncating, so 200/255 gives 200.78, which becomes
        // 200, and 1.0 gives 255 rather than 256.
        var paint = new Paint(lines[index][lineIdex].Thickness, new Color((int)(255.999 * lines[index][lineIdex].Color.X),
                                                                     (int)(255.999 * lines[index][lineIdex].Color.Y),
                                                                     (int)(255.999 * lines[index][lineIdex].Color.Z),
                                                                     (int)(255.999 * lines[index][lineIdex].Color.W)));

        // The new geometry takes that colour and thickness; the legend is not consulted.
        lines[index][lineIdex] = GeoPolyLineToPolyline3D(polyline, paint);
    }

    public void RemoveLine(int index)
    {
        // Shifts every later entry down by one, as the collection's removal shifts its items.
        lines.RemoveAt(index);
    }

    public void ClearLines()
    {
        lines.Clear();
    }

    #endregion

    // ========== Métodos Controle de Polígonos ==========

    #region Métodos controle de poligonos

    public void AddPolygon(InformacaoShapePoligono informacaoShapePoligono)
    {
        // Paints each polygon by its value in the item's column, as AddLine does for polylines,
        // and appends both the entry and the item's legend, so polygons and colors grow together.
        if (informacaoShapePoligono is null)
            return;

        var items = informacaoShapePoligono.Poligonos.Select(x => x.Poligono);
        var sensors = informacaoShapePoligono.Poligonos.Select(x => new Sensors(new float[] { x.Coluna1, x.Coluna2, x.Coluna3, x.Coluna4, x.Coluna5 }));

        var index = informacaoShapePoligono.Coluna switch
        {
            ColunaSelecionada.Coluna2 => 1,
            ColunaSelecionada.Coluna3 => 2,
            ColunaSelecionada.Coluna4 => 3,
            ColunaSelecionada.Coluna5 => 4,
            _ => 0
        };

        var geoPolygon = items.ToArray();
        var geometries = new List<Polygon3D>();
        var sensorsCollection = sensors.ToArray();
        for (int i = 0; i < geoPolygon.Length; i++)
        {
            var paint = informacaoShapePoligono.Legenda.GetPaint(sensorsCollection[i].SensorsValue[index]);
            geometries.Add(GeoPolygonToPolygon3D(geoPolygon[i], paint));
        }

        polygons.Add(geometries);
        colors.Add(informacaoShapePoligono.Legenda);
    }

    public void SetPolygon(InformacaoShapePoligono informacaoShapePoligono, int index)
    {
        if (informacaoShapePoligono is null)
            return;

        var items = informacaoShapePoligono.Poligonos.Select(x => x.Poligono);
        var sensors = informacaoShapePoligono.Poligonos.Select(x => new Sensors(new float[] { x.Coluna1, x.Coluna2, x.Coluna3, x.Coluna4, x.Coluna5 }));
        var indexCut = informacaoShapePoligono.Coluna switch
        {
            ColunaSelecionada.Coluna2 => 1,
            ColunaSelecionada.Coluna3 => 2,
            ColunaSelecionada.Coluna4 => 3,
            ColunaSelecionada.Coluna5 => 4,
            _ => 0
        };

        var geoPolygon = items.ToArray();
        var sensorsCollection = sensors.ToArray();
        var geometries = new List<Polygon3D>();
        for (int i = 0; i < geoPolygon.Length; i++)
        {
            var paint = informacaoShapePoligono.Legenda.GetPaint(sensorsCollection[i].SensorsValue[indexCut]);
            geometries.Add(GeoPolygonToPolygon3D(geoPolygon[i], paint));
        }

        // Overwrites both slots; when the item is new, the caller inserts placeholders first.
        polygons[index] = geometries;
        colors[index] = informacaoShapePoligono.Legenda;
    }

    /// <summary>
    /// The parameter shadows the field, so the field is reached through this.polygons. The
    /// polygons are appended to this.polygons[index], each painted with the stored legend's colour
    /// for its own value in the column of the item at index, as SetPolygon paints them.
    /// </summary>
    public void ChangePolygon(Collection<ShapePoligono> polygons, int index)
    {
        var indexCut = ColecaoDeInformacaoShapePoligonoMutable[index].Coluna switch
        {
            ColunaSelecionada.Coluna2 => 1,
            ColunaSelecionada.Coluna3 => 2,
            ColunaSelecionada.Coluna4 => 3,
            ColunaSelecionada.Coluna5 => 4,
            _ => 0
        };

        var geoPolygon = polygons.ToArray();
        var geometries = this.polygons[index];
        for (int i = 0; i < geoPolygon.Length; i++)
        {
            // The legend comes from colors[index], the one stored when the slot was last set, not
            // from the item's current Legenda.
            var paint = colors[index].GetPaint(new Sensors(new float[] { geoPolygon[i].Coluna1, geoPolygon[i].Coluna2, geoPolygon[i].Coluna3, geoPolygon[i].Coluna4, geoPolygon[i].Coluna5 }).SensorsValue[indexCut]);
            geometries.Add(GeoPolygonToPolygon3D(geoPolygon[i].Poligono, paint));
        }

        this.polygons[index] = geometries;
    }

    public void ChangePolygon(int index, GeoPolygon2D polygon, int lineIdex)
    {
        // Zero thickness is passed, and GeoPolygonToPolygon3D sets alpha to 0.5 again, so only the
        // red, green and blue of the old polygon carry over.
        var paint = new Paint(0f, new Color((int)(255.999 * polygons[index][lineIdex].Color.X),
                                          (int)(255.999 * polygons[index][lineIdex].Color.Y),
                                          (int)(255.999 * polygons[index][lineIdex].Color.Z),
                                          (int)(255.999 * polygons[index][lineIdex].Color.W)));

        polygons[index][lineIdex] = GeoPolygonToPolygon3D(polygon, paint);
    }

    public void RemovePolygon(int index)
    {
        // Both lists lose the slot together, so later legends stay paired with their polygons.
        polygons.RemoveAt(index);
        colors.RemoveAt(index);
    }

    public void ClearPolygons()
    {
        polygons.Clear();
        colors.Clear();
    }

    #endregion

    // ========== Métodos Controle de Polígonos Imutáveis

    #region Métodos controle de poligonos imutáveis

    public void AddPolygonImutable(ColecaoTelemetriaContinuaResumida colecaoTelemetriaContinuaResumida)
    {
        // Each telemetry of the collection adds one white area built from its geometry's polyline,
        // appended to the end of the flat list.
        if (colecaoTelemetriaContinuaResumida is null)
            return;

        for (int i = 0; i < colecaoTelemetriaContinuaResumida.Telemetrias.Count; i++)
        {
            var items = colecaoTelemetriaContinuaResumida.Telemetrias[i];
            var sensors = new Sensors(items.MediaSensoresSecao.Select(y => y.Valor));

            var paint = new Paint(0, new Color(255, 255, 255, 255));

            var geometria = items.Geometria;
            // The polyline is passed by ref to build the polygon outline.
            polygonsImutables.Add(GeoPolygonToPolygon3D(new GeoPolygon2D(ref geometria.GeoPolyLine2D), paint));
        }
    }

    public void AddPolygonImutable(TelemetriaContinuaResumidaGeometria telemetriaContinuaResumidaGeometria)
    {
        if (telemetriaContinuaResumidaGeometria is null)
            return;

        var paint = new Paint(0, new Color(255, 255, 255, 255));

        var geometria = telemetriaContinuaResumidaGeometria.Geometria;
        polygonsImutables.Add(GeoPolygonToPolygon3D(new GeoPolygon2D(ref geometria.GeoPolyLine2D), paint));
    }

    public void ClearPolygonsImutables()
    {
        polygonsImutables.Clear();
    }

    #endregion

    // ========== Métodos Controle de Visibilidade ==========

    #region Métodos controle de visibilidade

    public void SetFlagVisible(bool visible)
    {
        if (!componentInitialized)
            return;

        // Visibility is set directly; SetFlagPosition shows the flag again whenever it runs.
        scene.SetVisible(flag, visible);
    }

    #endregion

    // ========== Métodos Controle de Câmera ==========

    #region Métodos controle de camera

    public void ZoomIn()
    {
        // The camera's behaviour is the CameraController attached in OnInit.
        if (!componentInitialized)
            return;

        (camera.Get<ScriptComponet>().behaviour as CameraController).ZoomIn();
    }

    public void ZoomOut()
    {
        if (!componentInitialized)
            return;

        (camera.Get<ScriptComponet>().behaviour as CameraController).ZoomOut();
    }

    /// <summary>
    /// Toggles between the two camera views; PerspectiveModePropertyChanged and OnInit call it only
    /// when the view must change.
    /// </summary>
    public void ChangeView()
    {
        if (!componentInitialized)
            return;

        (camera.Get<ScriptComponet>().behaviour as CameraController).ChangeView();
    }

    #endregion

    // ========== Métodos Controle do Trator ==========

    #region Métodos controle trator

    public void SetVelocity(float velocity)
    {
        // The speed is scaled by dataScale to match the scaled scene distances.
        if (!componentInitialized)
            return;

        (genericTractor.Get<ScriptComponet>().behaviour as TractorController).SetVelocity(velocity * dataScale);
        (sprayer.Get<ScriptComponet>().behaviour as TractorController).SetVelocity(velocity * dataScale);
    }

    public void SetAngleAxis(float angle)
    {
        if (!componentInitialized)
            return;

        (genericTractor.Get<ScriptComponet>().behaviour as TractorController).SetAngleAxis(angle);
        (sprayer.Get<ScriptComponet>().behaviour as TractorController).SetAngleAxis(angle);
    }

    /// <summary>
    /// Each call shows the next model in the order tractor, sprayer, arrow and hides the other two;
    /// only one check matches, as currentCursor is advanced after them.
    /// </summary>
    public void ChangeCursor()
    {
        if (!componentInitialized)
            return;

        if (currentCursor == 0)
        {
            scene.SetVisible(arrow, false);
            scene.SetVisible(genericTractor, true);
            scene.SetVisible(sprayer, false);
        }

        if (currentCursor == 1)
        {
            scene.SetVisible(arrow, false);
            scene.SetVisible(genericTractor, false);
            scene.SetVisible(sprayer, true);
        }

        if (currentCursor == 2)
        {
            scene.SetVisible(arrow, true);
            scene.SetVisible(genericTractor, false);
            scene.SetVisible(sprayer, false);
        }

        // Wraps from 2 back to 0, so three calls bring back the model shown first.
        currentCursor = (currentCursor + 1) % 3;
    }

    #endregion

    // ========== Métodos Auxiliares ==========

    #region Métodos auxiliares 
    private Polyline3D GeoPolyLineToPolyline3D(GeoPolyLine2D geoPolyLine, Paint paint)
    {
        // One scene-plane point per vertex, in the same swapped and negated layout as the vehicle
        // position, then scaled.
        var geometry = new System.Numerics.Vector2[geoPolyLine.Length];

        for (int i = 0; i < geoPolyLine.Length; i++)
        {
            UpdateReferencePositionIfNull(geoPolyLine[i]);

            if (currentReferencePosition == null)
                return new Polyline3D();

            var utm = currentReferencePosition.ConvertGeoToUtm(geoPolyLine[i]);
            var point = Point2DConversion.ToSinglePrecision(utm.ToMetrePoint());

            geometry[i] = new System.Numerics.Vector2(-point.Y, -point.X) * dataScale;
        }

        // Paint channels in 0..255 are divided by 255 for the renderer, so 255 becomes 1.0.
        var color = new System.Numerics.Vector4(paint.Color.Red / 255.0f, paint.Color.Green / 255.0f, paint.Color.Blue / 255.0f, paint.Color.Alpha / 255.0f);

        var size = paint.Size;

        return new Polyline3D(geometry, color, size);
    }
    
    private Polygon3D GeoPolygonToPolygon3D(GeoPolygon2D geoPolygon, Paint paint)
    {
        // Coordinates are interleaved as x, y pairs of doubles: a three-vertex polygon gives six
        // values.
        var geometry = new double[geoPolygon.Length * 2];

        for (int j = 0; j < geoPolygon.Length; j++)
        {
            UpdateReferencePositionIfNull(geoPolygon[j]);

            if (currentReferencePosition == null)
                return new Polygon3D();

            var point = Point2DConversion.ToSinglePrecision(currentReferencePosition.ConvertGeoToUtm(geoPolygon[j]).ToMetrePoint());

            geometry[2 * j] = -(double)point.Y * dataScale;
            geometry[2 * j + 1] = -(double)point.X * dataScale;
        }

        // The paint's alpha is replaced by 0.5, so each polygon is drawn half transparent.
        var color = new Vector4(paint.Color.Red / 255.0f, paint.Color.Green / 255.0f, paint.Color.Blue / 255.0f, 0.5f);

        return new Polygon3D(geometry, color);
    }

    /// <summary>
    /// The first position ever received anchors the relative UTM projection; later calls leave it.
    /// </summary>
    private void UpdateReferencePositionIfNull(Position2D position) => currentReferencePosition ??= new UtmZoneRelative(position);

    /// <summary>
    /// The cosine of the angle is the dot product over the product of the lengths: (1, 0) and (1,
    /// 1) give 1 / 1.414 ≈ 0.707, so π/4.
    /// </summary>
    private float AngleBetweenVectors(Vector2 vector1, Vector2 vector2)
    {
        float dotProduct = Vector2.Dot(vector1, vector2);
        float magnitudes = vector1.Length() * vector2.Length();
        // Returns NaN when either vector has zero length. The ratio is clamped, as rounding can
        // push it past ±1.
        return (float)Math.Acos(Math.Clamp(dotProduct / magnitudes, -1, 1));
    }

    #endregion
}
