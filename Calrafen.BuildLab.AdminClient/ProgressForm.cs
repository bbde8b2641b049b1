/*
 * Runs a caller-supplied function over each build URI on a background thread while this dialog
 * shows progress. The worker sends every progress update and its final close back to the UI thread
 * through Invoke, and checks a flag that Abort and window closing set. The form refuses to close
 * while the worker reference is set, so only the worker's own close ends the dialog.
 */
#region

using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

#endregion

namespace Calrafen.BuildLab.AdminClient
{
    public partial class ProgressForm : Form
    {
        #region Delegates

        public delegate string ProcessBuildDelegate(string buildUri);

        private delegate void IncrementDelegate();

        private delegate void ShutdownDelegate();

        #endregion

        /// <summary>
        /// The URIs are shown by position, so indexes here line up with the progress bar value
        /// minus one.
        /// </summary>
        private readonly List<string> _buildUris;
        private readonly ProcessBuildDelegate _processBuildFunction;

        private bool _isAborting;
        private Thread _workerThread;

        /// <summary>
        /// Create a new progress form
        /// </summary>
        /// <param name="caption">The form caption</param>
        /// <param name="buildUris">The builds to handle</param>
        /// <param name="processBuildFunction">The function that will do the processing of each build</param>
        public ProgressForm(string caption, List<string> buildUris, ProcessBuildDelegate processBuildFunction)
        {
            InitializeComponent();
            _buildUris = buildUris;
            _processBuildFunction = processBuildFunction;
            BuildsProgressBar.Minimum = 1;
            BuildsProgressBar.Maximum = _buildUris.Count;
            BuildsProgressBar.Step = 1;
            BuildsProgressBar.Value = 1;
            Text = caption;
            // Indexing item zero requires at least one URI in the list.
            Message.Text = "Processing " + _buildUris[0] + "   [1/" + _buildUris.Count + "]";
        }

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);

            // Started in OnShown rather than the constructor, so the form has a window handle
            // before the worker calls Invoke.
            _workerThread = new Thread(ProcessBuilds);
            _workerThread.Start();
        }

        private void ProcessBuilds()
        {
            foreach (string buildUri in _buildUris)
            {
                // The flag is only read between builds, so a build that is already running always
                // finishes.
                if (_isAborting)
                    break;

                // Any string the function returns is ignored.
                _processBuildFunction.Invoke(buildUri);

                // Example with three URIs: the bar starts at 1 showing [1/3]; after the first
                // build it reads 2 and shows URI two as [2/3]; after the third, Increment stops at
                // Maximum, so [3/3] stays.
                Invoke(new IncrementDelegate(IncrementCounter));
            }

            Invoke(new ShutdownDelegate(CloseDialog));
        }

        private void CloseDialog()
        {
            // Cleared before Close so that ProgressForm_FormClosing lets this close through
            // instead of cancelling it.
            _workerThread = null;
            Close();
        }

        private void IncrementCounter()
        {
            BuildsProgressBar.Increment(1);
            Message.Text = "Processing " + _buildUris[BuildsProgressBar.Value - 1] +
                           "   [" + BuildsProgressBar.Value + "/" + _buildUris.Count + "]";
        }

        private void Abort_Click(object sender, System.EventArgs e)
        {
            _isAborting = true;
        }

        private void ProgressForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            _isAborting = true;
            // Closing the window acts like Abort: the worker closes the dialog once the running
            // build ends.
            e.Cancel = _workerThread != null;
        }
    }
}
