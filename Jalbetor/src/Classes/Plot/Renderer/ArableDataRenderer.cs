/*
 * Renders an arable view's line chart by letting each data set that implements
 * IArableDrawableDataSet draw itself; highlights, value labels and extras are suppressed by empty
 * overrides.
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
    public class ArableDataRenderer : LineChartRenderer
    {
        /// <summary>
        /// Held weakly so the renderer does not keep the view alive. View yields null once the view
        /// is collected, or when the JNI constructor left this field unset.
        /// </summary>
        private readonly WeakReference _weakView;

        protected ArableDataRenderer(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ArableDataRenderer(ArableView view) : base((ILineDataProvider) view.Plot, view.Plot.Animator, view.Plot.ViewPortHandler)
        {
            _weakView = new WeakReference(view);
        }

        protected ArableView View => (ArableView) _weakView?.Get();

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
            // Data sets of any other type draw nothing.
            if (dataSet is IArableDrawableDataSet ds)
                ds.Draw(c, View);
        }
    }
}
