/*
 * Compiles one Visual Basic 6 project by running the compiler at CompilerPath as a child process,
 * and reports the result both to the MSBuild log and as a step on the Team Foundation build named
 * by BuildUri. Execute resets the per-run queues and events and builds the command line and log
 * path from ProjectFile and Output. It then starts the process with redirected streams and lets
 * HandleNotifications block until the process exits or a one-shot timer fires. Success is judged
 * from the compiler's own log file, whose text is copied into the MSBuild log before the file is
 * deleted.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.ServiceModel;

using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.Build.Proxy;

namespace Calrafen.BuildLab.BuildTasks
{
    public class VB6Build : Task
    {
        /// <summary>
        /// Lines from the compiler's redirected streams, added under the queue's SyncRoot by the
        /// async reader callbacks on other threads and read by Execute once the process has ended.
        /// </summary>
        private Queue standardErrorData = new Queue();
        private Queue standardOutputData = new Queue();
        /// <summary>
        /// Set by the Exited event and by the timeout timer; HandleNotifications waits on both.
        /// </summary>
        private ManualResetEvent toolExited = new ManualResetEvent(false);
        private ManualResetEvent toolTimeout = new ManualResetEvent(false);

        private string _teamFoundationUrl;
        private string _buildUri;
        private string _compilerPath;
        private string _projectFile;
        private int _timeout;
        private string _output;
        private int _exitCode;

        [Required]
        public string TeamFoundationUrl
        {
            get { return _teamFoundationUrl; }
            set { _teamFoundationUrl = value; }
        }

        [Required]
        public string BuildUri
        {
            get { return _buildUri; }
            set { _buildUri = value; }
        }

        [Required]
        public string CompilerPath
        {
            get { return _compilerPath; }
            set { _compilerPath = value; }
        }

        [Required]
        public string ProjectFile
        {
            get { return _projectFile; }
            set { _projectFile = value; }
        }

        [Required]
        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }

        [Required]
        public string Output
        {
            get { return _output; }
            set { _output = value; }
        }

        [Output]
        public int ExitCode
        {
            get { return _exitCode; }
        }

        /// <summary>
        /// Appends a backslash only if it is missing, e.g. C:\out becomes C:\out\ and C:\out\ stays
        /// as it is.
        /// </summary>
        private string AddTrailingSlash(string source)
        {
            string tmp = source;
            if (!tmp.EndsWith("\\"))
                tmp = tmp + "\\";

            return tmp;
        }

        /// <summary>
        /// Adds each quote only where it is missing, so a path with spaces becomes one quoted
        /// argument and an already quoted path is left unchanged.
        /// </summary>
        private string PadWithQuotes(string source)
        {
            string tmp = source;
            if (!tmp.StartsWith("\""))
                tmp = "\"" + tmp;

            if (!tmp.EndsWith("\""))
                tmp = tmp + "\"";

            return tmp;
        }

        /// <summary>
        /// Takes the file name up to and including ".vbp" (in any case) after the last backslash,
        /// e.g. "C:\src\App.vbp" gives "App.vbp".
        /// </summary>
        private string ExtractProjectFileName(string projectFilePath)
        {
            int vbpIndex = projectFilePath.IndexOf(".vbp", StringComparison.OrdinalIgnoreCase);
            // Searches backward from the .vbp position, so a backslash after it is ignored; with
            // no backslash the index is -1 and the name starts at position 0.
            int lastSlashIndex = projectFilePath.LastIndexOf("\\", vbpIndex);
            return projectFilePath.Substring(lastSlashIndex + 1, (vbpIndex + 4) - (lastSlashIndex + 1));
        }       

        private void ReceiveExitNotification(object sender, EventArgs e)
        {
            toolExited.Set();
        }

        private void ReceiveTimeoutNotification(object unused)
        {
            toolTimeout.Set();
        }

        private void ReceiveStandardErrorData(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                lock (standardErrorData.SyncRoot)
                {
                    standardErrorData.Enqueue(e.Data);
                }
            }
        }
        private void ReceiveStandardOutputData(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                lock (standardOutputData.SyncRoot)
                {
                    standardOutputData.Enqueue(e.Data);
                }
            }
        }

        private void HandleNotifications(Process p)
        {
            // The timeout handle comes first: when both are set, WaitAny reports the lowest index,
            // so a timeout takes precedence and the process is killed.
            WaitHandle[] handles = new WaitHandle[] { toolTimeout, toolExited };

            switch (WaitHandle.WaitAny(handles))
            {
                case 0:

                    p.Kill();
                    // Waits for the killed process so the output readers are done before the
                    // queues are read.
                    p.WaitForExit();
                    break;

                case 1:

                    // The parameterless WaitForExit also waits for the asynchronous output readers
                    // to finish, so the queues are complete.
                    p.WaitForExit();
                    break;
            }

            try
            {
                _exitCode = p.ExitCode;
            }
            catch (InvalidOperationException)
            {
                _exitCode = -1;
            }
        }

        public override bool Execute()
        {
            Process process = null;
            Timer timer = null;
            string projectFileName = "";
            string sourceProject = "";
            string destinationPath = "";
            string log = "";
            string logPath = "";

            try
            {
                // Fresh queues and events on every run, because the finally block closes the
                // events and a second Execute on the same instance would otherwise wait on closed
                // handles.
                standardErrorData = new Queue();
                standardOutputData = new Queue();
                toolExited = new ManualResetEvent(false);
                toolTimeout = new ManualResetEvent(false);

                TeamFoundationServer tfs = new TeamFoundationServer(this.TeamFoundationUrl);
                BuildStore bs = (BuildStore)tfs.GetService(typeof(BuildStore));

                process = new Process();

                // e.g. ProjectFile C:\src\App.vbp and Output C:\out give App.vbp, log App.log and
                // logPath C:\out\App.log, which the compiler is told to write through /out.
                projectFileName = ExtractProjectFileName(ProjectFile);
                sourceProject = PadWithQuotes(ProjectFile);
                destinationPath = PadWithQuotes(AddTrailingSlash(Output));
                log = projectFileName.Substring(0, projectFileName.Length - 4) + ".log";
                logPath = AddTrailingSlash(Output) + log;

                string buildStepName = "CompilingVB6Project";
                string buildStepDescription = "Compiling " + projectFileName;
                string compilerLog = "";

                // The step is created before compiling and set to Succeeded or Failed only after
                // the outcome is known.
                bs.AddBuildStep(BuildUri, buildStepName, buildStepDescription);

                Log.LogMessage("Compilation started: " + projectFileName);

                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardInput = true;

                process.StartInfo.FileName = CompilerPath;
                process.StartInfo.Arguments = "/m " + sourceProject + " /outdir " + destinationPath + " /out " + PadWithQuotes(logPath);
                process.StartInfo.WorkingDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.System);

                process.EnableRaisingEvents = true;
                process.Exited += new EventHandler(ReceiveExitNotification);
                process.ErrorDataReceived += new DataReceivedEventHandler(ReceiveStandardErrorData);
                process.OutputDataReceived += new DataReceivedEventHandler(ReceiveStandardOutputData);
                                
                Log.LogMessage("\tCompiler Path: " + process.StartInfo.FileName);
                Log.LogMessage("\tCompiler Arguments: " + process.StartInfo.Arguments);

                process.Start();

                // Closing the redirected input means any read by the child from standard input
                // sees end of stream.
                process.StandardInput.Close();
                // Asynchronous line reading can only begin after Start; lines then arrive through
                // the Receive handlers.
                process.BeginErrorReadLine();
                process.BeginOutputReadLine();

                // Fires once after Timeout milliseconds; the Infinite period stops it from
                // repeating.
                timer = new Timer(new TimerCallback(ReceiveTimeoutNotification), null, Timeout, System.Threading.Timeout.Infinite);

                HandleNotifications(process);

                // Reads the compiler's /out log. A missing log, as when the compiler was killed,
                // reads as empty and fails the step.
                compilerLog = File.Exists(logPath) ? File.ReadAllText(logPath) : "";

                // A zero exit code is not enough: unless the log ends with succeeded. followed by
                // CRLF, the exit code is forced to -1, which fails the build step and the task.
                if (!compilerLog.EndsWith("succeeded.\r\n"))
                    _exitCode = -1;

                if(_exitCode == 0)
                    bs.UpdateBuildStep(BuildUri, buildStepName, DateTime.Now, BuildStepStatus.Succeeded);
                else
                    bs.UpdateBuildStep(BuildUri, buildStepName, DateTime.Now, BuildStepStatus.Failed);

                Log.LogMessage("Standard Output:\n");
                foreach (string item in standardOutputData)
                {
                    Log.LogMessage("\n" + item);
                }

                Log.LogMessage("Standard Error:\n");
                foreach (string item in standardErrorData)
                {
                    Log.LogMessage("\n" + item);
                }

                Log.LogMessage("Compiler Log:" + compilerLog);
                Log.LogMessage("Compilation completed: " + ProjectFile);
            }
            catch (Exception e)
            {
                // Any exception, such as an unreachable Team Foundation server, is written to the
                // Windows event log instead of the MSBuild log, and the task then returns false.
                EventLog.WriteEntry("TfsBuildLab VB6Build", e.ToString(), EventLogEntryType.Error);
                _exitCode = -1;
            }
            finally
            {
                // The compiler log is removed on every path; when the try block completed, its
                // text is already in the MSBuild log.
                if (!string.IsNullOrEmpty(logPath) && File.Exists(logPath))
                {
                    File.Delete(logPath);
                }

                if (toolExited != null)
                {
                    toolExited.Close();
                }
                if (toolTimeout != null)
                {
                    toolTimeout.Close();
                }
                if (timer != null)
                {
                    timer.Dispose();
                }
                if (process != null)
                {
                    process.Close();
                }
            }

            // The task succeeds only with exit code 0 and no line on standard error, so stderr
            // output fails the task even when the build step was marked Succeeded.
            if (_exitCode == 0 && standardErrorData.Count <= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }        
    }
}
