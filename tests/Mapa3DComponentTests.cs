/*
 * Runs the 3D map control end to end on Avalonia's headless platform. Each test builds a
 * Mapa3DComponent, shows it through Show and pumps frames with Frames. It then reads two kinds of
 * state: the stub engine's static state (the current scene, Renderer2D.Triangles,
 * GPUContext.GL.Calls, Time.FrameCount) and the control's private fields, fetched by reflection
 * through Campo and E. Expected scene coordinates come from positions built by M and the mapping
 * in the class summary. The scene, the systems, Time and the window are all static, so every test
 * must go through Show before it reads anything; Show closes the previous window and resets the
 * frame time.
 */
using System.Collections.ObjectModel;
using System.Numerics;
using System.Reflection;
using Arch.Core;
using Arch.Core.Extensions;
using Arch.Relationships;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Solribex.Apresentacao.Graficos.Legendas;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Dominio.Mensagens.ModuloSensoriamento.SensorStatus;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Alarmes;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using Solribex.Maquina.Cadastro.Mapas.Avalonia;
using Solribex.Maquina.Mensagens.ModuloOperacao;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinuaResumida.Dados;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Dimensions.Speed;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using SolribexEngine;
using SolribexEngine.Components;
using SolribexEngine.Geometry;
using SolribexEngine.Renderer;
using SolribexEngine.Util;
using Xunit;
using static SolribexEngine.Scene;

namespace Solribex.Mapas.Tests;

/// <summary>
/// The 3D map in a headless window, its frames pumped by render ticks. Positions are in metres
/// (x east, y north) from (0°, 45° W), where the first position received anchors the scene, so
/// (x, y) lands at (-y, 0, -x) * 0.3 in the scene.
/// </summary>
public class Mapa3DComponentTests
{
    /// <summary>
    /// Following LegendWithPaint's rule, values below 10 take the first paint (width 2, colour 10,
    /// 20, 30) and values of 10 or more the second (width 4, colour 200, 100, 50). The tests pick
    /// one or the other with Coluna1 = 5 or 15.
    /// </summary>
    private static readonly LegendWithPaint Legenda = new([10], [new Paint(2, new Color(10, 20, 30, 255)), new Paint(4, new Color(200, 100, 50, 255))]);

    [AvaloniaFact]
    public void IniciaRedimensionaEDesenhaUmQuadro()
    {
        var map = new Mapa3DComponent();
        int iniciado = 0;
        map.Map3DInitialized += (_, _) => iniciado++;
        map.SetVehiclePosition(M(10, 20));
        var poligonos = new InformacaoShapePoligono(Legenda);
        poligonos.Poligonos.Add(new ShapePoligono(Anel(M(0, 0), M(10, 0), M(10, 20))) { Coluna1 = 5 });
        var linhas = new InformacaoShapeLinha(Legenda);
        linhas.Linhas.Add(new ShapeLinha(new GeoPolyLine2D(M(0, 0), M(10, 20))));
        map.ColecaoDeInformacaoShapePoligonoMutable = [poligonos];
        map.ColecaoDeInformacaoShapeLinhaMutable = [linhas];
        map.ColecaoDeColecaoTelemetriaContinuaResumida = [Telemetria(M(0, 0), M(0, 10), M(10, 10))];
        Show(map);

        Assert.Equal(1, iniciado);
        Entity camera = E(map, "camera"), arrow = E(map, "arrow");
        Assert.Equal(camera, CurrentScene.MainCamera);
        Assert.Equal("Camera", camera.Get<TagComponent>().Name);
        var perspectiva = Assert.IsType<PerspectiveCamera>(camera.Get<Camera>());
        // The aspect 800f / 600 is the window size set in Show.
        Assert.Equal((MathF.PI / 4, 800f / 600, 0.1f, 1e6f), (perspectiva.FovY, perspectiva.Aspect, perspectiva.Near, perspectiva.Far));
        // The camera sits 6 up and 10 behind its parent. The next assertion's forward axis, (0,
        // -6, -13) from (0, 6, 10), aims at (0, 0, -3), a ground point 3 units ahead of the arrow.
        Near(new Vector3(0, 6, 10), Local(camera).Position);
        Near(Vector3.Normalize(new Vector3(0, -6, -13)), Vector3.Transform(-Vector3.UnitZ, Local(camera).Rotation));
        // Because the arrow is the camera's parent, RenderSystem places the camera's world
        // transform under the arrow's.
        Assert.Contains(arrow.GetRelationships<ParentOf>(), r => r.Key == camera);
        Assert.Equal([true, false, false, false, false, false], Visiveis(map, "arrow", "genericTractor", "sprayer", "markA", "markB", "flag"));
        // Both model cursors carry a TractorController, whose private fields other tests read
        // back.
        Assert.IsType<TractorController>(E(map, "genericTractor").Get<ScriptComponet>().behaviour);
        Assert.IsType<TractorController>(E(map, "sprayer").Get<ScriptComponet>().behaviour);
        Near(Vector3.Zero, Local(arrow).Position); // the call before OnInit was dropped

        // A frame: polygons, then telemetry areas, then lines, with depth testing off meanwhile;
        // then the world transforms follow the arrow, which carries the camera.
        map.SetVehiclePosition(M(10, 20));
        // Heading 0 gives the arrow a 90° turn about y, the quaternion (0, √½, 0, √½); heading 90
        // leaves it at identity.
        map.SetVehicleHeading(new ArcDegree(0));
        Frames();
        var desenhados = new[] { Campo<List<List<Polygon3D>>>(map, "polygons")[0][0].Vertices, Campo<List<Polygon3D>>(map, "polygonsImutables")[0].Vertices, Campo<List<List<Polyline3D>>>(map, "lines")[0][0].Vertices };
        // Renderer2D.Begin clears Triangles, so the list holds only this frame's batch. xUnit
        // compares the arrays element by element and in order.
        Assert.Equal(desenhados, Renderer2D.Triangles);
        // The host clears GL.Calls before each frame, so only this frame is checked: one DepthTest
        // disable followed by one enable.
        Assert.Equal([(Silk.NET.OpenGLES.GLEnum.DepthTest, false), (Silk.NET.OpenGLES.GLEnum.DepthTest, true)], GPUContext.GL.Calls);
        // Worked: the arrow sits at (-6, 0, -3) with the 90° yaw from heading 0. That yaw turns
        // the camera's local (0, 6, 10) into (10, 6, 0), and adding the parent's position gives
        // (4, 6, -3).
        Near(new Vector3(4, 6, -3), camera.Get<TransformComponent>().worldTransform.Position);
    }

