// Stand-in for Android.Widget.ICheckable: a view that can be checked.
namespace Android.Widget
{
    /// <summary>A view with a checked state.</summary>
    public partial interface ICheckable
    {
        bool Checked { get; set; }

        void Toggle();
    }
}
