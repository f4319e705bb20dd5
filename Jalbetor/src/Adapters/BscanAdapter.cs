/*
 * Feeds a RecyclerView with named, timestamped entries and reports taps and swipes through
 * ItemClicked and ItemSwiped. The adapter works on its own list, and every index-based member
 * addresses that list. ViewHolder shows the name and time, and highlights the row whose Name
 * matches the current measurement while that measurement's config is in offline mode.
 * SwipeCallback forbids dragging, slides only the Foreground view and passes the position on.
 * OnSwiped itself deletes nothing; RemoveItem deletes the stored data through
 * MeasureBscan.DeleteByName and then drops the row.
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
using CBscan = Jalbetor.Classes.MeasureBscan;

namespace Jalbetor.Adapters
{
  /// <summary>
  /// Name is the key for Clear and for the adapter's lookups; CreateTime is only displayed.
  /// </summary>
  public class BscanAdapterItem
  {
    public DateTime CreateTime;
    public string Name;

    public virtual void Clear()
    {
      CBscan.DeleteByName(Name);
    }
  }

  public class BscanAdapter : RecyclerView.Adapter
  {
    /// <summary>
    /// ToList copies the incoming sequence, so later changes to the caller's collection do not show
    /// up here.
    /// </summary>
    private List<BscanAdapterItem> _items;

    public event Action<int> ItemClicked;
    public event Action<int, int> ItemSwiped;

    public BscanAdapter(IEnumerable<BscanAdapterItem> items)
    {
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
      // The lambda reads ItemClicked when a click happens, so handlers added after this holder
      // exists still fire.
      return new ViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.adapter_item_swipe_devicelist, parent, false), position => ItemClicked?.Invoke(position));
    }

    public void SetItems(IEnumerable<BscanAdapterItem> items)
    {
      _items = items.ToList();
      NotifyDataSetChanged();
    }

    /// <summary>
    /// Clear needs the item while it is still in the list. An out-of-range position throws on the
    /// indexer before anything is deleted.
    /// </summary>
    public void RemoveItem(int position)
    {
      _items[position].Clear();
      _items.RemoveAt(position);
      NotifyItemRemoved(position);
    }

    public void RefreshItem(int position)
    {
      NotifyItemChanged(position);
    }

    public void Add(BscanAdapterItem item)
    {
      _items.Add(item);
      // After Add the new item sits at Count - 1; for example, three items become four and index 3
      // is announced.
      NotifyItemInserted(_items.Count - 1);
    }

    public BscanAdapterItem GetItem(int position)
    {
      return _items[position];
    }

    /// <summary>
    /// Exact, case-sensitive Name match. With duplicate names the lowest index wins, and -1 means
    /// no match.
    /// </summary>
    public int GetItemPosition(string name)
    {
      for (int i = 0; i < _items.Count; i++)
        if (_items[i].Name == name)
          return i;
      return -1;
    }

    public bool Contains(string name)
    {
      foreach (BscanAdapterItem item in _items)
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

        // LayoutPosition is read at click time because a recycled holder shows different rows over
        // its life.
        view.Click += (a, b) => clickListener?.Invoke(LayoutPosition);
      }

      public ViewGroup Foreground
      {
        get { return _foreground; }
      }

      public void Bind(BscanAdapterItem item)
      {
        // Crack mode compares against CurrentCrack and every other mode against CurrentBscan. The
        // chosen value and its Config are used without a null check.
        CBscan dataItem = AppSettings.Mode == ModeOption.Crack ? MainApplication.CurrentCrack : MainApplication.CurrentBscan;
        _title.Text = item.Name;
        _subTitle.Text = item.CreateTime.ToString("dd.MM.yyyy HH:mm");
        // Both branches set a colour, so a recycled holder never keeps an old highlight.
        _foreground.SetBackgroundColor(dataItem.Config.OfflineMode && dataItem.Name == item.Name ? _selectedColor : _normalColor);
      }
    }

    public class SwipeCallback : ItemTouchHelper.Callback
    {
      private readonly BscanAdapter _adapter;

      public SwipeCallback(BscanAdapter adapter)
      {
        _adapter = adapter;
      }

      public override int GetMovementFlags(RecyclerView p0, RecyclerView.ViewHolder p1)
      {
        // Drag flags are 0, so rows cannot be reordered. A left-handed layout swipes right; any
        // other layout swipes left.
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
        // ItemTouchHelper passes null here when the gesture ends, so the cast must be guarded.
        if (viewHolder == null)
          return;
        ViewGroup foreground = ((ViewHolder)viewHolder).Foreground;
        DefaultUIUtil.OnSelected(foreground);
      }

      public override void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
      {
        ViewGroup foreground = ((ViewHolder)viewHolder).Foreground;
        // Only Foreground is translated, so whatever sits behind it in the row layout shows as the
        // row slides.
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