    [AvaloniaFact]
    public void VeiculoCursoresEPontos()
    {
        var map = new Mapa3DComponent();
        Show(map);
        string[] cursores = ["arrow", "genericTractor", "sprayer"];
        // All three cursors move together, whether or not they are visible.
        map.SetVehiclePosition(M(0, 0));
        Assert.All(cursores, c => Near(Vector3.Zero, Local(E(map, c)).Position));
        map.SetVehiclePosition(M(10, 20));
        map.SetVehicleHeading(new ArcDegree(90));
        // M(10, 20) is 10 m east and 20 m north, so it maps to (-20, 0, -10) × 0.3 = (-6, 0, -3).
        Assert.All(cursores, c => Near(new Vector3(-6, 0, -3), Local(E(map, c)).Position));
        Assert.All(cursores, c => Near(Quaternion.Identity, Local(E(map, c)).Rotation));

        // The vehicle's status: heading only above 1 km/h; speed in m/s, doubled, times 0.3.
        var veiculo = new DispositivoTrabalhando(new IdentidadeDispositivo("Trator"), Status(M(0, 0), 0, 0));
        map.SelectedVehicle = veiculo;
        veiculo.Status = Status(M(20, 20), 0, 36);
        Assert.All(cursores, c => Near(new Vector3(-6, 0, -6), Local(E(map, c)).Position));
        // At 36 km/h, which is above 1 km/h, heading 0 is applied as the 90° turn about y.
        Assert.All(cursores, c => Near(new Quaternion(0, MathF.Sqrt(.5f), 0, MathF.Sqrt(.5f)), Local(E(map, c)).Rotation));
        var trator = (TractorController)E(map, "genericTractor").Get<ScriptComponet>().behaviour;
        // Worked: 36 km/h is 10 m/s, and 10 × 2 × 0.3 = 6.
        Assert.Equal(6f, Campo<float>(trator, "velocity"), 4);
        // The fourth sample turns the axle by minus the angle between the last two moves.
        veiculo.Status = Status(M(20, 40), 90, 0.5);
        // M(20, 40) maps to (-40, 0, -20) × 0.3 = (-12, 0, -6). The position is taken even though
        // the speed is too low for the heading.
        Assert.All(cursores, c => Near(new Vector3(-12, 0, -6), Local(E(map, c)).Position));
        // At 0.5 km/h the heading of 90 is not applied, so the arrow keeps the previous 90° yaw
        // instead of returning to identity.
        Near(new Quaternion(0, MathF.Sqrt(.5f), 0, MathF.Sqrt(.5f)), Local(E(map, "arrow")).Rotation);
        // The angle is negative here. The positive acos(0.8) in SoOVeiculoSelecionadoMoveEVira
        // comes from a bend to the right.
        Assert.Equal(-MathF.Atan(.5f), Campo<float>(trator, "axisAngle"), 4);

        Assert.Equal([true, false, false], Visiveis(map, cursores));
        // Each call shows the next cursor in the order arrow, genericTractor, sprayer and then
        // back, with exactly one visible at a time.
        map.ChangeCursor();
        Assert.Equal([false, true, false], Visiveis(map, cursores));
        map.ChangeCursor();
        Assert.Equal([false, false, true], Visiveis(map, cursores));
        map.ChangeCursor();
        Assert.Equal([true, false, false], Visiveis(map, cursores));

        // The marks are placed like the cursors: M(5, 5) gives (-1.5, 0, -1.5).
        map.PontoA = M(5, 5);
        map.PontoB = M(10, 20);
        Near(new Vector3(-1.5f, 0, -1.5f), Local(E(map, "markA")).Position);
        Near(new Vector3(-6, 0, -3), Local(E(map, "markB")).Position);
        // Mark A takes the arrow's current rotation.
        Near(Local(E(map, "arrow")).Rotation, Local(E(map, "markA")).Rotation);
        Assert.Equal([true, true], Visiveis(map, "markA", "markB"));
        // Null hides only mark A; mark B stays visible where it was.
        map.PontoA = null;
        Assert.Equal([false, true], Visiveis(map, "markA", "markB"));
    }

