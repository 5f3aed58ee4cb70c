/*
 * Describes one run of a workflow and keeps its variables storable as one string:
 * SerializeVariables writes the XML that XmlSerializer produces for List<GlobalVariable>, and
 * InstantiateVariables reads that text back into a list in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace DO.Workflows
{
    public class Run
    {
        public Guid RunID { get; set; }
        public Guid WorkflowID { get; set; }
        public DateTime? SubmitTime { get; set; }
        public DateTime? ReceiveTime { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? FinishTime { get; set; }
        public List<GlobalVariable> Variables { get; set; }

        public static string SerializeVariables(List<GlobalVariable> variables)
        {
            // A null list becomes empty text, which InstantiateVariables turns into a new empty
            // list rather than null; an empty list instead still yields a full XML document.
            if (variables == null)
            {
                return string.Empty;
            }
            XmlSerializer serializer = new XmlSerializer(typeof(List<GlobalVariable>));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, variables);
                return writer.ToString();
            }
        }

        public static List<GlobalVariable> InstantiateVariables(string serializedVariables)
        {
            if (string.IsNullOrEmpty(serializedVariables))
            {
                return new List<GlobalVariable>();
            }
            XmlSerializer serializer = new XmlSerializer(typeof(List<GlobalVariable>));
            using (StringReader reader = new StringReader(serializedVariables))
            {
                return (List<GlobalVariable>)serializer.Deserialize(reader);
            }
        }
    }
}
