/*
 * Length units; DistanceAxis switches step tables when Inch is selected.
 */
namespace CoreLibrary {
    public enum MeasureUnit {
        Mm = 1,
        Inch
    }
}
