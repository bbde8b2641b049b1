using System;
using System.Collections;
using System.Configuration.Install;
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
			}
			Console.Error.WriteLine("usage: Calrafen.BuildLab.Examples.exe install <server[,port]> <dbname> <account>");
			return 2;
		}
	}
}
