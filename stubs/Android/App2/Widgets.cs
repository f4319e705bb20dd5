// Stand-in for the list, popup and button widgets the app uses: ArrayAdapter, AdapterView, ListView, PopupWindow, AppCompatButton, FloatingActionButton, PagerAdapter, GestureDetector.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>How many items of a list can be checked.</summary>
    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2
    }

    /// <summary>Gives the views of a list's items.</summary>
    public abstract partial class BaseAdapter : Java.Lang.Object
    {
        internal event Action Changed;

        public abstract int Count { get; }

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    /// <summary>An adapter over a list of objects.</summary>
    public partial class ArrayAdapter : BaseAdapter
    {
        protected readonly List<object> Objects;

        public ArrayAdapter(Context context, int resource, System.Collections.IList objects)
        {
            Context = context;
            _resource = resource;
            Objects = objects.Cast<object>().ToList();
        }

        public Context Context { get; }

        /// <summary>The layout given for an item (0 when GetView makes its own).</summary>
        private readonly int _resource;

        public override int Count => Objects.Count;

        public Java.Lang.Object GetItem(int position) => Objects[position] as Java.Lang.Object;

        /// <summary>A text row of the item's text.</summary>
        public override View GetView(int position, View convertView, ViewGroup parent) =>
            new TextView(Context) { Text = Objects[position]?.ToString() };
    }

    /// <summary>An adapter over a list of T.</summary>
    public partial class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, (System.Collections.IList) objects.ToList())
        {
        }

        public new T GetItem(int position) => (T) Objects[position];

        public void Add(T item)
        {
            Objects.Add(item);
            NotifyDataSetChanged();
        }

        public void Remove(T item)
        {
            Objects.Remove(item);
            NotifyDataSetChanged();
        }

        public void Clear()
        {
            Objects.Clear();
            NotifyDataSetChanged();
        }
    }

    /// <summary>A view whose children come from an adapter.</summary>
    public abstract partial class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public partial class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public partial class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id)
            {
                Handled = handled;
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public bool Handled { get; set; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    /// <summary>A vertical list: every item's view is a child; items are clicked with PerformItemClick.</summary>
    public partial class ListView : AdapterView
    {
        private BaseAdapter _adapter;
        private readonly HashSet<int> _checked = new HashSet<int>();

        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public BaseAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null) _adapter.Changed -= Rebuild;
                _adapter = value;
                if (_adapter != null) _adapter.Changed += Rebuild;
                Rebuild();
            }
        }

        public ChoiceMode ChoiceMode { get; set; }

        /// <summary>The checked position in single choice, else -1.</summary>
        public int CheckedItemPosition => ChoiceMode == ChoiceMode.Single && _checked.Count == 1 ? _checked.First() : -1;

        public bool IsItemChecked(int position) => _checked.Contains(position);

        public void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.None) return;
            if (value && ChoiceMode == ChoiceMode.Single) _checked.Clear();
            if (value) _checked.Add(position);
            else _checked.Remove(position);
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        public bool PerformItemClick(View view, int position, long id)
        {
            var handler = ItemClick;
            handler?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return handler != null;
        }

        public bool PerformItemLongClick(View view, int position, long id)
        {
            var handler = ItemLongClick;
            if (handler == null) return false;
            var args = new ItemLongClickEventArgs(true, this, view, position, id);
            handler(this, args);
            return args.Handled;
        }

        private void Rebuild()
        {
            var old = Enumerable.Range(0, ChildCount).Select(GetChildAt).ToList();
            RemoveAllViews();
            for (var i = 0; _adapter != null && i < _adapter.Count; i++)
            {
                var view = _adapter.GetView(i, i < old.Count ? old[i] : null, this);
                if (view.Parent is ViewGroup parent) parent.RemoveView(view);
                AddView(view);
            }
        }
    }

    /// <summary>A floating window over the activity; shown and dismissed, nothing is drawn.</summary>
    public partial class PopupWindow : Java.Lang.Object
    {
        public PopupWindow(Context context) => Context = context;

        public Context Context { get; }

        public View ContentView { get; set; }

        public bool AttachedInDecor { get; set; }

        public bool OutsideTouchable { get; set; }

        public bool Focusable { get; set; }

        public Drawable Background { get; private set; }

        public bool IsShowing { get; private set; }

        /// <summary>The anchor and offsets of the last ShowAsDropDown.</summary>
        public View Anchor { get; private set; }

        public int OffsetX { get; private set; }

        public int OffsetY { get; private set; }

        public event EventHandler DismissEvent;

        public void SetBackgroundDrawable(Drawable background) => Background = background;

        public void ShowAsDropDown(View anchor, int xoff, int yoff, GravityFlags gravity)
        {
            Anchor = anchor;
            OffsetX = xoff;
            OffsetY = yoff;
            IsShowing = true;
        }

        public void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>A button with a text.</summary>
    public partial class Button : TextView
    {
        public Button(Context context) : base(context) => Clickable = true;

        public Button(Context context, IAttributeSet attrs) : base(context, attrs) => Clickable = true;

        protected Button(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}

namespace Android.Support.V7.Widget
{
    /// <summary>A button of the support library.</summary>
    public partial class AppCompatButton : Android.Widget.Button
    {
        public AppCompatButton(Context context) : base(context)
        {
        }

        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AppCompatButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}

namespace Android.Support.Design.Widget
{
    /// <summary>A round action button over the content.</summary>
    public partial class FloatingActionButton : Android.Widget.ImageButton
    {
        public FloatingActionButton(Context context) : base(context)
        {
        }

        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}

namespace Android.Support.V4.View
{
    /// <summary>Gives the pages of a view pager.</summary>
    public abstract partial class PagerAdapter : Java.Lang.Object
    {
        internal event Action Changed;

        public abstract int Count { get; }

        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => null;

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public partial class ViewPager
    {
        public partial class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) => Position = position;

            public int Position { get; }
        }
    }
}

namespace Android.Views
{
    /// <summary>Turns touches into gestures for a listener.</summary>
    public partial class GestureDetector : Java.Lang.Object
    {
        private readonly IOnGestureListener _listener;
        private MotionEvent _down;

        public GestureDetector(Context context, IOnGestureListener listener) => _listener = listener;

        /// <summary>Down, then Scroll for each move from the down, SingleTapUp on an up without a move.</summary>
        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    _down = e;
                    return _listener.OnDown(e);
                case MotionEventActions.Move:
                    return _down != null && _listener.OnScroll(_down, e, _down.GetX() - e.GetX(), _down.GetY() - e.GetY());
                case MotionEventActions.Up:
                    var tap = _down != null && _down.GetX() == e.GetX() && _down.GetY() == e.GetY();
                    _down = null;
                    return tap && _listener.OnSingleTapUp(e);
            }
            return false;
        }

        public partial interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);

            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);

            bool OnSingleTapUp(MotionEvent e);
        }

        /// <summary>A listener that takes no gesture unless overridden.</summary>
        public partial class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
            public virtual bool OnDown(MotionEvent e) => false;

            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;

            public virtual bool OnSingleTapUp(MotionEvent e) => false;

            public virtual bool OnDoubleTap(MotionEvent e) => false;

            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;

            public virtual void OnLongPress(MotionEvent e)
            {
            }
        }
    }
}
