// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
using System;

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>
    /// The base of check-in policies. A policy is serialized with its settings; the pending
    /// check-in it was initialized with is not.
    /// </summary>
    [Serializable]
    public abstract class PolicyBase : IPolicyEvaluation
    {
        [NonSerialized]
        private IPendingCheckin _pendingCheckin;

        public abstract string Description { get; }

        public abstract string Type { get; }

        public abstract string TypeDescription { get; }

        public abstract bool CanEdit { get; }

        public virtual string InstallationInstructions
        {
            get { return ""; }
        }

        /// <summary>
        /// The pending check-in given to Initialize (null before).
        /// </summary>
        protected IPendingCheckin PendingCheckin
        {
            get { return _pendingCheckin; }
        }

        public abstract void Activate(PolicyFailure failure);

        public abstract bool Edit(IPolicyEditArgs policyEditArgs);

        public abstract void DisplayHelp(PolicyFailure failure);

        public abstract PolicyFailure[] Evaluate();

        public virtual void Initialize(IPendingCheckin pendingCheckin)
        {
            _pendingCheckin = pendingCheckin;
        }
    }
}
