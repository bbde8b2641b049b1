// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>
    /// One reason a policy rejects a check-in.
    /// </summary>
    public class PolicyFailure
    {
        private string _message;

        public PolicyFailure(string message, IPolicyEvaluation policy)
        {
            _message = message;
        }

        public string Message
        {
            get { return _message; }
        }
    }
}