    [AvaloniaFact]
    public void SoOVeiculoSelecionadoMoveEVira()
    {
        var map = new Mapa3DComponent();
        Show(map);
        map.SetVehiclePosition(M(0, 0));
        var a = new DispositivoTrabalhando(new IdentidadeDispositivo("A"), Status(M(0, 0), 0, 0));
        var b = new DispositivoTrabalhando(new IdentidadeDispositivo("B"), Status(M(0, 10), 0, 0));
        map.SelectedVehicle = a;
        // Selecting b replaces a, and from then on a's status changes are not followed.
        map.SelectedVehicle = b;
        a.Status = Status(M(50, 50), 0, 0);
        // Neither a's move to M(50, 50) nor selecting b moved the arrow: b's status alone would
        // have put it at (-3, 0, 0).
        Near(Vector3.Zero, Local(E(map, "arrow")).Position);

        // A bend to the right turns the axle the other way from a bend to the left; then straight on.
        var trator = E(map, "genericTractor").Get<ScriptComponet>().behaviour;
        foreach (var (x, y) in new[] { (0, 10), (0, 20), (6, 28) })
            b.Status = Status(M(x, y), 0, 0);
        // Worked: the last two moves are 10 m north and then (6, 8) m. Their cosine is (0·6 +
        // 10·8) / (10·10) = 0.8.
        Assert.Equal(MathF.Acos(.8f), Campo<float>(trator, "axisAngle"), 4);
        foreach (var (x, y) in new[] { (10, 32), (14, 36), (18, 40) })
            b.Status = Status(M(x, y), 0, 0); // the last two moves round to a cosine past 1
        // Each move is (4, 4), and the test expects 0 rather than NaN from a cosine rounded past
        // 1.
        Assert.Equal(0, Campo<float>(trator, "axisAngle"), 3);
    }

    [AvaloniaFact]
    public void LimparAntesDeMostrarNaoFalha()
    {
        // These values are set, and then cleared, before the control is ever shown.
        var map = new Mapa3DComponent { PontoA = M(5, 5), PontoB = M(5, 5), Bandeiras = [new ColecaoApontamentoAlarmeResumido(Legenda)] };
        map.PontoA = null;
        map.PontoB = null;
        map.Bandeiras.Clear();
        map.ChangeCursor(); // dropped, as the Set* calls are
        Show(map);
        // Only the default arrow is expected visible. The marks and the flag stay hidden because
        // their values were cleared before showing.
        Assert.Equal([true, false, false, false, false], Visiveis(map, "arrow", "genericTractor", "markA", "markB", "flag"));
    }

    [AvaloniaFact]
    public void RodasEEixoSeguemVelocidadeEAngulo()
    {
        var map = new Mapa3DComponent();
        // A fixed 1 s frame makes the wheel angles below exact multiples of the frame count.
        Show(map, 1);
        // Through the map the controllers get 2 × 0.3 = 0.6; the axle angle 0.3 passes through
        // unscaled.
        map.SetVelocity(2);
        map.SetAngleAxis(.3f);
        foreach (var cursor in new[] { "genericTractor", "sprayer" })
        {
            var controller = E(map, cursor).Get<ScriptComponet>().behaviour;
            Assert.Equal((.6f, .3f), (Campo<float>(controller, "velocity"), Campo<float>(controller, "axisAngle")));
        }

        // The placeholder art has no wheels: a tractor with them, built by hand.
        var scene = CurrentScene;
        // CreateEntity puts these entities in the scene's Entities. The stub ScriptSystem finds
        // the script added below there, so each frame runs its OnUpdate.
        Entity trator = scene.CreateEntity("Trator"), eixo = scene.CreateEntity("Eixo"),
            frontais = scene.CreateEntity("Rodas frontais"), traseiras = scene.CreateEntity("Rodas traseiras");
        scene.MakeParent(trator, eixo);
        scene.MakeParent(eixo, frontais);
        scene.MakeParent(trator, traseiras);
        var tractor = new TractorController();
        trator.Add(new ScriptComponet { behaviour = tractor });
        // SetEntity must come before OnCreate, because a Behaviour reaches its entity only through
        // the field it sets.
        tractor.SetEntity(trator);
        tractor.OnCreate();
        // Called on the controller directly, so its speed is 2, not 2 × 0.3.
        tractor.SetVelocity(2);
        tractor.SetAngleAxis(.3f);
        // One pump may run two frames, so the expected angles use the count returned.
        var quadros = Frames(); // 1 s each
        // Each 1 s frame adds -2 / 1.435 of pitch to the front wheels and -2 / 1.945 to the rear
        // ones. Only the axle and the front wheels carry the yaw of 0.3.
        Near(Quaternion.CreateFromYawPitchRoll(.3f, -2 / 1.435f * quadros, 0), Local(frontais).Rotation);
        Near(Quaternion.CreateFromYawPitchRoll(0, -2 / 1.945f * quadros, 0), Local(traseiras).Rotation);
        Near(Quaternion.CreateFromYawPitchRoll(.3f, 0, 0), Local(eixo).Rotation);
    }

