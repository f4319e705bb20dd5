/*
 * A chart entry for one strobe: the opposite corners (X0, Y0) and (X1, Y1) of its rectangle, plus
 * an optional amplitude point (AmpX, AmpY) where NaN means none. BscanStrobeDataSet draws the
 * rectangle and skips the marker for NaN.
 */
using CoreLibrary.Utils;
using Java.Lang;
using MikePhil.Charting.Data;

namespace Jalbetor.Classes.Plot.Data
{
    public class StrobeEntry : Entry
    {
        public StrobeEntry()
        {
            // Every constructor runs this one, so an entry with no amplitude holds NaN rather than
            // 0, which would be a real point at the origin.
            AmpX = float.NaN;
            AmpY = float.NaN;
        }

        public StrobeEntry(float x0, float y0, float x1, float y1) : this()
        {
            X0 = x0;
            Y0 = y0;
            X1 = x1;
            Y1 = y1;
        }

        public StrobeEntry(float x0, float y0, float x1, float y1, float ampX, float ampY) : this(x0, y0, x1, y1)
        {
            AmpX = ampX;
            AmpY = ampY;
        }

        public StrobeEntry(Strobe2D strobe) : this()
        {
            // Converted with the unit read now; entries made before a unit change keep values in
            // the old unit.
            var unit = CoreLibrary.AppSettings.Unit;
            X0 = (float)MathHelper.ToMeasureValue(strobe.X0, unit);
            Y0 = (float)MathHelper.ToMeasureValue(strobe.Y0, unit);
            X1 = (float)MathHelper.ToMeasureValue(strobe.X1, unit);
            Y1 = (float)MathHelper.ToMeasureValue(strobe.Y1, unit);
            // A null Amplitude, or a NaN coordinate in it, leaves the NaN set by the default
            // constructor.
            if (strobe.Amplitude != null)
            {
                AmpX = double.IsNaN(strobe.Amplitude.X) ? float.NaN : (float)MathHelper.ToMeasureValue(strobe.Amplitude.X, unit);
                AmpY = double.IsNaN(strobe.Amplitude.Y) ? float.NaN : (float)MathHelper.ToMeasureValue(strobe.Amplitude.Y, unit);
            }
        }

        public float X0 { get; set; }

        public float X1 { get; set; }

        public float Y0 { get; set; }

        public float Y1 { get; set; }

        public float AmpX { get; set; }

        public float AmpY { get; set; }

        public override Entry Copy()
        {
            // Copies all six values, so a copied entry keeps its amplitude point.
            return new StrobeEntry(X0, Y0, X1, Y1, AmpX, AmpY);
        }

        public override string ToString()
        {
            return $"StrobeEntry: {X0},{Y0},{X1},{Y1},{AmpX},{AmpY}";            
        }
    }
}
