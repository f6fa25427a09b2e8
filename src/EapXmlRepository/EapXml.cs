using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace EapXmlRepository
{
    /// <summary>
    /// EapXml
    /// </summary>
    /// <remarks>
    /// Loads the XML documents of the repository.
    /// </remarks>
    public static class EapXml
    {
        /// <summary>
        /// Loads an XML text into a document, without validating it against a schema
        /// </summary>
        public static XDocument LoadXDocumentNoValidate(string xml)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.None;
            settings.DtdProcessing = DtdProcessing.Prohibit;
            using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
            {
                return XDocument.Load(reader);
            }
        }
    }
}
