using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Threading;
using Calrafen.BuildLab.Core;
using Calrafen.BuildLab.Core.Model;
using Xunit;

namespace Calrafen.BuildLab.Tests
{
    /// <summary>
    /// Base of the tests that need the service: a fresh Team Foundation Server stand-in folder with
    /// the build type Proj/Nightly (default server build01, mapping $/Proj/src), empty tables and a
    /// started BuildManager, stopped after the test. Its subclasses join the "Database" collection.
    /// </summary>
    public abstract class ServiceTests : IDisposable
    {
        protected static readonly string Folder = Path.GetFullPath(ConfigurationManager.AppSettings["TeamFoundationServer"]);
        protected readonly BuildManager Manager = new BuildManager();

        static ServiceTests()
        {
            // Mono's WCF listeners keep thread-pool threads blocked while they wait; with the pool
            // at its minimum, a net.tcp accept and the callback that hands it the connection both
            // wait for new threads, then run together and can miss each other, and the client
            // waits for ever.
            ThreadPool.SetMinThreads(32, 32);
        }

        protected ServiceTests()
        {
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
            AddBuildType("Nightly", "build01", "$/Proj/src");
            File.WriteAllText(Path.Combine(Folder, "buildmachines"), "build01\nbuild02\n");
            DatabaseFixture.Query(DatabaseFixture.Name, "TRUNCATE dbo.Queue, dbo.Log, dbo.BuildTypeTrigger, dbo.BuildTypePolicy, dbo.RestrictedPaths");
            Manager.Start();
        }

        public void Dispose()
        {
            Manager.Stop();
        }

        protected static void AddBuildType(string name, string buildMachine, string mappedPath)
        {
            string folder = Path.Combine(Folder, "vc", "Proj", "TeamBuildTypes", name);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "TFSBuild.proj"),
                "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><PropertyGroup><BuildMachine>" + buildMachine +
                "</BuildMachine><BuildDirectoryPath>/tmp/drop</BuildDirectoryPath><Configuration>Debug</Configuration></PropertyGroup></Project>");
            File.WriteAllText(Path.Combine(folder, "WorkspaceMapping.xml"),
                "<SerializedWorkspace><Mappings><InternalMapping ServerItem=\"" + mappedPath + "\" LocalItem=\"c:\\build\" Type=\"Map\" /></Mappings></SerializedWorkspace>");
        }

        /// <summary>
        /// Writes a finished build record into the stand-in.
        /// </summary>
        protected static void AddBuild(int n, string buildType, BuildStatus status, DateTime finished)
        {
            Directory.CreateDirectory(Path.Combine(Folder, "builds"));
            File.WriteAllText(Path.Combine(Folder, "builds", n + ".xml"), string.Format(
                "<BuildData><BuildUri>vstfs:///Build/Build/{0}</BuildUri><BuildNumber>{1}_{0}</BuildNumber><TeamProject>Proj</TeamProject><BuildType>{1}</BuildType>" +
                "<BuildStatusId>{2}</BuildStatusId><StartTime>{3:o}</StartTime><FinishTime>{4:o}</FinishTime></BuildData>",
                n, buildType, (int)status, finished.AddMinutes(-5), finished));
        }

        /// <summary>
        /// A client channel to the running service, as the clients make theirs.
        /// </summary>
        protected static T Proxy<T>()
        {
            T proxy = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None, false), "net.tcp://" + ConfigurationManager.AppSettings["TFSBuildLab"] + "/").CreateChannel();
            ((ICommunicationObject)proxy).Open();
            return proxy;
        }

        /// <summary>
        /// Posts an event to the service as Team Foundation Server does.
        /// </summary>
        protected static void Post(string eventXml)
        {
            using (WebClient client = new WebClient())
            {
                client.Headers["Content-Type"] = "text/xml; charset=utf-8";
                client.Headers["SOAPAction"] = "\"http://schemas.microsoft.com/TeamFoundation/2005/06/Services/Notification/03/Notify\"";
                client.UploadString(ConfigurationManager.AppSettings["NotificationUrl"],
                    "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><Notify xmlns=\"http://schemas.microsoft.com/TeamFoundation/2005/06/Services/Notification/03\"><eventXml>" +
                    System.Security.SecurityElement.Escape(eventXml) + "</eventXml><tfsIdentityXml /></Notify></s:Body></s:Envelope>");
            }
        }

        protected static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        protected static long Count(string sql, params object[] values)
        {
            return Convert.ToInt64(DatabaseFixture.Query(DatabaseFixture.Name, "SELECT count(*) FROM " + sql, values));
        }
    }
}
