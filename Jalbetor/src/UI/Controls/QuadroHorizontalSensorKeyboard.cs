/*
 * Shows a popup of 16 group buttons over the main activity page and reports the chosen button's
 * tag through OnDone. The popup content is inflated once in the constructor. Each Show disables
 * the button whose number matches the given text, measures the content, and centers the popup
 * before a click is accepted.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Jalbetor.UI.Controls
{
    public class QuadroHorizontalSensorKeyboard : BaseKeyboard
    {
        private readonly List<ViewGroup> _buttons = new List<ViewGroup>();

        public QuadroHorizontalSensorKeyboard(Context context) : base(context)
        {
            InitLayout();
        }

        private void InitLayout()
        {
            View content = View.Inflate(Context, Resource.Layout.KeyboardQuadroHorizontalSensorContent, null);

            _buttons.Add(content.FindViewById<ViewGroup>(Resource.Id.key1));
            _buttons.Add(content.FindViewById<ViewGroup>(Resource.Id.key2));
            _buttons.Add(content.FindViewById<ViewGroup>(Resource.Id.key3));
            _buttons.Add(content.FindViewById<ViewGroup>(Resource.Id.key4));
            _buttons.Add(content.FindViewById<ViewGroup>(Resource.Id.key5));
            _buttons.Add(content.FindViewById<ViewGroup>(Resource.Id.key6));
            _buttons.Add(content.FindViewById<ViewGroup>(Resource.Id.key7));
            _buttons.Add(content.FindViewById<ViewGroup>(Resource.Id.key8));
            _buttons.Add(content.FindViewById<ViewGroup>(Resource.Id.key9));
            _buttons.Add(content.FindViewById<ViewGroup>(Resource.Id.key10));
            _buttons.Add(content.FindViewById<ViewGroup>(Resource.Id.key11));
            _buttons.Add(content.FindViewById<ViewGroup>(Resource.Id.key12));
            _buttons.Add(content.FindViewById<ViewGroup>(Resource.Id.key13));
            _buttons.Add(content.FindViewById<ViewGroup>(Resource.Id.key14));
            _buttons.Add(content.FindViewById<ViewGroup>(Resource.Id.key15));
            _buttons.Add(content.FindViewById<ViewGroup>(Resource.Id.key16));

            foreach (ViewGroup button in _buttons)
            {
                button.Click += GroupBtnOnClick;
            }

            // Popup comes from BaseKeyboard; only its content is set here.
            Popup.ContentView = content;
        }

        public override void Show(string text = "")
        {
            View parent = ((MainActivity) Context).View;

            // Measuring with unspecified specs gives the content's natural size, which the offsets
            // below need before the popup is shown.
            Popup.ContentView.Measure(
                View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified),
                View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));

            for (var i = 0; i < 16; i++)
            {
                ViewGroup button = _buttons[i];
                // Button numbers are 1-based, so text "3" disables index 2 (key3), and empty text
                // leaves all 16 enabled; children follow the button's state.
                button.Enabled = text != (i + 1).ToString();
                for (var j = 0; j < button.ChildCount; j++)
                {
                    button.GetChildAt(j).Enabled = button.Enabled;
                }
            }

            var groupBtnMargin = Context.Resources.GetDimensionPixelSize(Resource.Dimension.GroupBtnMargin);
            // ShowAsDropDown offsets from the anchor's lower-left corner; subtracting
            // parent.Height moves to its top, e.g. width 1080 and content 800 give x 140.
            Popup.ShowAsDropDown(parent,
                (parent.Width - Popup.ContentView.MeasuredWidth) / 2,
                groupBtnMargin + (((MainActivity) Context).PageContent.Height - Popup.ContentView.MeasuredHeight) / 2 - parent.Height,
                GravityFlags.NoGravity);
        }

        private void GroupBtnOnClick(object sender, System.EventArgs e)
        {
            var button = (View) sender;
            var text = (string) button.Tag;

            // Disabled buttons can still receive clicks here, so the matching group is rejected
            // explicitly.
            if (!button.Enabled)
            {
                return;
            }
            
            OnDone(text);
        }
    }
}
