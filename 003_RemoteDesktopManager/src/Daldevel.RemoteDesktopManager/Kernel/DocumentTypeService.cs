using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The kinds of documents, one descriptor each.
    /// </summary>
    public static class DocumentTypeService
    {
        #region Members
        private static DocumentTypeDescriptor[] descriptors;
        #endregion

        #region Properties
        public static DocumentTypeDescriptor[] Descriptors => descriptors ?? (descriptors = DescriptorService.CreateAll<DocumentTypeDescriptor>());
        #endregion

        #region Methods
        /// <summary>
        /// The descriptor of a kind of document (by its sub type, else its document type); the default one when none matches.
        /// </summary>
        public static DocumentTypeDescriptor Find(Connection connection)
        {
            return connection == null || connection.ConnectionType != ConnectionType.Document ? null : Find(connection.Document.DocumentType, connection.Document.ConnectionSubType);
        }

        public static DocumentTypeDescriptor Find(DocumentConnectionType documentType, string subType)
        {
            return Descriptors.FirstOrDefault(d => !string.IsNullOrEmpty(subType) && string.Equals(d.SubType, subType, StringComparison.OrdinalIgnoreCase))
                ?? Descriptors.FirstOrDefault(d => d.DocumentType == documentType && string.IsNullOrEmpty(d.SubType))
                ?? Descriptors.OfType<DefaultDocumentTypeDescriptor>().FirstOrDefault()
                ?? new DefaultDocumentTypeDescriptor();
        }

        /// <summary>
        /// The file extensions that a document of the entry's kind (its sub type) can have; "*" for any file.
        /// </summary>
        public static string[] GetFilter(Connection connection)
        {
            string subType = connection?.ConnectionSubType ?? string.Empty;

            foreach (var filter in Filters)
            {
                if (subType.IndexOf(filter.Key, System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return filter.Value;
                }
            }

            return new[] { "*" };
        }
        #endregion

        #region Fields
        private static readonly System.Collections.Generic.KeyValuePair<string, string[]>[] Filters =
        {
            new System.Collections.Generic.KeyValuePair<string, string[]>("PDF", new[] { "pdf" }),
            new System.Collections.Generic.KeyValuePair<string, string[]>("Word", new[] { "doc", "docx", "odt", "rtf" }),
            new System.Collections.Generic.KeyValuePair<string, string[]>("Excel", new[] { "xls", "xlsx", "csv" }),
            new System.Collections.Generic.KeyValuePair<string, string[]>("Spreadsheet", new[] { "ods", "xls", "xlsx", "csv" }),
            new System.Collections.Generic.KeyValuePair<string, string[]>("PowerPoint", new[] { "ppt", "pptx", "odp" }),
            new System.Collections.Generic.KeyValuePair<string, string[]>("Visio", new[] { "vsd", "vsdx" }),
            new System.Collections.Generic.KeyValuePair<string, string[]>("OneNote", new[] { "one" }),
            new System.Collections.Generic.KeyValuePair<string, string[]>("Image", new[] { "png", "jpg", "jpeg", "gif", "bmp", "svg" }),
            new System.Collections.Generic.KeyValuePair<string, string[]>("Video", new[] { "mp4", "avi", "mkv", "mov", "webm" }),
            new System.Collections.Generic.KeyValuePair<string, string[]>("Email", new[] { "eml", "msg" }),
            new System.Collections.Generic.KeyValuePair<string, string[]>("Certificate", new[] { "cer", "crt", "pem", "pfx", "p12" }),
            new System.Collections.Generic.KeyValuePair<string, string[]>("Html", new[] { "html", "htm" }),
            new System.Collections.Generic.KeyValuePair<string, string[]>("Rtf", new[] { "rtf" }),
            new System.Collections.Generic.KeyValuePair<string, string[]>("Text", new[] { "txt", "log", "md" }),
            new System.Collections.Generic.KeyValuePair<string, string[]>("Phonebook", new[] { "pbk" }),
            new System.Collections.Generic.KeyValuePair<string, string[]>("RDD", new[] { "rdd" }),
        };
        #endregion

        /// <summary>
        /// The content of the document: kept in the entry, in a file it links to, or stored as an attachment of the data source.
        /// </summary>
        public static string ExportDocumentToString(Connection connection)
        {
            byte[] bytes = ExportDocumentToBytes(connection);
            return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes);
        }

        public static byte[] ExportDocumentToBytes(Connection connection)
        {
            var document = connection?.Document;
            if (document == null)
            {
                return null;
            }

            if (document.Data != null && document.Data.Length > 0)
            {
                return document.Data;
            }

            if (document.DocumentDataMode == DocumentDataMode.Base && !string.IsNullOrEmpty(document.Filename) && System.IO.File.Exists(document.Filename))
            {
                return System.IO.File.ReadAllBytes(document.Filename);
            }

            var engine = connection.IsPrivate ? Managers.EngineCurrencyManager.PrivateVaultEngine : Managers.EngineCurrencyManager.DataSourceEngine;
            return AttachmentService.ExportToBytesEmbeddedAttachment(engine, connection.ID.ToString());
        }
    }
}
