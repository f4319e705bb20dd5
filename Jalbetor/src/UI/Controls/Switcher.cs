/*
 * A two-state control that shows an on or off label and flips its value when either of its two
 * buttons is tapped while enabled. The Checked setter is the only place the state changes: it
 * stores the value, rewrites the label and raises CheckedChanged. The value survives configuration
 * changes through a parcelable saved state that stores it as an integer.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Support.V7.Preferences;
using Android.Util;
using Android.Views;
using Android.Widget;
using CoreLibrary.Utils;
using Java.Interop;
using Jalbetor.UI.Controls;

namespace Jalbetor.UI.Controls
{
    public class Switcher : Widget
    {
        /// <summary>
        /// Raised on every Checked assignment, including one that keeps the same value, the one
        /// made from XML during construction, and one from restored state.
        /// </summary>
        public event Action<bool> CheckedChanged;

        /// <summary>
        /// These defaults apply when the control is built from code. The XML constructor replaces
        /// both with string resources.
        /// </summary>
        private readonly string _textOn = "On";
        private readonly string _textOff = "Off";

        private TextView _fieldValue;

        private SingleIconButton _btnPlus;
        private SingleIconButton _btnMinus;

        private bool _checked = false;

        public Switcher(Context context) : base(context)
        {
            this.InitWidget();
        }

        /// <summary>
        /// The localized labels are loaded before sw_checked (default false) is applied, so the
        /// first label drawn already uses them.
        /// </summary>
        public Switcher(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            TypedArray styeledAttr = context.Theme.ObtainStyledAttributes(
                   attrs, Resource.Styleable.SwitcherWidget, 0, 0);

            try
            {
                this._textOn = context.GetText(Resource.String.key_on);
                this._textOff = context.GetText(Resource.String.key_off);
                this.Checked = styeledAttr.GetBoolean(
                            Resource.Styleable.SwitcherWidget_sw_checked,
                            false);

                this.RefreshLabel(this.Checked);
            }
            finally
            {
                //Clean TypedArray
                styeledAttr.Recycle();

                // Runs in finally, so the minimum height and the button handlers are set up even
                // if reading the attributes throws.
                this.InitWidget();
            }
        }

        protected override void InitLayout()
        {
            Inflate(Context, Resource.Layout.ConfigSwitcher, this);

            //Config Label
            this.TitleField = FindViewById<TextView>(Resource.Id.fieldTitle);

            //Btn Switcher value field
            this._fieldValue = FindViewById<TextView>(Resource.Id.btnSwitcherValue);

            //Prev Btn
            this._btnPlus = FindViewById<SingleIconButton>(Resource.Id.btnPlus);

            //Next Btn
            this._btnMinus = FindViewById<SingleIconButton>(Resource.Id.btnMinus);
        }

        protected void InitWidget()
        {
            this.SetMinimumHeight(
                this.Resources.GetDimensionPixelSize(Resource.Dimension.btnActionSize));

            // Both buttons share one handler, so plus and minus each simply toggle the value.
            this._btnMinus.Click += BtnOnClick;
            this._btnPlus.Click += BtnOnClick;
        }

        public bool Checked
        {
            get => this._checked;
            set
            {
                this._checked = value;
                this.RefreshLabel(value);
                this.CheckedChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// Disabled dims every part to half opacity. BtnOnClick also checks Enabled.
        /// </summary>
        protected override void ApplyEnabled(bool enabled)
        {
            this._btnPlus.Enabled = this._btnMinus.Enabled = enabled;
            if (enabled)
            {
                this.TitleField.Alpha = 1.0f;
                this._fieldValue.Alpha = 1.0f;
                this._btnPlus.Alpha = 1.0f;
                this._btnMinus.Alpha = 1.0f;
            }
            else
            {
                this.TitleField.Alpha = 0.5f;
                this._fieldValue.Alpha = 0.5f;
                this._btnPlus.Alpha = 0.5f;
                this._btnMinus.Alpha = 0.5f;
            }
        }

        protected override IParcelable OnSaveInstanceState()
        {
            return new ConfigSwitcherSavedState(base.OnSaveInstanceState())
            {
                Checked = this.Checked
            };
        }

        protected override void OnRestoreInstanceState(IParcelable state)
        {
            if (state is ConfigSwitcherSavedState savedState)
            {
                base.OnRestoreInstanceState(savedState.SuperState);
                // Going through the setter redraws the label and raises CheckedChanged for the
                // restored value.
                this.Checked = savedState.Checked;
                return;
            }
            base.OnRestoreInstanceState(state);
        }

        private void RefreshLabel(bool val)
        {
            this._fieldValue.Text = val ? this._textOn : this._textOff;
        }

        private void BtnOnClick(object sender, EventArgs eventArgs)
        {
            if (!this.Enabled)
            {
                return;
            }

            this.Checked = !this.Checked;
        }

        internal class ConfigSwitcherSavedState : Preference.BaseSavedState
        {
            public bool Checked { get; set; }

            public ConfigSwitcherSavedState(IParcelable superState) : base(superState)
            {
            }

            private ConfigSwitcherSavedState(Parcel parcel) : base(parcel)
            {
                // Reads an int where 1 means checked, matching WriteToParcel, which writes the
                // base state first and this int after it.
                this.Checked = parcel.ReadInt() == 1;
            }

            public override void WriteToParcel(Parcel dest, ParcelableWriteFlags flags)
            {
                base.WriteToParcel(dest, flags);

                dest.WriteInt(this.Checked ? 1 : 0);
            }

            /// <summary>
            /// Exported as the static CREATOR field that Android uses to rebuild this state from a
            /// parcel.
            /// </summary>
            [ExportField("CREATOR")]
            public static ConfigSwitcherCreator InitializeCreator()
            {
                return new ConfigSwitcherCreator();
            }

            public class ConfigSwitcherCreator : Java.Lang.Object, IParcelableCreator
            {
                public Java.Lang.Object CreateFromParcel(Parcel source)
                {
                    return new ConfigSwitcherSavedState(source);
                }

                public Java.Lang.Object[] NewArray(int size)
                {
                    return new ConfigSwitcherSavedState[size];
                }
            }
        }
    }
}
