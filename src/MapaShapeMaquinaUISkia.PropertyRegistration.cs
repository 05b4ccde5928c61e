/*
 * Registers the control's bindable direct properties and wires each one's change-notification
 * stream to a static handler, all inside a static constructor that runs once before the type is
 * first used. The first block creates the property identifiers, each backed by getter and setter
 * lambdas on an instance, so bindings and SetValue calls reach the ordinary CLR properties. The
 * second block subscribes to each identifier's Changed observable with AddClassHandler, which
 * filters notifications to instances of this class and passes the affected instance to the
 * handler. The property fields must be assigned before the subscriptions, because the
 * subscriptions read those fields.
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
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia
{
    public partial class MapaShapeMaquinaUISkia : MapaShapeSkia
    {
        /// <summary>
        /// Being static, this constructor cannot touch instance members, so every handler it names
        /// must be static and gets the affected control as sender. It runs only once, so each
        /// handler is subscribed a single time and serves all instances rather than being attached
        /// per control.
        /// </summary>
        static MapaShapeMaquinaUISkia()
        {
            // A direct registration stores no value in the property system. The getter lambda
            // reads the instance property and the setter lambda writes it, so the CLR property
            // body decides where the value lives. The reference-typed registrations here pass no
            // unset value, so clearing one falls back to the type default, null.
            SelectedVehicleProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, DispositivoTrabalhando?>(nameof(SelectedVehicle), o => o.SelectedVehicle, (o, v) => o.SelectedVehicle = v);
            // Bandeiras holds a single nullable Position2D, not a collection. Its change handler
            // is attached below like the others.
            BandeirasProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, Position2D?>(nameof(Bandeiras), o => o.Bandeiras, (o, v) => o.Bandeiras = v);
            // For every collection-typed property, Changed reports only the replacement of the
            // collection instance. Adding or removing items inside an existing
            // ObservableCollection raises no Changed notification, so the handlers see only
            // whole-collection swaps unless they subscribe to CollectionChanged themselves.
            VeiculosProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<DispositivoTrabalhando>?>(nameof(Veiculos), o => o.Veiculos, (o, v) => o.Veiculos = v);
            ImplementsProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<Controlador>?>(nameof(Implements), o => o.Implements, (o, v) => o.Implements = v);
            ColecaoDeInformacaoShapePontoProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapePonto>?>(nameof(ColecaoDeInformacaoShapePonto), o => o.ColecaoDeInformacaoShapePonto, (o, v) => o.ColecaoDeInformacaoShapePonto = v);
            ColecaoDeInformacaoShapeLinhaProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapeLinha>?>(nameof(ColecaoDeInformacaoShapeLinha), o => o.ColecaoDeInformacaoShapeLinha, (o, v) => o.ColecaoDeInformacaoShapeLinha = v);
            ColecaoDeInformacaoShapePoligonoProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapePoligono>?>(nameof(ColecaoDeInformacaoShapePoligono), o => o.ColecaoDeInformacaoShapePoligono, (o, v) => o.ColecaoDeInformacaoShapePoligono = v);
            // The three Mutable registrations use the same element types as the three above but
            // have separate identifiers and handlers. Binding one set therefore never triggers the
            // other set's handler.
            ColecaoDeInformacaoShapePontoMutableProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapePonto>?>(nameof(ColecaoDeInformacaoShapePontoMutable), o => o.ColecaoDeInformacaoShapePontoMutable, (o, v) => o.ColecaoDeInformacaoShapePontoMutable = v);
            ColecaoDeInformacaoShapeLinhaMutableProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapeLinha>?>(nameof(ColecaoDeInformacaoShapeLinhaMutable), o => o.ColecaoDeInformacaoShapeLinhaMutable, (o, v) => o.ColecaoDeInformacaoShapeLinhaMutable = v);
            ColecaoDeInformacaoShapePoligonoMutableProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<InformacaoShapePoligono>?>(nameof(ColecaoDeInformacaoShapePoligonoMutable), o => o.ColecaoDeInformacaoShapePoligonoMutable, (o, v) => o.ColecaoDeInformacaoShapePoligonoMutable = v);
            // ValoresGeometriaClickada is settable and bindable but gets no class handler in this
            // constructor. A new value reaches bindings without running any class-level reaction
            // here.
            ValoresGeometriaClickadaProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<float>?>(nameof(ValoresGeometriaClickada), o => o.ValoresGeometriaClickada, (o, v) => o.ValoresGeometriaClickada = v);
            // nameof yields the text ManobraInfo whether it binds to the property or to the type
            // of the same name, so the registered name matches the CLR property either way.
            ManobraInfoProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ManobraInfo?>(nameof(ManobraInfo), o => o.ManobraInfo, (o, v) => o.ManobraInfo = v);
            DispositivosTrabalhandoPorAplicacaoProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<DispositivoTrabalhandoPorAplicacao>?>(nameof(DispositivosTrabalhandoPorAplicacao), o => o.DispositivosTrabalhandoPorAplicacao, (o, v) => o.DispositivosTrabalhandoPorAplicacao = v);
            // The eight registrations from here on pair a full form with a Resumido or Resumida
            // form of the alarm kind and the three telemetry kinds. Each has its own identifier
            // and handler, so updating the full form does not touch its summarised counterpart.
            ColecaoDeColecaoApontamentoAlarmeProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoApontamentoAlarme>?>(nameof(ColecaoDeColecaoApontamentoAlarme), o => o.ColecaoDeColecaoApontamentoAlarme, (o, v) => o.ColecaoDeColecaoApontamentoAlarme = v);
            ColecaoDeColecaoTelemetriaPontualProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaPontual>?>(nameof(ColecaoDeColecaoTelemetriaPontual), o => o.ColecaoDeColecaoTelemetriaPontual, (o, v) => o.ColecaoDeColecaoTelemetriaPontual = v);
            ColecaoDeColecaoTelemetriaIntermitenteProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaIntermitente>?>(nameof(ColecaoDeColecaoTelemetriaIntermitente), o => o.ColecaoDeColecaoTelemetriaIntermitente, (o, v) => o.ColecaoDeColecaoTelemetriaIntermitente = v);
            ColecaoDeColecaoTelemetriaContinuaProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaContinua>?>(nameof(ColecaoDeColecaoTelemetriaContinua), o => o.ColecaoDeColecaoTelemetriaContinua, (o, v) => o.ColecaoDeColecaoTelemetriaContinua = v);
            ColecaoDeColecaoApontamentoAlarmeResumidoProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoApontamentoAlarmeResumido>?>(nameof(ColecaoDeColecaoApontamentoAlarmeResumido), o => o.ColecaoDeColecaoApontamentoAlarmeResumido, (o, v) => o.ColecaoDeColecaoApontamentoAlarmeResumido = v);
            ColecaoDeColecaoTelemetriaPontualResumidaProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaPontualResumida>?>(nameof(ColecaoDeColecaoTelemetriaPontualResumida), o => o.ColecaoDeColecaoTelemetriaPontualResumida, (o, v) => o.ColecaoDeColecaoTelemetriaPontualResumida = v);
            ColecaoDeColecaoTelemetriaIntermitenteResumidaProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaIntermitenteResumida>?>(nameof(ColecaoDeColecaoTelemetriaIntermitenteResumida), o => o.ColecaoDeColecaoTelemetriaIntermitenteResumida, (o, v) => o.ColecaoDeColecaoTelemetriaIntermitenteResumida = v);
            ColecaoDeColecaoTelemetriaContinuaResumidaProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, ObservableCollection<ColecaoTelemetriaContinuaResumida>?>(nameof(ColecaoDeColecaoTelemetriaContinuaResumida), o => o.ColecaoDeColecaoTelemetriaContinuaResumida, (o, v) => o.ColecaoDeColecaoTelemetriaContinuaResumida = v);
            // The bool and int registrations pass an explicit unset value, false or 0, which is
            // the value the property takes when it is cleared. For example, clearing
            // ForceVistaAerea after it was set to 2 hands 0 to the setter lambda.
            // UpdateSelectedVehicleStatus is the only one of these four without a class handler
            // below.
            UpdateSelectedVehicleStatusProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, bool>(nameof(UpdateSelectedVehicleStatus), o => o.UpdateSelectedVehicleStatus, (o, v) => o.UpdateSelectedVehicleStatus = v, false);
            SetUpdateSelectedVehicleFloorLinesProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, bool>(nameof(SetUpdateSelectedVehicleFloorLines), o => o.SetUpdateSelectedVehicleFloorLines, (o, v) => o.SetUpdateSelectedVehicleFloorLines = v, false);
            ForceVistaAereaProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, int>(nameof(ForceVistaAerea), o => o.ForceVistaAerea, (o, v) => o.ForceVistaAerea = v, 0);
            SetMostrarGloboClickadoProperty = AvaloniaProperty.RegisterDirect<MapaShapeMaquinaUISkia, bool>(nameof(SetMostrarGloboClickado), (o) => o.SetMostrarGloboClickado, (o, v) => o.SetMostrarGloboClickado = v, false);

            // Each lambda forwards the sender, already typed as this class by AddClassHandler,
            // along with the change arguments, which carry the old and new values. Because the
            // lambdas sit in a static context, the handlers they call are static methods.
            SelectedVehicleProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => SelectedVehiclePropertyChanged(sender, e));
            // Each property has its own Changed stream, so the order of these subscriptions does
            // not decide which handler runs for a given change. Only the handler paired with the
            // changed property fires.
            ColecaoDeColecaoApontamentoAlarmeProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => ColecaoDeColecaoApontamentoAlarmePropertyChanged(sender, e));
            ColecaoDeColecaoTelemetriaPontualProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => ColecaoDeColecaoTelemetriaPontualPropertyChanged(sender, e));
            ColecaoDeColecaoTelemetriaIntermitenteProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => ColecaoDeColecaoTelemetriaIntermitentePropertyChanged(sender, e));
            ColecaoDeColecaoTelemetriaContinuaProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => ColecaoDeColecaoTelemetriaContinuaPropertyChanged(sender, e));
            ColecaoDeColecaoApontamentoAlarmeResumidoProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => ColecaoDeColecaoApontamentoAlarmeResumidoPropertyChanged(sender, e));
            // Bandeiras is subscribed in the middle of the telemetry group, but its place in the
            // list has no bearing on when its handler runs.
            BandeirasProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => BandeirasPropertyChanged(sender, e));
            ColecaoDeColecaoTelemetriaPontualResumidaProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => ColecaoDeColecaoTelemetriaPontualResumidaPropertyChanged(sender, e));
            ColecaoDeColecaoTelemetriaIntermitenteResumidaProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => ColecaoDeColecaoTelemetriaIntermitenteResumidaPropertyChanged(sender, e));
            ColecaoDeColecaoTelemetriaContinuaResumidaProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => ColecaoDeColecaoTelemetriaContinuaResumidaPropertyChanged(sender, e));
            // Veiculos and Implements react only when a whole new ObservableCollection is
            // assigned, not when items are added or removed.
            VeiculosProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => VeiculosPropertyChanged(sender, e));
            ImplementsProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => ImplementsPropertyChanged(sender, e));
            // The fixed and Mutable shape collections get six handlers in all, one per identifier,
            // matching the six shape registrations above.
            ColecaoDeInformacaoShapePontoProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => ColecaoDeInformacaoShapePontoPropertyChanged(sender, e));
            ColecaoDeInformacaoShapeLinhaProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => ColecaoDeInformacaoShapeLinhaPropertyChanged(sender, e));
            ColecaoDeInformacaoShapePoligonoProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => ColecaoDeInformacaoShapePoligonoPropertyChanged(sender, e));
            ColecaoDeInformacaoShapePontoMutableProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => ColecaoDeInformacaoPontoMutablePropertyChanged(sender, e));
            ColecaoDeInformacaoShapeLinhaMutableProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => ColecaoDeInformacaoShapeLinhaMutablePropertyChanged(sender, e));
            ColecaoDeInformacaoShapePoligonoMutableProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => ColecaoDeInformacaoShapePoligonoMutablePropertyChanged(sender, e));
            ManobraInfoProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => ManobraInfoPropertyChanged(sender, e));
            DispositivosTrabalhandoPorAplicacaoProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => DispositivosTrabalhandoPorAplicacaoPropertyChanged(sender, e));
            // SetUpdateSelectedVehicleFloorLines, ForceVistaAerea and SetMostrarGloboClickado all
            // get handlers, so a binding that sets any of them runs class code.
            // UpdateSelectedVehicleStatus is settable the same way but has no handler in this
            // list.
            SetUpdateSelectedVehicleFloorLinesProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => SetUpdateSelectedVehicleFloorLinesPropertyChanged(sender, e));
            ForceVistaAereaProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => ForceVistaAereaPropertyChanged(sender, e));
            // This is the last of 23 subscriptions, covering 23 of the 25 registered properties.
            // Once the constructor finishes, these handlers apply to every instance of the
            // control.
            SetMostrarGloboClickadoProperty.Changed.AddClassHandler<MapaShapeMaquinaUISkia>((sender, e) => SetMostrarGloboClickadoPropertyChanged(sender, e));
        }
    }
}
