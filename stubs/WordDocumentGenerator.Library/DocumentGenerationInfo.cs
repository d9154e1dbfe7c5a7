// Replacement for the WordDocumentGenerator library, which can't be had here: only the members
// that JubenToWordConverter uses, written from its callers.
using DocumentFormat.OpenXml;

namespace WordDocumentGenerator.Library
{
    public class DocumentGenerationInfo
    {
        public DocumentMetadata Metadata { get; set; }
        public object DataContext { get; set; }
        public byte[] TemplateData { get; set; }
        public bool IsDataBoundControls { get; set; }
    }

    public class DocumentMetadata
    {
        public string DocumentType { get; set; }
        public string DocumentVersion { get; set; }
    }

    public enum PlaceHolderType
    {
        Container,
        Recursive,
        NonRecursive,
        Ignore
    }

    public class OpenXmlElementDataContext
    {
        public OpenXmlElement Element { get; set; }
        public object DataContext { get; set; }
    }
}
