/*
 * Request codes for activities; None is -1, and the numbering skips 2 and 6.
 */
namespace CoreLibrary {
    public enum ActivityRequest {
        None = -1,
        EnableBT = 1,
        SelectGroup = 3,
        SelectCell,
        SelectMaterial,
        Calibration = 7,
        Code,
        SelectFile,
        SelectBscan,
        SelectMap,
        View
    }
}
