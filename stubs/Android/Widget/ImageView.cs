// Stand-in for Android.Widget.ImageView: a view that shows an image.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>a view that shows an image.</summary>
    public partial class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            var src = AttributeValues.Get(attrs, "src");
            if (src != null && src.StartsWith("@")) SetImageResource(AttributeValues.Reference(src));
        }

        protected ImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The image resource last set (0 if none).</summary>
        internal int ImageResource { get; private set; }

        /// <summary>The bitmap last set, if any.</summary>
        internal Android.Graphics.Bitmap ImageBitmap { get; private set; }

        /// <summary>The drawable last set, if any.</summary>
        public Android.Graphics.Drawables.Drawable Drawable { get; private set; }

        /// <summary>The address of the image last set by URI, if any.</summary>
        internal Android.Net.Uri ImageUri { get; private set; }

        /// <summary>Shows an image resource (drawables are blank placeholders).</summary>
        public virtual void SetImageResource(int resId)
        {
            Clear();
            ImageResource = resId;
        }

        public virtual void SetImageBitmap(Android.Graphics.Bitmap bm)
        {
            Clear();
            ImageBitmap = bm;
        }

        public virtual void SetImageDrawable(Android.Graphics.Drawables.Drawable drawable)
        {
            Clear();
            Drawable = drawable;
        }

        public virtual void SetImageURI(Android.Net.Uri uri)
        {
            Clear();
            ImageUri = uri;
        }

        private void Clear()
        {
            ImageResource = 0;
            ImageBitmap = null;
            Drawable = null;
            ImageUri = null;
        }

        /// <summary>The tint of the image.</summary>
        public Android.Content.Res.ColorStateList ImageTintList { get; set; }

        /// <summary>How the image is fitted to the view.</summary>
        public ScaleType GetScaleType() => _scaleType;

        public void SetScaleType(ScaleType scaleType) => _scaleType = scaleType;

        private ScaleType _scaleType = ScaleType.FitCenter;

        /// <summary>How an image is fitted to its view.</summary>
        public sealed partial class ScaleType : Java.Lang.Object
        {
            public static readonly ScaleType Matrix = new ScaleType("MATRIX");
            public static readonly ScaleType FitXy = new ScaleType("FIT_XY");
            public static readonly ScaleType FitStart = new ScaleType("FIT_START");
            public static readonly ScaleType FitCenter = new ScaleType("FIT_CENTER");
            public static readonly ScaleType FitEnd = new ScaleType("FIT_END");
            public static readonly ScaleType Center = new ScaleType("CENTER");
            public static readonly ScaleType CenterCrop = new ScaleType("CENTER_CROP");
            public static readonly ScaleType CenterInside = new ScaleType("CENTER_INSIDE");

            private readonly string _name;

            private ScaleType(string name) => _name = name;

            public override string ToString() => _name;
        }

        /// <summary>The view's states followed by extraSpace empty slots.</summary>
        public new virtual int[] OnCreateDrawableState(int extraSpace) => base.OnCreateDrawableState(extraSpace);

        internal override int[] CreateDrawableState(int extraSpace) => OnCreateDrawableState(extraSpace);
    }
}
