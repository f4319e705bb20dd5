/*
 * Renders the data of a MapView's plot by handing each data set that can draw itself the canvas
 * and the view. Values, highlights and extras from the base line-chart renderer are suppressed. No
 * lines are drawn by this class, so all map appearance comes from the data sets.
 */
using System;
using Android.Graphics;
using Java.Lang.Ref;
using CoreLibrary;
using CoreLibrary.Utils;
using MikePhil.Charting.Animation;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Components;
using MikePhil.Charting.Formatter;
using MikePhil.Charting.Highlight;
using MikePhil.Charting.Interfaces.Dataprovider;
using MikePhil.Charting.Interfaces.Datasets;
using MikePhil.Charting.Renderer;
using MikePhil.Charting.Util;
using Jalbetor.Classes.Plot;
using Jalbetor.UI.Plots;

namespace Jalbetor.Classes.Plot.Renderer
{
    /// <summary>
    /// Draws a map view.
    /// </summary>
    public class MapDataRenderer : LineChartRenderer
    {
        /// <summary>
        /// The view is held weakly so that the renderer does not keep the view alive.
        /// </summary>
        private readonly Java.Lang.Ref.WeakReference _weakView;

        protected MapDataRenderer(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// The chart, animator and viewport all come from view.Plot, so the view must already have
        /// its plot when the renderer is constructed.
        /// </summary>
        public MapDataRenderer(MapView view) : base(view.Plot, view.Plot.Animator, view.Plot.ViewPortHandler)
        {
            _weakView = new Java.Lang.Ref.WeakReference(view);
        }

        /// <summary>
        /// Gets the MapView
        /// </summary>
        protected MapView View
        {
            get { return (MapView)_weakView?.Get(); }
        }

        /// <inheritdoc/>
        public override void DrawExtras(Canvas c)
        {
        }

        /// <inheritdoc/>
        public override void DrawHighlighted(Canvas c, MikePhil.Charting.Highlight.Highlight[] indices)
        {
        }

        /// <summary>
        /// Left empty so that no value labels are drawn for map data points.
        /// </summary>
        public override void DrawValues(Canvas c)
        {
        }

        /// <inheritdoc/>
        protected override void DrawDataSet(Canvas c, ILineDataSet dataSet)
        {
            // Data sets that do not implement IMapDrawableDataSet are skipped without drawing
            // anything.
            if (dataSet is IMapDrawableDataSet drawable)
            {
                drawable.Draw(c, View);
            }
        }
    }
}
