// Stand-in for Android.Support.V4.App.DialogFragment: a fragment whose view sits in a dialog, shown while the fragment is started.
using Android.OS;

namespace Android.Support.V4.App
{
    /// <summary>A fragment shown as a dialog.</summary>
    public partial class DialogFragment : Fragment
    {
        public const int StyleNormal = 0;
        public const int StyleNoTitle = 1;
        public const int StyleNoFrame = 2;
        public const int StyleNoInput = 3;

        public DialogFragment()
        {
        }

        /// <summary>Whether back or an outside touch dismisses it.</summary>
        public virtual bool Cancelable { get; set; } = true;

        public int Style { get; private set; }

        public int Theme { get; private set; }

        /// <summary>The dialog made by OnCreateDialog, or null.</summary>
        public Android.App.Dialog Dialog { get; private set; }

        public virtual void SetStyle(int style, int theme)
        {
            Style = style;
            Theme = theme;
        }

        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new Android.App.Dialog(Activity, Theme);

        /// <summary>Adds the fragment under the tag: it creates its dialog and view and shows them.</summary>
        public virtual void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();

        /// <summary>Closes the dialog and removes the fragment.</summary>
        public virtual void Dismiss()
        {
            Dialog?.Dismiss();
            OnDismiss(Dialog);
            FragmentManager?.BeginTransaction().Remove(this).Commit();
        }

        /// <summary>Called when the dialog is dismissed.</summary>
        public virtual void OnDismiss(Android.Content.IDialogInterface dialog)
        {
        }

        public override void OnStart()
        {
            base.OnStart();
            Dialog?.Show();
        }

        public override void OnStop()
        {
            base.OnStop();
            Dialog?.Dismiss();
        }

        /// <summary>Android's order: create, dialog, view, then the view goes into the dialog, start (shows it), resume.</summary>
        internal override void Create(FragmentManager manager, string tag)
        {
            FragmentManager = manager;
            Tag = tag;
            OnCreate(null);
            Dialog = OnCreateDialog(null);
            CreateView();
            if (View != null) Dialog?.SetContentView(View);
            Dialog?.SetCancelable(Cancelable);
            OnStart();
            OnResume();
        }

        internal override void Destroy()
        {
            base.Destroy();
            Dialog = null;
        }
    }
}
