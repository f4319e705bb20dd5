/*
 * Abstract base for the app's pages, which are RelativeLayouts hosted by MainActivity. It reaches
 * the activity by casting Context, so a page must be created with a MainActivity context. It also
 * provides empty lifecycle, page-selection and unit-change hooks that subclasses override as
 * needed.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using CoreLibrary;

namespace Jalbetor.UI.Pages
{
	public abstract class APage : RelativeLayout
	{
		/// <summary>
		/// View that the host places in the top bar while this page is shown; each subclass
		/// supplies its own.
		/// </summary>
		public abstract View TopBarContent { get; }

		protected APage(Context context) : base(context)
		{
		}

		protected APage(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		/// <summary>
		/// Casts the view's context on every access, which throws InvalidCastException if the page
		/// was created with any other kind of Context.
		/// </summary>
		public MainActivity Activity => (MainActivity)Context;

		public PageContent Owner
		{
			get { return Activity.PageContent; }
		}

		public virtual void OnActivityStart()
		{
		}

		public virtual void OnActivityStop()
		{
		}

		public virtual void OnActivityResume()
		{
		}

		public virtual void OnActivityPause()
		{
		}

		public virtual void OnPageSelected(PageContentType key)
		{
		}

		public virtual void OnMeasureUnitChanged(MeasureUnit unit)
		{
		}
	}
}
