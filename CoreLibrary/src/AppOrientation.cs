/*
 * Orientation modes for the app, numbered from 1 with Auto first.
 */
namespace CoreLibrary {
    public enum AppOrientation {
        Auto = 1,
        OnlyVertically,
        OnlyHorizontally
    }
}