    [AvaloniaFact]
    public void BandeiraSegueOsAlarmes()
    {
        var map = new Mapa3DComponent();
        Show(map);
        map.SetVehiclePosition(M(0, 0));
        var bandeiras = new ObservableCollection<ColecaoApontamentoAlarmeResumido>();
        map.Bandeiras = bandeiras;
        var colecao = new ColecaoApontamentoAlarmeResumido(Legenda);
        // Only alarms with the Bandeira identity place the flag. The other alarm, at M(20, 20),
        // would give (-6, 0, -6) and is ignored.
        colecao.Alarmes.Add(Alarme(FabricaIdentidadeAlarmeVeiculo.Bandeira, M(5, 5)));
        colecao.Alarmes.Add(Alarme(new IdentidadeAlarme("Outro"), M(20, 20)));
        bandeiras.Add(colecao);
        Near(new Vector3(-1.5f, 0, -1.5f), Local(E(map, "flag")).Position);
        Assert.Equal([true], Visiveis(map, "flag"));

        // A newer flag alarm moves the flag to its own position: M(10, 20) gives (-6, 0, -3).
        colecao.Alarmes.Add(Alarme(FabricaIdentidadeAlarmeVeiculo.Bandeira, M(10, 20)));
        Near(new Vector3(-6, 0, -3), Local(E(map, "flag")).Position);
        colecao.Visivel = false;
        Assert.Equal([false], Visiveis(map, "flag"));
        colecao.Visivel = true;
        Assert.Equal([true], Visiveis(map, "flag"));
        var outra = new ColecaoApontamentoAlarmeResumido(Legenda);
        bandeiras[0] = outra; // an item that comes in by Replace is followed as an added one
        outra.Alarmes.Add(Alarme(FabricaIdentidadeAlarmeVeiculo.Bandeira, M(5, 5)));
        Near(new Vector3(-1.5f, 0, -1.5f), Local(E(map, "flag")).Position);
        // Clearing the outer collection leaves no alarms, and the flag is hidden.
        bandeiras.Clear();
        Assert.Equal([false], Visiveis(map, "flag"));
    }

    [AvaloniaFact]
    public void ValoresLigadosAntesDeMostrar()
    {
        var colecao = new ColecaoApontamentoAlarmeResumido(Legenda);
        colecao.Alarmes.Add(Alarme(FabricaIdentidadeAlarmeVeiculo.Bandeira, M(5, 5)));
        // PontoA = M(0, 0) is the first position the control receives, so the anchor is the
        // helper's origin. All three values are expected in place once the control is shown.
        var map = new Mapa3DComponent { PontoA = M(0, 0), PontoB = M(10, 20), Bandeiras = [colecao] };
        Show(map);
        Near(new Vector3(-6, 0, -3), Local(E(map, "markB")).Position);
        Near(new Vector3(-1.5f, 0, -1.5f), Local(E(map, "flag")).Position);
        Assert.Equal([true, true, true], Visiveis(map, "markA", "markB", "flag"));
        // The collection bound before showing is still followed for Visivel.
        colecao.Visivel = false;
        Assert.Equal([false], Visiveis(map, "flag"));
        colecao.Visivel = true;

        // An item that leaves no longer moves the flag; no collection hides it.
        map.Bandeiras.RemoveAt(0);
        // This alarm goes into the item just removed, so the flag must stay at (-1.5, 0, -1.5).
        colecao.Alarmes.Add(Alarme(FabricaIdentidadeAlarmeVeiculo.Bandeira, M(10, 20)));
        Near(new Vector3(-1.5f, 0, -1.5f), Local(E(map, "flag")).Position);
        map.Bandeiras = null;
        Assert.Equal([false], Visiveis(map, "flag"));
    }

