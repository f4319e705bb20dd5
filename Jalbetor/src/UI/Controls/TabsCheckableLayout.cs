/*
 * Tracks the checked tab by view id, with -1 meaning none. Every button added gets its initial
 * checked state and a click handler that calls Check, including buttons inside nested view groups
 * that are not tab layouts. Check clears the old button, marks the new one and raises
 * CheckedChanged. AllowUncheck decides whether the selection may be empty and whether tapping the
 * checked button clears it.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Jalbetor.UI.Controls;

namespace Jalbetor.UI.Controls
{
    /// <summary>
    /// Layout for tab buttons. Behavior is like RadioGroup - only one button stay checked in group.
    /// </summary>
    public class TabsCheckableLayout : TabsLayout
    {
        public event Action<int> CheckedChanged;

        public int CheckedId { get; private set; } = -1;

        public bool AllowUncheck { get; set; } = true;

        public TabsCheckableLayout(Context context) : base(context) { }
        
        public TabsCheckableLayout(Context context, int checkedId) : base(context)
        {
            this.CheckedId = checkedId;
        }

        public TabsCheckableLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            TypedArray styeledAttr = context.Theme.ObtainStyledAttributes(attrs,
                Resource.Styleable.TabsCheckableLayout, 0, 0);

            try
            {
                CheckedId = styeledAttr.GetInt(
                    Resource.Styleable.TabsCheckableLayout_tcl_checked, -1);
                AllowUncheck = styeledAttr.GetBoolean(
                    Resource.Styleable.TabsCheckableLayout_tcl_allow_uncheck, true);
            }
            finally
            {
                styeledAttr.Recycle();
            }
        }

        /// <summary>
        /// InitChild runs before the base add, so ChildCount does not yet include this child when
        /// InitChild looks for the first button.
        /// </summary>
        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            InitChild(child);
            base.AddView(child, index, @params);
        }

        /// <summary>
        /// With AllowUncheck off, Check(-1) and Uncheck do nothing, and tapping the checked tab
        /// raises CheckedChanged again with the same id. With AllowUncheck on, Check(5) while 5 is
        /// checked becomes Check(-1): 5 is unchecked and -1 is reported. Checking -1 when nothing
        /// is checked returns without an event.
        /// </summary>
        public void Check(int id)
        {
            if (!AllowUncheck && id == -1)
            {
                return;
            }

            if(id == CheckedId && id == -1)
            {
                return;
            }

            if(id == CheckedId && AllowUncheck)
            {
                id = -1;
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

        public void Uncheck()
        {
            Check(-1);
        }

        void InitChild(View child)
        {
            // Nested tab layouts are skipped, so their buttons are not wired to this group.
            if (child is TabsLayout)
            {
                return;
            }

            if (child is Button button)
            {
                if (AllowUncheck)
                {
                    button.Checked = CheckedId != -1
                        && button.Id == CheckedId;
                }
                else
                {
                    // When unchecking is not allowed and nothing was preselected, the first child
                    // added becomes checked, so the group never starts empty.
                    if (CheckedId == -1 && ChildCount <= 0)
                    {
                        //Style first button if there was no pressed
                        button.Checked = true;
                        CheckedId = button.Id;
                    } 
                    else
                    {
                        button.Checked = button.Id == CheckedId;
                    }
                }

                button.Click += BtnOnClick;

                if (button is MultiIconButton multiBtn)
                {
                    // Picking an item selects the tab through a click only when it is not already
                    // checked, so the click cannot clear it under AllowUncheck.
                    multiBtn.ItemSelected += (position) =>
                    {
                        if (!multiBtn.Checked)
                        {
                            multiBtn.PerformClick();
                        }
                    };
                }
            }
            else if (child is ViewGroup)
            {
                ViewGroup group = (ViewGroup)child;

                for (int i = 0; i < group.ChildCount; ++i)
                {
                    InitChild(group.GetChildAt(i));
                }
            }
        }

        void SetCheckedStateForView(int id, bool isChecked)
        {
            // FindViewById also searches nested groups. An id that matches no view is ignored.
            Button checkedView = FindViewById<Button>(id);
            if (checkedView != null)
            {
                checkedView.Checked = isChecked;
            }
        }

        void SetCheckedId(int id)
        {
            CheckedId = id;
            CheckedChanged?.Invoke(CheckedId);
        }

        void BtnOnClick(object sender, EventArgs e)
        {
            Button button = (Button)sender;

            if (!button.Enabled)
            {
                return;
            }

            Check(button.Id);
        }
    }
}
