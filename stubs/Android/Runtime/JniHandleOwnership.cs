// Stand-in for Android.Runtime.JniHandleOwnership: how a wrapper takes over a Java handle (kept for the wrapper constructors).
namespace Android.Runtime
{
    /// <summary>Ownership of a handle passed to a wrapper constructor.</summary>
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
        DoNotRegister = 16
    }
}
