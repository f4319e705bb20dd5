/*
 * Plot styles: Empty is 1 and Filled is 2.
 */
namespace CoreLibrary {
    public enum PlotType {
        Empty = 1,
        Filled
    }
}
