/*
 * Holds an instruction's ticket and component ids; Serialize writes XML by runtime type, so
 * subclass properties are included.
 */
using System;
using System.Xml.Linq;

namespace DO.Workflows
{
    public class InstructionBase
    {
        public Guid JobTicketID { get; set; }
        public Guid ComponentID { get; set; }

        public XElement Serialize()
        {
            return XmlSerialization.Serialize(this);
        }
    }
}
