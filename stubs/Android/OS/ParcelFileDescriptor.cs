// Stand-in for Android.OS.ParcelFileDescriptor: an opened file's descriptor.
namespace Android.OS
{
    /// <summary>Holds a file descriptor until closed.</summary>
    public partial class ParcelFileDescriptor : Java.Lang.Object
    {
        internal ParcelFileDescriptor(Java.IO.FileDescriptor fd) => FileDescriptor = fd;

        public Java.IO.FileDescriptor FileDescriptor { get; }

        public void Close()
        {
        }
    }
}
