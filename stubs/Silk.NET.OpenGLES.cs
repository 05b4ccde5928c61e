// Stand-in for Silk.NET.OpenGLES (not served here): the one GL enum value the map uses.
namespace Silk.NET.OpenGLES;

public enum GLEnum
{
    DepthTest = 0x0B71,
}
