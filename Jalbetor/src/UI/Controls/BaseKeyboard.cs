/*
 * Base for keyboards shown in a PopupWindow. It builds the popup, turns the popup's dismissal into
 * the Hidden event, and gives subclasses OnDone to raise Done with the entered text.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;

namespace Jalbetor.UI.Controls {
    public abstract class BaseKeyboard {
        protected readonly Context Context;
        protected readonly PopupWindow Popup;

        public bool AutohideOnDone { get; set; } = true;

        public abstract void Show(string text = "");

        public virtual void Hide() {
            Popup.Dismiss();
        }

        protected BaseKeyboard(Context context) {
            Context = context;
            // The popup is focusable and touchable outside, so a touch outside it can dismiss it,
            // which then raises Hidden.
            Popup = new PopupWindow(context) {
                AttachedInDecor = false,
                OutsideTouchable = true,
                Focusable = true
            };
            Popup.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
            Popup.DismissEvent += (sender, args) => { Hidden?.Invoke(); };
        }

        protected void OnDone(string text) {
            Done?.Invoke(text);
        }

        public event Action<string> Done;
        public event Action Hidden;
    }
}
