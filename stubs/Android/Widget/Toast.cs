// Stand-in for Android.Widget.Toast: Show prints "Toast: <text>" to standard output.
using System;
using Android.Content;

namespace Android.Widget
{
    /// <summary>How long a toast shows.</summary>
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    /// <summary>A short message to the user.</summary>
    public partial class Toast : Java.Lang.Object
    {
        private Toast(string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        /// <summary>The message.</summary>
        public string Text { get; }

        public ToastLength Duration { get; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);

        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetText(resId), duration);

        /// <summary>Prints the message.</summary>
        public void Show() => Console.WriteLine("Toast: " + Text);
    }
}
