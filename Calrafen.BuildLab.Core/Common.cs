using System.IO;
using System.Xml.Serialization;

namespace Calrafen.BuildLab.Core
{
    /// <summary>
    /// Shared helpers of the service and its clients.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Reads an event XML document into its class.
        /// </summary>
        public static T Deserialize<T>(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
