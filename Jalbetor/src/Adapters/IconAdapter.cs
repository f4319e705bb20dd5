/*
 * Shows a list of drawable resource ids as icons, one ImageView per row, on top of
 * ArrayAdapter<int>, which stores the ids and notifies the list. GetView reuses rows by keeping a
 * ViewHolder in each view's Tag, so FindViewById runs only when a row is first inflated. Items and
 * RemoveAt read and change the same base store through GetItem, Count and Remove.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Jalbetor.Adapters
{
    public class IconAdapter : ArrayAdapter<int>
    {
        #region Protected Fields

        protected readonly Activity Activity;

        #endregion

        #region Public Constructors
        
        /// <summary>
        /// Resource 0 is passed because GetView inflates its own layout; context must be an
        /// Activity or the cast throws InvalidCastException.
        /// </summary>
        public IconAdapter(Context context, IList<int> objects) : base(context, 0, objects)
        {
            Activity = (Activity)context;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Builds a new list on each read; changing it does not change the adapter.
        /// </summary>
        public IList<int> Items
        {
            get
            {
                var list = new List<int>();

                for (var i = 0; i < base.Count; i++)
                {
                    list.Add(GetItem(i));
                }

                return list;
            }
        }
        #endregion
      
        #region Public Methods
        
        public override View GetView(int position, View oldView, ViewGroup parent)
        { 
            var itemView = oldView;

            // Only a fresh row needs inflating and a holder; a recycled row already carries its
            // holder in Tag.
            if (itemView == null)
            { 
                itemView = LayoutInflater.From(Context).Inflate(Resource.Layout.IconItemLayout, parent, false);
                var holder = new ViewHolder { Icon = itemView.FindViewById<ImageView>(Resource.Id.IconImage) };
                itemView.Tag = holder;
            }

            var icon = GetItem(position);

            ((ViewHolder)itemView.Tag).Icon.SetImageResource(icon);

            return itemView;
        }

        /// <summary>
        /// Removal is by value: with duplicate ids the first equal id is removed, which is not
        /// always the one at position.
        /// </summary>
        public void RemoveAt(int position)
        {
            var item = GetItem(position);
            Remove(item);
        }
        #endregion

        #region Private Classes

        /// <summary>
        /// Derives from Java.Lang.Object because View.Tag only holds Java objects.
        /// </summary>
        private class ViewHolder : Java.Lang.Object
        {
            public ImageView Icon;
        }
        #endregion
    }
}
