// Stand-in for the rendering part of the in-house 3D engine SolribexEngine (not in this
// repository): shaders, textures, emitters, the 2D batch renderer, renderer commands, the GL
// context and the ground geometry. No GPU: each call records what it is given, nothing is drawn.
using System.Numerics;
using Silk.NET.OpenGLES;
using SolribexEngine.Components;

namespace SolribexEngine.Renderer
{
    public sealed class Shader(string vertexSource, string fragmentSource, IEnumerable<string> feedbackVaryings = null)
    {
        public string VertexSource { get; } = vertexSource;
        public string FragmentSource { get; } = fragmentSource;
        /// <summary>The transform-feedback outputs captured from the vertex stage, if any.</summary>
        public IReadOnlyList<string> FeedbackVaryings { get; } = feedbackVaryings?.ToList() ?? [];
        public bool Bound { get; private set; }
        public Dictionary<string, object> Uniforms { get; } = [];

        public void Bind() => Bound = true;

        public void Unbind() => Bound = false;

        public void SetMatrix4f(string name, Matrix4x4 value) => Uniforms[name] = value;

        public void SetVector4f(string name, Vector4 value) => Uniforms[name] = value;
    }

    public sealed record TextureSampling(string Filter)
    {
        public static TextureSampling Smooth() => new("Smooth");
    }

    public sealed record Texture(ImageData Image, TextureSampling Sampling);

    public sealed class Emitter(int maxParticles)
    {
        public int MaxParticles { get; } = maxParticles;
    }

    public static class RendererCommand
    {
        public static Vector4 ClearColor { get; private set; }
        public static int TrianglesDispatched { get; private set; }

        /// <summary>Clears the frame to a colour, channels 0-255.</summary>
        public static void ClearBuffers(float red, float green, float blue, float alpha) => ClearColor = new(red, green, blue, alpha);

        public static void DispatchTriangles(int count) => TrianglesDispatched = count;
    }

    public static class GPUContext
    {
        public static GL GL { get; } = new();
    }

    /// <summary>The GL calls of the current frame, in order (the host clears them before each frame).</summary>
    public sealed class GL
    {
        public List<(GLEnum Capability, bool Enabled)> Calls { get; } = [];

        public void Enable(GLEnum capability) => Calls.Add((capability, true));

        public void Disable(GLEnum capability) => Calls.Add((capability, false));
    }

    /// <summary>The batch renderer for flat geometry: records one batch from Begin to End.</summary>
    public static class Renderer2D
    {
        public static Camera Camera { get; private set; }
        public static Transform CameraWorld { get; private set; }
        /// <summary>The vertex arrays given to DrawTriangles since Begin, in order.</summary>
        public static List<Vector3[]> Triangles { get; } = [];

        public static void Begin(Camera camera, Transform cameraWorld)
        {
            (Camera, CameraWorld) = (camera, cameraWorld);
            Triangles.Clear();
        }

        public static void DrawTriangles(Vector3[] vertices) => Triangles.Add(vertices ?? []);

        public static void Draw() { }

        public static void End() { }
    }
}

namespace SolribexEngine.Geometry
{
    /// <summary>A polyline on the ground (y = 0) as triangles: one quad per segment, Thickness wide.</summary>
    public sealed class Polyline3D
    {
        public Polyline3D() { }

        public Polyline3D(Vector2[] points, Vector4 color, float thickness)
        {
            (Points, Color, Thickness) = (points, color, thickness);
            Vertices = [.. Enumerable.Range(0, Math.Max(points.Length - 1, 0)).SelectMany(i => Quad(points[i], points[i + 1], thickness / 2))];
        }

        /// <summary>The points on the ground plane: X is the scene's x, Y its z.</summary>
        public Vector2[] Points { get; } = [];
        /// <summary>Red, green, blue, alpha in 0..1.</summary>
        public Vector4 Color { get; }
        public float Thickness { get; }
        public Vector3[] Vertices { get; } = [];

        private static Vector3[] Quad(Vector2 a, Vector2 b, float halfWidth)
        {
            var side = a == b ? Vector2.Zero : Vector2.Normalize(new Vector2(a.Y - b.Y, b.X - a.X)) * halfWidth;
            static Vector3 Ground(Vector2 p) => new(p.X, 0, p.Y);
            return [Ground(a + side), Ground(a - side), Ground(b + side), Ground(b + side), Ground(a - side), Ground(b - side)];
        }
    }

    /// <summary>A polygon on the ground (y = 0), fan-triangulated from its first vertex (right for convex rings).</summary>
    public sealed class Polygon3D
    {
        public Polygon3D() { }

        /// <summary>flatXY holds x0, y0, x1, y1, …: scene x and z of each ring vertex.</summary>
        public Polygon3D(double[] flatXY, Vector4 color)
        {
            Color = color;
            var ring = Enumerable.Range(0, flatXY.Length / 2).Select(i => new Vector3((float)flatXY[2 * i], 0, (float)flatXY[2 * i + 1])).ToArray();
            Vertices = [.. Enumerable.Range(1, Math.Max(ring.Length - 2, 0)).SelectMany(i => new[] { ring[0], ring[i], ring[i + 1] })];
        }

        public Vector4 Color { get; }
        public Vector3[] Vertices { get; } = [];
    }
}
