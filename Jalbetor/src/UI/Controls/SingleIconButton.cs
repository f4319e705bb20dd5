/*
 * Implements a button whose content is a centred horizontal row holding an icon and a label, with
 * a small divider between them. Type chooses which of the two are visible. The XML constructor
 * reads icon, text, colour, size, style and type from styled attributes by index. The code
 * constructor only sets the default type. Enabling and disabling fades the icon and label rather
 * than hiding them.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Jalbetor.UI.Controls
{
    public class SingleIconButton : Button
    {
        private const TypeVariant DEFAULT_TYPE = TypeVariant.IconOnly;

        private LinearLayout _layout;
        private ImageView    _icon;
        private TextView     _text;
        private int          _padding;

        /// <summary>
        /// Starts at -1, which is not a defined variant, so the first Type assignment always
        /// applies visibility. Without it, setting IconOnly (0) would equal the default value and
        /// return early.
        /// </summary>
        private TypeVariant _type = (TypeVariant)(-1);

        /* ------------------------------------ Constructor ---------------------------------------*/

        public SingleIconButton(Context context) : base(context)
        {
            InitLayout();
            
            // Through the Type setter this shows the icon and hides the label.
            Type = DEFAULT_TYPE;
        }
        public SingleIconButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitLayout();

            // Load values from xml layout
            var attrsXml = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.SingleIconButton, 0, 0);
            
            try
            {
                // The attributes are read by index. A missing icon gives resource id 0.
                SetIcon(attrsXml.GetResourceId(3, 0));
                SetText(attrsXml.GetText(4));
                SetTextColor(attrsXml.GetColor(2, Context.GetColor(Resource.Color.colorLightText)));
                // The size is in pixels, matching SetTextSize's pixel unit. If the attribute is
                // absent, 16 is used as 16 px.
                SetTextSize(attrsXml.GetDimensionPixelSize(0, 16));
                SetTextStyle((TypefaceStyle)attrsXml.GetInt(1, (int)TypefaceStyle.Bold));
                // The type defaults to 0, which is IconOnly.
                Type = (TypeVariant)attrsXml.GetInt(5, 0);
            }
            finally
            {
                // Runs even if a setter above throws, so the typed array is always recycled.
                attrsXml.Recycle();
            }
        }

        protected void InitLayout()
        {
            // The element padding is applied only to the row's left and right, in InitLayout
            // below.
            _padding = Resources.GetDimensionPixelSize(Resource.Dimension.element_padding);

            SetGravity(GravityFlags.Center);

            _layout = new LinearLayout(Context)
            {
                Orientation = Android.Widget.Orientation.Horizontal,
                ShowDividers = ShowDividers.Middle
            };
            _layout.SetDividerDrawable(Context.GetDrawable(Resource.Drawable.divider_space_small_vertical));
            _layout.SetGravity(GravityFlags.Center);
            _layout.SetPadding(_padding, 0, _padding, 0);

            _icon = new ImageView(Context)
            {
                Id = Resource.Id.buttonIcon
            };

            _text = new TextView(Context)
            {
                Id = Resource.Id.buttonText,
                TextAlignment = TextAlignment.Gravity
            };
            
            _layout.AddView(_icon, new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent));
            _layout.AddView(_text, new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent));
            
            // The row wraps its content and is centred by the button's centre gravity.
            AddView(_layout, new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent));
        }

        public TypeVariant Type
        {
            get => _type;
            set
            {
                // Assigning the current value does nothing.
                if (_type == value) return;
                _type = value;
                switch (_type)
                {
                    // Values outside the enum are stored, but the current visibility is left as it
                    // is.
                    default: break;
                    case TypeVariant.IconOnly:
                        _icon.Visibility = ViewStates.Visible;
                        _text.Visibility = ViewStates.Gone;
                        break;
                    case TypeVariant.TextOnly:
                        _icon.Visibility = ViewStates.Gone;
                        _text.Visibility = ViewStates.Visible;
                        break;
                    case TypeVariant.Both:
                        _icon.Visibility = ViewStates.Visible;
                        _text.Visibility = ViewStates.Visible;
                        break;
                }
            }
        }

        protected override void ApplyEnabled(bool enabled)
        {
            // Disabled shows as half opacity on both icon and label, whichever of them is visible.
            _icon.Alpha = _text.Alpha = enabled ? 1 : 0.5f;
        }

        #region Public methods

        public void SetIcon(int resId)
        {
            _icon.SetImageResource(resId);
        }
        public void SetIcon(Bitmap bmp)
        {
            _icon.SetImageBitmap(bmp);
        }
        public void SetIcon(Drawable drawable)
        {
            _icon.SetImageDrawable(drawable);
        }
        public void SetIcon(Android.Net.Uri uri)
        {
            _icon.SetImageURI(uri);
        }

        public void SetText(string text)
        {
            _text.Text = text;
        }

        public void SetTextColor(Color color)
        {
            _text.SetTextColor(color);
        }

        public void SetTextSize(int size)
        {
            // Uses pixel units, so callers pass device pixels rather than sp.
            _text.SetTextSize(ComplexUnitType.Px, size);
        }

        public void SetTextStyle(TypefaceStyle style)
        {
            // Passing style as well lets Android apply synthetic bold or italic if the default
            // family lacks that style.
            _text.SetTypeface(Typeface.DefaultFromStyle(style), style);
        }

        #endregion
        
        public enum TypeVariant
        {
            IconOnly = 0,
            TextOnly = 1,
            Both = 2
        }
    }
}
