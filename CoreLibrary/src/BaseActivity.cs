/*
 * Gives every derived activity Calligraphy font injection and one modal progress spinner. OnCreate
 * sets the default font path under "fonts/" when DefaultFont is non-empty, and AttachBaseContext
 * wraps the context so the font takes effect. ShowLoading and HideLoading share _loader, and
 * OnDestroy dismisses it so the dialog does not outlive the activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Calligraphy;

namespace CoreLibrary
{
    /// <summary>
    ///     Base activity which contains some common methods.
    /// </summary>
    public abstract class BaseActivity : CoreActivity
    {
        private ProgressDialog _loader;

        /// <summary>
        /// Override to change the font; returning null or empty skips the Calligraphy setup.
        /// </summary>
        protected virtual String DefaultFont => "Arial.ttf";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            if (!String.IsNullOrEmpty(DefaultFont))
            {
                CalligraphyConfig.InitDefault(
                    new CalligraphyConfig.Builder()
                        .SetDefaultFontPath("fonts/" + DefaultFont)
                        .SetFontAttrId(Resource.Attribute.fontPath)
                        .Build());
            }
        }

        protected override void AttachBaseContext(Context newBase)
        {
            base.AttachBaseContext(CalligraphyContextWrapper.Wrap(newBase));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _loader?.Dismiss();
        }


        public virtual void ShowLoading(String message = null)
        {
            if (IsFinishing)
            {
                return;
            }

            // Each call dismisses any earlier dialog before building a new one, so two calls
            // in a row leave only the latest one showing.
            _loader?.Dismiss();
            _loader = new ProgressDialog(this) { Indeterminate = true };
            _loader.SetProgressStyle(ProgressDialogStyle.Spinner);
            // The user cannot cancel the dialog with back or an outside touch, so only HideLoading
            // or OnDestroy closes it.
            _loader.SetCancelable(false);
            _loader.SetCanceledOnTouchOutside(false);
            _loader.SetMessage(message);
            _loader.Show();
        }

        public virtual void HideLoading()
        {
            if (IsFinishing)
            {
                return;
            }

            if (_loader == null)
            {
                return;
            }

            try
            {
                _loader.Dismiss();
            }
            catch (Java.Lang.IllegalArgumentException ex)
            {
                _loader = null;
                Utils.Log.Error(ex.Message);
            }
        }
    }
}