    [AvaloniaFact]
    public void CameraTrocaVistaEZoom()
    {
        _ = new Mapa3DComponent(); // a second control must not register the class handlers again
        var map = new Mapa3DComponent();
        Show(map);
        var camera = E(map, "camera");
        // ZoomIn scales the camera offset by 0.9, so (0, 6, 10) becomes (0, 5.4, 9).
        map.ZoomIn();
        Near(new Vector3(0, 5.4f, 9), Local(camera).Position);

        // At 0.25 s a frame: frame 1 enters the animation, frame 2 blends at t = 0, then t += 0.5.
        var gravador = new Gravador(camera);
        CurrentScene.CreateEntity("Gravador").Add(new ScriptComponet { behaviour = gravador });
        map.PerspectiveMode = false;
        Frames();
        map.ZoomIn(); // ignored while animating (frames 1 to 3)
        Frames(3);
        Vector3 inicio = new(0, 5.4f, 9), topo = new(0, 20, .1f);
        // Worked: frame 3 blends halfway, ((5.4 + 20) / 2, (9 + 0.1) / 2) = (12.7, 4.55). Frame 4,
        // at t = 1, reaches the top view.
        Assert.All(gravador.Posicoes.Take(4).Zip([inicio, inicio, new(0, 12.7f, 4.55f), topo]), p => Near(p.Second, p.First));
        Near(topo, Local(camera).Position);
        // From (0, 20, 0.1), the forward (0, -20, -3.1) aims at (0, 0, -3), the same ground point
        // as the perspective view.
        Near(Vector3.Normalize(new Vector3(0, -20, -3.1f)), Vector3.Transform(-Vector3.UnitZ, Local(camera).Rotation));

        map.ZoomOut();
        // ZoomOut scales by 1.1, so (0, 20, 0.1) becomes (0, 22, 0.11).
        Near(new Vector3(0, 22, .11f), Local(camera).Position);
        map.PerspectiveMode = true;
        Frames(4);
        // Four frames (enter, then t = 0, 0.5 and 1) return the camera to the zoomed perspective
        // position. The ZoomOut done in the top view does not carry over.
        Near(inicio, Local(camera).Position);
    }

    [AvaloniaFact]
    public void VistaSegueOUltimoValor()
    {
        // Set before showing, so the frame in Show plus four more leave the camera in the top
        // view.
        var map = new Mapa3DComponent { PerspectiveMode = false };
        Show(map);
        var camera = E(map, "camera");
        Frames(4);
        Near(new Vector3(0, 20, .1f), Local(camera).Position);
        map.PerspectiveMode = true;
        Frames(2);
        // Reversed two frames into the blend toward perspective. Eight more frames are enough for
        // any four-frame blend to finish.
        map.PerspectiveMode = false; // while blending
        Frames(8);
        Near(new Vector3(0, 20, .1f), Local(camera).Position);
    }

    [AvaloniaFact]
    public void LinhasSeguemAsColecoes()
    {
        var map = new Mapa3DComponent();
        Show(map);
        var item = new InformacaoShapeLinha(Legenda);
        // The points map to (scene x, scene z) as (0, 0), (-6, -3) and (-6, -6).
        item.Linhas.Add(new ShapeLinha(new GeoPolyLine2D(M(0, 0), M(10, 20), M(20, 20))) { Coluna1 = 5 });
        var colecao = new ObservableCollection<InformacaoShapeLinha> { item };
        map.ColecaoDeInformacaoShapeLinhaMutable = colecao;
        var lines = Campo<List<List<Polyline3D>>>(map, "lines");
        var linha = Assert.Single(Assert.Single(lines));
        Assert.Equal([new(0, 0), new(-6, -3), new(-6, -6)], linha.Points.Select(Arredonda));
        // Coluna1 = 5 takes the first paint: its colour in 0..1, and its width 2 as the thickness.
        Assert.Equal((new Vector4(10, 20, 30, 255) / 255, 2f), (linha.Color, linha.Thickness));

        // Inside an item: Add appends painted for its own value, Replace keeps the replaced
        // shape's paint, Remove drops only that shape.
        item.Linhas.Add(new ShapeLinha(new GeoPolyLine2D(M(0, 0), M(0, 10))) { Coluna1 = 15 });
        Assert.Equal(2, lines[0].Count);
        // No value is set on the new line. Its expected colour is the replaced shape's (value 15),
        // and M(10, 0) gives (0, -3).
        item.Linhas[1] = new ShapeLinha(new GeoPolyLine2D(M(0, 0), M(10, 0)));
        Assert.Equal([new(0, 0), new(0, -3)], lines[0][1].Points.Select(Arredonda));
        Assert.Equal(new Vector4(200, 100, 50, 255) / 255, lines[0][1].Color);
        item.Linhas.RemoveAt(0);
        Assert.Equal([new(0, 0), new(0, -3)], Assert.Single(lines[0]).Points.Select(Arredonda));

        // The outer collection: Add appends with the legend's paint, Replace rebuilds in place,
        // Remove drops the item's entry, Reset and null clear.
        var outro = new InformacaoShapeLinha(Legenda);
        outro.Linhas.Add(new ShapeLinha(new GeoPolyLine2D(M(0, 0), M(10, 20))) { Coluna1 = 15 });
        colecao.Add(outro);
        Assert.Equal((new Vector4(200, 100, 50, 255) / 255, 4f), (lines[1][0].Color, lines[1][0].Thickness));
        // Index 0 is rebuilt from outro, whose line has width 4.
        colecao[0] = outro;
        Assert.Equal(4f, lines[0][0].Thickness);
        colecao.RemoveAt(1);
        Assert.Single(lines);
        colecao.Clear();
        Assert.Empty(lines);
        // A new collection rebuilds everything from its single item.
        map.ColecaoDeInformacaoShapeLinhaMutable = [item];
        Assert.Single(lines);
        map.ColecaoDeInformacaoShapeLinhaMutable = null;
        Assert.Empty(lines);
    }

