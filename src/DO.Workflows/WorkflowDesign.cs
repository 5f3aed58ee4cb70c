/*
 * Describes one published version of a workflow; Read fills the fields from the design XML's root
 * attributes and keeps the whole text in XmlData.
 */
using System;
using System.Xml.Linq;

namespace DO.Workflows
{
    public class WorkflowDesign
    {
        public Guid WorkflowID { get; set; }
        public string WorkflowName { get; set; }
        public string FileName { get; set; }
        public Version Version { get; set; }
        public string Author { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string XmlData { get; set; }

        public static WorkflowDesign Read(string xml)
        {
            if (xml == null)
            {
                return null;
            }
            // A missing string attribute gives null, but a missing WorkflowID, CreatedOn or
            // ModifiedOn throws in the XAttribute cast and a missing Version throws in the Version
            // constructor; "1.10" parses to major 1 and minor 10, which compares above 1.9.
            XElement root = XElement.Parse(xml);
            return new WorkflowDesign
            {
                WorkflowID = (Guid)root.Attribute("WorkflowID"),
                WorkflowName = (string)root.Attribute("WorkflowName"),
                FileName = (string)root.Attribute("FileName"),
                Version = new Version((string)root.Attribute("Version")),
                Author = (string)root.Attribute("Author"),
                CreatedOn = (DateTime)root.Attribute("CreatedOn"),
                ModifiedOn = (DateTime)root.Attribute("ModifiedOn"),
                XmlData = xml
            };
        }
    }
}
