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
        private IPolicyEvaluation _policy;

        public PolicyFailure(string message, IPolicyEvaluation policy)
        {
            _message = message;
            _policy = policy;
        }

        public string Message
        {
            get { return _message; }
        }

        public IPolicyEvaluation Policy
        {
            get { return _policy; }
        }
    }
}
