// Stand-in for OxyPlot.Xamarin.Android's extension methods: colours, touches and keys converted between Android and OxyPlot.
using System;
using Android.Views;
using Color = Android.Graphics.Color;

namespace OxyPlot.Xamarin.Android
{
    /// <summary>Conversions between Android and OxyPlot types.</summary>
    public static class ExtensionMethods
    {
        /// <summary>An OxyPlot colour as an Android colour.</summary>
        public static Color ToColor(this OxyColor color) => new Color(color.R, color.G, color.B, color.A);

        /// <summary>The touch positions in plot units (pixels divided by scale).</summary>
        public static ScreenPoint[] GetTouchPoints(this MotionEvent e, double scale)
        {
            var result = new ScreenPoint[e.PointerCount];
            for (var i = 0; i < e.PointerCount; i++) result[i] = new ScreenPoint(e.GetX(i) / scale, e.GetY(i) / scale);
            return result;
        }

        /// <summary>A touch as OxyPlot touch arguments at the first pointer.</summary>
        public static OxyTouchEventArgs ToTouchEventArgs(this MotionEvent e, double scale) =>
            new OxyTouchEventArgs { Position = new ScreenPoint(e.GetX() / scale, e.GetY() / scale), DeltaTranslation = new ScreenVector(0, 0), DeltaScale = new ScreenVector(1, 1) };

        /// <summary>A key event as OxyPlot key arguments.</summary>
        public static OxyKeyEventArgs ToKeyEventArgs(this KeyEvent e) =>
            new OxyKeyEventArgs { Key = e.KeyCode.Convert(), ModifierKeys = (e.IsShiftPressed ? OxyModifierKeys.Shift : 0) | (e.IsAltPressed ? OxyModifierKeys.Alt : 0) | (e.IsCtrlPressed ? OxyModifierKeys.Control : 0) };

        /// <summary>An Android key code as an OxyPlot key (letters, digits, arrows and the named keys), else Unknown.</summary>
        private static OxyKey Convert(this Keycode code)
        {
            switch (code)
            {
                case Keycode.DpadUp: return OxyKey.Up;
                case Keycode.DpadDown: return OxyKey.Down;
                case Keycode.DpadLeft: return OxyKey.Left;
                case Keycode.DpadRight: return OxyKey.Right;
                case Keycode.Del: return OxyKey.Backspace;
                case Keycode.ForwardDel: return OxyKey.Delete;
                case Keycode.MoveHome: return OxyKey.Home;
                case Keycode.MoveEnd: return OxyKey.End;
                case Keycode.Plus: return OxyKey.Add;
                case Keycode.Minus: return OxyKey.Subtract;
            }
            var name = code.ToString();
            if (name.StartsWith("Num")) name = "D" + name.Substring(3);
            return Enum.TryParse<OxyKey>(name, out var key) ? key : OxyKey.Unknown;
        }
    }
}
