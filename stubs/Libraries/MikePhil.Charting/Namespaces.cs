// Stands in for chart library namespaces that the project imports but takes nothing from.
namespace MikePhil.Charting.Jobs
{
    /// <summary>
    /// Gives the imported namespace a member so that the import resolves.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace MikePhil.Charting.Interfaces.Gestures
{
    /// <summary>
    /// Gives the imported namespace a member so that the import resolves.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
