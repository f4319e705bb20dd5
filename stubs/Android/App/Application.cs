// Stand-in for Android.App.Application: the app object and the static app context.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    /// <summary>The app; the first one created is the app context.</summary>
    public partial class Application : ContextWrapper
    {
        private static Application _context;

        public Application() : base((Context) null) => Register(this);

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) => Register(this);

        private static void Register(Application app)
        {
            if (_context == null) _context = app;
        }

        /// <summary>The app context (a plain Application when the app made none).</summary>
        public static Context Context => _context ?? new Application();

        public override Context ApplicationContext => this;

        /// <summary>Called when the app starts.</summary>
        public virtual void OnCreate()
        {
        }

        /// <summary>Called when the app ends.</summary>
        public virtual void OnTerminate()
        {
        }
    }
}
