// Replacement for the WordDocumentGenerator library, which can't be had here: only the members
// that JubenToWordConverter uses, written from its callers, filling a template's content
// controls through DocumentFormat.OpenXml.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace WordDocumentGenerator.Library
{
    public abstract class DocumentGenerator
    {
        private readonly DocumentGenerationInfo generationInfo;
        private Dictionary<string, PlaceHolderType> placeHolderTagToType;

        protected DocumentGenerator(DocumentGenerationInfo generationInfo)
        {
            this.generationInfo = generationInfo;
        }

        protected abstract Dictionary<string, PlaceHolderType> GetPlaceHolderTagToTypeCollection();
        protected abstract void IgnorePlaceholderFound(string placeholderTag, OpenXmlElementDataContext openXmlElementDataContext);
        protected abstract void NonRecursivePlaceholderFound(string placeholderTag, OpenXmlElementDataContext openXmlElementDataContext);
        protected abstract void RecursivePlaceholderFound(string placeholderTag, OpenXmlElementDataContext openXmlElementDataContext);
        protected abstract void ContainerPlaceholderFound(string placeholderTag, OpenXmlElementDataContext openXmlElementDataContext);

        /// <summary>
        /// Fills a copy of the template with the data context and returns the document's bytes.
        /// </summary>
        public byte[] GenerateDocument()
        {
            using (var stream = new MemoryStream())
            {
                stream.Write(generationInfo.TemplateData, 0, generationInfo.TemplateData.Length);
                using (var document = WordprocessingDocument.Open(stream, true))
                {
                    SetContentInPlaceholders(new OpenXmlElementDataContext
                    {
                        Element = document.MainDocumentPart.Document.Body,
                        DataContext = generationInfo.DataContext
                    });
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A content control whose tag is known goes to the handler of its kind, which then owns
        /// its inside; every other element is walked into with the same data context.
        /// </summary>
        protected void SetContentInPlaceholders(OpenXmlElementDataContext openXmlElementDataContext)
        {
            placeHolderTagToType ??= GetPlaceHolderTagToTypeCollection();
            var sdtElement = openXmlElementDataContext.Element as SdtElement;
            if (sdtElement != null)
            {
                GetTagValue(sdtElement, out string tag, out _);
                if (tag != null && placeHolderTagToType.TryGetValue(tag, out PlaceHolderType type))
                {
                    switch (type)
                    {
                        case PlaceHolderType.Container:
                            ContainerPlaceholderFound(tag, openXmlElementDataContext);
                            break;
                        case PlaceHolderType.Recursive:
                            RecursivePlaceholderFound(tag, openXmlElementDataContext);
                            break;
                        case PlaceHolderType.NonRecursive:
                            NonRecursivePlaceholderFound(tag, openXmlElementDataContext);
                            break;
                        case PlaceHolderType.Ignore:
                            IgnorePlaceholderFound(tag, openXmlElementDataContext);
                            break;
                    }
                    return;
                }
            }
            SetContentInChildren(openXmlElementDataContext.Element, openXmlElementDataContext.DataContext);
        }

        /// <summary>
        /// Puts a deep clone of the element before it, so that clones keep list order, and fills
        /// the clone's inside with the data context.
        /// </summary>
        protected void CloneElementAndSetContentInPlaceholders(OpenXmlElementDataContext openXmlElementDataContext)
        {
            var clone = openXmlElementDataContext.Element.CloneNode(true);
            openXmlElementDataContext.Element.InsertBeforeSelf(clone);
            SetContentInChildren(clone, openXmlElementDataContext.DataContext);
        }

        // The children are listed first, since handlers remove controls and insert clones.
        private void SetContentInChildren(OpenXmlElement element, object dataContext)
        {
            foreach (var child in element.Elements().ToList())
            {
                SetContentInPlaceholders(new OpenXmlElementDataContext { Element = child, DataContext = dataContext });
            }
        }

        /// <summary>
        /// A tag is a placeholder name, optionally followed by ':' and a value.
        /// </summary>
        protected void GetTagValue(SdtElement element, out string placeholderName, out string placeholderValue)
        {
            placeholderName = null;
            placeholderValue = null;
            var tag = element?.SdtProperties?.GetFirstChild<Tag>()?.Val?.Value;
            if (tag == null)
                return;
            int separator = tag.IndexOf(':');
            placeholderName = separator < 0 ? tag : tag.Substring(0, separator);
            placeholderValue = separator < 0 ? string.Empty : tag.Substring(separator + 1);
        }

        protected string GetFullTagValue(string placeholderName, string placeholderValue)
        {
            return placeholderName + ":" + placeholderValue;
        }

        protected void SetTagValue(SdtElement element, string fullTagValue)
        {
            element.SdtProperties.GetFirstChild<Tag>().Val = fullTagValue;
        }

        /// <summary>
        /// Writes the value into the control's first run in place of its placeholder text, a
        /// line break for each new line, and drops the other runs.
        /// </summary>
        protected void SetContentOfContentControl(SdtElement element, string value)
        {
            var runs = element.Descendants<Run>().ToList();
            var run = runs.First();
            runs.Skip(1).ToList().ForEach(r => r.Remove());
            run.RemoveAllChildren<Text>();
            string[] lines = value.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                    run.AppendChild(new Break());
                run.AppendChild(new Text(lines[i]) { Space = SpaceProcessingModeValues.Preserve });
            }
            element.SdtProperties.RemoveAllChildren<ShowingPlaceholder>();
        }
    }
}
