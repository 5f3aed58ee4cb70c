/*
 * Holds a result's job and component ids; Serialize writes XML by runtime type, so subclass
 * properties are included.
 */
using System;
using System.Xml.Linq;

namespace DO.Workflows
{
    public class ResultBase
    {
        public Guid JobID { get; set; }
        public Guid ComponentID { get; set; }

        public XElement Serialize()
        {
            return XmlSerialization.Serialize(this);
        }
    }
}
