using OxyPlot.Xamarin.Android;

namespace CoreLibrary.Controls
{
    /// <summary>
    /// Canvas render context of CustomPlotView: scale is pixels per plot unit, scaledDensity scales the text.
    /// </summary>
    public class CustomCanvasRenderContext : CanvasRenderContext
    {
        public CustomCanvasRenderContext(double scale, float scaledDensity) : base(scale, scaledDensity)
        {
        }
    }
}
