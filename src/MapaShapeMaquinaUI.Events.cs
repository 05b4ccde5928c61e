/*
 * Keeps the map component in step with the control's observable collections. When the device list
 * changes, each device's eight alarm and telemetry sub-collections are added to or removed from
 * the matching collection of collections, and on removal the device's handlers are detached first.
 * Factory methods build collection and property handlers, store each under a key in one of two
 * dictionaries, and return it for subscription. When a handler fires, it finds its sender's
 * current position in the matching shape-information collection and passes that position to a
 * worker that updates MapaComponentMaquina. Fixed shape layers react only to additions, while
 * mutable layers also rebuild on removal, clear on reset and swap single entries on replace.
 */
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;

using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia;
public partial class MapaShapeMaquinaUI
{
	/// <summary>
	/// Handles changes to the device list. Add and Remove act per device on its eight
	/// sub-collections, Replace runs both of them, Reset rebuilds all eight targets, and Move
	/// changes nothing.
	/// </summary>
	private void DispositivoTrabalhandoPorAplicacao_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
	{
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				// OfType drops items that are not devices, nulls included; a null NewItems ends
				// the whole handler at once.
				var novosAdicionados = e.NewItems?.OfType<DispositivoTrabalhandoPorAplicacao>();
				if (novosAdicionados is null) return;

				foreach (var item in novosAdicionados)
				{
					// Each target collection may be null, and then the `?.` skips it, so that
					// sub-collection is not recorded anywhere.
					ColecaoDeColecaoApontamentoAlarme?.Add(item.ColecaoApontamentoAlarme);
					ColecaoDeColecaoTelemetriaPontual?.Add(item.ColecaoTelemetriaPontual);
					ColecaoDeColecaoTelemetriaIntermitente?.Add(item.ColecaoTelemetriaIntermitente);
					ColecaoDeColecaoTelemetriaContinua?.Add(item.ColecaoTelemetriaContinua);

					ColecaoDeColecaoApontamentoAlarmeResumido?.Add(item.ColecaoApontamentoAlarmeResumido);
					ColecaoDeColecaoTelemetriaPontualResumida?.Add(item.ColecaoTelemetriaPontualResumida);
					ColecaoDeColecaoTelemetriaIntermitenteResumida?.Add(item.ColecaoTelemetriaIntermitenteResumida);
					ColecaoDeColecaoTelemetriaContinuaResumida?.Add(item.ColecaoTelemetriaContinuaResumida);
				}
				break;
			case NotifyCollectionChangedAction.Remove:
				var novosRemovidos = e.OldItems?.OfType<DispositivoTrabalhandoPorAplicacao>();
				if (novosRemovidos is null) return;

				foreach (var item in novosRemovidos)
				{
					// The removed device's collections are detached first, so a later change on one
					// of them no longer reaches the map.
					item.ColecaoApontamentoAlarme.Alarmes.CollectionChanged -= ApontamentoAlarme_CollectionChanged;
					item.ColecaoApontamentoAlarme.PropertyChanged -= ApontamentoAlarme_PropertyChanged;
					// Each device sub-collection is subscribed twice: once to its inner list's
					// CollectionChanged and once to its own PropertyChanged.
					item.ColecaoTelemetriaPontual.Telemetrias.CollectionChanged -= TelemetriasPontoal_CollectionChanged;
					item.ColecaoTelemetriaPontual.PropertyChanged -= ColecaoTelemetriaPontual_PropertyChanged;
					item.ColecaoTelemetriaIntermitente.Telemetrias.CollectionChanged -= TelemetriasIntermitente_CollectionChanged;
					item.ColecaoTelemetriaIntermitente.PropertyChanged -= TelemetriaIntermitente_PropertyChanged;
					// The continuous telemetry list carries two collection handlers, and both come
					// off here; the other lists carry one each.
					item.ColecaoTelemetriaContinua.Telemetrias.CollectionChanged -= TelemetriasContinuasSecao_CollectionChanged;
					item.ColecaoTelemetriaContinua.Telemetrias.CollectionChanged -= TelemetriasContinuas_CollectionChanged;
					item.ColecaoTelemetriaContinua.PropertyChanged -= TelemetriaContinua_PropertyChanged;
					item.ColecaoApontamentoAlarmeResumido.Alarmes.CollectionChanged -= ApontamentoAlarmeResumido_CollectionChanged;
					item.ColecaoApontamentoAlarmeResumido.PropertyChanged -= ApontamentoAlarmeResumido_PropertyChanged;
					item.ColecaoTelemetriaPontualResumida.Telemetrias.CollectionChanged -= TelemetriaPontualResumida_CollectionChanged;
					item.ColecaoTelemetriaPontualResumida.PropertyChanged -= TelemetriaPontualResumida_PropertyChanged;
					item.ColecaoTelemetriaIntermitenteResumida.Telemetrias.CollectionChanged -= TelemetriaIntermitenteResumida_CollectionChanged;
					item.ColecaoTelemetriaIntermitenteResumida.PropertyChanged -= TelemetriaIntermitenteResumida_PropertyChanged;
					item.ColecaoTelemetriaContinuaResumida.Telemetrias.CollectionChanged -= TelemetriaContinuaResumida_CollectionChanged;
					item.ColecaoTelemetriaContinuaResumida.PropertyChanged -= TelemetriaContinuaResumida_PropertyChanged;

					// The index is a nullable int. When the target collection is null, the index
					// is null too, and the lifted comparison null >= 0 is false, so RemoveAt is
					// never reached.
					var index = ColecaoDeColecaoApontamentoAlarme?.IndexOf(item.ColecaoApontamentoAlarme);
					if (index >= 0)
					{
						// Only the first position holding this same sub-collection is removed, so
						// a sub-collection added twice leaves one copy behind.
						ColecaoDeColecaoApontamentoAlarme?.RemoveAt(index.Value);
					}

					index = ColecaoDeColecaoTelemetriaPontual?.IndexOf(item.ColecaoTelemetriaPontual);
					if (index >= 0)
					{
						ColecaoDeColecaoTelemetriaPontual?.RemoveAt(index.Value);
					}

					index = ColecaoDeColecaoTelemetriaIntermitente?.IndexOf(item.ColecaoTelemetriaIntermitente);
					if (index >= 0)
					{
						ColecaoDeColecaoTelemetriaIntermitente?.RemoveAt(index.Value);
					}

					index = ColecaoDeColecaoTelemetriaContinua?.IndexOf(item.ColecaoTelemetriaContinua);
					if (index >= 0)
					{
						ColecaoDeColecaoTelemetriaContinua?.RemoveAt(index.Value);
					}

					index = ColecaoDeColecaoApontamentoAlarmeResumido?.IndexOf(item.ColecaoApontamentoAlarmeResumido);
					if (index >= 0)
					{
						ColecaoDeColecaoApontamentoAlarmeResumido?.RemoveAt(index.Value);
					}

					index = ColecaoDeColecaoTelemetriaPontualResumida?.IndexOf(item.ColecaoTelemetriaPontualResumida);
					if (index >= 0)
					{
						ColecaoDeColecaoTelemetriaPontualResumida?.RemoveAt(index.Value);
					}

					index = ColecaoDeColecaoTelemetriaIntermitenteResumida?.IndexOf(item.ColecaoTelemetriaIntermitenteResumida);
					if (index >= 0)
					{
						ColecaoDeColecaoTelemetriaIntermitenteResumida?.RemoveAt(index.Value);
					}

					index = ColecaoDeColecaoTelemetriaContinuaResumida?.IndexOf(item.ColecaoTelemetriaContinuaResumida);
					if (index >= 0)
					{
						ColecaoDeColecaoTelemetriaContinuaResumida?.RemoveAt(index.Value);
					}
				}
				break;
			case NotifyCollectionChangedAction.Replace:
				// A replaced device is removed and the incoming one added, as the two cases above do.
				DispositivoTrabalhandoPorAplicacao_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, e.OldItems, e.OldStartingIndex));
				// Remove runs before Add. For a device replaced by itself, its sub-collections are
				// taken out and then put back.
				DispositivoTrabalhandoPorAplicacao_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, e.NewItems, e.NewStartingIndex));
				break;
			// Each of the eight targets gets a new empty collection, including any that were null,
			// so Add records into all of them after a reset. The devices still in memory are not
			// walked, and their handlers stay attached.
			case NotifyCollectionChangedAction.Reset:
				ColecaoDeColecaoApontamentoAlarme = [];
				ColecaoDeColecaoTelemetriaPontual = [];
				ColecaoDeColecaoTelemetriaIntermitente = [];
				ColecaoDeColecaoTelemetriaContinua = [];

				ColecaoDeColecaoApontamentoAlarmeResumido = [];
				ColecaoDeColecaoTelemetriaPontualResumida = [];
				ColecaoDeColecaoTelemetriaIntermitenteResumida = [];
				ColecaoDeColecaoTelemetriaContinuaResumida = [];
				break;
		}
	}

	/// <summary>
	/// Builds a handler that finds its item's current layer index each time it fires, and records
	/// it under the key. When the key already exists, the stored handler is replaced. The
	/// dictionary then holds only the newest handler for that key, and the older one is not
	/// detached here. As it captures nothing but this control, every handler built here equals
	/// the others, so a -= of any of them takes off the one an item holds.
	/// </summary>
	private NotifyCollectionChangedEventHandler InformacaoShapePonto_CollectionChanged(int index, string key)
	{
		// The index argument goes unused. The lambda copies the collection with ToList so that
		// List.FindIndex can be used, then matches the item whose Pontos is the sender by
		// reference. If no item matches, the position is -1, and it is passed on unchanged.
		var method = new NotifyCollectionChangedEventHandler((sender, args) =>
		{
			if (sender is null) return;
			InformacaoShapePontoCollectionChanged(sender, args, ColecaoDeInformacaoShapePonto.ToList().FindIndex(x => x.Pontos == sender));
		});

		if (eventCollectionHandlerDictionary.TryAdd(key, method))
			return method;

		_ = eventCollectionHandlerDictionary.Remove(key);
		eventCollectionHandlerDictionary.Add(key, method);
		return method;
	}

	/// <summary>
	/// Fixed point layers react only to additions. Remove, Replace, Reset and Move are ignored, so
	/// the tree keeps whatever was added before.
	/// </summary>
	private void InformacaoShapePontoCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e, int index)
	{
		if (e.Action != NotifyCollectionChangedAction.Add) return;
		// Cast throws InvalidCastException if any added item is not a ShapePonto. A null NewItems
		// yields a null array, which is passed on as it is.
		var novosAdicionados = e.NewItems?.Cast<ShapePonto>().Select(x => x.Ponto).ToArray();

		MapaComponentMaquina.AddToLayerKdTreePontos(index, novosAdicionados);
	}

	/// <summary>
	/// Works like the point handler factory, but matches the item whose Linhas is the sender in
	/// ColecaoDeInformacaoShapeLinha.
	/// </summary>
	private NotifyCollectionChangedEventHandler InformacaoShapeLinha_CollectionChanged(int index, string key)
	{
		var method = new NotifyCollectionChangedEventHandler((sender, args) =>
		{
			if (sender is null) return;
			InformacaoShapeLinhaCollectionChanged(sender, args, ColecaoDeInformacaoShapeLinha.ToList().FindIndex(x => x.Linhas == sender));
		});

		if (eventCollectionHandlerDictionary.TryAdd(key, method))
			return method;

		_ = eventCollectionHandlerDictionary.Remove(key);
		eventCollectionHandlerDictionary.Add(key, method);
		return method;
	}

	/// <summary>
	/// Only additions reach the line tree, each ShapeLinha reduced to its Linha. A non-ShapeLinha
	/// item makes Cast throw.
	/// </summary>
	private void InformacaoShapeLinhaCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e, int index)
	{
		if (e.Action != NotifyCollectionChangedAction.Add) return;
		var novosAdicionados = e.NewItems?.Cast<ShapeLinha>().Select(x => x.Linha).ToArray();

		MapaComponentMaquina.AddToLayerKdTreePolyline(index, novosAdicionados);
	}

	/// <summary>
	/// Works like the point handler factory, but matches the item whose Poligonos is the sender in
	/// ColecaoDeInformacaoShapePoligono.
	/// </summary>
	private NotifyCollectionChangedEventHandler InformacaoShapePoligono_CollectionChanged(int index, string key)
	{
		var method = new NotifyCollectionChangedEventHandler((sender, args) =>
		{
			if (sender is null) return;
			InformacaoShapePoligonoCollectionChanged(sender, args, ColecaoDeInformacaoShapePoligono.ToList().FindIndex(x => x.Poligonos == sender));
		});

		if (eventCollectionHandlerDictionary.TryAdd(key, method))
			return method;

		_ = eventCollectionHandlerDictionary.Remove(key);
		eventCollectionHandlerDictionary.Add(key, method);
		return method;
	}

	/// <summary>
	/// Only additions reach the polygon tree, each ShapePoligono reduced to its Poligono. A
	/// non-ShapePoligono item makes Cast throw.
	/// </summary>
	private void InformacaoShapePoligonoCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e, int index)
	{
		if (e.Action != NotifyCollectionChangedAction.Add) return;
		var novosAdicionados = e.NewItems?.Cast<ShapePoligono>().Select(x => x.Poligono).ToArray();

		MapaComponentMaquina.AddToLayerKdTreePolygonos(index, novosAdicionados);
	}

	/// <summary>
	/// Works like the fixed point factory, but searches ColecaoDeInformacaoShapePontoMutable, so a
	/// mutable item's position counts only among mutable items.
	/// </summary>
	private NotifyCollectionChangedEventHandler InformacaoShapePontoMutable_CollectionChanged(int index, string key)
	{
		var method = new NotifyCollectionChangedEventHandler((sender, args) =>
		{
			if (sender is null) return;
			InformacaoShapePontoMutableCollectionChanged(sender, args, ColecaoDeInformacaoShapePontoMutable.ToList().FindIndex(x => x.Pontos == sender));
		});

		if (eventCollectionHandlerDictionary.TryAdd(key, method))
			return method;

		_ = eventCollectionHandlerDictionary.Remove(key);
		eventCollectionHandlerDictionary.Add(key, method);
		return method;
	}

	/// <summary>
	/// The mutable point layer follows every change except Move. Add appends, Remove rebuilds,
	/// Reset empties and Replace overwrites single positions.
	/// </summary>
	private void InformacaoShapePontoMutableCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e, int index)
	{
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				var novos = e.NewItems?.Cast<ShapePonto>().Select(x => x.Ponto).ToArray();
				MapaComponentMaquina.AddToLayerPontosMutable(index, novos);
				break;
			case NotifyCollectionChangedAction.Remove when index >= 0:
				// A removal rebuilds the layer at this index from the points that remain. An item
				// no longer on the map has index -1 and no layer, so its removals change nothing.
				CriarOuReemplazarLayerPontosMutable(ColecaoDeInformacaoShapePontoMutable[index], index);
				break;
			// Unlike Remove, neither Reset nor Add checks the index, so a -1 position is passed
			// straight to the map component.
			case NotifyCollectionChangedAction.Reset:
				MapaComponentMaquina.ClearSpecificLayerPontosMutablePontos(index);
				break;
			// Each replaced item goes to NewStartingIndex plus its offset. For example, two items
			// replaced from start 3 land at positions 3 and 4. An item that is not a ShapePonto is
			// skipped, but its position still counts toward the offset.
			case NotifyCollectionChangedAction.Replace:
				if (e.NewItems is not null)
				{
					for (int i = 0; i < e.NewItems.Count; i++)
					{
						if (e.NewItems[i] is ShapePonto shapePonto)
						{
							MapaComponentMaquina.ReplacePontoToLayerPontosMutable(index, e.NewStartingIndex + i, shapePonto.Ponto);
						}
					}
				}
				break;
		}
	}

	/// <summary>
	/// Works like the mutable point factory, keyed into the same collection dictionary, but matches
	/// Linhas in ColecaoDeInformacaoShapeLinhaMutable.
	/// </summary>
	private NotifyCollectionChangedEventHandler InformacaoShapeLinhaMutable_CollectionChanged(int index, string key)
	{
		var method = new NotifyCollectionChangedEventHandler((sender, args) =>
		{
			if (sender is null) return;
			InformacaoShapeLinhaMutableCollectionChanged(sender, args, ColecaoDeInformacaoShapeLinhaMutable.ToList().FindIndex(x => x.Linhas == sender));
		});

		if (eventCollectionHandlerDictionary.TryAdd(key, method))
			return method;

		_ = eventCollectionHandlerDictionary.Remove(key);
		eventCollectionHandlerDictionary.Add(key, method);
		return method;
	}

	/// <summary>
	/// Handles the same four actions as the mutable point worker, with lines in place of points.
	/// </summary>
	private void InformacaoShapeLinhaMutableCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e, int index)
	{
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				var novos = e.NewItems?.Cast<ShapeLinha>().Select(x => x.Linha).ToArray();
				MapaComponentMaquina.AddToLayerPolylineMutable(index, novos);
				break;
			case NotifyCollectionChangedAction.Remove when index >= 0:
				// A removal rebuilds the line layer at this index from the lines that remain.
				CriarOuReemplazarLayerPolyLineMutable(ColecaoDeInformacaoShapeLinhaMutable[index], index);
				break;
			case NotifyCollectionChangedAction.Reset:
				MapaComponentMaquina.ClearSpecificLayerPolylineMutablePolyline(index);
				break;
			// Replacements map to NewStartingIndex plus offset, so a single line replaced at 0
			// overwrites entry 0 of this layer.
			case NotifyCollectionChangedAction.Replace:
				if (e.NewItems is not null)
				{
					for (int i = 0; i < e.NewItems.Count; i++)
					{
						if (e.NewItems[i] is ShapeLinha shapeLinha)
						{
							MapaComponentMaquina.ReplacePolylineToLayerPolylineMutable(index, e.NewStartingIndex + i, shapeLinha.Linha);
						}
					}
				}
				break;
		}
	}

	/// <summary>
	/// Works like the mutable point factory, but matches Poligonos in
	/// ColecaoDeInformacaoShapePoligonoMutable.
	/// </summary>
	private NotifyCollectionChangedEventHandler InformacaoShapePoligonoMutable_CollectionChanged(int index, string key)
	{
		var method = new NotifyCollectionChangedEventHandler((sender, args) =>
		{
			if (sender is null) return;
			InformacaoShapePoligonoMutableCollectionChanged(sender, args, ColecaoDeInformacaoShapePoligonoMutable.ToList().FindIndex(x => x.Poligonos == sender));
		});

		if (eventCollectionHandlerDictionary.TryAdd(key, method))
			return method;

		_ = eventCollectionHandlerDictionary.Remove(key);
		eventCollectionHandlerDictionary.Add(key, method);
		return method;
	}

	/// <summary>
	/// Handles the same four actions as the mutable point worker, with polygons in place of points.
	/// </summary>
	private void InformacaoShapePoligonoMutableCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e, int index)
	{
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				var novos = e.NewItems?.Cast<ShapePoligono>().Select(x => x.Poligono).ToArray();
				MapaComponentMaquina.AddToLayerPolygonosMutable(index, novos);
				break;
			case NotifyCollectionChangedAction.Remove when index >= 0:
				// A removal rebuilds the polygon layer at this index from the polygons that remain.
				CriarOuReemplazarLayerPolygonosMutable(ColecaoDeInformacaoShapePoligonoMutable[index], index);
				break;
			case NotifyCollectionChangedAction.Reset:
				MapaComponentMaquina.ClearSpecificLayerPolygonMutablePolygon(index);
				break;
			// Replacements map to NewStartingIndex plus offset. A non-ShapePoligono item is
			// skipped without shifting the positions after it.
			case NotifyCollectionChangedAction.Replace:
				if (e.NewItems is not null)
				{
					for (int i = 0; i < e.NewItems.Count; i++)
					{
						if (e.NewItems[i] is ShapePoligono shapePolygon)
						{
							MapaComponentMaquina.ReplacePolygonToLayerPolygonMutable(index, e.NewStartingIndex + i, shapePolygon.Poligono);
						}
					}
				}
				break;
		}
	}

	/// <summary>
	/// Property handlers are kept in their own dictionary, so one key can hold both a collection
	/// handler and a property handler. The index argument is unused here too.
	/// </summary>
	private PropertyChangedEventHandler InformacaoShapePonto_PropertyChanged(int index, string key)
	{
		var method = new PropertyChangedEventHandler((sender, args) =>
		{
			if (sender is null) return;
			// The explicit cast throws InvalidCastException if the sender is of another type. The
			// position is looked up again each time the event fires, so it stays current after
			// items move.
			InformacaoShapePontoPropertyChanged(sender, args, ColecaoDeInformacaoShapePonto.IndexOf((InformacaoShapePonto)sender));
		});

		if (eventPropertyHandlerDictionary.TryAdd(key, method))
			return method;

		_ = eventPropertyHandlerDictionary.Remove(key);
		eventPropertyHandlerDictionary.Add(key, method);
		return method;
	}

	private void InformacaoShapePontoPropertyChanged(object sender, PropertyChangedEventArgs e, int index)
	{
		var informacao = (InformacaoShapePonto)sender;
		// Property names are matched as exact strings, and any other property change is ignored.
		switch (e.PropertyName)
		{
			case "Visivel":
				MapaComponentMaquina.ShowHideSpecificLayerShapePontos(index, informacao.Visivel);
				break;
			case "Legenda":
				MapaComponentMaquina.SetNewLegendaInformacaoShapePonto(index, informacao.Legenda);
				break;
			case "Coluna":
				// The map receives a value one lower than Coluna. For example, a Coluna of 1
				// arrives as 0 and a Coluna of 4 arrives as 3.
				MapaComponentMaquina.SetNewColunaInformacaoShapePonto(index, (int)informacao.Coluna - 1);
				break;
		}
	}

	private PropertyChangedEventHandler InformacaoShapeLinha_PropertyChanged(int index, string key)
	{
		var method = new PropertyChangedEventHandler((sender, args) =>
		{
			if (sender is null) return;
			InformacaoShapeLinhaPropertyChanged(sender, args, ColecaoDeInformacaoShapeLinha.IndexOf((InformacaoShapeLinha)sender));
		});

		if (eventPropertyHandlerDictionary.TryAdd(key, method))
			return method;

		_ = eventPropertyHandlerDictionary.Remove(key);
		eventPropertyHandlerDictionary.Add(key, method);
		return method;
	}

	/// <summary>
	/// Forwards the same three properties as the point worker to the line layer at this position,
	/// with Coluna lowered by one.
	/// </summary>
	private void InformacaoShapeLinhaPropertyChanged(object sender, PropertyChangedEventArgs e, int index)
	{
		var informacao = (InformacaoShapeLinha)sender;
		switch (e.PropertyName)
		{
			case "Visivel":
				MapaComponentMaquina.ShowHideSpecificLayerShapeLinha(index, informacao.Visivel);
				break;
			case "Legenda":
				MapaComponentMaquina.SetNewLegendaInformacaoShapeLinha(index, informacao.Legenda);
				break;
			case "Coluna":
				MapaComponentMaquina.SetColunaInformacaoShapeLinha(index, (int)informacao.Coluna - 1);
				break;
		}
	}

	private PropertyChangedEventHandler InformacaoShapePoligono_PropertyChanged(int index, string key)
	{
		var method = new PropertyChangedEventHandler((sender, args) =>
		{
			if (sender is null) return;
			InformacaoShapePoligonoPropertyChanged(sender, args, ColecaoDeInformacaoShapePoligono.IndexOf((InformacaoShapePoligono)sender));
		});

		if (eventPropertyHandlerDictionary.TryAdd(key, method))
			return method;

		_ = eventPropertyHandlerDictionary.Remove(key);
		eventPropertyHandlerDictionary.Add(key, method);
		return method;
	}

	/// <summary>
	/// Forwards Visivel, Legenda and Coluna to the polygon layer at this position, with Coluna
	/// lowered by one.
	/// </summary>
	private void InformacaoShapePoligonoPropertyChanged(object sender, PropertyChangedEventArgs e, int index)
	{
		var informacao = (InformacaoShapePoligono)sender;
		switch (e.PropertyName)
		{
			case "Visivel":
				MapaComponentMaquina.ShowHideSpecificLayerShapePolygon(index, informacao.Visivel);
				break;
			case "Legenda":
				MapaComponentMaquina.SetNewLegendaInformacaoShapePolygono(index, informacao.Legenda);
				break;
			case "Coluna":
				MapaComponentMaquina.SetColunaInformacaoShapePolygono(index, (int)informacao.Coluna - 1);
				break;
		}
	}

	/// <summary>
	/// The sender is cast to InformacaoShapePonto, the same type as fixed points, but its position
	/// is looked up in the mutable collection, so the worker receives its mutable index.
	/// </summary>
	private PropertyChangedEventHandler InformacaoShapePontoMutable_PropertyChanged(int index, string key)
	{
		var method = new PropertyChangedEventHandler((sender, args) =>
		{
			if (sender is null) return;
			InformacaoShapePontoMutablePropertyChanged(sender, args, ColecaoDeInformacaoShapePontoMutable.IndexOf((InformacaoShapePonto)sender));
		});

		if (eventPropertyHandlerDictionary.TryAdd(key, method))
			return method;

		_ = eventPropertyHandlerDictionary.Remove(key);
		eventPropertyHandlerDictionary.Add(key, method);
		return method;
	}
}
