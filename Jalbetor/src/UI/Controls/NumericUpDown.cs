/*
 * A numeric input widget with a value label between minus and plus buttons. Value is the single
 * point of change: its setter passes the number through MathHelper.Clamp with Min and Max,
 * rewrites the label through CustomFormatter or MathHelper.FormatNumber, and raises ValueChanged.
 * Because of this, button steps, keyboard entry and state restore all notify listeners. Tapping
 * the label opens either the keyboard type named by CustomPadName or a NumberKeyboard, and only
 * text that parses and lies within range is accepted. Min, Max, Step, Value and Decimals are kept
 * across recreation through a parcelable saved state.
 */
using System;
using System.Globalization;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Preferences;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using CoreLibrary.Utils;
using Java.Interop;

namespace Jalbetor.UI.Controls
{
    public class NumericUpDown : Widget
    {
        /// <summary>
        /// The defaults span the float range even though the properties are double, because the XML
        /// constructor reads them through TypedArray.GetFloat, which takes float defaults.
        /// </summary>
        private const double DEFAULT_MIN = float.MinValue;
        private const double DEFAULT_MAX = float.MaxValue;
        private const double DEFAULT_VALUE = 0;
        private const double DEFAULT_STEP = 1;
        private const int DEFAULT_DECIMALS = -1;

        private TextView _fieldValue;
        private SingleIconButton _btnPlus;
        private SingleIconButton _btnMinus;

        private double _value;

        public event Action<double> ValueChanged;

        public NumericUpDown(Context context) : base(context)
        {
            // Min and Max are assigned before Value because the Value setter clamps against them
            // at that moment. The Value setter also writes to _fieldValue, so the views must
            // already be assigned when this body runs.
            Min = DEFAULT_MIN;
            Max = DEFAULT_MAX;
            Value = DEFAULT_VALUE;
            Step = DEFAULT_STEP;
            Decimals = DEFAULT_DECIMALS;
            InitWidget();
        }

        public NumericUpDown(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Each attribute falls back to the constant above when the XML omits it.
            // AllowNumberPad defaults to true here, while the plain constructor leaves it false,
            // so tapping the label does nothing for widgets built in code.
            var a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.NumericWidget, 0, 0);
            try
            {
                Min = a.GetFloat(Resource.Styleable.NumericWidget_minval, (float)DEFAULT_MIN);
                Max = a.GetFloat(Resource.Styleable.NumericWidget_maxval, (float)DEFAULT_MAX);
                Value = a.GetFloat(Resource.Styleable.NumericWidget_value, (float)DEFAULT_VALUE);
                Step = a.GetFloat(Resource.Styleable.NumericWidget_step, (float)DEFAULT_STEP);
                Decimals = a.GetInt(Resource.Styleable.NumericWidget_decimals, DEFAULT_DECIMALS);
                AllowNumberPad = a.GetBoolean(Resource.Styleable.NumericWidget_allow_number_pad, true);
                CustomPadName = a.GetString(Resource.Styleable.NumericWidget_custom_pad_name);
                // Value was assigned before Decimals, so the label is redrawn here with the
                // decimals read from XML.
                RefreshLabel();
            }
            finally
            {
                // Recycle runs even if reading an attribute throws, and InitWidget runs here so
                // the click handlers are attached in that case too.
                a.Recycle();
                InitWidget();
            }
        }

        /// <summary>
        /// Inflates the layout into this view and caches the title, value and button views that
        /// RefreshLabel, ApplyEnabled and InitWidget use.
        /// </summary>
        protected override void InitLayout()
        {
            Inflate(Context, Resource.Layout.control_numeric_field, this);

            TitleField = FindViewById<TextView>(Resource.Id.txt_title);
            _fieldValue = FindViewById<TextView>(Resource.Id.txt_value);
            _btnPlus = FindViewById<SingleIconButton>(Resource.Id.btn_plus);
            _btnMinus = FindViewById<SingleIconButton>(Resource.Id.btn_minus);
        }

        /// <summary>
        /// Each call adds the click handlers again, so each constructor calls it exactly once.
        /// </summary>
        protected void InitWidget()
        {
            SetMinimumHeight(Resources.GetDimensionPixelSize(Resource.Dimension.combo_item_height));

            _fieldValue.Click += FieldValueOnClick;
            _btnMinus.Click += BtnMinusOnClick;
            _btnPlus.Click += BtnPlusOnClick;
        }

        public double Max { get; set; }

        public double Min { get; set; }

        public double Step { get; set; }

        public double Value
        {
            get => _value;
            set
            {
                _value = MathHelper.Clamp(value, Min, Max);
                RefreshLabel();
                ValueChanged?.Invoke(_value);
            }
        }

        public int Decimals { get; set; }

        public bool AllowNumberPad { get; set; }

        public Func<double, int, string> CustomFormatter { get; set; }

        public string CustomPadName { get; set; }

        /// <summary>
        /// Only the buttons are actually disabled and the value field stays clickable, which is why
        /// each click handler checks Enabled itself. Disabled parts are drawn at half opacity.
        /// </summary>
        protected override void ApplyEnabled(bool enabled)
        {
            _btnPlus.Enabled = _btnMinus.Enabled = enabled;
            if (enabled)
            {
                TitleField.Alpha = 1;
                _fieldValue.Alpha = 1;
                _btnPlus.Alpha = 1;
                _btnMinus.Alpha = 1;
            }
            else
            {
                TitleField.Alpha = 0.5f;
                _fieldValue.Alpha = 0.5f;
                _btnPlus.Alpha = 0.5f;
                _btnMinus.Alpha = 0.5f;
            }
        }

