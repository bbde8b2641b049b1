// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>
    /// A check-in policy as the host evaluates it: Initialize with the pending check-in, then
    /// Evaluate.
    /// </summary>
    public interface IPolicyEvaluation
    {
        void Initialize(IPendingCheckin pendingCheckin);

        PolicyFailure[] Evaluate();
    }
}
