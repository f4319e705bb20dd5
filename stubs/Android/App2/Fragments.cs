// Stand-in for Android.Support.V4.App fragments: FragmentManager, DialogFragment and the views of Fragment; dialogs are created on the main looper.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    public partial class Fragment
    {
        /// <summary>The activity the fragment was added to.</summary>
        public FragmentActivity Activity { get; internal set; }

        public Context Context => Activity;

        public Resources Resources => Activity.Resources;

        /// <summary>The view returned by OnCreateView.</summary>
        public Android.Views.View View { get; internal set; }

        /// <summary>The tag the fragment was added under.</summary>
        public string Tag { get; internal set; }

        public bool IsAdded => Activity != null;

        public string GetString(int resId) => Activity.GetString(resId);

        public string GetText(int resId) => Activity.GetText(resId);

        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
        }
    }

    /// <summary>The fragments of an activity, by tag.</summary>
    public partial class FragmentManager : Java.Lang.Object
    {
        private readonly List<Fragment> _fragments = new List<Fragment>();

        internal FragmentManager(FragmentActivity activity) => Activity = activity;

        internal FragmentActivity Activity { get; }

        /// <summary>The added fragment with this tag, else null.</summary>
        public Fragment FindFragmentByTag(string tag) => _fragments.FindLast(f => f.Tag == tag);

        /// <summary>The added fragments.</summary>
        public IList<Fragment> Fragments => _fragments.AsReadOnly();

        internal void Add(Fragment fragment, string tag)
        {
            fragment.Activity = Activity;
            fragment.Tag = tag;
            _fragments.Add(fragment);
        }

        internal void Remove(Fragment fragment)
        {
            _fragments.Remove(fragment);
            fragment.Activity = null;
        }
    }

    public partial class FragmentActivity
    {
        private FragmentManager _fragmentManager;

        /// <summary>The manager of this activity's fragments.</summary>
        public FragmentManager SupportFragmentManager => _fragmentManager ?? (_fragmentManager = new FragmentManager(this));
    }

    /// <summary>A fragment shown in a dialog window.</summary>
    public partial class DialogFragment : Fragment
    {
        public const int StyleNormal = 0;

        public DialogFragment()
        {
        }

        protected DialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The dialog window, from OnCreateDialog.</summary>
        public Android.App.Dialog Dialog { get; private set; }

        public virtual bool Cancelable { get; set; } = true;

        /// <summary>The style and theme given to SetStyle.</summary>
        public int Style { get; private set; }

        public int Theme { get; private set; }

        public void SetStyle(int style, int theme)
        {
            Style = style;
            Theme = theme;
        }

        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new Android.App.Dialog(Activity);

        /// <summary>
        /// Adds the fragment under the tag; on the main looper it is created (OnCreate, OnCreateDialog, OnCreateView,
        /// OnViewCreated), its view set as the dialog's content and the dialog shown, as a committed transaction runs.
        /// </summary>
        public virtual void Show(FragmentManager manager, string tag)
        {
            manager.Add(this, tag);
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (!IsAdded) return;
                OnCreate(null);
                Dialog = OnCreateDialog(null);
                Dialog.SetCancelable(Cancelable);
                View = OnCreateView(LayoutInflater.From(Activity), null, null);
                if (View != null)
                {
                    Dialog.SetContentView(View);
                    OnViewCreated(View, null);
                }
                OnStart();
                Dialog.Show();
                OnResume();
            });
        }

        /// <summary>Closes the dialog and removes the fragment.</summary>
        public virtual void Dismiss()
        {
            var manager = Activity?.SupportFragmentManager;
            if (manager == null) return;
            if (Dialog != null)
            {
                OnPause();
                Dialog.Dismiss();
                OnStop();
                OnDestroy();
            }
            manager.Remove(this);
        }
    }
}

namespace Android.App
{
    public partial class Dialog
    {
        private Android.Views.Window _window;

        /// <summary>The dialog's window.</summary>
        public Android.Views.Window Window => _window ?? (_window = new Android.Views.Window(Context));

        /// <summary>The view shown in the dialog.</summary>
        public Android.Views.View ContentView { get; private set; }

        public void SetContentView(Android.Views.View view) => ContentView = view;
    }
}
