/*
 * Five button state values numbered 0 to 4.
 */
namespace CoreLibrary.Controls {
    public enum StateButtonType {
        One = 0,
        Two,
        Three,
        Four,
        Five
    }
}
