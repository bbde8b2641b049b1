using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Configuration.Install;
using System.Reflection;
using System.ServiceModel;
using System.Windows.Forms;
using Calrafen.BuildLab.AdminClient;
using Calrafen.BuildLab.Core;
using Microsoft.TeamFoundation.VersionControl.Client;
using TFSBuildLab.CreateDatabase;

namespace Calrafen.BuildLab.Examples
{
	/// <summary>
	/// Does a host's part for the product's pieces, one command a case.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			switch (args.Length > 0 ? args[0] : "")
			{
				case "install":
					// What installutil passes to the installer on Windows (/dbserver=... and so on; Mono's
					// passes nothing). Mono's InstallContext(logFile, args) would keep the '/' in each key
					// and lower-case the values, so the parameters are set as that parsing gives them
					// on Windows.
					if (args.Length != 4)
					{
						break;
					}
					InstallContext context = new InstallContext();
					context.Parameters["dbserver"] = args[1];
					context.Parameters["dbname"] = args[2];
					context.Parameters["dbaccount"] = args[3];
					new CreateDatabase { Context = context }.Install(new Hashtable());
					Console.WriteLine("Installed database " + args[2] + " on " + args[1] + ".");
					return 0;

				case "policy":
					// What Visual Studio does with a check-in policy: load it, let the user edit it
					// when asked, and evaluate it against the pending changes.
					if (args.Length < 3)
					{
						break;
					}
					PolicyBase policy = (PolicyBase)Assembly.LoadFrom(args[1]).CreateInstance(args[2], false);
					int first = 3;
					if (args.Length > 3 && args[3] == "edit")
					{
						policy.Edit(new PendingCheckin(new string[0]));
						first = 4;
					}
					policy.Initialize(new PendingCheckin(new List<string>(args).GetRange(first, args.Length - first).ToArray()));
					PolicyFailure[] failures = policy.Evaluate();
					foreach (PolicyFailure failure in failures)
					{
						Console.WriteLine(failure.Message);
					}
					return failures.Length == 0 ? 0 : 1;

				case "trigger":
					// TriggerForm adding a trigger to a build type, or editing the one with the ID given
					if (args.Length != 3 && args.Length != 4)
					{
						break;
					}
					ITriggerAdministration triggers = CreateProxy<ITriggerAdministration>();
					IBuildTypeAdministration buildTypes = CreateProxy<IBuildTypeAdministration>();
					TriggerForm triggerForm = args.Length == 3
						? new TriggerForm(triggers, buildTypes, args[1], args[2])
						: new TriggerForm(triggers, buildTypes, buildTypes.LoadBuildType(args[1], args[2]).Triggers[int.Parse(args[3])], args[1], args[2]);
					Application.Run(triggerForm);
					return 0;

				case "progress":
					// ProgressForm asking the service for each build's overridden parameters
					if (args.Length < 2)
					{
						break;
					}
					IBuildRepositoryManagement repository = CreateProxy<IBuildRepositoryManagement>();
					Application.Run(new ProgressForm("Overridden parameters", new List<string>(args).GetRange(1, args.Length - 1), delegate(string buildUri)
					{
						string text = buildUri + ":";
						foreach (KeyValuePair<string, string> parameter in repository.GetOverriddenParameters(buildUri))
						{
							text += " " + parameter.Key + "=" + parameter.Value;
						}
						Console.WriteLine(text);
						return text;
					}));
					return 0;
			}
			Console.Error.WriteLine("usage: Calrafen.BuildLab.Examples.exe install <server[,port]> <dbname> <account>");
			Console.Error.WriteLine("       Calrafen.BuildLab.Examples.exe policy <assembly> <policy type> [edit] <server item>...");
			Console.Error.WriteLine("       Calrafen.BuildLab.Examples.exe trigger <team project> <build type> [<trigger id>]");
			Console.Error.WriteLine("       Calrafen.BuildLab.Examples.exe progress <build uri>...");
			return 2;
		}

		/// <summary>
		/// A net.tcp channel to the service named by TFSBuildLab, as the clients make theirs.
		/// </summary>
		static T CreateProxy<T>()
		{
			// Opened at once: Mono's service side waits for each accepted session to open before
			// it takes the next one.
			T proxy = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None, false), "net.tcp://" + ConfigurationManager.AppSettings["TFSBuildLab"] + "/").CreateChannel();
			((ICommunicationObject)proxy).Open();
			return proxy;
		}

		/// <summary>
		/// The pending check-in Visual Studio hands a policy: the changes named on the command line.
		/// </summary>
		class PendingCheckin : IPendingCheckin, IPendingCheckinPendingChanges, IPolicyEditArgs
		{
			readonly PendingChange[] _changes;

			public PendingCheckin(string[] serverItems)
			{
				_changes = Array.ConvertAll(serverItems, item => new PendingChange(item));
			}

			public IPendingCheckinPendingChanges PendingChanges { get { return this; } }
			public PendingChange[] CheckedPendingChanges { get { return _changes; } }
			public bool IsNew { get { return false; } }
		}
	}
}
