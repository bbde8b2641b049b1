/*
 * Entry point that hands one ServiceMain instance to the Windows service control manager.
 */
using System.ServiceProcess;

namespace Calrafen.BuildLab.Service
{
	static class Program
	{

		static void Main()
		{
			ServiceBase[] servicesToRun;
			servicesToRun = new ServiceBase[] { new ServiceMain() };
			ServiceBase.Run(servicesToRun);
		}
	}

}
