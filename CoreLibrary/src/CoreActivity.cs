/*
 * Root of the activity chain. It logs each lifecycle callback under the runtime class's simple
 * name and applies the stored locale to the base context. Start-side callbacks log after calling
 * base and teardown callbacks log before it, so each entry brackets the framework's work.
 */
using Android.OS;
using Android.Support.V7.App;

namespace CoreLibrary
{
    /// <summary>
    ///     Core activity
    /// </summary>
    public abstract class CoreActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Utils.Log.Debug(Class.SimpleName + " - OnCreate");
        }

        protected override void OnStart()
        {
            base.OnStart();
            Utils.Log.Debug(Class.SimpleName + " - OnStart");
        }

        protected override void OnResume()
        {
            base.OnResume();
            Utils.Log.Debug(Class.SimpleName + " - OnResume");
        }

        protected override void OnPause()
        {
            Utils.Log.Debug(Class.SimpleName + " - OnPause");
            base.OnPause();
        }

        protected override void OnStop()
        {
            Utils.Log.Debug(Class.SimpleName + " - OnStop");
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            Utils.Log.Debug(Class.SimpleName + " - OnDestroy");
            base.OnDestroy();
        }

        protected override void AttachBaseContext(Android.Content.Context newBase)
        {
            // BaseActivity passes its Calligraphy-wrapped context here, so the locale wrapping
            // sits outermost.
            base.AttachBaseContext(Utils.LocaleHelper.OnAttach(newBase));
        }
    }
}
