// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>
    /// How far GetItems goes below the path: None the item only, OneLevel its direct children
    /// too, Full all its descendants too.
    /// </summary>
    public enum RecursionType
    {
        None,
        OneLevel,
        Full
    }
}
