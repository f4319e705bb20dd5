/*
 * Hosts one full-size page at a time inside a RelativeLayout and keeps one instance of each page
 * for the life of the view. Select swaps the visible child, tells every page which key is now
 * current, then raises PageSelected. Activity lifecycle calls and measure-unit changes are passed
 * on to all pages, visible or not, so hidden pages keep their state in step.
 */
using Jalbetor.UI.Pages;
using System;
using System.Collections.Generic;
using CoreLibrary;

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Jalbetor.UI
{
	public class PageContent : RelativeLayout
	{
		public event Action<PageContentType> PageSelected;
		
		/// <summary>
		/// Filled once per construction by InitLayout; the same page objects are reused on every
		/// Select, so switching pages never rebuilds them.
		/// </summary>
		private readonly Dictionary<PageContentType, APage> _list = new Dictionary<PageContentType, APage>();

		/// <summary>
		/// Starts at -1, so the first Select of any key other than -1 is never skipped by the
		/// same-key check.
		/// </summary>
		public PageContentType CurrentItem { get; set; } = (PageContentType)(-1);

		public PageContent(Context context) : base(context)
		{
			InitLayout();
			InitWidget();
		}

		public PageContent(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			InitLayout();
			InitWidget();
		}

		protected void InitLayout()
		{
			// Clearing first lets InitLayout run again without Add throwing on a key that is
			// already present.
			_list.Clear();
			_list.Add(PageContentType.Bscan, new BscanPage(Context));
			_list.Add(PageContentType.Ascan, new AscanPage(Context));
			_list.Add(PageContentType.Volume, new VolumePage(Context));
			_list.Add(PageContentType.Connection, new ConnectionPage(Context));
		}

		protected void InitWidget()
		{ }
		
		/// <summary>
		/// The cast throws InvalidCastException when this view was inflated with any context other
		/// than MainActivity.
		/// </summary>
		public MainActivity Activity => (MainActivity)Context;

		public void Select(PageContentType key)
		{
			// Reselecting the shown page does nothing: no re-add and no notifications.
			if(key == CurrentItem) { return; }

			if (ChildCount > 0) { RemoveAllViews(); }

			AddView(GetContent(key), new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

			CurrentItem = key;

			// Every page is told, not only the new one, so the page that lost focus can react as
			// well.
			foreach(var item in _list)
			{
				item.Value.OnPageSelected(key);
			}

			PageSelected?.Invoke(key);
		}

		public APage GetContent(PageContentType key)
		{
			// The indexer throws KeyNotFoundException for a key that InitLayout did not register.
			return _list[key];
		}

		public void OnActivityStart()
		{
			foreach (var pc in _list.Values)
			{
				pc.OnActivityStart();
			}
		}

		public void OnActivityStop()
		{
			foreach (var pc in _list.Values)
			{
				pc.OnActivityStop();
			}
		}

		public void OnActivityResume()
		{
			foreach (var pc in _list.Values)
			{
				pc.OnActivityResume();
			}
		}

		public void OnActivityPause()
		{
			foreach (var pc in _list.Values)
			{
				pc.OnActivityPause();
			}
		}

		public void OnMeasureUnitChanged(MeasureUnit unit)
		{
			foreach (var pc in _list.Values)
			{
				pc.OnMeasureUnitChanged(unit);
			}
		}
	}
}
