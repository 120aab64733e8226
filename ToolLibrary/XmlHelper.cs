using System.IO;
using System.Xml.Serialization;

namespace ToolLibrary
{
    /// <summary>
    /// Reads and writes an object as an XML file (the profile import and export).
    /// </summary>
    public static class XmlHelper
    {
        public static T DecodeXml<T>(string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        public static void SaveObjectAsXml<T>(T obj, string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, obj);
            }
        }
    }
}
