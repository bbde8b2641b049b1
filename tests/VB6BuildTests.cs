/*
 * Runs the VB6Build task against a temporary folder for each case: it writes the server folders
 * and a small VB6 project, starts a build through BuildController to get a URI, and points the
 * task at the vb6.sh stub. Afterwards it reads the build back through BuildStore and checks the
 * single recorded step against the expected result. The two cases differ only in whether the
 * project's module file exists.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Calrafen.BuildLab.BuildTasks;
using Microsoft.Build.Framework;
using Microsoft.TeamFoundation.Build.Proxy;
using Microsoft.TeamFoundation.Client;
using Xunit;

namespace Calrafen.BuildLab.Tests
{
    public class VB6BuildTests
    {
        /// <summary>
        /// VB6Build runs stubs/vb6/vb6.sh on a project in a TFS stand-in folder and records the
        /// "CompilingVB6Project" step of a started build. Paths go in Windows form, as on a build
        /// server (Output ending in two backslashes, see the README's "Running the build tasks"); MONO_IOMAP=all maps them back.
        /// </summary>
        [Theory]
        [InlineData("Module=Main; Main.bas", true)]
        [InlineData("Module=Main; Missing.bas", false)]
        public void CompilesAndRecordsTheStep(string moduleLine, bool succeeds)
        {
            // Each run gets a fresh folder so the two cases share nothing, and the finally block
            // removes it even when an assertion fails.
            string root = Path.Combine(Path.GetTempPath(), "vb6build-" + Guid.NewGuid().ToString("N"));
            try
            {
                string tfs = Path.Combine(root, "tfs");
                Directory.CreateDirectory(Path.Combine(tfs, "vc/Proj/TeamBuildTypes/Nightly"));
                // build01 matches the BuildMachine in the parameters passed to StartBuild.
                File.WriteAllText(Path.Combine(tfs, "buildmachines"), "build01\n");
                Directory.CreateDirectory(Path.Combine(root, "src"));
                Directory.CreateDirectory(Path.Combine(root, "out"));
                // This module line is the only difference between the cases: Main.bas is written
                // below, and Missing.bas never is.
                File.WriteAllText(Path.Combine(root, "src/App.vbp"), "Type=Exe\r\n" + moduleLine + "\r\nName=\"App\"\r\n");
                File.WriteAllText(Path.Combine(root, "src/Main.bas"), "Attribute VB_Name = \"Main\"\r\nSub Main()\r\nEnd Sub\r\n");

                BuildParameters parameters = new BuildParameters { TeamProject = "Proj", BuildType = "Nightly", BuildMachine = "build01" };
                // StartBuild returns the URI under which the task records its step, and a new
                // server object reads that build back afterwards.
                string uri = ((BuildController)new TeamFoundationServer(tfs).GetService(typeof(BuildController))).StartBuild(parameters);

                string win = root.Replace('/', '\\');
                VB6Build task = new VB6Build
                {
                    BuildEngine = new Engine(),
                    TeamFoundationUrl = tfs,
                    BuildUri = uri,
                    CompilerPath = Compiler(),
                    ProjectFile = win + "\\src\\App.vbp",
                    Timeout = 60000,
                    Output = win + "\\out\\\\"
                };

                // ExitCode is checked only on success; the failing case is judged by Execute and
                // by the step's status.
                Assert.Equal(succeeds, task.Execute());
                if (succeeds)
                    Assert.Equal(0, task.ExitCode);
                BuildStore store = (BuildStore)new TeamFoundationServer(tfs).GetService(typeof(BuildStore));
                // The single build started above must hold exactly one step.
                BuildStep step = store.GetListOfBuilds("Proj", "Nightly").Single().Steps.Single();
                Assert.Equal("CompilingVB6Project", step.Name);
                Assert.Equal(succeeds ? BuildStepStatus.Succeeded : BuildStepStatus.Failed, step.Status);
                // Neither case should leave App.log in the output folder.
                Assert.False(File.Exists(Path.Combine(root, "out/App.log")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>stubs/vb6/vb6.sh, found by walking up from the test assembly's folder.</summary>
        private static string Compiler()
        {
            // Walks from the base directory up to the file system root, whose Parent is null,
            // which ends the loop.
            for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "stubs/vb6/vb6.sh");
                if (File.Exists(path))
                    return path;
            }
            throw new FileNotFoundException("stubs/vb6/vb6.sh is not above " + AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>The least of an MSBuild host: events are dropped.</summary>
        private class Engine : IBuildEngine
        {
            /// <summary>
            /// Each member returns a fixed value or does nothing, and BuildProjectFile always
            /// reports failure.
            /// </summary>
            public bool ContinueOnError { get { return false; } }
            public int LineNumberOfTaskNode { get { return 0; } }
            public int ColumnNumberOfTaskNode { get { return 0; } }
            public string ProjectFileOfTaskNode { get { return ""; } }
            public void LogErrorEvent(BuildErrorEventArgs e) { }
            public void LogWarningEvent(BuildWarningEventArgs e) { }
            public void LogMessageEvent(BuildMessageEventArgs e) { }
            public void LogCustomEvent(CustomBuildEventArgs e) { }
            public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs) { return false; }
        }
    }
}
