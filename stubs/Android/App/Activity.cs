// Stand-in for Android.App.Activity: the lifecycle run through StartActivity/Finish on the main thread, results and permissions.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>Result codes of an activity.</summary>
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    /// <summary>A screen of the app.</summary>
    public partial class Activity : ContextThemeWrapper
    {
        /// <summary>Started activities, the one in front last.</summary>
        private static readonly List<Activity> Stack = new List<Activity>();

        /// <summary>Intents for outside apps (no activity class here), as started, oldest first.</summary>
        private static readonly List<Intent> Outside = new List<Intent>();

        private Window _window;
        private Activity _caller;
        private int _requestCode = -1;
        private Result _resultCode = Result.Canceled;
        private Intent _resultData;
        private bool _launching;
        private bool _started;
        private bool _resumed;
        private bool _destroyed;

        public Activity()
        {
        }

        protected Activity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The intent that started this activity.</summary>
        public Intent Intent { get; set; }

        /// <summary>Whether Finish was called.</summary>
        public bool IsFinishing { get; private set; }

        /// <summary>The window, sized as the tablet's screen.</summary>
        public Window Window => _window ?? (_window = new Window(this));

        /// <summary>The requested screen orientation.</summary>
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        /// <summary>Runs the action now on the main thread, else queues it there.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) action();
            else new Handler(Looper.MainLooper).Post(action);
        }

        /// <summary>Starts an activity whose result comes back to OnActivityResult.</summary>
        public virtual void StartActivityForResult(Intent intent, int requestCode) => Start(intent, this, requestCode);

        /// <summary>Sets the result given back to the caller.</summary>
        /// <summary>The inflater for this activity's layouts.</summary>
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        /// <summary>Transitions are not shown here.</summary>
        public virtual void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        /// <summary>Finishes this activity and every one below it.</summary>
        public virtual void FinishAffinity()
        {
            var index = Stack.IndexOf(this);
            for (var i = index; i >= 0; i--) Stack[i].Finish();
            if (index < 0) Finish();
        }

        public void SetResult(Result resultCode, Intent data = null)
        {
            _resultCode = resultCode;
            _resultData = data;
        }

        /// <summary>Closes the activity: OnPause, OnStop, OnDestroy; the one below comes back to the front.</summary>
        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            if (Stack.Contains(this) && !_launching) Main(() => Close(this));
        }

        /// <summary>Runs on the main thread: now if there, else queued.</summary>
        private static void Main(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) action();
            else new Handler(Looper.MainLooper).Post(action);
        }

        /// <summary>
        /// Creates the activity of the intent and runs AttachBaseContext, OnCreate, OnStart, OnResume; the one in front is paused before
        /// and stopped after. An intent with no activity class gets its result at once (Ok for enabling Bluetooth, else Canceled).
        /// </summary>
        internal static void Start(Intent intent, Activity caller, int requestCode)
        {
            if (intent.ComponentType == null)
            {
                lock (Outside) Outside.Add(intent);
                if (caller == null || requestCode < 0) return;
                var ok = intent.Action == Android.Bluetooth.BluetoothAdapter.ActionRequestEnable && Android.Bluetooth.BluetoothAdapter.DefaultAdapter.Enable();
                new Handler(Looper.MainLooper).Post(() => caller.OnActivityResult(requestCode, ok ? Result.Ok : Result.Canceled, null));
                return;
            }
            Main(() =>
            {
                var activity = (Activity) System.Activator.CreateInstance(intent.ComponentType);
                activity.Intent = intent;
                activity._caller = requestCode >= 0 ? caller : null;
                activity._requestCode = requestCode;
                var previous = Stack.Count > 0 ? Stack[Stack.Count - 1] : null;
                previous?.Pause();
                Stack.Add(activity);
                activity._launching = true;
                activity.AttachBaseContext(Application.Context);
                activity.OnCreate(null);
                if (!activity.IsFinishing) activity.Resume();
                activity._launching = false;
                if (activity.IsFinishing) Close(activity);
                else previous?.Stop();
            });
        }

        private static void Close(Activity activity)
        {
            if (activity._destroyed) return;
            var wasFront = Stack.Count > 0 && Stack[Stack.Count - 1] == activity;
            Stack.Remove(activity);
            activity.Pause();
            activity.Stop();
            activity._destroyed = true;
            activity.OnDestroy();
            if (activity._caller != null) activity._caller.OnActivityResult(activity._requestCode, activity._resultCode, activity._resultData);
            var next = Stack.Count > 0 ? Stack[Stack.Count - 1] : null;
            if (wasFront) next?.Resume();
            // The app ends when no activity is left once the current work is done (a handler may finish one and start the next).
            if (Stack.Count == 0) new Handler(Looper.MainLooper).Post(() => { if (Stack.Count == 0) Looper.MainLooper.Quit(); });
        }

        private void Resume()
        {
            if (!_started) OnStart();
            _started = true;
            if (!_resumed) OnResume();
            _resumed = true;
        }

        private void Pause()
        {
            if (_resumed) OnPause();
            _resumed = false;
        }

        private void Stop()
        {
            if (_started) OnStop();
            _started = false;
        }
    }
}
