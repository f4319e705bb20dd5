// Stand-in for Android.Views.KeyEvent and Keycode: a key press with its code and modifier keys.
namespace Android.Views
{
    /// <summary>Key codes (Android's values).</summary>
    public enum Keycode
    {
        /// <summary>
        /// Only some of Android's key codes appear here, and those listed keep Android's values.
        /// </summary>
        Unknown = 0,
        Num0 = 7, Num1 = 8, Num2 = 9, Num3 = 10, Num4 = 11, Num5 = 12, Num6 = 13, Num7 = 14, Num8 = 15, Num9 = 16,
        DpadUp = 19, DpadDown = 20, DpadLeft = 21, DpadRight = 22,
        A = 29, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Tab = 61, Space = 62, Enter = 66, Del = 67, Minus = 69, Plus = 81, PageUp = 92, PageDown = 93,
        Escape = 111, ForwardDel = 112, MoveHome = 122, MoveEnd = 123, Insert = 124,
        F1 = 131, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    /// <summary>Key actions.</summary>
    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    /// <summary>Modifier key states.</summary>
    [System.Flags]
    public enum MetaKeyStates
    {
        None = 0,
        ShiftOn = 1,
        AltOn = 2,
        CtrlOn = 0x1000
    }

    /// <summary>A key event.</summary>
    public partial class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }

        /// <summary>The modifier keys held.</summary>
        public MetaKeyStates MetaState { get; set; }

        public bool IsShiftPressed => (MetaState & MetaKeyStates.ShiftOn) != 0;

        public bool IsAltPressed => (MetaState & MetaKeyStates.AltOn) != 0;

        public bool IsCtrlPressed => (MetaState & MetaKeyStates.CtrlOn) != 0;
    }
}
