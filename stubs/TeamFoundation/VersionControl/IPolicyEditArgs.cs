// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>
    /// What the host tells PolicyBase.Edit: IsNew when the policy is being added.
    /// </summary>
    public interface IPolicyEditArgs
    {
        bool IsNew { get; }
    }
}
