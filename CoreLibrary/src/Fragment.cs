/*
 * Support-library fragment base that logs each lifecycle callback under the runtime subclass's
 * simple name, matching CoreActivity's activity log. Creation-side callbacks log after base and
 * teardown callbacks log before it.
 */
using Android.OS;

namespace CoreLibrary
{
    /// <summary>
    ///     A Core fragment that contains lifecycle method call logs.
    /// </summary>
    public abstract class Fragment : Android.Support.V4.App.Fragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Utils.Log.Debug(Class.SimpleName + " - OnCreate");
        }

        public override void OnStart()
        {
            base.OnStart();
            Utils.Log.Debug(Class.SimpleName + " - OnStart");
        }

        public override void OnResume()
        {
            base.OnResume();
            Utils.Log.Debug(Class.SimpleName + " - OnResume");
        }

        /// <summary>
        /// Logging before base records the pause even if the framework work that follows fails.
        /// </summary>
        public override void OnPause()
        {
            Utils.Log.Debug(Class.SimpleName + " - OnPause");
            base.OnPause();
        }

        public override void OnStop()
        {
            Utils.Log.Debug(Class.SimpleName + " - OnStop");
            base.OnStop();
        }

        public override void OnDestroy()
        {
            Utils.Log.Debug(Class.SimpleName + " - OnDestroy");
            base.OnDestroy();
        }
    }
}
