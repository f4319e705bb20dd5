/*
 * Amplitude axis that draws five evenly spaced major ticks across the visible range but no labels
 * and no minor ticks.
 */
using System.Collections.Generic;

namespace CoreLibrary.Classes.Axes {
    public class AmplitudeEmptyAxis : AmplitudeAxis {
        public override void GetTickValues(out IList<double> majorLabelValues,
                                           out IList<double> majorTickValues, 
                                           out IList<double> minorTickValues) {
            // The step is one fifth of the visible span, so 0 to 100 gives ticks at 0, 20, 40, 60,
            // 80 and 100; 1000 caps the tick count.
            majorTickValues = CreateTickValues(ActualMinimum, ActualMaximum,
                                               (ActualMaximum - ActualMinimum) / 5, 1000);
            minorTickValues = new List<double>();
            majorLabelValues = new List<double>();
        }
    }
}
