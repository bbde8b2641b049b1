// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>
    /// The check-in being evaluated by the policies.
    /// </summary>
    public interface IPendingCheckin
    {
        IPendingCheckinPendingChanges PendingChanges { get; }
    }
}
