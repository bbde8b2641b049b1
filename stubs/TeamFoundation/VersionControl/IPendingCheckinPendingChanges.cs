// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>
    /// The pending changes of a check-in; CheckedPendingChanges are those the user chose to
    /// check in.
    /// </summary>
    public interface IPendingCheckinPendingChanges
    {
        PendingChange[] CheckedPendingChanges { get; }
    }
}
