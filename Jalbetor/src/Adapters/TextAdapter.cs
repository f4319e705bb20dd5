/*
 * Shows strings one per row, reusing row views through a ViewHolder kept in the view's Tag. Items
 * returns a copied snapshot, and RemoveAt removes by value.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.OS;

namespace Jalbetor.Adapters
{
  public class TextAdapter : ArrayAdapter<string>
  {
    protected readonly Activity Activity;

    public TextAdapter(Context context, IList<string> objects) : base(context, 0, objects)
    {
      Activity = (Activity)context;
    }

    public IList<string> Items
    {
      get
      {
        List<string> items = new List<string>();
        for (int i = 0; i < Count; i++)
          items.Add(GetItem(i));
        return items;
      }
    }

    public override View GetView(int position, View oldView, ViewGroup parent)
    {
      View view = oldView;
      if (view == null)
      {
        view = LayoutInflater.From(Context).Inflate(Resource.Layout.adapter_item_two_line, parent, false);
        ViewHolder holder = new ViewHolder()
        {
          Text = view.FindViewById<TextView>(Resource.Id.Text1)
        };
        // A TextView only scrolls a marquee while selected.
        holder.Text.Selected = true;
        view.Tag = holder;
      }

      string item = GetItem(position);
      ((ViewHolder)view.Tag).Text.Text = item;

      return view;
    }

    public void RemoveAt(int position)
    {
      // Removal is by value, so with duplicate strings the first equal entry goes, which may sit
      // before position.
      string itemAtPosition = GetItem(position);
      Remove(itemAtPosition);
    }

    private class ViewHolder : Java.Lang.Object
    {
      public TextView Text { get; set; }
    }
  }
}
