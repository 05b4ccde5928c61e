/*
 * Keeps the machine map's telemetry, alarm and flag layers in step with the control's Avalonia
 * properties. Each property-change callback takes an outer observable collection of groups, moves
 * the control's handlers from the old collection and its groups to the new ones, clears the
 * matching layer on MapaComponentMaquina and redraws it group by group through that component's
 * CriarOuReemplazar methods. Later edits inside the collections reach the control through the
 * handlers attached here. Public helpers clear every layer, icon and vehicle together, or show and
 * hide images.
 */
using Avalonia;
using System.Collections.ObjectModel;
using Solribex.Apresentacao.Graficos.Avalonia;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitente;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontual;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontualResumida;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloVeiculo.Dados;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia;

/// <summary>
/// Componente de interface do usuario para desenhar informações de posicionamento de uma máquina
/// </summary>
public partial class MapaShapeMaquinaUI : MapaShapeUI
{
    #region Propriedades Dependencia
    /// <summary>
    /// Stored in the Avalonia property system through GetValue/SetValue, so assigning a new value
    /// raises the property's change notification instead of writing a plain field.
    /// </summary>
    public ManobraInfo ManobraInfo { get => GetValue(ManobraInfoProperty); set => SetValue(ManobraInfoProperty, value); }
    public ObservableCollection<DispositivoTrabalhandoPorAplicacao> DispositivosTrabalhandoPorAplicacao { get => GetValue(DispositivosTrabalhandoPorAplicacaoProperty); set => SetValue(DispositivosTrabalhandoPorAplicacaoProperty, value); }

    #endregion

    #region Eventos
    /// <summary>
    /// Forwards directly to the map component, so every image it holds is shown or hidden in one
    /// call.
    /// </summary>
    public void HideShowAllImages(bool show)
    {
        MapaComponentMaquina.HideShowAllImages(show);
    }

    /// <summary>
    /// Resets the whole map: implements first, then each KD-tree point, polyline and polygon layer,
    /// the polygon array primitives, icons, vehicles, and finally the general primitive store.
    /// Callers that only need one layer emptied should use the matching single-layer clear instead.
    /// </summary>
    public void ClearAllPrimitivesAndVehicles()
    {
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
        // The ClearAllVehicles override also resets VehiclesIndexDictionary and
        // CurrentVehiclesIndex.
        ClearAllVehicles();
        MapaComponentMaquina.ClearAllPrimitives();
    }

    /// <summary>
    /// Looks up the image registered under the key "Bandeira"; if no such image was registered, the
    /// call does nothing rather than throwing.
    /// </summary>
    public void HideShowBandera(bool show)
    {
        if (MapaComponentMaquina.ImageIndexDictionary.TryGetValue("Bandeira", out var index))
        {
            MapaComponentMaquina.HideShowSpecificImage(show, index);
        }
    }
    #endregion

    #region Privados

