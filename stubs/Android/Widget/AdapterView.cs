// Stand-in for Android.Widget's adapter views: AdapterView, ListView, ChoiceMode, BaseAdapter, ArrayAdapter; the list makes a row view per item and raises item clicks.
using System;
using System.Collections.Generic;
using Android.Content;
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

    /// <summary>Gives a list its rows.</summary>
    public partial interface IListAdapter
    {
        int Count { get; }

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);
    }

    /// <summary>A group whose children come from an adapter.</summary>
    public abstract partial class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AdapterView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>Raised when an item is clicked.</summary>
        public event EventHandler<ItemClickEventArgs> ItemClick;

        /// <summary>Raised when an item is held.</summary>
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        /// <summary>Raises ItemClick; true if a handler was there.</summary>
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            var handler = ItemClick;
            handler?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return handler != null;
        }

        /// <summary>Raises ItemLongClick; true if a handler took it.</summary>
        internal bool PerformItemLongClick(View view, int position, long id)
        {
            var handler = ItemLongClick;
            if (handler == null) return false;
            var args = new ItemLongClickEventArgs(true, this, view, position, id);
            handler(this, args);
            return args.Handled;
        }

        /// <summary>Arguments of ItemClick.</summary>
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

        /// <summary>Arguments of ItemLongClick.</summary>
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

    /// <summary>A vertical list of rows from an adapter, with a checked state per row.</summary>
    public partial class ListView : AdapterView
    {
        private const long LongPressTimeout = 500;

        private readonly HashSet<int> _checked = new HashSet<int>();
        private IListAdapter _adapter;
        private int _touchedRow = -1;

        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The rows; setting it makes a row view per item.</summary>
        public IListAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter is BaseAdapter old) old.Changed -= Fill;
                _adapter = value;
                _checked.Clear();
                if (_adapter is BaseAdapter adapter) adapter.Changed += Fill;
                Fill();
            }
        }

        public ChoiceMode ChoiceMode { get; set; }

        /// <summary>The checked row in single choice mode, else InvalidPosition.</summary>
        public int CheckedItemPosition
        {
            get
            {
                if (ChoiceMode != ChoiceMode.Single) return InvalidPosition;
                foreach (var position in _checked) return position;
                return InvalidPosition;
            }
        }

        /// <summary>The number of checked rows.</summary>
        public int CheckedItemCount => ChoiceMode == ChoiceMode.None ? 0 : _checked.Count;

        /// <summary>Checks or unchecks a row (in single mode checking one unchecks the others).</summary>
        public void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.None) return;
            if (value && ChoiceMode == ChoiceMode.Single) _checked.Clear();
            if (value) _checked.Add(position);
            else _checked.Remove(position);
            UpdateChecked();
        }

        public bool IsItemChecked(int position) => _checked.Contains(position);

        public void ClearChoices()
        {
            _checked.Clear();
            UpdateChecked();
        }

        /// <summary>Checks the row as the choice mode says, then raises ItemClick.</summary>
        public override bool PerformItemClick(View view, int position, long id)
        {
            if (ChoiceMode == ChoiceMode.Single) SetItemChecked(position, true);
            else if (ChoiceMode == ChoiceMode.Multiple) SetItemChecked(position, !_checked.Contains(position));
            return base.PerformItemClick(view, position, id);
        }

        /// <summary>Makes the row views again (handing each old row back to GetView) and stacks them.</summary>
        private void Fill()
        {
            var old = new List<View>();
            for (var i = 0; i < ChildCount; i++) old.Add(GetChildAt(i));
            RemoveAllViews();
            var count = _adapter?.Count ?? 0;
            for (var i = 0; i < count; i++)
            {
                var row = _adapter.GetView(i, i < old.Count ? old[i] : null, this);
                AddView(row, row.LayoutParameters ?? new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent));
            }
            UpdateChecked();
        }

        private void UpdateChecked()
        {
            for (var i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) is ICheckable row) row.Checked = _checked.Contains(i);
                GetChildAt(i).Activated = _checked.Contains(i);
            }
        }

        /// <summary>Rows are stacked top to bottom.</summary>
        internal override int ChildOffset(View child, bool left) => base.ChildOffset(child, left) + (left ? 0 : StackOffset(child, false));

        /// <summary>A tap on a row clicks the item; a held one long-clicks it first.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled) return true;
            var row = -1;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (e.GetY() >= child.Top && e.GetY() < child.Bottom) row = i;
            }
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    _touchedRow = row;
                    return true;
                case MotionEventActions.Up:
                    var touched = _touchedRow;
                    _touchedRow = -1;
                    if (touched < 0 || touched != row) return true;
                    var view = GetChildAt(row);
                    var id = _adapter.GetItemId(row);
                    if (e.EventTime - e.DownTime >= LongPressTimeout && PerformItemLongClick(view, row, id)) return true;
                    PerformItemClick(view, row, id);
                    return true;
                case MotionEventActions.Cancel:
                    _touchedRow = -1;
                    return true;
            }
            return true;
        }
    }

    /// <summary>The base of list adapters: tells its lists when the data changed.</summary>
    public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event Action Changed;

        public abstract int Count { get; }

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    /// <summary>An adapter over a list of objects.</summary>
    public abstract partial class ArrayAdapter : BaseAdapter
    {
        protected ArrayAdapter(Context context, int resource)
        {
            Context = context;
            Resource = resource;
        }

        /// <summary>The context the rows are made with.</summary>
        public Context Context { get; }

        /// <summary>The row layout given (0: none).</summary>
        internal int Resource { get; }

        public override long GetItemId(int position) => position;
    }

    /// <summary>An adapter over a list of objects of one type (the list given is used, not copied).</summary>
    public partial class ArrayAdapter<T> : ArrayAdapter
    {
        private readonly IList<T> _objects;

        public ArrayAdapter(Context context, int resource) : this(context, resource, new List<T>())
        {
        }

        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource) => _objects = objects;

        public ArrayAdapter(Context context, int resource, T[] objects) : this(context, resource, new List<T>(objects))
        {
        }

        public override int Count => _objects.Count;

        /// <summary>The item at a position.</summary>
        public T GetItem(int position) => _objects[position];

        public int GetPosition(T item) => _objects.IndexOf(item);

        public void Add(T @object)
        {
            _objects.Add(@object);
            NotifyDataSetChanged();
        }

        public void Insert(T @object, int index)
        {
            _objects.Insert(index, @object);
            NotifyDataSetChanged();
        }

        public void Remove(T @object)
        {
            _objects.Remove(@object);
            NotifyDataSetChanged();
        }

        public void Clear()
        {
            _objects.Clear();
            NotifyDataSetChanged();
        }

        /// <summary>A row showing the item's text in a text view.</summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView as TextView ?? (Resource != 0 ? (TextView) LayoutInflater.From(Context).Inflate(Resource, parent, false) : new TextView(Context));
            view.Text = _objects[position]?.ToString();
            return view;
        }
    }
}