    [AvaloniaFact]
    public void EdicoesInternasAposMudancasExternas()
    {
        var map = new Mapa3DComponent();
        Show(map);
        // L builds a one-segment line with a given value; 5 and 15 select the legend's two paints.
        ShapeLinha L(float valor) => new(new GeoPolyLine2D(M(0, 0), M(10, 20))) { Coluna1 = valor };
        InformacaoShapeLinha a = new(Legenda), b = new(Legenda), c = new(Legenda);
        var colecao = new ObservableCollection<InformacaoShapeLinha> { a, b };
        map.ColecaoDeInformacaoShapeLinhaMutable = colecao;
        var lines = Campo<List<List<Polyline3D>>>(map, "lines");
        a.Linhas.Add(L(15)); // into an item bound with no lines, painted for its own value
        Assert.Equal((new Vector4(200, 100, 50, 255) / 255, 4f), (lines[0][0].Color, lines[0][0].Thickness));
        a.Linhas.Clear(); // empties only a's entry
        b.Linhas.Add(L(5));
        Assert.Equal([0, 1], lines.Select(l => l.Count));

        // The handlers follow their item's index, and leave with it; an insert goes at its index.
        colecao.RemoveAt(0);
        // After the removal, b's entry sits at index 0 and reaches 2 lines. a has left, so its add
        // on the next line changes nothing.
        b.Linhas.Add(L(5));
        a.Linhas.Add(L(5));
        // The insert gives counts [0, 2], and c's add makes [1, 2]. Replacing c with a rebuilds
        // index 0 from a's one line, and c is no longer followed.
        colecao.Insert(0, c);
        c.Linhas.Add(L(5));
        colecao[0] = a;
        c.Linhas.Add(L(5));
        Assert.Equal([1, 2], lines.Select(l => l.Count));
        // The new collection drops the old handlers. b already holds 2 lines, so its add makes 3.
        map.ColecaoDeInformacaoShapeLinhaMutable = [b];
        b.Linhas.Add(L(5));
        Assert.Equal([3], lines.Select(l => l.Count));
        map.ColecaoDeInformacaoShapeLinhaMutable.Insert(0, c); // c holds 2 lines
        // After the insert the counts are [2, 3]. The move makes [3, 2], and removing from c gives
        // [3, 1].
        map.ColecaoDeInformacaoShapeLinhaMutable.Move(0, 1); // the entries move with their items
        c.Linhas.RemoveAt(1);
        Assert.Equal([3, 1], lines.Select(l => l.Count));

        var p = new InformacaoShapePoligono(Legenda);
        map.ColecaoDeInformacaoShapePoligonoMutable = [p, new(Legenda)];
        p.Poligonos.Clear();
        // The empty item inserted in front shifts p to index 1, so p's add gives [0, 1, 0].
        map.ColecaoDeInformacaoShapePoligonoMutable.Insert(0, new(Legenda));
        p.Poligonos.Add(new ShapePoligono(Anel(M(0, 0), M(10, 0), M(10, 20))));
        Assert.Equal([0, 1, 0], Campo<List<List<Polygon3D>>>(map, "polygons").Select(l => l.Count));
        // Moving p to index 2 carries its entry with it, so its second polygon lands there: [0, 0,
        // 2].
        map.ColecaoDeInformacaoShapePoligonoMutable.Move(1, 2);
        p.Poligonos.Add(new ShapePoligono(Anel(M(0, 0), M(10, 0), M(10, 20))));
        Assert.Equal([0, 0, 2], Campo<List<List<Polygon3D>>>(map, "polygons").Select(l => l.Count));
    }

