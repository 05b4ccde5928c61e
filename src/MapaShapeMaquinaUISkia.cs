using System.Buffers;
using System.Collections.ObjectModel;
using System.Drawing.Drawing2D;
using Solribex.Apresentacao.Graficos.Avalonia;
using Solribex.Apresentacao.Graficos.Drawing;
using Solribex.Apresentacao.Graficos.Estilos;
using Solribex.Dominio;
using Solribex.Dominio.Mensagens;
using Solribex.Dominio.Mensagens.Geometrias;
using Solribex.Dominio.Mensagens.ModuloBase.Dispositivos;
using Solribex.Dominio.Mensagens.ModuloBase.Globo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados.InformacoesTrocaMapas;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.InformacoesCores;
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
using Solribex.Maquina.Cadastro.Mapas.Avalonia.Services;
using Solribex.Mathematics.Model.Geographic;
using SolriBex.Map.Controls;
using SolriBex.Map.Controls.Avalonia;
using SolriBex.Map.Controls.Map.MapModels;
using Solribex.Maquina.Mensagens;
using Solribex.Dominio.Mensagens.ModuloSensoriamento.SensorStatus;
using Solribex.Maquina.Cadastro.ApresentacaoWindows.Mensagens.Controls.EscolheCorAplicacoesSobreposicao;
using SolriBex.Map.Controls.Avalonia.Framework;
using SolriBex.Dados;
using Solribex.Apresentacao.Graficos.Avalonia.Resources.Icones;
using Avalonia;
using Avalonia.Interactivity;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Apresentacao.Graficos;
using SolriBex.Map.Controls.Avalonia.Framework.Models;
using Solribex.Dominio.Composite;
using System.Linq.Expressions;
using Solribex.Apresentacao.Graficos.Avalonia.Language;
using Solribex.Apresentacao.Windows.Mensagens;
using SolriBex.Map.Gizmos.Models;
using SkiaSharp;
using Solribex.Maquina.Cadastro.Mapas.Interfaces;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.Configuracoes;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.EnvioMensagens;
using Avalonia.Media.Immutable;
using Avalonia.Media;
using Avalonia.Labs.Controls;
using Avalonia.Controls;
using SolriBex.Map.Controls.Map;
using Solribex.Apresentacao.Graficos.Avalonia.Resources.Mapas;
using Color = System.Drawing.Color;
using Solribex.Drawing.Colors;
using NetTopologySuite.Geometries;
using Avalonia.Media.Imaging;
using Bitmap = Avalonia.Media.Imaging.Bitmap;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia
{
    public partial class MapaShapeMaquinaUISkia : MapaShapeSkia
    {  

        /// <summary>
        /// Fixed shape collections for points, lines and polygons. They start null and stay null
        /// until a binding or caller assigns them, so any reader must handle null.
        /// </summary>
        private ObservableCollection<InformacaoShapePonto>? colecaoDeInformacaoShapePonto;
        private ObservableCollection<InformacaoShapeLinha>? colecaoDeInformacaoShapeLinha;
        private ObservableCollection<InformacaoShapePoligono>? colecaoDeInformacaoShapePoligono;

        /// <summary>
        /// Mutable counterparts of the three shape collections above. They are held and exposed
        /// separately, so assigning one set never touches the other.
        /// </summary>
        private ObservableCollection<InformacaoShapePonto>? colecaoDeInformacaoShapePontoMutable;
        private ObservableCollection<InformacaoShapeLinha>? colecaoDeInformacaoShapeLinhaMutable;
        private ObservableCollection<InformacaoShapePoligono>? colecaoDeInformacaoShapePoligonoMutable;

        /// <summary>
        /// Values of the clicked geometry. This starts as three zeros, so the collection is never
        /// empty before the first assignment and readers can index 0 to 2 straight away.
        /// </summary>
        private ObservableCollection<float> valoresGeometriaClickada = [0f, 0f, 0f];
        /// <summary>
        /// Backing field for ManobraInfoProperty. The field is declared non-nullable, but the
        /// property is registered as ManobraInfo? and its setter can store null here.
        /// </summary>
        private ManobraInfo manobraInfo;

        private ObservableCollection<DispositivoTrabalhandoPorAplicacao>? dispositivosTrabalhandoPorAplicacao;

        private Position2D? bandeiras;
        private ObservableCollection<DispositivoTrabalhando>? veiculos;
        private ObservableCollection<Controlador>? implements;

        private DispositivoTrabalhando? selectedVehicle;

        /// <summary>
        /// The alarm collections are declared nullable, yet both start as empty collections. They
        /// read as empty, not null, until something assigns null through the property.
        /// </summary>
        private ObservableCollection<ColecaoApontamentoAlarme>? colecaoDeColecaoApontamentoAlarme = new ObservableCollection<ColecaoApontamentoAlarme>();
        /// <summary>
        /// The telemetry collection fields are declared non-nullable and start empty. Their
        /// properties are registered as nullable, though, so the property system can still write
        /// null into them.
        /// </summary>
        private ObservableCollection<ColecaoTelemetriaPontual> colecaoDeColecaoTelemetriaPontual = new ObservableCollection<ColecaoTelemetriaPontual>();
        private ObservableCollection<ColecaoTelemetriaIntermitente> colecaoDeColecaoTelemetriaIntermitente = new ObservableCollection<ColecaoTelemetriaIntermitente>();
        private ObservableCollection<ColecaoTelemetriaContinua> colecaoDeColecaoTelemetriaContinua = new ObservableCollection<ColecaoTelemetriaContinua>();

        private ObservableCollection<ColecaoApontamentoAlarmeResumido>? colecaoDeColecaoApontamentoAlarmeResumido = new ObservableCollection<ColecaoApontamentoAlarmeResumido>();
        private ObservableCollection<ColecaoTelemetriaPontualResumida> colecaoDeColecaoTelemetriaPontualResumida = new ObservableCollection<ColecaoTelemetriaPontualResumida>();
        private ObservableCollection<ColecaoTelemetriaIntermitenteResumida> colecaoDeColecaoTelemetriaIntermitenteResumida = new ObservableCollection<ColecaoTelemetriaIntermitenteResumida>();
        private ObservableCollection<ColecaoTelemetriaContinuaResumida> colecaoDeColecaoTelemetriaContinuaResumida = new ObservableCollection<ColecaoTelemetriaContinuaResumida>();

        /// <summary>
        /// These two flags and the two fields below are plain values with defaults false and 0.
        /// Bindings change them only through their direct properties.
        /// </summary>
        private bool updateSelectedVehicleStatus = false;
        private bool setUpdateSelectedVehicleFloorLines = false;

        private int forceVistaAerea= 0;
        private bool setMostrarGloboClickado=false;

        /// <summary>
        /// All direct properties here use a setter lambda that writes straight to the field. That
        /// path raises no property-changed notification. Only the CLR wrappers further down that
        /// call SetAndRaise raise one.
        /// </summary>
        public static readonly DirectProperty<MapaShapeMaquinaUISkia, DispositivoTrabalhando?> SelectedVehicleProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, DispositivoTrabalhando?>(nameof(SelectedVehicle), o => o.selectedVehicle, (o, v) => o.selectedVehicle = v);

        /// <summary>
        /// Marker flags position. This holds one nullable Position2D rather than a collection, so
        /// it carries at most one value.
        /// </summary>
        public static readonly DirectProperty<MapaShapeMaquinaUISkia, Position2D?> BandeirasProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, Position2D?>(nameof(Bandeiras), o => o.bandeiras, (o, v) => o.bandeiras = v);


        /// <summary>
        /// Vehicles and implements are exposed as whole collections. Replacing the collection goes
        /// through the setter, but adding or removing items only raises the collection's own change
        /// events.
        /// </summary>
        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<DispositivoTrabalhando>?> VeiculosProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<DispositivoTrabalhando>?>(nameof(Veiculos), o => o.veiculos, (o, v) => o.veiculos = v);


        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<Controlador>?> ImplementsProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<Controlador>?>(nameof(Implements), o => o.implements, (o, v) => o.implements = v);


        /// <summary>
        /// Shape collection properties have no CLR wrapper in this part of the class. The
        /// registered getter and setter lambdas are the only access shown.
        /// </summary>
        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapePonto>?> ColecaoDeInformacaoShapePontoProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapePonto>?>(nameof(ColecaoDeInformacaoShapePonto), o => o.colecaoDeInformacaoShapePonto, (o, v) => o.colecaoDeInformacaoShapePonto = v);

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapeLinha>?> ColecaoDeInformacaoShapeLinhaProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapeLinha>?>(nameof(ColecaoDeInformacaoShapeLinha), o => o.colecaoDeInformacaoShapeLinha, (o, v) => o.colecaoDeInformacaoShapeLinha = v);

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapePoligono>?> ColecaoDeInformacaoShapePoligonoProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapePoligono>?>(nameof(ColecaoDeInformacaoShapePoligono), o => o.colecaoDeInformacaoShapePoligono, (o, v) => o.colecaoDeInformacaoShapePoligono = v);



        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapePonto>?> ColecaoDeInformacaoShapePontoMutableProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapePonto>?>(nameof(ColecaoDeInformacaoShapePontoMutable), o => o.colecaoDeInformacaoShapePontoMutable, (o, v) => o.colecaoDeInformacaoShapePontoMutable = v);

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapeLinha>?> ColecaoDeInformacaoShapeLinhaMutableProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapeLinha>?>(nameof(ColecaoDeInformacaoShapeLinhaMutable), o => o.colecaoDeInformacaoShapeLinhaMutable, (o, v) => o.colecaoDeInformacaoShapeLinhaMutable = v);

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapePoligono>?> ColecaoDeInformacaoShapePoligonoMutableProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapePoligono>?>(nameof(ColecaoDeInformacaoShapePoligonoMutable), o => o.colecaoDeInformacaoShapePoligonoMutable, (o, v) => o.colecaoDeInformacaoShapePoligonoMutable = v);

        /// <summary>
        /// Registered as non-nullable, unlike the other collection properties. Readers therefore
        /// expect this property never to be null.
        /// </summary>
        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<float>> ValoresGeometriaClickadaProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<float>>(nameof(ValoresGeometriaClickada), o => o.valoresGeometriaClickada, (o, v) => o.valoresGeometriaClickada = v);


        /// <summary>
        /// The nameof here refers to the ManobraInfo type, since no member of that name is shown in
        /// this class. The resulting property name is the same string either way.
        /// </summary>
        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ManobraInfo?> ManobraInfoProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ManobraInfo?>(nameof(ManobraInfo), o => o.manobraInfo, (o, v) => o.manobraInfo = v);

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<DispositivoTrabalhandoPorAplicacao>?> DispositivosTrabalhandoPorAplicacaoProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<DispositivoTrabalhandoPorAplicacao>?>(nameof(DispositivosTrabalhandoPorAplicacao), o => o.dispositivosTrabalhandoPorAplicacao, (o, v) => o.dispositivosTrabalhandoPorAplicacao = v);

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoApontamentoAlarme>?> ColecaoDeColecaoApontamentoAlarmeProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoApontamentoAlarme>?>(nameof(ColecaoDeColecaoApontamentoAlarme), o => o.colecaoDeColecaoApontamentoAlarme, (o, v) => o.colecaoDeColecaoApontamentoAlarme = v);

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaPontual>?> ColecaoDeColecaoTelemetriaPontualProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaPontual>?>(nameof(ColecaoDeColecaoTelemetriaPontual), o => o.colecaoDeColecaoTelemetriaPontual, (o, v) => o.colecaoDeColecaoTelemetriaPontual = v);

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaIntermitente>?> ColecaoDeColecaoTelemetriaIntermitenteProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaIntermitente>?>(nameof(ColecaoDeColecaoTelemetriaIntermitente), o => o.colecaoDeColecaoTelemetriaIntermitente, (o, v) => o.colecaoDeColecaoTelemetriaIntermitente = v);

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaContinua>?> ColecaoDeColecaoTelemetriaContinuaProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaContinua>?>(nameof(ColecaoDeColecaoTelemetriaContinua), o => o.colecaoDeColecaoTelemetriaContinua, (o, v) => o.colecaoDeColecaoTelemetriaContinua = v);

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoApontamentoAlarmeResumido>?> ColecaoDeColecaoApontamentoAlarmeResumidoProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoApontamentoAlarmeResumido>?>(nameof(ColecaoDeColecaoApontamentoAlarmeResumido), o => o.colecaoDeColecaoApontamentoAlarmeResumido, (o, v) => o.colecaoDeColecaoApontamentoAlarmeResumido = v);

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaPontualResumida>?> ColecaoDeColecaoTelemetriaPontualResumidaProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaPontualResumida>?>(nameof(ColecaoDeColecaoTelemetriaPontualResumida), o => o.colecaoDeColecaoTelemetriaPontualResumida, (o, v) => o.colecaoDeColecaoTelemetriaPontualResumida = v);

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaIntermitenteResumida>?> ColecaoDeColecaoTelemetriaIntermitenteResumidaProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaIntermitenteResumida>?>(nameof(ColecaoDeColecaoTelemetriaIntermitenteResumida), o => o.colecaoDeColecaoTelemetriaIntermitenteResumida, (o, v) => o.colecaoDeColecaoTelemetriaIntermitenteResumida = v);

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaContinuaResumida>?> ColecaoDeColecaoTelemetriaContinuaResumidaProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaContinuaResumida>?>(nameof(ColecaoDeColecaoTelemetriaContinuaResumida), o => o.colecaoDeColecaoTelemetriaContinuaResumida, (o, v) => o.colecaoDeColecaoTelemetriaContinuaResumida = v);

        /// <summary>
        /// These two setters are written as block lambdas, but they still only assign the field.
        /// Like the others, they raise no change notification.
        /// </summary>
        public static readonly DirectProperty<MapaShapeMaquinaUISkia, bool> UpdateSelectedVehicleStatusProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, bool>(nameof(UpdateSelectedVehicleStatus), o => o.updateSelectedVehicleStatus, (o, v) =>
        {
            o.updateSelectedVehicleStatus = v;          
        });

        public static readonly DirectProperty<MapaShapeMaquinaUISkia, bool> SetUpdateSelectedVehicleFloorLinesProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, bool>(nameof(SetUpdateSelectedVehicleFloorLines), o => o.setUpdateSelectedVehicleFloorLines, (o, v) =>
        {
            o.setUpdateSelectedVehicleFloorLines = v;
        });

        /// <summary>
        /// An int rather than a bool, so bindings can pass more than two states. Its default is 0.
        /// </summary>
        public static readonly DirectProperty<MapaShapeMaquinaUISkia, int> ForceVistaAereaProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, int>(nameof(ForceVistaAerea), o => o.forceVistaAerea, (o, v) => o.forceVistaAerea = v);

        /// <summary>
        /// A plain bool flag with default false, stored with no notification.
        /// </summary>
        public static readonly DirectProperty<MapaShapeMaquinaUISkia, bool> SetMostrarGloboClickadoProperty =
        AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, bool>(nameof(SetMostrarGloboClickado), o => o.setMostrarGloboClickado, (o, v) => o.setMostrarGloboClickado = v);

        /// <summary>
        /// Each private wrapper below goes through SetAndRaise. SetAndRaise compares the old and
        /// new values and raises a change for the matching direct property only when they differ.
        /// Assigning the same instance again therefore raises nothing.
        /// </summary>
        private ObservableCollection<ColecaoApontamentoAlarme>? ColecaoDeColecaoApontamentoAlarme
        {
            get => colecaoDeColecaoApontamentoAlarme;
            set => SetAndRaise(ColecaoDeColecaoApontamentoAlarmeProperty, ref colecaoDeColecaoApontamentoAlarme, value);
        }

        /// <summary>
        /// Through this wrapper a null value can reach a field declared non-nullable. Readers of
        /// the field should still check for null.
        /// </summary>
        private ObservableCollection<ColecaoTelemetriaPontual>? ColecaoDeColecaoTelemetriaPontual
        {
            get => colecaoDeColecaoTelemetriaPontual;
            set => SetAndRaise(ColecaoDeColecaoTelemetriaPontualProperty, ref colecaoDeColecaoTelemetriaPontual, value);
        }

        private ObservableCollection<ColecaoTelemetriaIntermitente>? ColecaoDeColecaoTelemetriaIntermitente
        {
            get => colecaoDeColecaoTelemetriaIntermitente;
            set => SetAndRaise(ColecaoDeColecaoTelemetriaIntermitenteProperty, ref colecaoDeColecaoTelemetriaIntermitente, value);
        }

        private ObservableCollection<ColecaoTelemetriaContinua>? ColecaoDeColecaoTelemetriaContinua
        {
            get => colecaoDeColecaoTelemetriaContinua;
            set => SetAndRaise(ColecaoDeColecaoTelemetriaContinuaProperty, ref colecaoDeColecaoTelemetriaContinua, value);
        }

        /// <summary>
        /// Same SetAndRaise pattern as above, applied to the summarized alarm records. Writes
        /// through this wrapper notify bindings, while writes through the registered setter do not.
        /// </summary>
        private ObservableCollection<ColecaoApontamentoAlarmeResumido>? ColecaoDeColecaoApontamentoAlarmeResumido
        {
            get => colecaoDeColecaoApontamentoAlarmeResumido;
            set => SetAndRaise(ColecaoDeColecaoApontamentoAlarmeResumidoProperty, ref colecaoDeColecaoApontamentoAlarmeResumido, value);
        }

        /// <summary>
        /// The summarized telemetry wrappers follow the same rule: only assignment through the
        /// wrapper raises the change event.
        /// </summary>
        private ObservableCollection<ColecaoTelemetriaPontualResumida>? ColecaoDeColecaoTelemetriaPontualResumida
        {
            get => colecaoDeColecaoTelemetriaPontualResumida;
            set => SetAndRaise(ColecaoDeColecaoTelemetriaPontualResumidaProperty, ref colecaoDeColecaoTelemetriaPontualResumida, value);
        }

        private ObservableCollection<ColecaoTelemetriaIntermitenteResumida>? ColecaoDeColecaoTelemetriaIntermitenteResumida
        {
            get => colecaoDeColecaoTelemetriaIntermitenteResumida;
            set => SetAndRaise(ColecaoDeColecaoTelemetriaIntermitenteResumidaProperty, ref colecaoDeColecaoTelemetriaIntermitenteResumida, value);
        }

        private ObservableCollection<ColecaoTelemetriaContinuaResumida>? ColecaoDeColecaoTelemetriaContinuaResumida
        {
            get => colecaoDeColecaoTelemetriaContinuaResumida;
            set => SetAndRaise(ColecaoDeColecaoTelemetriaContinuaResumidaProperty, ref colecaoDeColecaoTelemetriaContinuaResumida, value);
        }

    }
}
