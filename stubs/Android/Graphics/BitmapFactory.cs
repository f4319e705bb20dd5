// Stand-in for Android.Graphics.BitmapFactory: decodes image files, descriptors and drawable resources with StbImageSharp.
using System;
using System.IO;
using Android.Content.Res;
using StbImageSharp;

namespace Android.Graphics
{
    /// <summary>Makes bitmaps from image files.</summary>
    public partial class BitmapFactory : Java.Lang.Object
    {
        public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

        /// <summary>The decoded file, or null when it is missing or no image.</summary>
        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            try
            {
                using (var stream = File.OpenRead(pathName)) return DecodeStream(stream, null, opts);
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        public static Bitmap DecodeFileDescriptor(Java.IO.FileDescriptor fd) => DecodeFileDescriptor(fd, null, null);

        public static Bitmap DecodeFileDescriptor(Java.IO.FileDescriptor fd, Rect outPadding, Options opts) =>
            fd?.Path == null ? null : DecodeFile(fd.Path, opts);

        public static Bitmap DecodeResource(Resources res, int id) => DecodeResource(res, id, null);

        /// <summary>The drawable resource's image file (Resources/drawable*/name.png or .jpg), or null.</summary>
        public static Bitmap DecodeResource(Resources res, int id, Options opts)
        {
            var file = ResourceTable.FindFile(id);
            return file == null ? null : DecodeFile(file, opts);
        }

        /// <summary>The decoded stream, or null when it holds no image.</summary>
        public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
        {
            try
            {
                var image = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);
                return Bitmap.FromRgba(image.Data, image.Width, image.Height, opts?.InPreferredConfig);
            }
            catch (Exception e) when (!(e is OutOfMemoryException))
            {
                return null;
            }
        }

        /// <summary>Decoding options.</summary>
        public partial class Options : Java.Lang.Object
        {
            public Bitmap.Config InPreferredConfig { get; set; } = Bitmap.Config.Argb8888;

            /// <summary>Whether resources are scaled to the density (they are not here).</summary>
            public bool InScaled { get; set; } = true;
        }
    }
}
