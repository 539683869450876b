using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Writes objects as XML to strings and files, and reads them back.
    /// </summary>
    public static class SerializationManager
    {
        #region Methods
        public static object LoadObjectFromFile(string fileName, Type type)
        {
            using (var stream = File.OpenRead(fileName))
            {
                return new XmlSerializer(type).Deserialize(stream);
            }
        }

        public static T LoadObjectFromString<T>(string value, bool throwOnError)
        {
            return (T)LoadObjectFromString(value, typeof(T), throwOnError);
        }

        public static T LoadObjectFromString<T>(string value)
        {
            return (T)LoadObjectFromString(value, typeof(T));
        }

        public static object LoadObjectFromString(string value, Type type)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            using (var reader = new StringReader(value))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }

        /// <summary>
        /// Reads an object from XML; a text that can't be read gives null unless throwOnError.
        /// </summary>
        public static object LoadObjectFromString(string value, Type type, bool throwOnError)
        {
            try
            {
                return LoadObjectFromString(value, type);
            }
            catch (InvalidOperationException) when (!throwOnError)
            {
                return null;
            }
        }

        /// <summary>
        /// Whether the text is an XML document (and not, say, an encrypted file).
        /// </summary>
        public static bool IsXml(string value)
        {
            if (string.IsNullOrWhiteSpace(value) || value.TrimStart()[0] != '<')
            {
                return false;
            }

            try
            {
                System.Xml.Linq.XDocument.Parse(value);
                return true;
            }
            catch (System.Xml.XmlException)
            {
                return false;
            }
        }

        public static void SaveObjectToFile(string fileName, object value)
        {
            var temporaryFileName = fileName + ".tmp";
            using (var stream = File.Create(temporaryFileName))
            {
                new XmlSerializer(value.GetType()).Serialize(stream, value);
            }

            File.Copy(temporaryFileName, fileName, true);
            File.Delete(temporaryFileName);
        }

        public static string SaveObjectToString(object value)
        {
            if (value == null)
            {
                return null;
            }

            var builder = new StringBuilder();
            using (var writer = XmlWriter.Create(builder, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
            }

            return builder.ToString();
        }
        #endregion
    }
}
