using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace DO.Workflows
{
    internal static class XmlSerialization
    {
        // The object's XML, as XmlSerializer of its own type writes it.
        public static XElement Serialize(object instance)
        {
            XDocument document = new XDocument();
            using (XmlWriter writer = document.CreateWriter())
            {
                new XmlSerializer(instance.GetType()).Serialize(writer, instance);
            }
            // Root is read only after the writer is disposed, because the document gets its
            // content as the writer closes.
            return document.Root;
        }
    }
}