    [AvaloniaFact]
    public void PoligonosSeguemAsColecoes()
    {
        var map = new Mapa3DComponent();
        Show(map);
        var item = new InformacaoShapePoligono(Legenda);
        item.Poligonos.Add(new ShapePoligono(Anel(M(0, 0), M(10, 0), M(10, 20), M(0, 20))) { Coluna1 = 5 });
        var colecao = new ObservableCollection<InformacaoShapePoligono> { item };
        map.ColecaoDeInformacaoShapePoligonoMutable = colecao;
        var polygons = Campo<List<List<Polygon3D>>>(map, "polygons");
        var colors = Campo<List<LegendWithPaint>>(map, "colors");
        var poligono = Assert.Single(Assert.Single(polygons));
        // M(10, 0) maps to b, M(10, 20) to c and M(0, 20) to d. The ring is fan-triangulated from
        // a into (a, b, c) and (a, c, d).
        Vector3 a = new(0, 0, 0), b = new(0, 0, -3), c = new(-6, 0, -3), d = new(-6, 0, 0);
        Assert.Equal([a, b, c, a, c, d], poligono.Vertices.Select(Arredonda));
        // Polygons take the paint's colour at half opacity; lines keep alpha 1.
        var cor = new Vector4(10 / 255f, 20 / 255f, 30 / 255f, .5f);
        Assert.Equal(cor, poligono.Color);

        item.Poligonos.Add(new ShapePoligono(Anel(M(0, 0), M(10, 0), M(10, 20))) { Coluna1 = 15 });
        Assert.Equal(2, polygons[0].Count);
        cor = new Vector4(200 / 255f, 100 / 255f, 50 / 255f, .5f); // painted for its own value
        Assert.Equal(cor, polygons[0][1].Color);
        // Value 5 would pick the first paint, but the replaced shape's colour (value 15) is kept.
        item.Poligonos[1] = new ShapePoligono(Anel(M(0, 0), M(0, 10), M(10, 10))) { Coluna1 = 5 };
        Assert.Equal(cor, polygons[0][1].Color);
        item.Poligonos.RemoveAt(0);
        // The remaining triangle, M(0, 0), M(0, 10), M(10, 10), maps to (0, 0, 0), (-3, 0, 0) and
        // (-3, 0, -3).
        Assert.Equal([a, new(-3, 0, 0), new(-3, 0, -3)], Assert.Single(polygons[0]).Vertices.Select(Arredonda));

        // The same item added twice gets two entries, and colors keeps one legend per polygons
        // entry.
        colecao.Add(item);
        Assert.Equal((2, 2), (polygons.Count, colors.Count));
        colecao.RemoveAt(0);
        Assert.Equal((1, 1), (polygons.Count, colors.Count));
        map.ColecaoDeInformacaoShapePoligonoMutable = null;
        Assert.Equal((0, 0), (polygons.Count, colors.Count));
    }

    [AvaloniaFact]
    public void AreasDeTelemetriaSeguemAsColecoes()
    {
        var map = new Mapa3DComponent();
        Show(map);
        var telemetria = Telemetria(M(0, 0), M(10, 0), M(10, 20));
        var colecao = new ObservableCollection<ColecaoTelemetriaContinuaResumida> { telemetria };
        map.ColecaoDeColecaoTelemetriaContinuaResumida = colecao;
        var areas = Campo<List<Polygon3D>>(map, "polygonsImutables");
        // Areas are white at half opacity whatever the legend, and every collection's areas share
        // one flat list.
        Assert.Equal(new Vector4(1, 1, 1, .5f), Assert.Single(areas).Color);

        telemetria.Telemetrias.Add(Area(M(0, 0), M(0, 10), M(10, 10)));
        colecao.Add(Telemetria(M(0, 0), M(10, 0), M(10, 10)));
        Assert.Equal(3, areas.Count);
        telemetria.Telemetrias.RemoveAt(0); // inner removals leave the area drawn
        Assert.Equal(3, areas.Count);

        // The outer collection: the areas drawn are those of the collections that remain.
        colecao.RemoveAt(0);
        telemetria.Telemetrias.Add(Area(M(0, 0), M(0, 10), M(10, 10)));
        // Only the remaining collection's area is left. The add to telemetria, which is no longer
        // in the collection, is not followed.
        Assert.Single(areas);
        map.ColecaoDeColecaoTelemetriaContinuaResumida = new(colecao);
        Assert.Single(areas);
        map.ColecaoDeColecaoTelemetriaContinuaResumida.Clear();
        Assert.Empty(areas);
        map.ColecaoDeColecaoTelemetriaContinuaResumida = colecao;
        Assert.Single(areas);
        colecao[0] = telemetria; // a Replace draws and follows the incoming collection
        // Worked: telemetria now holds 2 areas (its first was removed and two were added). The
        // replaced collection's area is gone, so the count is 2.
        Assert.Equal(2, areas.Count);
        telemetria.Telemetrias.Add(Area(M(0, 0), M(10, 0), M(10, 10)));
        Assert.Equal(3, areas.Count);
        map.ColecaoDeColecaoTelemetriaContinuaResumida = null;
        Assert.Empty(areas);
    }

