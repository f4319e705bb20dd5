/*
 * Draws A-scan chart data by delegating to data sets that implement IAscanDrawableDataSet and
 * passing them the owning view; the base renderer's highlights, values and extras are switched off
 * by empty overrides.
 */
using Android.Graphics;
using MikePhil.Charting.Animation;
using MikePhil.Charting.Highlight;
using MikePhil.Charting.Interfaces.Datasets;
using MikePhil.Charting.Interfaces.Dataprovider;
using MikePhil.Charting.Renderer;
using MikePhil.Charting.Util;
using Jalbetor.UI.Plots;
using Java.Lang.Ref;

namespace Jalbetor.Classes.Plot.Renderer
{
    public class AscanDataRenderer : LineChartRenderer
    {
        private readonly WeakReference _weakView;

        /// <summary>
        /// Java-side activation constructor. Instances made through it have no view reference, so
        /// View returns null.
        /// </summary>
        protected AscanDataRenderer(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public AscanDataRenderer(AscanView view) : base((ILineDataProvider) view.Plot, view.Plot.Animator, view.Plot.ViewPortHandler)
        {
            _weakView = new WeakReference(view);
        }

        protected AscanView View => (AscanView) _weakView?.Get();

        public override void DrawExtras(Canvas c)
        {
        }

        public override void DrawHighlighted(Canvas c, Highlight[] indices)
        {
        }

        public override void DrawValues(Canvas c)
        {
        }

        protected override void DrawDataSet(Canvas c, ILineDataSet dataSet)
        {
            // Any other data set type is skipped.
            if (dataSet is IAscanDrawableDataSet ds)
                ds.Draw(c, View);
        }
    }
}