        protected void RefreshLabel()
        {
            // A CustomFormatter receives the raw value and Decimals. Assigning one does not redraw
            // the label; the change shows on the next Value assignment.
            _fieldValue.Text = CustomFormatter != null ? CustomFormatter.Invoke(_value, Decimals) : MathHelper.FormatNumber(_value, Decimals);
        }

        /// <summary>
        /// AllowNumberPad, CustomPadName and CustomFormatter are not saved, so after a restore they
        /// keep whatever the recreated view was given.
        /// </summary>
        protected override IParcelable OnSaveInstanceState()
        {
            return new NumericUpDownSavedState(base.OnSaveInstanceState())
            {
                Max = Max,
                Min = Min,
                Step = Step,
                Value = Value,
                Decimals = Decimals
            };
        }

        protected override void OnRestoreInstanceState(IParcelable state)
        {
            if (state is NumericUpDownSavedState ss)
            {
                base.OnRestoreInstanceState(ss.SuperState);
                Max = ss.Max;
                Min = ss.Min;
                Step = ss.Step;
                // Value goes through its setter, so it is clamped against the restored range,
                // which is why Max and Min are restored first, and it raises ValueChanged during
                // the restore.
                Value = ss.Value;
                Decimals = ss.Decimals;
            }
            else
            {
                base.OnRestoreInstanceState(state);
            }
        }

        private void BtnPlusOnClick(object sender, EventArgs eventArgs)
        {
            if (!Enabled) return;
            // For example, with Min 0, Max 10, Step 3 and Value 9, this computes 12, which the
            // setter then passes through the clamp against Max 10.
            Value += Step;
        }

        private void BtnMinusOnClick(object sender, EventArgs eventArgs)
        {
            if (!Enabled) return;
            Value -= Step;
        }

        private void FieldValueOnClick(object sender, EventArgs e)
        {
            if (!(Enabled && AllowNumberPad)) return;

            BaseKeyboard keyboard = null;
            if (!string.IsNullOrEmpty(CustomPadName))
            {
                // Type.GetType returns null for an unknown name, and the default NumberKeyboard is
                // then used. A type that is found must derive from BaseKeyboard and have a
                // constructor taking a Context, or the creation or the cast throws.
                var type = Type.GetType(CustomPadName);
                if (type != null)
                    keyboard = (BaseKeyboard)Activator.CreateInstance(type, Context);
            }
            if (keyboard == null) keyboard = new NumberKeyboard(Context);

            // Bad input shows a toast and returns without hiding the keyboard, so the user can
            // correct it. With Min 0 and Max 10, " 12 " is trimmed to "12", parses to 12 and is
            // rejected as out of range, while "3,5" fails invariant-culture parsing.
            keyboard.Done += (text) =>
            {
                text = text.Trim();
                if (string.IsNullOrEmpty(text))
                {
                    Toast.MakeText(Context, Resource.String.error_empty, ToastLength.Long).Show();
                    return;
                }
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var temp))
                {
                    Toast.MakeText(Context, Resource.String.error_wrong_number, ToastLength.Long).Show();
                    return;
                }
                if (temp > Max || temp < Min)
                {
                    Toast.MakeText(Context, Resource.String.error_out_of_range, ToastLength.Long).Show();
                    return;
                }
                // Hide is called before Value is set, so ValueChanged listeners run after the hide
                // request.
                keyboard.Hide();
                Value = temp;
            };
            // The pad is seeded with MathHelper.FormatNumber even when CustomFormatter is set, so
            // the editable text always uses the default formatting.
            keyboard.Show(MathHelper.FormatNumber(_value, Decimals));
        }

        /// <summary>
        /// The Parcel constructor must read fields in exactly the order WriteToParcel writes them
        /// after the base state: Max, Min, Step, Value, Decimals.
        /// </summary>
        internal class NumericUpDownSavedState : Preference.BaseSavedState
        {
            public double Max { get; set; }
            public double Min { get; set; }
            public double Step { get; set; }
            public double Value { get; set; }
            public int Decimals { get; set; }

            public NumericUpDownSavedState(IParcelable superState) : base(superState) { }

            private NumericUpDownSavedState(Parcel parcel) : base(parcel)
            {
                Max = parcel.ReadDouble();
                Min = parcel.ReadDouble();
                Step = parcel.ReadDouble();
                Value = parcel.ReadDouble();
                Decimals = parcel.ReadInt();
            }

            public override void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
            {
                base.WriteToParcel(dest, flags);
                dest.WriteDouble(Max);
                dest.WriteDouble(Min);
                dest.WriteDouble(Step);
                dest.WriteDouble(Value);
                dest.WriteInt(Decimals);
            }

            /// <summary>
            /// Android rebuilds parcelables through a static CREATOR field, and ExportField exposes
            /// this method's result as that field.
            /// </summary>
            [ExportField("CREATOR")]
            public static NumericUpDownCreator InitializeCreator() { return new NumericUpDownCreator(); }

            public class NumericUpDownCreator : Java.Lang.Object, IParcelableCreator
            {
                public Java.Lang.Object CreateFromParcel(Parcel source) { return new NumericUpDownSavedState(source); }
                public Java.Lang.Object[] NewArray(int size)
                {
                    // The array is created with element type NumericUpDownSavedState and returned
                    // as Java.Lang.Object[] through array covariance.
                    Java.Lang.Object[] result = new NumericUpDownSavedState[size];
                    return result;
                }
            }
        }
    }
}
