#region

using System;
using System.Windows.Forms;

#endregion

namespace Calrafen.BuildLab.AdminClient
{
    /// <summary>
    /// Shows the wait cursor on a control until disposed, then restores the cursor it had.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Control _control;
        private readonly Cursor _previousCursor;

        public WaitCursor(Control control)
        {
            _control = control;
            _previousCursor = control.Cursor;
            _control.Cursor = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            _control.Cursor = _previousCursor;
        }
    }
}
