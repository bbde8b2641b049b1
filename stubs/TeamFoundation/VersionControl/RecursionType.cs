// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>
    /// How far GetItems goes below the path: OneLevel, the folder's direct children too.
    /// </summary>
    public enum RecursionType
    {
        OneLevel
    }
}
