/*
 * Linear axis whose labels come from MathHelper.FormatMeasureValue in the current
 * AppSettings.Unit. CalculateActualInterval picks ActualFactor from the size of ActualMaximum and
 * gets the major step from CalcScaleStep. GetTickValues reads that factor later, so it relies on
 * the interval having been calculated first. It then forces the axis ends to be the first and last
 * major ticks. Labels are placed at exactly the major ticks.
 */
using System;
using System.Collections.Generic;
using OxyPlot.Axes;
using CoreLibrary.Utils;

namespace CoreLibrary.Classes.Axes {
    public class DistanceAxis : LinearAxis {
        public DistanceAxis() {
            LabelFormatter = d => MathHelper.FormatMeasureValue(d, AppSettings.Unit);
            Factors = new[] { 0.24, 0.38, 0.52, 0.66, 1.00 };
        }

        /// <summary>
        /// Must hold at least five entries, indexed by the order of magnitude of ActualMaximum.
        /// </summary>
        public double[] Factors { get; set; }

        /// <summary>
        /// Set in CalculateActualInterval and read in GetTickValues to size the gap around each end
        /// of the axis.
        /// </summary>
        protected double ActualFactor { get; set; }

        protected override double CalculateActualInterval(double availableSize, double maxIntervalSize) {
            // Below 10 uses Factors[0], 10 to 99 uses Factors[1], and so on; 10000 and above uses
            // Factors[4].
            ActualFactor = ActualMaximum < 10    ? Factors[0] :
                           ActualMaximum < 100   ? Factors[1] :
                           ActualMaximum < 1000  ? Factors[2] :
                           ActualMaximum < 10000 ? Factors[3] :
                                                   Factors[4];
            return CalcScaleStep(ActualMaximum - ActualMinimum);
        }
        /// <summary>
        /// No minor interval is returned, because GetTickValues places minor ticks itself at half
        /// the major step.
        /// </summary>
        protected override double CalculateMinorInterval(double majorInterval) => double.NaN;
        public override void GetTickValues(out IList<double> majorLabelValues,
                                           out IList<double> majorTickValues, out IList<double> minorTickValues) {
            var majorStep = ActualMajorStep;
            majorTickValues = CreateTickValues(ActualMinimum, ActualMaximum, majorStep, 1000);
            minorTickValues = CreateTickValues(ActualMinimum, ActualMaximum, majorStep * 0.5, 1000);
            // The end values replace the nearest regular tick when it lies within ActualFactor
            // times the step. For example, with min 0, max 95, step 20 and factor 0.38 (dx 7.6),
            // the ticks become 0, 20, 40, 60, 80, 95. With max 85, 80 is only 5 away, so it is
            // replaced: 0, 20, 40, 60, 85.
            if (majorTickValues.Count > 0) {
                var dx = ActualFactor * majorStep;
                if (Math.Abs(majorTickValues[0] - ActualMinimum) > dx) {
                    majorTickValues.Insert(0, ActualMinimum);
                }
                else {
                    majorTickValues.RemoveAt(0);
                    majorTickValues.Insert(0, ActualMinimum);
                }
                if (Math.Abs(ActualMaximum - majorTickValues[majorTickValues.Count - 1]) > dx) {
                    majorTickValues.Add(ActualMaximum);
                }
                else {
                    majorTickValues.RemoveAt(majorTickValues.Count - 1);
                    majorTickValues.Add(ActualMaximum);
                }
            }
            majorLabelValues = majorTickValues;
        }

        /// <summary>
        /// Starts at the sixth table entry (20, or 0.8 for inches) and moves to larger steps while
        /// there are more than 7 whole intervals, or to smaller steps while there are fewer than 3.
        /// It stops on a change of direction or at either end of the table, so the result can fall
        /// outside 3 to 7. For a range of 500: 20, 25 and 50 all give too many intervals, and 100
        /// gives 5. For a range of 10: 20, 10 and 5 give too few, and 3 gives 3.
        /// </summary>
        protected double CalcScaleStep(double dRange) {
            var userValues = new double[] { 1, 2, 3, 5, 10, 20, 25, 50, 100, 150 };
            var imperial   = new double[] { 0.02, 0.08, 0.12, 0.2, 0.4, 0.8, 1, 2, 4, 6 };
            // Calc axis interval
            var index     = 5;
            var dsVals    = AppSettings.Unit == MeasureUnit.Inch ? imperial : userValues;
            var minCount  = 3;
            var maxCout   = 7;
            var dScale    = dsVals[index];
            var intervals = (int)(dRange / dScale);
            var lastDir   = 0;
            while (intervals < minCount || intervals > maxCout) {
                if (intervals > maxCout) {
                    if (lastDir < 0) {
                        return dScale;
                    }
                    lastDir = 1;
                    index++;
                    if (index >= dsVals.Length) {
                        return dScale;
                    }
                    dScale = dsVals[index];
                } else
                    if (intervals < minCount) {
                        if (lastDir > 0) {
                            return dScale;
                        }
                        lastDir = -1;
                        index--;
                        if (index < 0) {
                            return dScale;
                        }
                        dScale = dsVals[index];
                    }
                intervals = (int)(dRange / dScale);
            }
            return dScale;
        }
    }
}
