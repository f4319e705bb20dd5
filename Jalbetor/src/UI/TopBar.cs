/*
 * Acts as a slot in a bar that shows at most one caller-supplied view, filling the bar, and
 * collapses the bar when given null.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Jalbetor.UI
{
	public class TopBar : RelativeLayout
	{
		public TopBar(Context context) : base(context)
		{
			InitLayout();
			InitWidget();
		}

		public TopBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			InitLayout();
			InitWidget();
		}

		protected void InitLayout()
		{ }

		protected void InitWidget()
		{ }

		public void Show(View view)
		{
			// Any previous view is always dropped, so Show(null) clears the bar.
			if(ChildCount > 0) { RemoveAllViews(); }

			if(view != null)
			{
				AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
			}

			// Gone, not Invisible, so the empty bar takes no layout space.
			Visibility = view != null ? ViewStates.Visible : ViewStates.Gone;
		}
	}
}
