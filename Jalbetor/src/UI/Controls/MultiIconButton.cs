/*
 * Implements a button whose face is a swipeable ViewPager of icons, one page per added icon.
 * Swiping raises ItemSelected with the new page index. Tapping any icon runs the button's own
 * click through PerformClick. Icons come from AddIcon, from code or from the XML constructor, and
 * each call wraps the image in a new ImageView page and notifies the adapter. InitLayout must run
 * before any AddIcon, because it creates the adapter and pager.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using Jalbetor.Adapters;

namespace Jalbetor.UI.Controls
{
    public class MultiIconButton : Button
    {
        private ViewPager     _pager;
        private ButtonAdapter _adapter;
        
        #region Events

        /// <summary>
        /// Raised with the zero-based page index whenever the pager settles on a different page,
        /// whether by swipe or by SelectIcon.
        /// </summary>
        public event Action<int> ItemSelected;

        #endregion

        #region Constructors

        public MultiIconButton(Context context) : base(context)
        {
            InitLayout();
            InitParams();
        }

        public MultiIconButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Must come before the attribute loop, because AddIcon needs _adapter and _pager.
            InitLayout();

            // Load values from xml layout
            var attrsXml = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.MultiIconButton, 0, 0);
            
            try
            {
                // Get icons
                var icons = attrsXml.GetTextArray(0);
                if (icons != null)
                {
                    foreach (var iconKey in icons)
                    {
                        // Each array entry is parsed as an integer and used as an attribute index
                        // into the same styled attributes to fetch a resource id. A non-numeric
                        // entry makes int.Parse throw, and a missing resource gives id 0.
                        AddIcon(attrsXml.GetResourceId(int.Parse(iconKey), 0));
                    }
                }
            }
            finally
            {
                // The finally block recycles the typed array even when parsing throws.
                attrsXml.Recycle();
                InitParams();
            }
        }

        #endregion

        #region Layout

        protected void InitLayout()
        {
            _adapter = new ButtonAdapter();

            // Keeps up to five pages on each side of the current page attached, so small icon sets
            // are not rebuilt while swiping.
            _pager = new ViewPager(Context)
            {
                OffscreenPageLimit = 5,
                Adapter = _adapter
            };
            _pager.PageSelected += PagerOnPageSelected;

            // The pager fills the whole button, so the icons sit over its full area.
            AddView(_pager, new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
        }

        protected void InitParams()
        {

        }

        protected override void ApplyEnabled(bool enabled)
        {
            // The disabled look is shown by fading the pager to half opacity.
            _pager.Alpha = enabled ? 1 : 0.5f;
        }

        #endregion

        #region Public methods
        
        /// <summary>
        /// All four AddIcon overloads append to the end, so the new icon's page index equals the
        /// number of icons added before it.
        /// </summary>
        public void AddIcon(int resId)
        {
            var container = GetIconContainer();
            container.SetImageResource(resId);
            AddAdapterItem(container);
        }
        public void AddIcon(Bitmap bmp)
        {
            var container = GetIconContainer();
            container.SetImageBitmap(bmp);
            AddAdapterItem(container);
        }
        public void AddIcon(Drawable drawable)
        {
            var container = GetIconContainer();
            container.SetImageDrawable(drawable);
            AddAdapterItem(container);
        }
        public void AddIcon(Android.Net.Uri uri)
        {
            var container = GetIconContainer();
            container.SetImageURI(uri);
            AddAdapterItem(container);
        }

        public void SelectIcon(int index, bool smooth = true)
        {
            // Smooth scrolling is the default. The page change this causes raises ItemSelected
            // through PagerOnPageSelected.
            _pager.SetCurrentItem(index, smooth);
        }

        #endregion

        #region Utils

        private void AddAdapterItem(View view)
        {
            _adapter.AddItem(new ButtonPageInfo
            {
                View = view
            });
            // Without this notification the pager would not show the newly added page.
            _adapter.NotifyDataSetChanged();
        }

        private ImageView GetIconContainer()
        {
            var imgView = new ImageView(Context);
            imgView.SetScaleType(ImageView.ScaleType.Center);
            imgView.LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            // Every icon forwards taps to the button's own click, since the pager's pages sit on
            // top and receive the touches.
            imgView.Click += ItemOnClick;
            
            return imgView;
        }

        #endregion

        #region Callbacks

        private void PagerOnPageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            var pos = e.Position;
            ItemSelected?.Invoke(pos);
        }

        private void ItemOnClick(object sender, EventArgs e)
        {
            PerformClick();
        }

        #endregion

        /// <summary>
        /// Empty subclasses that fix the generic PagerAdapter to this button's page type.
        /// </summary>
        internal class ButtonPageInfo : PageInfo { }
        internal class ButtonAdapter : PagerAdapter<ButtonPageInfo> { }
    }
}
