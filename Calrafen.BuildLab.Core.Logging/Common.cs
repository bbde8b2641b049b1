/*
 * Reads the connection string stored under the tfsBuildLabConnectionString key in appSettings.
 */
using System.Configuration;

namespace Calrafen.BuildLab.Core.Logging
{
    class Common
    {
        public static string GetConnectionString()
        {
            return ConfigurationManager.AppSettings["tfsBuildLabConnectionString"];
        }
    }
}
