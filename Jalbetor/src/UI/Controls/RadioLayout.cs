/*
 * LinearLayout that makes its Button children act as a radio group keyed by view id, with -1
 * meaning none. Each added child gets its checked state from CheckedId and a click handler that
 * calls Check. Check clears the old button, checks the new one and raises CheckedChanged. With
 * AllowUncheck, clicking the checked button clears the selection. Without it, -1 is refused, and a
 * Button added as the first child is checked when nothing is selected.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Jalbetor.UI.Controls
{
	public class RadioLayout : LinearLayout
	{
		public int CheckedId { get; private set; } = -1;
		public bool AllowUncheck { get; set; } = true;

		public RadioLayout(Context context) : base(context) { }

		public RadioLayout(Context context, int checkedId) : base(context)
		{
			CheckedId = checkedId;
		}

		public RadioLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
		{
			InitChild(child);
			base.AddView(child, index, @params);
		}

		public void Check(int id)
		{
			if (!AllowUncheck && id == -1) return;
			if (id == CheckedId && id == -1) return;
			// For example, with AllowUncheck and CheckedId 5, Check(5) unchecks view 5 and raises
			// CheckedChanged(-1). Without AllowUncheck, it re-checks 5 and still raises the event.
			if (id == CheckedId && AllowUncheck) id = -1;
			if (CheckedId != -1) SetCheckedStateForView(CheckedId, false);
			if (id != -1) SetCheckedStateForView(id, true);
			SetCheckedId(id);
		}

		public void Uncheck()
		{
			Check(-1);
		}

		private void InitChild(View child)
		{
			if (child is Button button)
			{
				if (AllowUncheck) button.Checked = CheckedId != -1 && button.Id == CheckedId;
				else
				{
					if (CheckedId == -1 && ChildCount <= 0)
					{
						button.Checked = true;
						CheckedId = button.Id;
					}
					else button.Checked = button.Id == CheckedId;
				}
				button.Click += BtnOnClick;
				if (button is MultiIconButton multiBtn)
				{
					// Choosing an item on an unchecked MultiIconButton clicks it, so that button
					// becomes the selection.
					multiBtn.ItemSelected += a =>
					{
						if (!multiBtn.Checked) multiBtn.PerformClick();
					};
				}
			}
		}

		private void SetCheckedStateForView(int id, bool isChecked)
		{
			// The lookup searches descendants; an id with no matching Button is skipped.
			var button = FindViewById<Button>(id);
			if (button != null) button.Checked = isChecked;
		}

		private void SetCheckedId(int id)
		{
			CheckedId = id;
			CheckedChanged?.Invoke(CheckedId);
		}

		public event Action<int> CheckedChanged;

		private void BtnOnClick(object sender, EventArgs e)
		{
			var button = (Button)sender;
			Check(button.Id);
		}
	}
}
