// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Microsoft.TeamFoundation.Build.Proxy
{
    /// <summary>
    /// The build records of a server folder: builds/&lt;n&gt;.xml, each the XmlSerializer form of
    /// one BuildData, whose uri is "vstfs:///Build/Build/&lt;n&gt;". Callers hold Lock while they
    /// read, change and write a record; a record is replaced by renaming a finished temporary file
    /// over it, so readers never see half a record.
    /// </summary>
    internal static class BuildRecords
    {
        public const string UriPrefix = "vstfs:///Build/Build/";

        public static readonly object Lock = new object();

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(BuildData));

        public static string Folder(string root)
        {
            return Path.Combine(root, "builds");
        }

        /// <summary>
        /// The record file of a build uri, or null when the uri is not of the form
        /// "vstfs:///Build/Build/&lt;n&gt;".
        /// </summary>
        public static string FileOf(string root, string buildUri)
        {
            if (buildUri == null || !buildUri.StartsWith(UriPrefix, StringComparison.OrdinalIgnoreCase))
                return null;
            int number;
            if (!int.TryParse(buildUri.Substring(UriPrefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out number) || number <= 0)
                return null;
            return Path.Combine(Folder(root), number.ToString(CultureInfo.InvariantCulture) + ".xml");
        }

        /// <summary>
        /// The numbers of the records in the folder, in ascending order.
        /// </summary>
        public static List<int> Numbers(string root)
        {
            List<int> numbers = new List<int>();
            string folder = Folder(root);
            if (!Directory.Exists(folder))
                return numbers;
            foreach (string file in Directory.GetFiles(folder))
            {
                if (!string.Equals(Path.GetExtension(file), ".xml", StringComparison.OrdinalIgnoreCase))
                    continue;
                int number;
                if (int.TryParse(Path.GetFileNameWithoutExtension(file), NumberStyles.None, CultureInfo.InvariantCulture, out number) && number > 0)
                    numbers.Add(number);
            }
            numbers.Sort();
            return numbers;
        }

        public static BuildData Read(string file)
        {
            try
            {
                using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    return (BuildData)Serializer.Deserialize(stream);
                }
            }
            catch (InvalidOperationException ex)
            {
                throw new InvalidOperationException("The build record " + file + " cannot be read: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Replaces the record in file with data.
        /// </summary>
        public static void Write(string file, BuildData data)
        {
            string temporary = WriteTemporary(Path.GetDirectoryName(file), data);
            try
            {
                File.Replace(temporary, file, null);
            }
            finally
            {
                if (File.Exists(temporary))
                    File.Delete(temporary);
            }
        }

        /// <summary>
        /// Writes a new record with the next free number (one above the highest in use), filling
        /// in the uri and the build number from it. Returns the number.
        /// </summary>
        public static int Create(string root, BuildData data)
        {
            string folder = Folder(root);
            Directory.CreateDirectory(folder);

            List<int> numbers = Numbers(root);
            int number = numbers.Count == 0 ? 1 : numbers[numbers.Count - 1] + 1;
            data.BuildUri = UriPrefix + number.ToString(CultureInfo.InvariantCulture);
            data.BuildNumber = data.BuildType + "_" + data.StartTime.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "." + number.ToString(CultureInfo.InvariantCulture);
            File.Move(WriteTemporary(folder, data), Path.Combine(folder, number.ToString(CultureInfo.InvariantCulture) + ".xml"));
            return number;
        }

        private static string WriteTemporary(string folder, BuildData data)
        {
            string temporary = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".tmp");
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = new UTF8Encoding(false);
            using (XmlWriter writer = XmlWriter.Create(temporary, settings))
            {
                Serializer.Serialize(writer, data);
            }
            return temporary;
        }
    }
}
