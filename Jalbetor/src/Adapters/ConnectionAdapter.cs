/*
 * Shows device connections in an ArrayAdapter, one row per Connection. Each row has the IP and,
 * when they are non-empty, MAC, serial and version lines, with only the values in bold. Row views
 * are recycled through a ViewHolder kept in the view's Tag. Lookups by IP copy the adapter's items
 * into a fresh list on every call.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.OS;
using Jalbetor.Classes;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;

namespace Jalbetor.Adapters
{
  public class ConnectionAdapter : ArrayAdapter<Connection>
  {
    protected readonly Activity Activity;

    public ConnectionAdapter(Context context, IList<Connection> objects) : base(context, 0, objects)
    {
      // The cast throws unless the context passed in is an Activity.
      Activity = (Activity)context;
    }

    public IList<Connection> Items
    {
      get
      {
        // A new list is built on each get, so editing it leaves the adapter unchanged. The cost is
        // linear in Count.
        List<Connection> items = new List<Connection>();
        for (int i = 0; i < Count; i++)
          items.Add(GetItem(i));
        return items;
      }
    }

    public override View GetView(int position, View oldView, ViewGroup parent)
    {
      View view = oldView;
      // Inflate and find the child views only when no recycled view is offered.
      if (view == null)
      {
        view = LayoutInflater.From(Context).Inflate(Resource.Layout.adapter_item_retractable_devicelist, parent, false);
        ViewHolder holder = new ViewHolder()
        {
          Container = view.FindViewById<RelativeLayout>(Resource.Id.Container),
          Text = view.FindViewById<TextView>(Resource.Id.Text1),
        };
        view.Tag = holder;
      }

      Connection item = GetItem(position);
      ViewHolder viewHolder = (ViewHolder)view.Tag;
      
      SpannableStringBuilder sb = new SpannableStringBuilder("IP: " + item.IP);
      // The bold span starts at 4, just past "IP: ". For example, an IP of 8 characters is bold
      // from 4 to 12.
      sb.SetSpan(new StyleSpan(TypefaceStyle.Bold), 4, sb.Length(), SpanTypes.ExclusiveExclusive);
      int index = sb.Length();
      if (!String.IsNullOrEmpty(item.Mac))
      {
        sb.Append("\r\nMAC: " + item.Mac);
        // The offset 7 skips the line break plus "MAC: " (2 + 5). SN uses 2 + 4 = 6, and V uses 2
        // + 3 = 5.
        sb.SetSpan(new StyleSpan(TypefaceStyle.Bold), index + 7, sb.Length(), SpanTypes.ExclusiveExclusive);
        // index must move to the new end after each appended line so the next offset counts from
        // there.
        index = sb.Length();
      }
      if (!String.IsNullOrEmpty(item.Serial))
      {
        sb.Append("\r\nSN: " + item.Serial);
        sb.SetSpan(new StyleSpan(TypefaceStyle.Bold), index + 6, sb.Length(), SpanTypes.ExclusiveExclusive);
        index = sb.Length();
      }
      if (!String.IsNullOrEmpty(item.Version))
      {
        sb.Append("\r\nV: " + item.Version);
        sb.SetSpan(new StyleSpan(TypefaceStyle.Bold), index + 5, sb.Length(), SpanTypes.ExclusiveExclusive);
      }
      viewHolder.Text.SetText(sb, TextView.BufferType.Spannable);

      return view;
    }

    public void RemoveAt(int position)
    {
      Connection itemAtPosition = GetItem(position);
      Remove(itemAtPosition);
    }

    public bool Contains(string ip)
    {
      IList<Connection> items = Items;
      foreach (Connection connection in items)
        if (connection.IP == ip)
          return true;
      return false;
    }

    public int GetItemPosition(string ip)
    {
      // Exact string match on IP; the first match wins, and -1 means none.
      IList<Connection> items = Items;
      for (int i = 0; i < items.Count; i++)
        if (items[i].IP == ip)
          return i;
      return -1;
    }

    private class ViewHolder : Java.Lang.Object
    {
      public RelativeLayout Container { get; set; }
      public TextView Text { get; set; }
    }
  }
}
