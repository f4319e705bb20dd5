// Stand-in for Android.Views.GravityFlags: where content sits in its box (Android's values).
namespace Android.Views
{
    /// <summary>Where content sits in its box.</summary>
    [System.Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        FillHorizontal = 7,
        HorizontalGravityMask = 7,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80,
        FillVertical = 112,
        VerticalGravityMask = 112,
        Fill = 119,
        Start = 0x800003,
        End = 0x800005
    }
}
