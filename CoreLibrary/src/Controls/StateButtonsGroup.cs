/*
 * A LinearLayout that lets at most one of its StateButtons be checked and keeps that button's Id
 * in CheckedId, with -1 for none. Buttons are registered as they are added through AddView,
 * including buttons inside child view groups at that moment. Their CheckedChanged is then handled
 * so that checking one button unchecks the previous one. Every change of CheckedId passes through
 * SetCheckedId, which raises the group's CheckedChanged. Buttons are found by FindViewById, so
 * each needs its own id.
 */
using System;

using Android.OS;
using Android.Util;
using Android.Views;
using Android.Content;
using Android.Widget;
using Android.Runtime;
using Android.InputMethodServices;

using Debug = System.Diagnostics.Debug;

namespace CoreLibrary.Controls
{
    public class StateButtonsGroup : LinearLayout
    {
        public StateButtonsGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {            
        }

        public StateButtonsGroup(Context context) : base(context)
        {            
        }

        public StateButtonsGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {                      
        }
        public int CheckedId { get; private set; } = -1;
        public override void AddView(View child, int index, ViewGroup.LayoutParams prms)
        {
            InitChild(child);
            base.AddView(child, index, prms);
        }

        public void Check(int id)
        {
            // Check(-1) is never skipped, so clearing an empty group still raises CheckedChanged.
            // With registered buttons the handler also updates CheckedId, so Check(5) while 3 is
            // checked raises CheckedChanged with -1, then 5, then 5 again.
            if (id != -1 && (id == CheckedId))
            {
                return;
            }

            if (CheckedId != -1)
            {
                SetCheckedStateForView(CheckedId, false);
            }

            if (id != -1)
            {
                SetCheckedStateForView(id, true);
            }

            SetCheckedId(id);
        }

        public void ClearCheck()
        {
            Check(-1);
        }

        /// <summary>
        /// Only children present when the view is added are searched; views added later to a nested
        /// group are not registered.
        /// </summary>
        private void InitChild(View child)
        {
            var button = child as StateButton;
            if (button != null)
            {
                InitStateButton(button);
            }
            else
            {
                var childGroup = child as ViewGroup;
                if (childGroup != null)
                {
                    for (int i = 0; i < childGroup.ChildCount; i++)
                    {
                        InitChild(childGroup.GetChildAt(i));
                    }
                }
            }
        }

        private void InitStateButton(StateButton button)
        {
            // A button added already checked replaces any earlier checked button. The handler is
            // attached afterwards, so this button's own checked flag is only recorded here.
            if (button.Checked)
            {
                if (CheckedId != -1)
                {
                    SetCheckedStateForView(CheckedId, false);
                }
                SetCheckedId(button.Id);
            }
            button.CheckedChanged += ButtonOnCheckedChanged;
        }

        private void SetCheckedId(int id)
        {
            CheckedId = id;
            OnCheckedChanged(new StateButtonsGroupChangedEventArgs {CheckedId = CheckedId});
        }

        /// <summary>
        /// Ids that are not found or do not belong to a StateButton are ignored.
        /// </summary>
        private void SetCheckedStateForView(int id, bool isChecked)
        {
            var view = FindViewById(id) as StateButton;
            if (view != null)
            {
                view.Checked = isChecked;
            }
        }

        protected void ButtonOnCheckedChanged(object sender, EventArgs eventArgs)
        {
            var senderButton = (StateButton) sender;
            // The flag is set while the previous button is being unchecked. Without it, that
            // uncheck would reset CheckedId to -1 and raise an extra event.
            if (_protectFromCheckedChanged)
            {
                return;
            }

            // Unchecking a button, for example through Toggle, clears CheckedId only when it was
            // the recorded button.
            if (!senderButton.Checked)
            {
                if (senderButton.Id == CheckedId)
                {
                    SetCheckedId(-1);
                }
                return;
            }

            _protectFromCheckedChanged = true;
            if (CheckedId != -1)
            {
                SetCheckedStateForView(CheckedId, false);
            }
            _protectFromCheckedChanged = false;

            SetCheckedId(senderButton.Id);

        }

        protected virtual void OnCheckedChanged(StateButtonsGroupChangedEventArgs e)
        {
            CheckedChanged?.Invoke(this, e);
        }

        /// <summary>
        /// True only while ButtonOnCheckedChanged unchecks the previously checked button.
        /// </summary>
        private bool _protectFromCheckedChanged;

        public event EventHandler<StateButtonsGroupChangedEventArgs> CheckedChanged;
    }
}
