/*
 * Hand-side layout choices: RightHand is 1 and LeftHand is 2.
 */
namespace CoreLibrary {
    public enum LayoutPosition {
        RightHand = 1,
        LeftHand
    }
}
