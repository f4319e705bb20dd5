// Stand-in for Android.Support.V4.App.Fragment: a part of an activity with its own lifecycle and view, run by a FragmentManager.
using System;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    /// <summary>A part of an activity.</summary>
    public partial class Fragment : Java.Lang.Object
    {
        public Fragment()
        {
        }

        protected Fragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The activity the fragment is added to, or null.</summary>
        public FragmentActivity Activity => FragmentManager?.Host;

        public Context Context => Activity;

        public Resources Resources => (Activity ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to a context.")).Resources;

        /// <summary>The manager the fragment is added to, or null.</summary>
        public FragmentManager FragmentManager { get; internal set; }

        public string Tag { get; internal set; }

        public bool IsAdded => FragmentManager != null;

        /// <summary>The view made by OnCreateView, or null.</summary>
        public Android.Views.View View { get; internal set; }

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetText(int resId) => Resources.GetText(resId);

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroy()
        {
        }

        /// <summary>Runs the lifecycle from created to resumed.</summary>
        internal virtual void Create(FragmentManager manager, string tag)
        {
            FragmentManager = manager;
            Tag = tag;
            OnCreate(null);
            CreateView();
            OnStart();
            OnResume();
        }

        internal void CreateView()
        {
            View = OnCreateView(LayoutInflater.From(Activity), null, null);
            if (View != null) OnViewCreated(View, null);
        }

        /// <summary>Runs the lifecycle from resumed to destroyed.</summary>
        internal virtual void Destroy()
        {
            OnPause();
            OnStop();
            View = null;
            OnDestroy();
            FragmentManager = null;
        }
    }
}
