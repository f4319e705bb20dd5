/*
 * Linear OxyPlot axis fixed to an amplitude range of 0 to 100, which also bounds how far it can be
 * panned or zoomed.
 */
using OxyPlot.Axes;

namespace CoreLibrary.Classes.Axes {
    public class AmplitudeAxis : LinearAxis {
        public const double Y_MAX = 100;
        public const double Y_MIN = 0;

        public AmplitudeAxis() {
            AbsoluteMaximum = Y_MAX;
            AbsoluteMinimum = Y_MIN;

            Minimum = Y_MIN;
            Maximum = Y_MAX;
        }
    }
}
