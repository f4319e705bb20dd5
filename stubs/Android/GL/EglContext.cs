// Stand-in for the EGL context a GLSurfaceView owns: Mesa's surfaceless EGL platform, an OpenGL ES 3.1+ context and a pbuffer.
using System;
using System.Runtime.InteropServices;

namespace Android.Opengl
{
    /// <summary>
    /// One headless GL context with a pbuffer of the view's size, current on the thread that
    /// created it (or called MakeCurrent).
    /// </summary>
    public sealed class EglContext : IDisposable
    {
        private const string Lib = "libEGL.so.1";
        private const int EGL_NONE = 0x3038;
        private const int EGL_PLATFORM_SURFACELESS_MESA = 0x31DD;
        private const int EGL_OPENGL_ES_API = 0x30A0;

        private static readonly object Sync = new object();
        private static IntPtr _display;
        private static IntPtr _config;

        private IntPtr _context;
        private IntPtr _surface;

        public EglContext(int width, int height, int clientVersion = 3)
        {
            lock (Sync)
            {
                if (_display == IntPtr.Zero)
                    Initialize();
            }
            eglBindAPI(EGL_OPENGL_ES_API);
            // 0x3098 major, 0x30FB minor version: ES 3.1 (Mesa answers with its newest ES).
            _context = eglCreateContext(_display, _config, IntPtr.Zero, new[] { 0x3098, clientVersion, 0x30FB, 1, EGL_NONE });
            if (_context == IntPtr.Zero)
                throw new InvalidOperationException($"eglCreateContext failed: 0x{eglGetError():x}");
            Resize(width, height);
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        /// <summary>
        /// Replaces the pbuffer with one of the new size and makes the context current.
        /// </summary>
        public void Resize(int width, int height)
        {
            Width = Math.Max(width, 1);
            Height = Math.Max(height, 1);
            eglMakeCurrent(_display, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (_surface != IntPtr.Zero)
                eglDestroySurface(_display, _surface);
            // 0x3057 width, 0x3056 height.
            _surface = eglCreatePbufferSurface(_display, _config, new[] { 0x3057, Width, 0x3056, Height, EGL_NONE });
            MakeCurrent();
        }

        public void MakeCurrent()
        {
            if (eglMakeCurrent(_display, _surface, _surface, _context) == 0)
                throw new InvalidOperationException($"eglMakeCurrent failed: 0x{eglGetError():x}");
        }

        /// <summary>
        /// eglSwapBuffers has no effect on a pbuffer surface, so nothing is shown and the frame
        /// stays in the pbuffer, where it can be read back. GLSurfaceView instead posts each frame
        /// to its window.
        /// </summary>
        public void SwapBuffers() => eglSwapBuffers(_display, _surface);

        public void Dispose()
        {
            if (_context == IntPtr.Zero)
                return;
            eglMakeCurrent(_display, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (_surface != IntPtr.Zero)
                eglDestroySurface(_display, _surface);
            eglDestroyContext(_display, _context);
            _surface = IntPtr.Zero;
            _context = IntPtr.Zero;
        }

        private static void Initialize()
        {
            var display = eglGetPlatformDisplay(EGL_PLATFORM_SURFACELESS_MESA, IntPtr.Zero, null);
            if (display == IntPtr.Zero || eglInitialize(display, out _, out _) == 0)
                throw new InvalidOperationException($"No EGL display: 0x{eglGetError():x}");
            // Renderable ES3 (0x3040 = 0x40), pbuffer surface (0x3033 = 1), RGBA8 and a 16-bit depth.
            var attributes = new[] { 0x3040, 0x40, 0x3033, 0x1, 0x3024, 8, 0x3023, 8, 0x3022, 8, 0x3021, 8, 0x3025, 16, EGL_NONE };
            var configs = new IntPtr[1];
            if (eglChooseConfig(display, attributes, configs, 1, out var count) == 0 || count < 1)
                throw new InvalidOperationException($"No EGL config: 0x{eglGetError():x}");
            _config = configs[0];
            _display = display;
        }

        [DllImport(Lib)] private static extern IntPtr eglGetPlatformDisplay(int platform, IntPtr nativeDisplay, IntPtr[] attributes);
        [DllImport(Lib)] private static extern int eglInitialize(IntPtr display, out int major, out int minor);
        [DllImport(Lib)] private static extern int eglBindAPI(int api);
        [DllImport(Lib)] private static extern int eglChooseConfig(IntPtr display, int[] attributes, IntPtr[] configs, int size, out int count);
        [DllImport(Lib)] private static extern IntPtr eglCreateContext(IntPtr display, IntPtr config, IntPtr share, int[] attributes);
        [DllImport(Lib)] private static extern IntPtr eglCreatePbufferSurface(IntPtr display, IntPtr config, int[] attributes);
        [DllImport(Lib)] private static extern int eglMakeCurrent(IntPtr display, IntPtr draw, IntPtr read, IntPtr context);
        [DllImport(Lib)] private static extern int eglSwapBuffers(IntPtr display, IntPtr surface);
        [DllImport(Lib)] private static extern int eglDestroySurface(IntPtr display, IntPtr surface);
        [DllImport(Lib)] private static extern int eglDestroyContext(IntPtr display, IntPtr context);
        [DllImport(Lib)] private static extern int eglGetError();
    }
}
