/*
 * Holds one restricted-path rule: a regular expression tested against each pending change's server
 * path, a name and comment quoted in the failure message, and a flag that ends evaluation at the
 * first match.
 */
using System;

namespace Calrafen.BuildLab.Policies.RestrictedPaths
{
	/// <summary>
	/// Serializable because the serializable policy keeps a list of these in a field.
	/// </summary>
	[Serializable()]
	public class CheckinRestriction
	{
		#region Private Fields

		string _path;
		string _name;
		string _comment;
		bool _breakOnFirstViolation;

		#endregion Private Fields

		#region Constructors

		public CheckinRestriction(string path, string name, string comment, bool breakOnFirst)
		{
			this._path = path;
			this._name = name;
			this._comment = comment;
			this._breakOnFirstViolation = breakOnFirst;
		}

		#endregion Constructors

		#region Public Properties

		public string Path
		{
			get { return _path; }
			set { _path = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		public string Comment
		{
			get { return _comment; }
			set { _comment = value; }
		}
		public bool BreakOnFirstViolation
		{
			get { return _breakOnFirstViolation; }
			set { _breakOnFirstViolation = value; }
		}

		#endregion Public Properties
	}
}
