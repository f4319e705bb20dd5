/*
 * PreferenceFragmentCompat base that only adds lifecycle logging under the subclass's simple name,
 * in the same order as CoreActivity. It leaves OnCreatePreferences unimplemented, so concrete
 * subclasses still supply the preference hierarchy.
 */
using Android.OS;
using Android.Support.V7.Preferences;

namespace CoreLibrary
{
    public abstract class PreferenceFragment : PreferenceFragmentCompat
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
