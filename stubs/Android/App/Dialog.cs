// Stand-in for Android.App.Dialog, AlertDialog, ProgressDialog and Android.Content.IDialogInterface: shown/dismissed state, nothing on screen.
using Android.Content;
using Android.Views;

namespace Android.Content
{
    /// <summary>A dialog as its listeners see it.</summary>
    public interface IDialogInterface
    {
        void Dismiss();
    }
}

namespace Android.App
{
    /// <summary>A dialog window.</summary>
    public partial class Dialog : Java.Lang.Object, IDialogInterface
    {
        private Window _window;

        public Dialog(Context context) => Context = context;

        public Dialog(Context context, int themeResId) : this(context) => ThemeResId = themeResId;

        /// <summary>The context the dialog was made for.</summary>
        public Context Context { get; }

        internal int ThemeResId { get; }

        /// <summary>The dialog's window (its content views).</summary>
        public Window Window => _window ?? (_window = new Window(Context));

        public void SetContentView(View view) => Window.SetContentView(view);

        /// <summary>Whether the dialog is showing.</summary>
        public bool IsShowing { get; private set; }

        /// <summary>Whether back cancels it.</summary>
        public bool Cancelable { get; private set; } = true;

        /// <summary>Whether a touch outside cancels it.</summary>
        public bool CanceledOnTouchOutside { get; private set; } = true;

        public virtual void Show() => IsShowing = true;

        public virtual void Dismiss() => IsShowing = false;

        public void SetCancelable(bool flag) => Cancelable = flag;

        public void SetCanceledOnTouchOutside(bool cancel) => CanceledOnTouchOutside = cancel;
    }

    /// <summary>A dialog with a title, a message and buttons.</summary>
    public partial class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context)
        {
        }
    }

    /// <summary>Style of a progress dialog.</summary>
    public enum ProgressDialogStyle
    {
        Spinner = 0,
        Horizontal = 1
    }

    /// <summary>A dialog with a progress spinner and a message.</summary>
    public partial class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }

        /// <summary>Whether the progress has no set amount.</summary>
        public bool Indeterminate { get; set; }

        /// <summary>The message shown.</summary>
        public string Message { get; private set; }

        /// <summary>The progress style.</summary>
        public ProgressDialogStyle ProgressStyle { get; private set; }

        public void SetMessage(string message) => Message = message;

        public void SetProgressStyle(ProgressDialogStyle style) => ProgressStyle = style;
    }
}
