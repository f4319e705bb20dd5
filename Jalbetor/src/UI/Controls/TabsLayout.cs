/*
 * A LinearLayout for tab buttons that by default is vertical, with dividers between children drawn
 * from a border drawable. The XML constructor lets tl_orientation, tl_showDivider and tl_divider
 * override each default. Buttons added through AddView(View) get a fixed width and height from
 * dimension resources, and any other view passed to that overload is not added.
 */
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Jalbetor.UI.Controls
{
    public class TabsLayout : LinearLayout
    {
        const Orientation DEFAULT_ORIENTATION = Orientation.Vertical;
        const ShowDividers DEFAULT_SHOW_DIVIDERS = ShowDividers.Middle;
        const int DEFAULT_DIVIDER = Resource.Drawable.button_border_divider;

        public TabsLayout(Context context) : base(context)
        {
            this.Orientation = DEFAULT_ORIENTATION;

            this.ShowDividers = DEFAULT_SHOW_DIVIDERS;

            this.SetDividerDrawable(Context.GetDrawable(DEFAULT_DIVIDER));
        }

        public TabsLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            TypedArray styeledAttr = context.Theme.ObtainStyledAttributes(
                    attrs, Resource.Styleable.TabsLayout, 0, 0);

            try
            {
                this.Orientation = (Orientation)styeledAttr.GetInt(
                        Resource.Styleable.TabsLayout_tl_orientation,
                        (int)Orientation.Vertical);

                this.ShowDividers = (ShowDividers)styeledAttr.GetInt(
                        Resource.Styleable.TabsLayout_tl_showDivider,
                        (int)ShowDividers.Middle);

                this.SetDividerDrawable(Context.GetDrawable(
                        styeledAttr.GetResourceId(
                            Resource.Styleable.TabsLayout_tl_divider,
                            DEFAULT_DIVIDER)));
            }
            finally
            {
                //Clean TypedArray
                styeledAttr.Recycle();
            }
        }

        /// <summary>
        /// Only this single-argument overload filters. Views added through overloads that take an
        /// index or layout parameters do not run this check.
        /// </summary>
        public override void AddView(View child)
        {
            if (child is Button)
            {
                AddView(child, GetButtonLayoutParameters());
            }
        }

        /// <summary>
        /// Both sizes come from dimension resources, so they are already scaled for screen density.
        /// </summary>
        protected LinearLayout.LayoutParams GetButtonLayoutParameters()
        {
            int width = this.Resources.GetDimensionPixelSize(Resource.Dimension.tabsLayoutItemWidth);
            int height = this.Resources.GetDimensionPixelSize(Resource.Dimension.buttonHeight);

            return new LayoutParams(width, height);
        }
    }
}
