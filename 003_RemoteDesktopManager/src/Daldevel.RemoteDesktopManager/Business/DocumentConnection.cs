using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The document part of an entry: where its data is kept and its size.
    /// </summary>
    [Serializable]
    public class DocumentConnection
    {
        #region Properties
        public bool AllowExport { get; set; }

        public bool ReadOnly { get; set; }

        public bool AllowPreview { get; set; }

        public string ConnectionSubType { get; set; }

        public byte[] Data { get; set; }

        public DocumentDataMode DocumentDataMode { get; set; }

        public string EmbeddedDataID { get; set; }

        public string Filename { get; set; }

        public PDFViewerType PDFViewer { get; set; }

        public long Size { get; set; }

        public bool UseWebDefaultCredentials { get; set; }
        #endregion

        public DocumentConnectionType DocumentType { get; set; }
    }
}
