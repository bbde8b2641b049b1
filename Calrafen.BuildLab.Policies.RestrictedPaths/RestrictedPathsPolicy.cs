/*
 * Check-in policy that reports a failure for each pending change whose server path matches a
 * configured regular expression. Edit opens RestrictedPathsForm over the stored list. Evaluate
 * tests every checked pending change against every restriction in list order. Activate and
 * DisplayHelp only show message boxes that point the user to an override.
 */
using System;
using System.Collections.Generic;
using Microsoft.TeamFoundation.VersionControl.Client;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace Calrafen.BuildLab.Policies.RestrictedPaths
{
	[Serializable()]
	public class RestrictedPathsPolicy : PolicyBase
	{
		#region Private Fields

		List<CheckinRestriction> _restrictions = new List<CheckinRestriction>();

		#endregion Private Fields

		#region Private Constants

		private const string instructions = "Deploy the assembly to your machine and create the following entry in the registry \n\n" +
			"\t Key: [HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\VisualStudio\\8.0\\TeamFoundation\\SourceControl\\Checkin Policies] \n" +
			"\t Name: name of assembly (without extension) \n\t Value: full path to assembly";

		#endregion Private Constants

		#region Overrides of PolicyBase

		#region Public Properties

		public override string Description
		{
			get { return "Prevent users from accidental checkins on restricted paths"; }
		}

		public override string Type
		{
			get { return "TfsBuildLab Restricted Paths Policy"; }
		}

		public override string TypeDescription
		{
			get { return "This policy will force the user to make a consious decision when checking in to a restricted path."; }
		}

		public override string InstallationInstructions
		{
			get { return instructions; }
		}

		public override bool CanEdit
		{
			get { return true; }
		}

		#endregion Public Properties

		#region Public Methods

		public override void Activate(PolicyFailure failure)
		{
			MessageBox.Show("If you really need to checkin in your restricted resources you must override this policy.", "How to fix your policy failure");
		}

		public override bool Edit(IPolicyEditArgs policyEditArgs)
		{
			using (RestrictedPathsForm policyForm = new RestrictedPathsForm())
			{
				// The form gets this same list object, so accepting the dialog rewrites it in
				// place.
				policyForm.Restrictions = this._restrictions;

				// A new policy gets the dialog too. Only an accepted dialog replaces the list and
				// reports the policy as changed; Cancel returns false.
				if (policyForm.ShowDialog() == DialogResult.OK)
				{
					this._restrictions = policyForm.Restrictions;
					return true;
				}
				return false;
			}
		}

		public override void DisplayHelp(PolicyFailure failure)
		{
			MessageBox.Show("This policy requires you to make an active choice when dealing with restricted resources and must be overridden to perform a checkin.", "Prompt Policy Help");
		}

		/// <summary>
		/// A change that matches two restrictions yields two failures. A break-on-first match
		/// returns at once and drops failures already gathered: with changes A then B, R1 (no
		/// break) matching A and R2 (break) matching B, the result holds only the R2 failure for B.
		/// </summary>
		public override PolicyFailure[] Evaluate()
		{
			List<PolicyFailure> pfs = new List<PolicyFailure>();

			try
			{
				foreach (PendingChange change in base.PendingCheckin.PendingChanges.CheckedPendingChanges)
				{
					foreach (CheckinRestriction restriction in this._restrictions)
					{
						// The match is unanchored and case-sensitive, so a pattern Main hits both
						// $/P/Main/a.cs and $/P/Maintenance/b.cs, and an invalid pattern throws
						// and is caught below.
						if (Regex.IsMatch(change.ServerItem, restriction.Path))
						{
							if (restriction.BreakOnFirstViolation)
								return new PolicyFailure[] { CreatePolicyFailure(restriction, change) };
							else
								pfs.Add(CreatePolicyFailure(restriction, change));
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception replaces all collected failures with this single one, so the
				// check-in still fails.
				return new PolicyFailure[]{new PolicyFailure("An exception occured ... " + ex.Message, this)};
			}

			// An empty array means the check-in passes.
			return pfs.ToArray();
		}

		private PolicyFailure CreatePolicyFailure(CheckinRestriction restriction, PendingChange change)
		{
			// A null name or comment prints as empty text.
			return new PolicyFailure(string.Format("{0} is included in the restricted path [{1}]. The reason for the restriction is due to: {2}.", change.ServerItem, restriction.Name, restriction.Comment), this);
		}

		#endregion Public Methods

		#endregion Overrides of PolicyBase
	}
}
