/*
 * Lets the user pick one key from a string-to-string dictionary and shows that key's value as
 * text, or as an icon when the values name drawables. The plus and minus buttons step forward or
 * back, wrapping at the ends and passing over SkipKeys. Tapping the container opens a
 * single-choice dialog instead. Every path ends in the SelectedKey setter, which checks the key,
 * applies the skip rule, raises SelectedChanged and redraws. Assigning Collection picks text or
 * icon mode again and repairs a selection that no longer exists, and the selected key is kept
 * across configuration changes through a parcelable saved state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Support.V7.Preferences;
using Android.Util;
using Android.Views;
using Android.Widget;
using CoreLibrary.Utils;
using Java.Interop;
using Jalbetor.Adapters;
using Jalbetor.UI.Controls;


namespace Jalbetor.UI.Controls
{
    public class CollectionSelect : Widget
    {
        /// <summary>
        /// Raised with the resulting key on every SelectedKey assignment while the collection is
        /// not empty, even when the key is unchanged or comes from restored state.
        /// </summary>
        public event Action<string> SelectedChanged;

        private Dictionary<string, string> _items = new Dictionary<string, string>();
        private string _key = string.Empty;

        private TextView _fieldTextValue;
        private ImageView _fieldIconValue;

        private SingleIconButton _btnPlus;
        private SingleIconButton _btnMinus;

        /// <summary>
        /// True only when the collection's first value is non-numeric and matches a drawable name.
        /// It decides which value view is visible and how the label and dialog are filled.
        /// </summary>
        private bool _displayIcons = false;
        /// <summary>
        /// The icon adapter built by the dialog is remembered here, so that replacing Collection
        /// can drop it without touching an adapter the caller assigned.
        /// </summary>
        private ArrayAdapter _builtIconAdapter;

        public List<string> SkipKeys { get; } = new List<string>();

        public CollectionSelect(Context context) : base(context)
        {
            this.InitWidget();
        }

        /// <summary>
        /// Items come from XML. cw_entries gives values keyed by position ("0", "1", ...).
        /// Otherwise listKeys and listValues are paired by index, but only when both exist and have
        /// equal length. With neither, the collection is empty.
        /// </summary>
        public CollectionSelect(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            TypedArray styeledAttr = context.Theme.ObtainStyledAttributes(
                        attrs, Resource.Styleable.CollectionWidget, 0, 0);

            try
            {
                //XML Array
                Dictionary<string, string> dict = new Dictionary<string, string>();
                var array = styeledAttr.GetTextArray(Resource.Styleable.CollectionWidget_cw_entries);

                if (array != null)
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        dict.Add(i.ToString(), array[i]);
                    }
                }
                else
                {
                    //XML key - value list
                    var arrayValues = styeledAttr.GetTextArray(Resource.Styleable.CollectionWidget_listValues);
                    var arrayKeys = styeledAttr.GetTextArray(Resource.Styleable.CollectionWidget_listKeys);

                    if (arrayValues != null && arrayKeys != null && arrayKeys.Length == arrayValues.Length)
                    {
                        for (int i = 0; i < arrayKeys.Length; i++)
                        {
                            dict.Add(arrayKeys[i], arrayValues[i]);
                        }
                    }
                }

                // Collection must be assigned before SelectedKey, because the setter checks the
                // key against it. A missing or unknown selectedKey attribute falls back to the
                // first key.
                Collection = dict;

                SelectedKey = styeledAttr.GetString(
                               Resource.Styleable.CollectionWidget_selectedKey);

                RefreshLabel();
            }
            finally
            {
                //Clean TypedArray
                styeledAttr.Recycle();

                this.InitWidget();
            }
        }

        protected override void InitLayout()
        {
            Inflate(Context, Resource.Layout.CollectionSelect, this);

            /** Click Container **/
            ViewGroup btnContainer = FindViewById<ViewGroup>(Resource.Id.btnContainer);

            //Config Label
            TitleField = FindViewById<TextView>(Resource.Id.fieldTitle);

            //Text value
            this._fieldTextValue = FindViewById<TextView>(Resource.Id.fieldTextValue);

            //Icon value
            this._fieldIconValue = FindViewById<ImageView>(Resource.Id.fieldIconValue);

            //Prev Btn
            this._btnPlus = FindViewById<SingleIconButton>(Resource.Id.btnPlus);

            //Next Btn
            this._btnMinus = FindViewById<SingleIconButton>(Resource.Id.btnMinus);

            btnContainer.Click += ContainerOnClick;
            this._btnMinus.Click += BtnMinusOnClick;
            this._btnPlus.Click += BtnPlusOnClick;
        }

        protected void InitWidget()
        {
            this.SetMinimumHeight(
                this.Resources.GetDimensionPixelSize(Resource.Dimension.btnActionSize));
        }

        public string SelectedKey
        {
            get => this._key;
            // With an empty collection nothing is stored or raised and only the label is cleared.
            // Otherwise a null or unknown key becomes the first key, and a skipped key moves
            // forward to the next allowed one. Example: keys a, b, c with b skipped; assigning "x"
            // gives a, and assigning b gives c.
            set
            {
                if (this.Collection.Count > 0)
                {
                    this._key = value;

                    if (this._key == null || !this.Collection.ContainsKey(this._key))
                    {
                        this._key = this._items.Keys.First();
                    }

                    this._key = this.ApplySkipKey(this._key);

                    this.SelectedChanged?.Invoke(this._key);
                }
                this.RefreshLabel();
            }
        }

        public Dictionary<string, string> Collection
        {
            get => this._items;

            // Icon mode is decided from the first value alone. "12" parses as an integer and stays
            // text. "ic_star" becomes an icon if a drawable of that name exists in the package. A
            // mixed collection follows its first entry.
            set
            {
                this._items = value;
                _displayIcons = false;
                // A built icon adapter belongs to the old values, so it is cleared. An adapter
                // assigned by the caller is left in place.
                if (Adapter != null && Adapter == _builtIconAdapter)
                {
                    Adapter = null;
                }
                _builtIconAdapter = null;
                if (_items.Count > 0)
                {
                    var firstValue = _items.Values.First();
                    if (!Int32.TryParse(firstValue, out _))
                    {
                        //Values matching drawable names are displayed as icons
                        int resourceId = Context.Resources.GetIdentifier(firstValue, "drawable", Context.PackageName);
                        _displayIcons = resourceId != 0;
                    }
                }

                // The visible view is switched before the label is redrawn. If the old key is
                // missing from the new dictionary, the selection moves to the first key, or to
                // empty (which clears the label). A key that still exists is kept without raising
                // SelectedChanged.
                EnsureDisplay();

                //Fix if there is selected key doesn't longer exist
                if (!_items.ContainsKey(_key))
                {
                    //Set first key
                    this.SelectedKey = _items.Count > 0 ? this._items.Keys.First() : string.Empty;
                }
                else
                {
                    this.RefreshLabel();
                }
            }
        }

        /// <summary>
        /// A custom adapter takes priority in the dialog; when icons are shown and no adapter is
        /// set, an icon adapter is built and kept until the collection changes.
        /// </summary>
        public ArrayAdapter Adapter { get; set; }

        /// <summary>
        /// The click handlers also check Enabled, so a dimmed control ignores taps on the container
        /// as well as on the buttons.
        /// </summary>
        protected override void ApplyEnabled(bool enabled)
        {
            this._btnPlus.Enabled = this._btnMinus.Enabled = enabled;
            if (enabled)
            {
                this.TitleField.Alpha = 1.0f;
                this._fieldTextValue.Alpha = 1.0f;
                this._fieldIconValue.Alpha = 1.0f;
                this._btnPlus.Alpha = 1.0f;
                this._btnMinus.Alpha = 1.0f;
            }
            else
            {
                this.TitleField.Alpha = 0.5f;
                this._fieldTextValue.Alpha = 0.5f;
                this._fieldIconValue.Alpha = 0.5f;
                this._btnPlus.Alpha = 0.5f;
                this._btnMinus.Alpha = 0.5f;
            }
        }

        /// <summary>
        /// Starting from a skipped key, moves one position per recursive call in the direction of
        /// skipStep, wrapping past either end, until a key outside SkipKeys is found. The All check
        /// stops endless recursion when every key is skipped. A key absent from the collection is
        /// returned unchanged. Example: keys a, b, c, d with c and d skipped; from c with step 1 it
        /// goes to d, then wraps to a.
        /// </summary>
        protected string ApplySkipKey(string key, int skipStep = 1)
        {
            // ApplySkipKey is a recursive method to quick detect if key is in skip list
            if (this.SkipKeys.Count > 0 && _items.Count > 0
                    && this.SkipKeys.Contains(key)
                    && !this._items.Keys.All(k => this.SkipKeys.Contains(k)))
            {
                int current = this.IndexOfKey(key);
                if (current == -1)
                {
                    return key;
                }

                current += skipStep;

                if (current >= this._items.Count)
                {
                    current = 0;
                }

                if (current < 0)
                {
                    current = this._items.Count - 1;
                }

                return ApplySkipKey(this._items.ElementAt(current).Key, skipStep);
            }

            return key;
        }

        /// <summary>
        /// Icon mode resolves the value to a drawable id by name. An empty collection or an unknown
        /// key clears whichever view is shown.
        /// </summary>
        protected void RefreshLabel()
        {
            if (_displayIcons)
            {
                if (this.Collection.Count > 0 && this.Collection.ContainsKey(_key))
                {
                    var resorceId = Context.Resources.GetIdentifier(_items[_key], "drawable", Context.PackageName);
                    this._fieldIconValue.SetImageResource(resorceId);
                }
                else
                {
                    this._fieldIconValue.SetImageDrawable(null);
                }
            }
            else
            {
                this._fieldTextValue.Text = this.Collection.Count > 0 && this.Collection.ContainsKey(this._key) ?
                    this._items[this._key] : "";
            }
        }

        protected override IParcelable OnSaveInstanceState()
        {
            return new ConfigCollectionSavedState(base.OnSaveInstanceState())
            {
                SelectedIndex = this.SelectedKey
            };
        }

        protected override void OnRestoreInstanceState(IParcelable state)
        {
            if (state is ConfigCollectionSavedState savedState)
            {
                base.OnRestoreInstanceState(savedState.SuperState);
                // Restoring goes through the setter, so the saved key is checked against the
                // current collection and SelectedChanged is raised.
                this.SelectedKey = savedState.SelectedIndex;
                return;
            }
            base.OnRestoreInstanceState(state);
        }

        /// <summary>
        /// Returns -1 when the key is absent. ElementAt enumerates the same dictionary, so
        /// positions and keys agree as long as the dictionary is not changed in between.
        /// </summary>
        private int IndexOfKey(string key)
        {
            int index = 0;
            foreach (var pair in this._items)
            {
                if (key == pair.Key)
                    return index;

                index++;
            }

            return -1;
        }

        private void EnsureDisplay()
        {
            if (this._displayIcons)
            {
                this._fieldTextValue.Visibility = ViewStates.Gone;
                this._fieldIconValue.Visibility = ViewStates.Visible;
            }
            else
            {
                this._fieldTextValue.Visibility = ViewStates.Visible;
                this._fieldIconValue.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// With keys a, b, c and c selected, the index goes 3 and wraps to 0, selecting a. An
        /// unknown current key gives -1 + 1 = 0, the first key.
        /// </summary>
        private void BtnPlusOnClick(object sender, EventArgs eventArgs)
        {
            if (!this.Enabled)
            {
                return;
            }

            int current = this.IndexOfKey(this._key) + 1;
            if (current >= this._items.Count)
            {
                current = 0;
            }

            if (this._items.Count > 0)
            {
                string key = this._items.ElementAt(current).Key;

                key = this.ApplySkipKey(key);

                this.SelectedKey = key;
            }
        }

        /// <summary>
        /// From the first key the index becomes -1 and wraps to the last key. An unknown current
        /// key gives -2, which also wraps to the last key. The Count check below keeps an empty
        /// collection away from ElementAt.
        /// </summary>
        private void BtnMinusOnClick(object sender, EventArgs eventArgs)
        {
            if (!this.Enabled)
            {
                return;
            }

            int current = this.IndexOfKey(this._key) - 1;
            if (current < 0)
            {
                current = this._items.Count - 1;
            }

            if (this._items.Count > 0)
            {
                string key = this._items.ElementAt(current).Key;

                // The -1 step keeps skipping backwards, so the setter's forward skip then finds an
                // allowed key and changes nothing.
                key = this.ApplySkipKey(key, -1);

                this.SelectedKey = key;
            }
        }

        private void ContainerOnClick(object sender, EventArgs e)
        {
            if (!Enabled)
            {
                return;
            }

            var mb = new Alert.Builder(Context);

            mb.SetCancelable(true)
                .SetText(this.Title)
                .SetShowDivider(true)
                .SetNegativeButton(Context.GetText(Resource.String.key_cancel), null);

            // One drawable id is resolved per value in dictionary order, so adapter rows line up
            // with the keys.
            if (Adapter == null && _displayIcons)
            {
                //Create icon Adapter
                var icons = new List<int>();
                foreach (var item in _items.Values)
                {
                    var resorceId = Context.Resources.GetIdentifier(item, "drawable", Context.PackageName);
                    icons.Add(resorceId);
                }

                _builtIconAdapter = new IconAdapter(Context, icons);
                Adapter = _builtIconAdapter;
            }

            if (Adapter != null)
            {
                // The current key's position marks the preselected row, and the chosen row maps
                // back to a key by the same position. The setter then applies the skip rule, so
                // picking a skipped row lands on the next allowed key.
                mb.SetSingleChoiceItems(Adapter, IndexOfKey(_key), (d, selected) =>
                {
                    SelectedKey = _items.Keys.ElementAt(selected);
                    d.Dismiss();
                });
            }
            else
            {
                mb.SetSingleChoiceItems(_items.Values.ToArray(), IndexOfKey(_key), (d, selected) =>
                {
                    SelectedKey = _items.Keys.ElementAt(selected);
                    d.Hide();
                });
            }

            mb.Create(false).Show();
        }

        /// <summary>
        /// WriteToParcel writes the base state and then the key string, and the private parcel
        /// constructor reads them back in that order. SelectedIndex holds a key, not a position.
        /// </summary>
        internal class ConfigCollectionSavedState : Preference.BaseSavedState
        {
            public string SelectedIndex { get; set; }

            public ConfigCollectionSavedState(IParcelable superState) : base(superState)
            {
            }

            private ConfigCollectionSavedState(Parcel parcel) : base(parcel)
            {
                this.SelectedIndex = parcel.ReadString();
            }

            public override void WriteToParcel(Parcel dest, ParcelableWriteFlags flags)
            {
                base.WriteToParcel(dest, flags);

                dest.WriteString(this.SelectedIndex);
            }

            [ExportField("CREATOR")]
            public static ConfigCollectionCreator InitializeCreator()
            {
                return new ConfigCollectionCreator();
            }

            public class ConfigCollectionCreator : Java.Lang.Object, IParcelableCreator
            {
                public Java.Lang.Object CreateFromParcel(Parcel source)
                {
                    return new ConfigCollectionSavedState(source);
                }

                public Java.Lang.Object[] NewArray(int size)
                {
                    return new ConfigCollectionSavedState[size];
                }
            }
        }
    }
}
