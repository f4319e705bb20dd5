// Stand-in for Android's GLSurfaceView: a GL thread per view with its own headless EGL context (Mesa).
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Util;
using Android.Views;
using Javax.Microedition.Khronos.Egl;
using Javax.Microedition.Khronos.Opengles;

namespace Android.Opengl
{
    public enum Rendermode
    {
        WhenDirty = 0,
        Continuously = 1,
    }

    /// <summary>
    /// SetRenderer starts the view's GL thread with its own context, current there. Queued events
    /// run on it in order. Once the view has a size (its surface), the thread calls
    /// OnSurfaceCreated, then OnSurfaceChanged with the size (again when it changes), and
    /// OnDrawFrame on RequestRender, or continuously.
    /// </summary>
    public class GLSurfaceView : View
    {
        public interface IRenderer
        {
            void OnSurfaceCreated(IGL10 gl, EGLConfig config);

            void OnSurfaceChanged(IGL10 gl, int width, int height);

            void OnDrawFrame(IGL10 gl);
        }

        // How often an idle GL thread looks at the view's size.
        private const int SIZE_POLL_MS = 50;

        private readonly object _sync = new object();
        private readonly Queue<Action> _events = new Queue<Action>();
        private IRenderer _renderer;
        private int _clientVersion = 2;
        private bool _paused;
        private bool _renderRequested = true;
        private bool _hasSurface;
        private Rendermode _renderMode = Rendermode.Continuously;

        public GLSurfaceView(Context context) : base(context) { }

        public GLSurfaceView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Rendermode RenderMode
        {
            get => _renderMode;
            set { lock (_sync) { _renderMode = value; Monitor.PulseAll(_sync); } }
        }

        public void SetEGLContextClientVersion(int version) => _clientVersion = version;

        public void SetRenderer(IRenderer renderer)
        {
            if (_renderer != null)
                throw new InvalidOperationException("SetRenderer has already been called for this instance.");
            _renderer = renderer;
            new Thread(Run) { IsBackground = true, Name = "GLThread " + GetType().Name }.Start();
        }

        public void RequestRender()
        {
            lock (_sync) { _renderRequested = true; Monitor.PulseAll(_sync); }
        }

        public void QueueEvent(Action action)
        {
            lock (_sync) { _events.Enqueue(action); Monitor.PulseAll(_sync); }
        }

        /// <summary>
        /// Pauses the GL thread and lets go of the surface: on resume the renderer gets OnSurfaceCreated again.
        /// </summary>
        public virtual void OnPause()
        {
            lock (_sync) { _paused = true; _hasSurface = false; Monitor.PulseAll(_sync); }
        }

        public virtual void OnResume()
        {
            lock (_sync) { _paused = false; _renderRequested = true; Monitor.PulseAll(_sync); }
        }

        /// <summary>
        /// The surface is gone: the next size seen creates it again.
        /// </summary>
        public virtual void SurfaceDestroyed(ISurfaceHolder holder)
        {
            lock (_sync) { _hasSurface = false; Monitor.PulseAll(_sync); }
        }

        private void Run()
        {
            using var egl = new EglContext(1, 1, _clientVersion);
            int width = 0, height = 0;
            while (true)
            {
                Action work = null;
                bool create = false, change = false;
                lock (_sync)
                {
                    while (true)
                    {
                        if (_events.Count > 0)
                        {
                            work = _events.Dequeue();
                            break;
                        }

                        var (w, h) = (Width, Height);
                        if (!_paused && w > 0 && h > 0)
                        {
                            create = !_hasSurface;
                            change = create || w != width || h != height;
                            if (change || _renderRequested || _renderMode == Rendermode.Continuously)
                            {
                                (width, height) = (w, h);
                                _hasSurface = true;
                                _renderRequested = false;
                                break;
                            }
                        }
                        Monitor.Wait(_sync, SIZE_POLL_MS);
                    }
                }

                if (work != null)
                {
                    work();
                    continue;
                }

                if (change)
                    egl.Resize(width, height);
                if (create)
                    _renderer.OnSurfaceCreated(null, new EGLConfig());
                if (change)
                    _renderer.OnSurfaceChanged(null, width, height);
                _renderer.OnDrawFrame(null);
                egl.SwapBuffers();
            }
        }
    }
}
