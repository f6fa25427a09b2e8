using System;
using System.Xml.Linq;

namespace Common
{
    /// <summary>
    /// CommonObjectParser
    /// </summary>
    /// <remarks>
    /// Writes the common objects to the XML strings the data objects store, and reads them back.
    /// </remarks>
    public static class CommonObjectParser
    {
        /// <summary>
        /// Writes a label value as an XML string
        /// </summary>
        public static string CreateLabelValueXmlString(LabelValue labelValue)
        {
            ItemId itemId = labelValue.ItemId ?? new ItemId();
            XElement element = new XElement("LabelValue",
                new XAttribute("ValueContents", labelValue.ValueContents),
                new XAttribute("ValueType", labelValue.ValueType),
                new XElement("ItemId",
                    new XAttribute("Name", itemId.Name ?? String.Empty),
                    new XAttribute("Usage", itemId.Usage ?? String.Empty),
                    new XAttribute("Index", itemId.Index)),
                new XElement("Value", labelValue.Value ?? String.Empty));
            return element.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Reads a label value from the XML string CreateLabelValueXmlString wrote
        /// </summary>
        public static LabelValue ParseLabelValue(string xml)
        {
            XElement element = XElement.Parse(xml);
            LabelValue labelValue = new LabelValue(
                (ValueContentsType)Enum.Parse(typeof(ValueContentsType), (string)element.Attribute("ValueContents")),
                (ValueTypeType)Enum.Parse(typeof(ValueTypeType), (string)element.Attribute("ValueType")));
            XElement itemId = element.Element("ItemId");
            if (itemId != null)
            {
                labelValue.ItemId = new ItemId((string)itemId.Attribute("Name"));
                labelValue.ItemId.Usage = (string)itemId.Attribute("Usage");
                labelValue.ItemId.Index = (int)itemId.Attribute("Index");
            }
            labelValue.Value = (string)element.Element("Value") ?? String.Empty;
            return labelValue;
        }
    }
}
