/*
 * Kinds of B-scan refresh, numbered 0 to 13 in declared order.
 */
namespace Jalbetor
{
  public enum BscanRefreshMode
  {
    PlotUpdate,
    UnitChanged,
    ConfigUpdate,
    FitChanged,
    ProjectionChanged,
    HardwareZoomPanUpdate,
    RenderParamUpdate,
    ReconstructParamUpdate,
    HardwareParamUpdate,
    AscanViewUpdate,
    AscanTypeUpdate,
    MeasureModeChanged,
    SliceChanged,
    CursorTypeChanged
  }
}
