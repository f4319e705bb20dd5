/*
 * A top-bar cell showing a title, a numeric value and an optional unit, inflated from its own
 * layout. The value is kept in plain properties and drawn only when RefreshValue runs, directly or
 * through SetValue, with an optional placeholder shown instead of zero. Every constructor inflates
 * the layout before the child text views are touched, then applies the bar colour and
 * density-scaled padding.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using CoreLibrary.Utils;

namespace Jalbetor.UI.Controls
{
    public class TopBarItem : RelativeLayout
    {
        private TextView _fieldTitle;
        private TextView _fieldValue;
        private TextView _fieldUnit;

        /// <summary>
        /// When true, a zero value is shown as ZeroLabel instead of a formatted number.
        /// </summary>
        public bool ShowLabelOnZero { get; set; } = false;

        public string ZeroLabel { get; set; } = "***";

        /// <summary>
        /// Setting Value or Decimals alone does not redraw; call RefreshValue or use SetValue.
        /// </summary>
        public double Value { get; set; }

        public int Decimals { get; set; }

        public string TitleLabel
        {
            get => _fieldTitle.Text;
            set => _fieldTitle.Text = value;
        }

        /// <summary>
        /// A null or empty unit hides the unit view entirely.
        /// </summary>
        public string UnitLabel
        {
            get => _fieldUnit.Text;
            set
            {
                _fieldUnit.Text = value;
                _fieldUnit.Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public TopBarItem(Context context) : base(context)
        {
            InitLayout();
            InitWidget();
        }

        /// <summary>
        /// InitLayout must run first here, because attribute values are written straight into the
        /// inflated text views. tb_decimals falls back to -1 when absent, and the value is drawn
        /// before the title and unit are set.
        /// </summary>
        public TopBarItem(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.InitLayout();

            TypedArray styeledAttr = context.Theme.ObtainStyledAttributes(
                attrs, Resource.Styleable.TopBarItem, 0, 0);

            try
            {
                this.Value = styeledAttr.GetFloat(
                    Resource.Styleable.TopBarItem_tb_value, 0f);

                this.Decimals = styeledAttr.GetInt(
                    Resource.Styleable.TopBarItem_tb_decimals, -1);

                this.RefreshValue();

                this.TitleLabel = styeledAttr.GetString(
                    Resource.Styleable.TopBarItem_tb_title);

                this.UnitLabel = styeledAttr.GetString(
                    Resource.Styleable.TopBarItem_tb_unit);
            }
            finally
            {
                //Clean TypedArray
                styeledAttr.Recycle();

                this.InitWidget();
            }
        }

        public TopBarItem(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            this.InitLayout();
            this.InitWidget();
        }

        public TopBarItem(Context context, IAttributeSet attrs,
            int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            this.InitLayout();
            this.InitWidget();
        }

        /// <summary>
        /// Example: with ShowLabelOnZero true and Value 0, the text is the default "***". Otherwise
        /// MathHelper.FormatNumber formats Value with Decimals.
        /// </summary>
        public void RefreshValue()
        {
            if (ShowLabelOnZero && MathHelper.Equal(Value, 0.0))
            {
                _fieldValue.Text = ZeroLabel;
            }
            else
            {
                _fieldValue.Text = MathHelper.FormatNumber(this.Value, this.Decimals);
            }
        }

        public void SetValue(double value, int decimals)
        {
            this.Value = value;

            this.Decimals = decimals;

            this.RefreshValue();
        }

        protected void InitLayout()
        {
            Inflate(Context, Resource.Layout.TopBarItem, this);

            _fieldTitle = FindViewById<TextView>(Resource.Id.fieldTitle);

            _fieldValue = FindViewById<TextView>(Resource.Id.fieldValue);

            _fieldUnit = FindViewById<TextView>(Resource.Id.fieldUnit);
        }

        /// <summary>
        /// Horizontal padding is applied to the left and right, and vertical padding to the top and
        /// bottom.
        /// </summary>
        protected void InitWidget()
        {
            //Set background color
            SetBackgroundColor (new Color (Context.GetColor (Resource.Color.topBarColor)));

            //Set padding dependency of screen density
            int paddingVertical = this.Resources.GetDimensionPixelSize(Resource.Dimension.topbarPaddingVertical);
            int paddingHorizontal = this.Resources.GetDimensionPixelSize(Resource.Dimension.topbarPaddingHorizontal);
            this.SetPadding(paddingHorizontal, paddingVertical, paddingHorizontal, paddingVertical);
        }
    }
}
