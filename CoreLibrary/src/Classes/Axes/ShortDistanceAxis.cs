/*
 * Distance axis with larger factors, so the end values replace nearby regular ticks more readily.
 */
namespace CoreLibrary.Classes.Axes {
    public class ShortDistanceAxis : DistanceAxis {
        public ShortDistanceAxis() {
            Factors = new[] { 0.3, 0.5, 0.7, 0.9, 1.1 };
        }
    }
}