    /// <summary>
    /// Clears the component's vehicles and the name-to-index dictionary together, so no stale key
    /// can point at a vehicle that is gone. CurrentVehiclesIndex becomes -1, which lies outside any
    /// valid zero-based index.
    /// </summary>
    protected override void ClearAllVehicles()
    {
        MapaComponentMaquina.ClearAllVehicles();
        MapaComponentMaquina.VehiclesIndexDictionary.Clear();
        CurrentVehiclesIndex = -1;
    }
    /// <summary>
    /// The change arguments are ignored; the control rereads its own state inside
    /// SetSelectedVehicle.
    /// </summary>
    private static void SelectedVehiclePropertyChanged(MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        mapaShapeMaquinaUi.SetSelectedVehicle();
    }
    /// <summary>
    /// Callback for the alarm-record property. A null old or new value casts to null, and the null
    /// checks below skip it, so assigning or clearing the property for the first time is handled.
    /// </summary>
    private static void ColecaoDeColecaoApontamentoAlarmePropertyChanged(MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        var colecao = (ObservableCollection<ColecaoApontamentoAlarme>)e.NewValue!;
        var antigaColecao = (ObservableCollection<ColecaoApontamentoAlarme>)e.OldValue!;
        // Detaching from the old outer collection first means edits to a collection no longer
        // bound can't redraw the layer.
        if (antigaColecao is not null)
        {
            antigaColecao.CollectionChanged -= mapaShapeMaquinaUi.ColecaoApontamentoAlarme_CollectionChanged;
        }
        
        if (colecao is not null)
        {
            colecao.CollectionChanged += mapaShapeMaquinaUi.ColecaoApontamentoAlarme_CollectionChanged;
        }
        // Inner handlers are removed before new ones are added. A group object present in both the
        // old and new collections therefore ends with exactly one subscription, not two, so its
        // changes are not drawn twice.
        if (antigaColecao is not null)
        {
            foreach (var item in antigaColecao)
            {
                item.Alarmes.CollectionChanged -= mapaShapeMaquinaUi.ApontamentoAlarme_CollectionChanged;
                item.PropertyChanged -= mapaShapeMaquinaUi.ApontamentoAlarme_PropertyChanged;
            }
        }
        

        if (colecao is not null)
        {
            foreach (var item in colecao)
            {
                item.Alarmes.CollectionChanged += mapaShapeMaquinaUi.ApontamentoAlarme_CollectionChanged;
                item.PropertyChanged += mapaShapeMaquinaUi.ApontamentoAlarme_PropertyChanged;
            }
        }

        // The layer is emptied before redrawing, so groups that were only in the old collection
        // disappear from the map.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarme();
        // The loop reads the control property rather than the local new value; when it is null the
        // layer stays empty.
        if (mapaShapeMaquinaUi.ColecaoDeColecaoApontamentoAlarme is null)
        {
            return;
        }
        foreach (var item in mapaShapeMaquinaUi.ColecaoDeColecaoApontamentoAlarme)
        {
            mapaShapeMaquinaUi.MapaComponentMaquina.CriarOuReemplazarApontamentoAlarme(item);
        }
    }
    /// <summary>
    /// Same detach, attach, clear and redraw sequence as the alarm callback, applied to point
    /// telemetry groups and their point KD-tree layer.
    /// </summary>
    private static void ColecaoDeColecaoTelemetriaPontualPropertyChanged(MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        var colecao = (ObservableCollection<ColecaoTelemetriaPontual>)e.NewValue!;
        var antigaColecao = (ObservableCollection<ColecaoTelemetriaPontual>)e.OldValue!;
        if (antigaColecao is not null)
        {
            antigaColecao.CollectionChanged -= mapaShapeMaquinaUi.ColecaoTelemetriaPontual_CollectionChanged;
        }
        
        if (colecao is not null)
        {
            colecao.CollectionChanged += mapaShapeMaquinaUi.ColecaoTelemetriaPontual_CollectionChanged;
        }
        if (antigaColecao is not null)
        {
            foreach (var item in antigaColecao)
            {
                item.Telemetrias.CollectionChanged -= mapaShapeMaquinaUi.TelemetriasPontoal_CollectionChanged;
                item.PropertyChanged -= mapaShapeMaquinaUi.ColecaoTelemetriaPontual_PropertyChanged;
            }
        }
        

        if (colecao is not null)
        {
            foreach (var item in colecao)
            {
                item.Telemetrias.CollectionChanged += mapaShapeMaquinaUi.TelemetriasPontoal_CollectionChanged;
                item.PropertyChanged += mapaShapeMaquinaUi.ColecaoTelemetriaPontual_PropertyChanged;
            }
        }

        // Every group is redrawn after the clear; with an empty collection the layer simply stays
        // empty.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPontosKdTreeTelemetriaPontual();
        if (mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaPontual is null)
        {
            return;
        }
        foreach (var item in mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaPontual)
        {
            mapaShapeMaquinaUi.MapaComponentMaquina.CriarOuReemplazarTelemetriaPontoal(item);
        }
    }
    /// <summary>
    /// Same sequence for intermittent telemetry, whose groups are drawn into the polyline KD-tree
    /// layer.
    /// </summary>
    private static void ColecaoDeColecaoTelemetriaIntermitentePropertyChanged(MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        var colecao = (ObservableCollection<ColecaoTelemetriaIntermitente>)e.NewValue!;
        var antigaColecao = (ObservableCollection<ColecaoTelemetriaIntermitente>)e.OldValue!;
        if (antigaColecao is not null)
        {
            antigaColecao.CollectionChanged -= mapaShapeMaquinaUi.ColecaoTelemetriaIntermitente_CollectionChanged;
        }
        
        if (colecao is not null)
        {
            colecao.CollectionChanged += mapaShapeMaquinaUi.ColecaoTelemetriaIntermitente_CollectionChanged;
        }
        if (antigaColecao is not null)
        {
            foreach (var item in antigaColecao)
            {
                item.Telemetrias.CollectionChanged -= mapaShapeMaquinaUi.TelemetriasIntermitente_CollectionChanged;
                item.PropertyChanged -= mapaShapeMaquinaUi.TelemetriaIntermitente_PropertyChanged;
            }
        }
        

        if (colecao is not null)
        {
            foreach (var item in colecao)
            {
                item.Telemetrias.CollectionChanged += mapaShapeMaquinaUi.TelemetriasIntermitente_CollectionChanged;
                item.PropertyChanged += mapaShapeMaquinaUi.TelemetriaIntermitente_PropertyChanged;
            }
        }

        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPolylinesKdTreeTelemetriaIntermitente();

        if (mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaIntermitente is null)
        {
            return;
        }
        foreach (var item in mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaIntermitente)
        {
            mapaShapeMaquinaUi.MapaComponentMaquina.CriarOuReemplazarTelemetriaIntermitente(item);
        }
    }
    /// <summary>
    /// Continuous telemetry groups come in two kinds chosen by LegendaSecao: section-legend groups
    /// get the section handler and the per-section drawing call, the others get the plain ones.
    /// </summary>
    private static void ColecaoDeColecaoTelemetriaContinuaPropertyChanged(MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        var colecao = (ObservableCollection<ColecaoTelemetriaContinua>)e.NewValue!;
        var antigaColecao = (ObservableCollection<ColecaoTelemetriaContinua>)e.OldValue!;
        if (antigaColecao is not null)
        {
            antigaColecao.CollectionChanged -= mapaShapeMaquinaUi.ColecaoTelemetriaContinuas_CollectionChanged;
        }
        
        if (colecao is not null)
        {
            colecao.CollectionChanged += mapaShapeMaquinaUi.ColecaoTelemetriaContinuas_CollectionChanged;
        }
        // The handler removed is picked with the same LegendaSecao test used when attaching, so
        // detaching mirrors attaching for each group.
        if (antigaColecao is not null)
        {
            foreach (var item in antigaColecao)
            {
                if (item.LegendaSecao)
                {
                    item.Telemetrias.CollectionChanged -= mapaShapeMaquinaUi.TelemetriasContinuasSecao_CollectionChanged;
                }
                else
                {
                    item.Telemetrias.CollectionChanged -= mapaShapeMaquinaUi.TelemetriasContinuas_CollectionChanged;
                }
                item.PropertyChanged -= mapaShapeMaquinaUi.TelemetriaContinua_PropertyChanged;
            }
        }

        if (colecao is not null)
        {
            foreach (var item in colecao)
            {
                if (item.LegendaSecao)
                {
                    item.Telemetrias.CollectionChanged += mapaShapeMaquinaUi.TelemetriasContinuasSecao_CollectionChanged;
                }
                else
                {
                    item.Telemetrias.CollectionChanged += mapaShapeMaquinaUi.TelemetriasContinuas_CollectionChanged;
                }
                item.PropertyChanged += mapaShapeMaquinaUi.TelemetriaContinua_PropertyChanged;
            }
        }

        // Only the continuous polygon layer is cleared here; the summarised continuous layer is
        // emptied by ClearAllPrimitivesAndVehicles but not by this callback.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPolygonKdTreeTelemetriaContinua();
        if (mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaContinua is null)
        {
            return;
        }
        
        foreach (var item in mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaContinua)
        {
            // For example, with three groups of which one has LegendaSecao true, one
            // CriarOuReemplazarTelemetriaContinuaPorSecao call and two
            // CriarOuReemplazarTelemetriaContinua calls are made.
            if (item.LegendaSecao)
            {
                mapaShapeMaquinaUi.MapaComponentMaquina.CriarOuReemplazarTelemetriaContinuaPorSecao(item);
            }
            else
            {
                mapaShapeMaquinaUi.MapaComponentMaquina.CriarOuReemplazarTelemetriaContinua(item);
            }

        }
    }
    /// <summary>
    /// Same sequence for summarised alarm groups and their own point KD-tree layer.
    /// </summary>
    private static void ColecaoDeColecaoApontamentoAlarmeResumidoPropertyChanged(MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        var colecao = (ObservableCollection<ColecaoApontamentoAlarmeResumido>)e.NewValue!;
        var antigaColecao = (ObservableCollection<ColecaoApontamentoAlarmeResumido>)e.OldValue!;
        if (antigaColecao is not null)
        {
            antigaColecao.CollectionChanged -= mapaShapeMaquinaUi.ColecaoApontamentoAlarmeResumido_CollectionChanged;
        }
        
        if (colecao is not null)
        {
            colecao.CollectionChanged += mapaShapeMaquinaUi.ColecaoApontamentoAlarmeResumido_CollectionChanged;
        }
        if (antigaColecao is not null)
        {
            foreach (var item in antigaColecao)
            {
                item.Alarmes.CollectionChanged -= mapaShapeMaquinaUi.ApontamentoAlarmeResumido_CollectionChanged;
                item.PropertyChanged -= mapaShapeMaquinaUi.ApontamentoAlarmeResumido_PropertyChanged;
            }
        }
        

        if (colecao is not null)
        {
            foreach (var item in colecao)
            {
                item.Alarmes.CollectionChanged += mapaShapeMaquinaUi.ApontamentoAlarmeResumido_CollectionChanged;
                item.PropertyChanged += mapaShapeMaquinaUi.ApontamentoAlarmeResumido_PropertyChanged;
            }
        }

        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPontosKdTreeApontamentoAlarmeResumido();
        if (mapaShapeMaquinaUi.ColecaoDeColecaoApontamentoAlarmeResumido is null)
        {
            return;
        }
        foreach (var item in mapaShapeMaquinaUi.ColecaoDeColecaoApontamentoAlarmeResumido)
        {
            mapaShapeMaquinaUi.MapaComponentMaquina.CriarOuReemplazarApontamentoAlarmeResumido(item);
        }
    }
    /// <summary>
    /// Flag callback. It takes the same summarised alarm group type, but subscribes only to each
    /// group's Alarmes collection and not to group PropertyChanged. It redraws through the
    /// control's image methods rather than a KD-tree layer.
    /// </summary>
    private static void BandeirasPropertyChanged(MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        var colecao = (ObservableCollection<ColecaoApontamentoAlarmeResumido>)e.NewValue!;
        var antigaColecao = (ObservableCollection<ColecaoApontamentoAlarmeResumido>)e.OldValue!;
        if (antigaColecao is not null)
        {
            antigaColecao.CollectionChanged -= mapaShapeMaquinaUi.Bandeiras_CollectionChanged;
        }

        if (colecao is not null)
        {
            colecao.CollectionChanged += mapaShapeMaquinaUi.Bandeiras_CollectionChanged;
        }
        if (antigaColecao is not null)
        {
            foreach (var item in antigaColecao)
            {
                item.Alarmes.CollectionChanged -= mapaShapeMaquinaUi.BandeirasAlarmes_CollectionChanged;
            }
        }


        if (colecao is not null)
        {
            foreach (var item in colecao)
            {
                item.Alarmes.CollectionChanged += mapaShapeMaquinaUi.BandeirasAlarmes_CollectionChanged;
            }
        }

        // All images are cleared, not only flags, before the flags are added again.
        mapaShapeMaquinaUi.ClearAllImages();
        // Unlike the other callbacks, this null check and the redraw use the new value from the
        // event arguments.
        if (colecao is null)
        {
            return;
        }
        // Flags are added one per alarm, flattening the groups: two groups holding 3 and 1 alarms
        // produce 4 AddBandeira calls.
        foreach (var colecaoItem in colecao)
        {
            foreach (var item in colecaoItem.Alarmes)
            {
                mapaShapeMaquinaUi.AddBandeira(item);
            }

        }
    }
    /// <summary>
    /// Same sequence for summarised point telemetry groups and their point KD-tree layer.
    /// </summary>
    private static void ColecaoDeColecaoTelemetriaPontualResumidaPropertyChanged(MapaShapeMaquinaUI mapaShapeMaquinaUi, AvaloniaPropertyChangedEventArgs e)
    {
        var colecao = (ObservableCollection<ColecaoTelemetriaPontualResumida>)e.NewValue!;
        var antigaColecao = (ObservableCollection<ColecaoTelemetriaPontualResumida>)e.OldValue!;
        if (antigaColecao is not null)
        {
            antigaColecao.CollectionChanged -= mapaShapeMaquinaUi.ColecaoTelemetriaPontualResumida_CollectionChanged;
        }
        
        if (colecao is not null)
        {
            colecao.CollectionChanged += mapaShapeMaquinaUi.ColecaoTelemetriaPontualResumida_CollectionChanged;
        }
        if (antigaColecao is not null)
        {
            foreach (var item in antigaColecao)
            {
                item.Telemetrias.CollectionChanged -= mapaShapeMaquinaUi.TelemetriaPontualResumida_CollectionChanged;
                item.PropertyChanged -= mapaShapeMaquinaUi.TelemetriaPontualResumida_PropertyChanged;
            }
        }
        

        if (colecao is not null)
        {
            foreach (var item in colecao)
            {
                item.Telemetrias.CollectionChanged += mapaShapeMaquinaUi.TelemetriaPontualResumida_CollectionChanged;
                item.PropertyChanged += mapaShapeMaquinaUi.TelemetriaPontualResumida_PropertyChanged;
            }
        }

        // Clearing before the loop makes the redraw a full replacement instead of adding on top of
        // the previous groups.
        mapaShapeMaquinaUi.MapaComponentMaquina.ClearAllLayerPontosKdTreeTelemetriaPontualResumida();
        if (mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaPontualResumida is null)
        {
            return;
        }

        foreach (var item in mapaShapeMaquinaUi.ColecaoDeColecaoTelemetriaPontualResumida)
        {
            mapaShapeMaquinaUi.MapaComponentMaquina.CriarOuReemplazarTelemetriaPontualResumida(item);
        }
    }
    #endregion
}
