/*
 * Serves a ViewPager with prebuilt page views held in PageInfo items. InstantiateItem adds the
 * item's View to the container and returns that same View as the page key. IsViewFromObject checks
 * the key by reference, and DestroyItem removes it from the container.
 */
using Android.Views;
using Android.Support.V4.View;
using Java.Lang;
using System.Collections.Generic;
using View = Android.Views.View;

namespace Jalbetor.Adapters
{
  public abstract class PageInfo
  {
    public View View { get; set; }
  }

  public class PagerAdapter<T> : global::Android.Support.V4.View.PagerAdapter where T : PageInfo
  {
    public List<T> Items { get; } = new List<T>();

    public override int Count
    {
      get { return Items.Count; }
    }

    public virtual void AddItem(T pageInfo)
    {
      // Only appends to Items and raises no change notification.
      Items.Add(pageInfo);
    }

    public virtual T GetItemAt(int index)
    {
      return Items[index];
    }

    public override bool IsViewFromObject(View view, Java.Lang.Object @object)
    {
      return view == @object;
    }

    public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
    {
      container.RemoveView((View)@object);
    }

    public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
    {
      T item = GetItemAt(position);
      container.AddView(item.View);
      return item.View;
    }
  }
}