    // x metres east and y metres north (y >= 0) of (0°, 45° W), on zone 23's central meridian.
    private static Position2D M(double x, double y) =>
        new(y / 0.9996 / 6335439.327 * 180 / Math.PI, -45 + x / 0.9996 / 6378137.0 * 180 / Math.PI);

    private static GeoPolygon2D Anel(params Position2D[] vertices)
    {
        var anel = new GeoPolyLine2D(vertices);
        // GeoPolygon2D takes its ring by ref, hence the local.
        return new GeoPolygon2D(ref anel);
    }

    private static TelemetriaContinuaResumidaGeometria Area(params Position2D[] vertices) => new(Anel(vertices), [new MediaSensorSecao(1)]);

    private static ColecaoTelemetriaContinuaResumida Telemetria(params Position2D[] vertices)
    {
        var colecao = new ColecaoTelemetriaContinuaResumida(Legenda);
        colecao.Telemetrias.Add(Area(vertices));
        return colecao;
    }

    private static ApontamentoAlarmeResumido Alarme(IdentidadeAlarme identidade, Position2D onde) => new(new IdentidadeApontamentoAlarme(identidade), onde, []);

    private static StatusDispositivoTrabalhando Status(Position2D onde, double rumo, double kmh) =>
        new(new StatusSensorPosicao(onde, new ArcDegree(rumo), new KilometrePerHour(kmh)));

    /// <summary>
    /// The only window shown at a time; Show closes it before opening the next.
    /// </summary>
    private static Window? janela;

    /// <summary>Shows the map alone: the scene and the systems are static, so one window at a time.</summary>
    private static void Show(Mapa3DComponent map, float deltaTime = .25f)
    {
        janela?.Close();
        // Set before Show so the first frame, run inside Show, already uses it; the stub host
        // prefers FixedDeltaTime over its stopwatch.
        Time.FixedDeltaTime = deltaTime;
        janela = new Window { Content = map, Width = 800, Height = 600 };
        janela.Show();
        Frames();
    }

    /// <summary>Pumps render ticks until at least count more frames ran (one pump may run two); returns how many ran.</summary>
    private static long Frames(int count = 1)
    {
        var antes = Time.FrameCount;
        for (int i = 0; i < 1000 && Time.FrameCount < antes + count; i++)
        {
            // The tick drives the headless render loop, which runs the animation-frame callback
            // the host requested and so marks a frame due; RunJobs then runs the queued work. The
            // 1000-pump cap keeps a test from hanging when frames stop.
            AvaloniaHeadlessPlatform.ForceRenderTimerTick();
            Dispatcher.UIThread.RunJobs();
        }
        return Time.FrameCount - antes;
    }

    /// <summary>Records an entity's local position each frame, after the scripts created before it.</summary>
    private sealed class Gravador(Entity alvo) : Behaviour
    {
        public List<Vector3> Posicoes { get; } = [];

        /// <summary>
        /// Records the local position, the one the camera assertions compare.
        /// </summary>
        public override void OnUpdate() => Posicoes.Add(alvo.Get<TransformComponent>().localTransform.Position);
    }

    /// <summary>
    /// NonPublic | Instance finds private fields of the object's own type. A wrong name makes
    /// GetField return null, and GetValue then throws NullReferenceException.
    /// </summary>
    private static T Campo<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(owner)!;

    private static Entity E(Mapa3DComponent map, string name) => Campo<Entity>(map, name);

    private static Transform Local(Entity entity) => entity.Get<TransformComponent>().localTransform;

    /// <summary>
    /// Reads visibility from CurrentScene, the scene last bound, which belongs to the map shown
    /// last.
    /// </summary>
    private static bool[] Visiveis(Mapa3DComponent map, params string[] names) => names.Select(n => CurrentScene.IsVisible(E(map, n))).ToArray();

    private static Vector2 Arredonda(Vector2 v) => new(MathF.Round(v.X, 3), MathF.Round(v.Y, 3));

    /// <summary>
    /// Rounding to 3 decimals lets projected float coordinates equal the whole and half values
    /// expected.
    /// </summary>
    private static Vector3 Arredonda(Vector3 v) => new(MathF.Round(v.X, 3), MathF.Round(v.Y, 3), MathF.Round(v.Z, 3));

    /// <summary>
    /// Passes when the two points are less than 0.001 scene units apart.
    /// </summary>
    private static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3, $"{expected} != {actual}");

    /// <summary>
    /// q and -q are the same rotation, and taking the absolute dot product accepts either.
    /// </summary>
    private static void Near(Quaternion expected, Quaternion actual) => Assert.True(MathF.Abs(Quaternion.Dot(expected, actual)) > 1 - 1e-5, $"{expected} != {actual}");
}
