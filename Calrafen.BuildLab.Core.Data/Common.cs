using System;
using System.Configuration;
using System.Collections.Generic;

namespace Calrafen.BuildLab.Core.Data
{
	/// <summary>
	/// Provides shared metods and functions...
	/// </summary>
	internal class Common
	{
		/// <summary>
		/// Get connection string to the build queue database as defined in the application configuration.
		/// </summary>
		/// <returns>Database connection string</returns>
		internal static String GetConnectionString()
		{
			// Returns null when the key is missing from appSettings, which makes the connection
			// open fail.
			return ConfigurationManager.AppSettings["tfsBuildLabConnectionString"];
		}

		/// <summary>
		/// Deserializes build parameter string from database into strongly typed collection.
		/// </summary>
		/// <param name="parameters">A string serialized parameter string</param>
		/// <returns>A strongly typed repesentation of the build parameters</returns>
		internal static Dictionary<String, String> DeserializeBuildParams(string parameters)
		{
			// Format is "key=value;key=value;"; an empty or null input gives an empty dictionary.
			Dictionary<string, string> buildParams = new Dictionary<string, string>();

			// Example: "a=1;b=2;a=3" gives a=1 and b=2, since the first value of a repeated key
			// wins and empty segments from a trailing ';' are skipped.
			if (!string.IsNullOrEmpty(parameters))
			{
				// First dissect into individual parameters divided by separator ';'
				foreach (string entry in parameters.Split(';'))
				{
					// Skip empty lines
					if (!string.IsNullOrEmpty(entry))
					{						
						// Split key and value of entry into separate item with index
						string[] entryParts = entry.Split('=');

						// Only add if key does'nt exist already
						if (!buildParams.ContainsKey(entryParts[0]))
						{
							// Add new entry to dictionary
							buildParams.Add(entryParts[0], entryParts[1]);
						}
					}
				}
			}

			return buildParams;
		}

		/// <summary>
		/// Deserializes build servers and reports them as a list
		/// </summary>
		/// <param name="data">Serialized data string from database</param>
		/// <returns>Generic list of build servers</returns>
		internal static List<string> DeserializeBuildServers(string data)
		{
			// Data has the form "triggerPath|server1;server2"; only the part after the first '|'
			// holds servers.
			List<String> buildServers = new List<string>();

			// Sanity check
			if (!string.IsNullOrEmpty(data))
			{
				string[] lines = data.Split('|');

				// With no '|' there is no server part and the list stays empty.
				if (lines.Length > 1)
				{
					// According to our serialization standard, the actual build server list is found in index 1
					foreach (string buildServer in lines[1].Split(';'))
					{
						// Empty names and duplicates are dropped, so "|a;;a;b" gives [a, b].
						if ((!string.IsNullOrEmpty(buildServer)) && 
							(!buildServers.Contains(buildServer)))
						{
							// Add new build server (if not already present)
							buildServers.Add(buildServer);
						}
					}
				}
			}

			return buildServers;
		}

		/// <summary>
		/// Serializes build parameter collection into a normalized string.
		/// </summary>
		/// <param name="parameters">A dictional with strings to serialize</param>
		/// <returns>A string with serialized parameters</returns>
		internal static string SerializeBuildParams(Dictionary<String, String> parameters)
		{
			// Every pair ends with ';', e.g. {a=1, b=2} gives "a=1;b=2;"; an empty dictionary
			// gives "".
			string params_delimited = "";

			foreach (string key in parameters.Keys)
			{
				// Add to delimited with standard configuration
				params_delimited = params_delimited + 
					key + "=" + parameters[key] + 
					";";
			}

			return params_delimited;
		}

		/// <summary>
		/// Serializes build server collection into a normalized string.
		/// </summary>
		/// <param name="servers">A List with strings to serialize</param>
		/// <returns>A string with serialized collection</returns>
		internal static string SerializeBuildServers(List<string> servers)
		{			
			string servers_delimited = "";

			foreach (string server in servers)
			{
				// Add to delimited with standard configuration
				servers_delimited = servers_delimited + server + ";";				
			}

			// Only the trailing separator is removed, so [a, b] gives "a;b".
			return servers_delimited.TrimEnd(';');
		}

		/// <summary>
		/// Extracts trigger path from the serialized data string, where it precedes the first '|'
		/// </summary>
		/// <param name="data">Serialized data string</param>
		/// <returns>The trigger path that was extracted</returns>
		internal static string ExtractTriggerPath(string data)
		{
			string result = "";

			if (!string.IsNullOrEmpty(data))
			{
				string[] lines = data.Split('|');

				// With a '|' the trigger path is the text before it, e.g. "p|s1" gives "p";
				// without one the whole string is returned.
				if (lines.Length > 1)
				{
					result = lines[0];
				}
				else
				{
					result = data;
				}
			}

			return result;
		}
	}
}
