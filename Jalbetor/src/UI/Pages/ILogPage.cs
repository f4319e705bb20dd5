/*
 * Pages exposing a debug log that maps string keys to long values.
 */
using System.Collections.Generic;

namespace Jalbetor.UI.Pages
{
  public interface ILogPage
  {
    Dictionary<string, long> DebugLog { get; }
  }
}
