// Stand-in for Android.Support.Design.Widget.Snackbar: a message bar with an action; shown state only.
using System;

namespace Android.Support.Design.Widget
{
    /// <summary>A message bar at the bottom of a view.</summary>
    public sealed partial class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        private Action<Android.Views.View> _action;

        private Snackbar(Android.Views.View view, string text, int duration)
        {
            View = view;
            Text = text;
            Duration = duration;
        }

        public Android.Views.View View { get; }

        public string Text { get; }

        public int Duration { get; }

        /// <summary>Whether it is showing.</summary>
        public bool IsShown { get; private set; }

        public static Snackbar Make(Android.Views.View view, string text, int duration) => new Snackbar(view, text, duration);

        /// <summary>Sets the action button's text and what it does.</summary>
        public Snackbar SetAction(string text, Action<Android.Views.View> clickHandler)
        {
            _action = clickHandler;
            return this;
        }

        public void Show() => IsShown = true;
    }
}
