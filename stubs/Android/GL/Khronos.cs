// Stand-in for the Khronos Java types a GLSurfaceView renderer receives (unused by the renderers).
namespace Javax.Microedition.Khronos.Opengles
{
    /// <summary>The GL handle passed to renderer callbacks; the code calls GL through OpenTK instead.</summary>
    public interface IGL10 { }
}

namespace Javax.Microedition.Khronos.Egl
{
    /// <summary>The EGL configuration passed to OnSurfaceCreated.</summary>
    public class EGLConfig : Java.Lang.Object { }
}
