/*
 * Drives a RecyclerView of named map entries with creation dates, reporting taps through
 * ItemClicked and swipes through ItemSwiped. Each index-based member works on the adapter's
 * private list copy. ViewHolder highlights the entry whose Name equals
 * MainApplication.CurrentMap's while that map's config is in offline mode. SwipeCallback slides
 * only the row's Foreground view and forwards the position. OnSwiped itself deletes nothing;
 * RemoveItem calls MeasureMap.DeleteByName and then removes the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using Jalbetor.Utils;
using CMap = Jalbetor.Classes.MeasureMap;

namespace Jalbetor.Adapters
{
  public class MapAdapterItem
  {
    public DateTime CreateTime;
    public string Name;

    /// <summary>
    /// Not virtual, so every map entry deletes through MeasureMap.DeleteByName with its Name.
    /// </summary>
    public void Clear()
    {
      CMap.DeleteByName(Name);
    }
  }

  public class MapAdapter : RecyclerView.Adapter
  {
    private List<MapAdapterItem> _items;
    public event Action<int> ItemClicked;
    public event Action<int, int> ItemSwiped;

    public MapAdapter(IEnumerable<MapAdapterItem> items)
    {
      // ToList copies the sequence, so the caller's collection can change without affecting the
      // rows.
      _items = items.ToList();
    }

    public override int ItemCount
    {
      get { return _items.Count; }
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
      ((ViewHolder) holder).Bind(_items[position]);
    }

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
      // The click lambda looks up ItemClicked only when tapped, so later subscribers are honoured.
      return new ViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.adapter_item_swipe_maplist, parent, false), position => ItemClicked?.Invoke(position));
    }

    public void SetItems(IEnumerable<MapAdapterItem> items)
    {
      _items = items.ToList();
      NotifyDataSetChanged();
    }

    public void RemoveItem(int position)
    {
      // This runs before RemoveAt because it needs the entry's Name. A bad position throws on the
      // indexer before any deletion.
      _items[position].Clear();
      _items.RemoveAt(position);
      NotifyItemRemoved(position);
    }

    public void RefreshItem(int position)
    {
      NotifyItemChanged(position);
    }

    public void Add(MapAdapterItem item)
    {
      _items.Add(item);
      // The appended item's index is the new Count - 1; for example, with 5 items, position 4 is
      // announced.
      NotifyItemInserted(_items.Count - 1);
    }

    public MapAdapterItem GetItem(int position)
    {
      return _items[position];
    }

    public int GetItemPosition(string name)
    {
      // Case-sensitive exact match. The earliest duplicate is returned, or -1 if the name is
      // absent.
      for (int i = 0; i < _items.Count; i++)
        if (_items[i].Name == name)
          return i;
      return -1;
    }

    public bool Contains(string name)
    {
      foreach (MapAdapterItem item in _items)
        if (item.Name == name)
          return true;
      return false;
    }

    protected void OnSwiped(int position, int direction)
    {
      ItemSwiped?.Invoke(position, direction);
    }

    internal class ViewHolder : RecyclerView.ViewHolder
    {
      private readonly Color _selectedColor;
      private readonly Color _normalColor;
      private readonly ViewGroup _foreground;
      private readonly TextView _title;
      private readonly TextView _subTitle;

      public ViewHolder(View view, Action<int> clickListener) : base(view)
      {
        _selectedColor = new Color(view.Context.GetColor(Resource.Color.Primary));
        _normalColor = new Color(view.Context.GetColor(Resource.Color.Background));
        _foreground = view.FindViewById<ViewGroup>(Resource.Id.Foreground);
        _title = view.FindViewById<TextView>(Resource.Id.Text1);
        _subTitle = view.FindViewById<TextView>(Resource.Id.Text2);
        _title.Selected = true;

        // The position is taken at click time, since the holder is reused for other rows.
        view.Click += (a, b) => clickListener?.Invoke(LayoutPosition);
      }

      public ViewGroup Foreground
      {
        get { return _foreground; }
      }

      public void Bind(MapAdapterItem item)
      {
        // This always compares against CurrentMap, whatever the mode. It must be non-null with a
        // Config.
        CMap dataItem = MainApplication.CurrentMap;
        _title.Text = item.Name;
        // Date only, with no time of day.
        _subTitle.Text = item.CreateTime.ToString("dd.MM.yyyy");
        // Setting both colours resets any highlight left on a recycled holder.
        _foreground.SetBackgroundColor(dataItem.Config.OfflineMode && dataItem.Name == item.Name ? _selectedColor : _normalColor);
      }
    }

    public class SwipeCallback : ItemTouchHelper.Callback
    {
      private readonly MapAdapter _adapter;

      public SwipeCallback(MapAdapter adapter)
      {
        _adapter = adapter;
      }

      public override int GetMovementFlags(RecyclerView p0, RecyclerView.ViewHolder p1)
      {
        // No drag flags, so no reordering. The swipe direction is right for a left-handed layout
        // and left otherwise.
        return MakeMovementFlags(0, AppSettings.Layout == ConfigLayout.LeftHanded ? ItemTouchHelper.Right : ItemTouchHelper.Left);
      }

      public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
      {
        return false;
      }

      public override float GetSwipeThreshold(RecyclerView.ViewHolder viewHolder)
      {
        return 0.5f;
      }

      public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
      {
        _adapter.OnSwiped(viewHolder.AdapterPosition, direction);
      }

      public override void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
      {
        // Null arrives when the gesture ends, so return before the cast.
        if (viewHolder == null)
          return;
        ViewGroup foreground = ((ViewHolder)viewHolder).Foreground;
        DefaultUIUtil.OnSelected(foreground);
      }

      public override void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
      {
        ViewGroup foreground = ((ViewHolder)viewHolder).Foreground;
        // Only Foreground moves, revealing whatever lies behind it in the row layout.
        DefaultUIUtil.OnDraw(c, recyclerView, foreground, dX, dY, actionState, isCurrentlyActive);
      }

      public override void OnChildDrawOver(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
      {
        ViewGroup foreground = ((ViewHolder)viewHolder).Foreground;
        DefaultUIUtil.OnDrawOver(c, recyclerView, foreground, dX, dY, actionState, isCurrentlyActive);
      }

      public override void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
      {
        ViewGroup foreground = ((ViewHolder)viewHolder).Foreground;
        DefaultUIUtil.ClearView(foreground);
      }
    }
  }
}
