/*
 * Drives a camera entity between a raised perspective view and a high top-down view through a
 * two-state machine. Each frame OnUpdate advances the machine. In ReadKey it waits for the flag
 * set by ChangeView, then flips the target view and enters Animation. Animation blends the
 * entity's transform from the old stored pose to the new one over about half a second. ZoomIn and
 * ZoomOut scale the live position together with the stored pose of the current view, so later
 * blends start and end at the zoomed distance; both are ignored while a blend runs.
 */
using System.Numerics;
using SolribexEngine;
using SolribexEngine.Components;
using SolribexEngine.Util;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia;

internal sealed class CameraController : Behaviour
{
    private bool changeView;

    /// <summary>
    /// Holds the view being shown or animated toward; it starts as perspective to match the pose
    /// set in OnCreate.
    /// </summary>
    private CameraView cameraView = CameraView.Perspective;

    private Transform cameraPerspective;

    private Transform cameraOrtographic;

    private float t;

    private Presentation.View.SolribexEngine.Util.StateMachine<CameraState> stateMachine;

    public override void OnCreate()
    {
        ref TransformComponent transformComponent = ref Get<TransformComponent>();
        transformComponent.localTransform.Position = new Vector3(0f, 6f, 10f);
        transformComponent.localTransform.LookAt(new Vector3(0f, 0f, -3f), new Vector3(0f, 1f, 0f));
        // The starting pose becomes the stored perspective pose; the top-down pose is built
        // separately and is only reached through blending.
        cameraPerspective = transformComponent.localTransform;
        cameraOrtographic = new Transform();
        cameraOrtographic.Position = new Vector3(0f, 20f, 0.1f);
        cameraOrtographic.LookAt(new Vector3(0f, 0f, -3f), new Vector3(0f, 1f, 0f));
        
        this.stateMachine = new(new Presentation.View.SolribexEngine.Util.StateNode<CameraState>(CameraState.ReadKey,
        new Solribex.Presentation.View.SolribexEngine.Util.OnEntry<CameraState>((state) =>
        {
        }),
        new Solribex.Presentation.View.SolribexEngine.Util.OnUpdate<CameraState>((state) =>
        {
            if (changeView)
            {
                state.CurrentState = CameraState.Animation;
                changeView = false;

                // cameraView is flipped before the Animation state's first update, so that update
                // already reads the target view.
                switch (this.cameraView)
                {
                    case CameraView.Perspective:
                        this.cameraView = CameraView.Ortographic;
                        break;

                    default:
                        this.cameraView = CameraView.Perspective;
                        break;
                }
            }
        }),
        new Solribex.Presentation.View.SolribexEngine.Util.OnExit<CameraState>((state) =>
        {
        })), 

        new Presentation.View.SolribexEngine.Util.StateNode<CameraState>(CameraState.Animation,
        new Solribex.Presentation.View.SolribexEngine.Util.OnEntry<CameraState>((state) =>
        {
            t = 0;
        }),
        new Solribex.Presentation.View.SolribexEngine.Util.OnUpdate<CameraState>((state) =>
        {
            // The clamp happens before blending, so the last Animation frame draws the exact
            // target pose at t = 1 before control returns to ReadKey.
            if (t >= 1.0f)
            {
                t = 1.0f;
                state.CurrentState = CameraState.ReadKey;
            }
            ref var transformComponent = ref Get<TransformComponent>();
            
            switch (this.cameraView)
            {
                case CameraView.Perspective:
                    // The target is perspective, so the blend starts from the top-down pose: t = 0
                    // gives the old view and t = 1 the new one.
                    transformComponent.localTransform = cameraOrtographic.Blend(cameraPerspective, t);
                    break;
            
                default:
                    transformComponent.localTransform = cameraPerspective.Blend(cameraOrtographic, t);
                    break;
            }

            // Re-aims at the same point after blending so the in-between poses keep facing the
            // scene.
            transformComponent.localTransform.LookAt(new Vector3(0f, 0f, -3f), new Vector3(0f, 1f, 0f));
            // Doubling delta time makes the blend last about 0.5 s; at 60 fps, t grows by about
            // 0.033 per frame.
            t += Time.DeltaTime * 2;
        }),
        new Solribex.Presentation.View.SolribexEngine.Util.OnExit<CameraState>((state) =>
        {
        })));
    }

    public override void OnUpdate()
    {
        stateMachine.Update();
    }

    public void ChangeView()
    {
        // Only toggles a flag; the state machine's ReadKey update consumes it on the next frame,
        // flips cameraView and enters Animation. A switch requested mid-blend waits for the blend
        // to end, so cameraView cannot flip while the Animation state is reading it, and a second
        // request before then cancels the first.
        changeView = !changeView;
    }

    public void ZoomIn()
    {
        // Zooming mid-blend is dropped, since every Animation update overwrites the live
        // transform.
        if (stateMachine.InState(CameraState.Animation))
            return;

        ref var transformComponent = ref Get<TransformComponent>();
        // Scaling the position moves the camera along the line to the world origin, so (0,6,10)
        // becomes (0,5.4,9).
        transformComponent.localTransform.Position *= 0.9f;
        if (cameraView == CameraView.Perspective)
        {
            cameraPerspective.Position *= 0.9f;
        }
        else
        {
            cameraOrtographic.Position *= 0.9f;
        }
    }

    public void ZoomOut()
    {
        if (stateMachine.InState(CameraState.Animation))
            return;

        ref var transformComponent = ref Get<TransformComponent>();
        // This reverses ZoomIn, but 1.1 × 0.9 = 0.99, so one zoom out after one zoom in leaves the
        // camera about 1% closer.
        transformComponent.localTransform.Position *= 1.1f;
        if (cameraView == CameraView.Perspective)
        {
            cameraPerspective.Position *= 1.1f;
        }
        else
        {
            cameraOrtographic.Position *= 1.1f;
        }
    }
}
