/*
 * Dialog for editing a list of restrictions in a grid. The caller sets Restrictions before
 * ShowDialog. Load turns each entry into a row, and OK clears that same list object and refills it
 * from the rows, so the caller's list changes only when the dialog is accepted.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Calrafen.BuildLab.Policies.RestrictedPaths
{
	public partial class RestrictedPathsForm : Form
	{
		#region Private Fields

		List<CheckinRestriction> _restrictions = new List<CheckinRestriction>();

		#endregion Private Fields

		#region Public Properties

		/// <summary>
		/// The setter keeps the caller's reference rather than a copy.
		/// </summary>
		public List<CheckinRestriction> Restrictions
		{
			get { return _restrictions; }
			set { _restrictions = value; }
		}

		#endregion Public Properties

		#region Constructors

		public RestrictedPathsForm()
		{
			InitializeComponent();
		}

		#endregion Constructors

		#region Private Members

		/// <summary>
		/// Cells are added in grid column order Path, Name, Comment, BreakOnFirstViolation, and
		/// OK_Click reads them back by indexes 0 to 3.
		/// </summary>
		void RestrictedPathsForm_Load(object sender, EventArgs e)
		{
			foreach (CheckinRestriction restriction in this._restrictions)
			{
				DataGridViewRow gridRow = new DataGridViewRow();

				DataGridViewTextBoxCell pathCell = new DataGridViewTextBoxCell();
				DataGridViewTextBoxCell nameCell = new DataGridViewTextBoxCell();
				DataGridViewTextBoxCell commentCell = new DataGridViewTextBoxCell();
				DataGridViewCheckBoxCell breakOnFirst = new DataGridViewCheckBoxCell();

				pathCell.Value = restriction.Path;
				nameCell.Value = restriction.Name;
				commentCell.Value = restriction.Comment;
				breakOnFirst.Value = restriction.BreakOnFirstViolation;

				gridRow.Cells.Add(pathCell);
				gridRow.Cells.Add(nameCell);
				gridRow.Cells.Add(commentCell);
				gridRow.Cells.Add(breakOnFirst);
				this.PathsGridView.Rows.Add(gridRow);
			}
		}

		void OK_Click(object sender, EventArgs e)
		{
			this._restrictions.Clear();

			foreach (DataGridViewRow row in this.PathsGridView.Rows)
			{
				// Rows with an empty path are dropped, including the grid's blank new-entry row,
				// whose value is null.
				if (!string.IsNullOrEmpty((string)row.Cells[0].Value))
				{
					string path = (string)row.Cells[0].Value;
					string name = (string)row.Cells[1].Value;
					string comment = (string)row.Cells[2].Value;
					// A checkbox cell the user never touched can hold null, which the type test
					// turns into false.
					bool breakOnFirstViolation = row.Cells[3].Value is bool && (bool)row.Cells[3].Value;

					this._restrictions.Add(new CheckinRestriction(path, name, comment, breakOnFirstViolation));
				}
			}

			this.DialogResult = DialogResult.OK;
			Close();
		}

		void Cancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			Close();
		}
		#endregion Private Members
	}
}
