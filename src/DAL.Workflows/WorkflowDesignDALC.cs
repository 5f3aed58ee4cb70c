/*
 * Loads and stores workflow designs through stored procedures on the database configured under the
 * name "Workflow", using the Enterprise Library data block. Each read gets a data reader, takes
 * the XML in the Data column and turns it into a WorkflowDesign through WorkflowDesign.Read.
 * Lookups that can return several rows keep only the row with the highest Version. Saves pass a
 * design's fields by position to one procedure, writing the version as text that the reads later
 * parse back with new Version. Every method creates its own Database object, so no state is shared
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using DO.Workflows;

namespace DAL.Workflows
{
    /// <summary>
    /// Holds only static methods, and nothing is cached between calls.
    /// </summary>
    public class WorkflowDesignDALC
    {
        public static WorkflowDesign GetWorkflow(Guid workflowID)
        {
            // Stays null when the procedure returns no row, and that null is what
            // WorkflowDesign.Read then receives.
            string workflowXml = null;
            Database database = DatabaseFactory.CreateDatabase("Workflow");
            IDataReader rdr = database.ExecuteReader("WorkflowGet", workflowID);
            // Only the first row is used, and any further rows are ignored.
            if (rdr.Read())
            {
                workflowXml = (string)rdr["Data"];
            }
            rdr.Close();

            return WorkflowDesign.Read(workflowXml);
        }

        public static WorkflowDesign GetWorkflowByName(string workflowName)
        {
            string xml = null;

            Database database = DatabaseFactory.CreateDatabase("Workflow");
            IDataReader rdr = database.ExecuteReader("WorkflowGetByName", workflowName);
            // Keyed by parsed Version so the highest can be picked once all rows are read. Two
            // rows with the same version string make Add throw ArgumentException.
            Dictionary<Version, string> foundWorkflows = new Dictionary<Version, string>();
            while (rdr.Read())
            {
                string strVersion = (string)rdr["Version"];
                string foundXML = (string)rdr["Data"];
                foundWorkflows.Add(new Version(strVersion), foundXML);
            }
            rdr.Close();

            if (foundWorkflows.Count > 0)
            {
                List<Version> sortedWorkflows = new List<Version>();
                sortedWorkflows.AddRange(foundWorkflows.Keys);
                // Version compares each component as a number, so "1.10" sorts after "1.9", and
                // the last element is the newest.
                sortedWorkflows.Sort();
                // Example: rows with versions 1.0, 1.2 and 1.10 sort to 1.0, 1.2, 1.10, so the XML
                // of the 1.10 row is returned.
                xml = foundWorkflows[sortedWorkflows[sortedWorkflows.Count - 1]];
            }

            return WorkflowDesign.Read(xml);
        }

        public static WorkflowDesign GetWorkflowByComponent(Guid componentID)
        {
            string xml = null;

            Database database = DatabaseFactory.CreateDatabase("Workflow");
            // Uses the same latest-version selection as GetWorkflowByName, applied to the rows
            // found for a component.
            IDataReader rdr = database.ExecuteReader("WorkflowGetByComponent", componentID);
            Dictionary<Version, string> foundWorkflows = new Dictionary<Version, string>();
            while (rdr.Read())
            {
                string strVersion = (string)rdr["Version"];
                string foundXML = (string)rdr["Data"];
                foundWorkflows.Add(new Version(strVersion), foundXML);
            }
            rdr.Close();

            if (foundWorkflows.Count > 0)
            {
                List<Version> sortedWorkflows = new List<Version>();
                sortedWorkflows.AddRange(foundWorkflows.Keys);
                sortedWorkflows.Sort();
                xml = foundWorkflows[sortedWorkflows[sortedWorkflows.Count - 1]];
            }

            return WorkflowDesign.Read(xml);
        }

        public static WorkflowDesign GetWorkflowByRun(Guid runID)
        {
            string xml = null;

            Database database = DatabaseFactory.CreateDatabase("Workflow");
            // Uses the same latest-version selection, applied to the rows found for a run.
            IDataReader rdr = database.ExecuteReader("WorkflowGetByRun", runID);
            Dictionary<Version, string> foundWorkflows = new Dictionary<Version, string>();
            while (rdr.Read())
            {
                string strVersion = (string)rdr["Version"];
                string foundXML = (string)rdr["Data"];
                foundWorkflows.Add(new Version(strVersion), foundXML);
            }
            rdr.Close();

            if (foundWorkflows.Count > 0)
            {
                List<Version> sortedWorkflows = new List<Version>();
                sortedWorkflows.AddRange(foundWorkflows.Keys);
                sortedWorkflows.Sort();
                xml = foundWorkflows[sortedWorkflows[sortedWorkflows.Count - 1]];
            }

            return WorkflowDesign.Read(xml);
        }

        public static List<WorkflowDesign> GetAllWorkflows()
        {
            List<WorkflowDesign> workflows = new List<WorkflowDesign>();
            Database database = DatabaseFactory.CreateDatabase("Workflow");
            IDataReader rdr = database.ExecuteReader("WorkflowGetAll");
            // Holds one entry per workflow name, with the newest design seen so far for that name.
            Dictionary<string, WorkflowDesign> foundWorkflows = new Dictionary<string, WorkflowDesign>();
            while (rdr.Read())
            {
                string name = (string)rdr["WorkflowName"];
                string strVersion = (string)rdr["Version"];
                Version version = new Version(strVersion);
                string xml = (string)rdr["Data"];
                // Add newer versions, and only latest versions
                if (foundWorkflows.ContainsKey(name))
                {
                    // Compares against the Version of the design already parsed, not the earlier
                    // row's Version column, so the result relies on the XML's version matching
                    // that column. A row with an equal or lower version is skipped.
                    if (foundWorkflows[name].Version < version)
                        foundWorkflows[name] = WorkflowDesign.Read(xml);
                }
                else
                    foundWorkflows.Add(name, WorkflowDesign.Read(xml));
            }
            rdr.Close();

            // The list follows the dictionary's value order, not any sorting by name or version.
            workflows.AddRange(foundWorkflows.Values);
            return workflows;
        }

        public static void SaveWorkflow(WorkflowDesign wfDesign)
        {
            Database database = DatabaseFactory.CreateDatabase("Workflow");
            // Enterprise Library assigns these values to the procedure's parameters by position,
            // so this order must match the parameter list of SaveWorkflow.
            object[] parameters = new object[] 
            {
                wfDesign.WorkflowID,
                wfDesign.WorkflowName,
                wfDesign.FileName,
                    wfDesign.Version.ToString(),
                wfDesign.Author,
                wfDesign.CreatedOn,
                wfDesign.ModifiedOn,
                wfDesign.XmlData
            };
            database.ExecuteNonQuery("SaveWorkflow", parameters);
        }

        /// <summary>
        /// Works like the other overload but sends the given XML instead of wfDesign.XmlData, so
        /// the exact text supplied by the caller is what gets stored.
        /// </summary>
        public static void SaveWorkflow(WorkflowDesign wfDesign, string xml)
        {
            Database database = DatabaseFactory.CreateDatabase("Workflow");
            object[] parameters = new object[] 
			{
				wfDesign.WorkflowID,
				wfDesign.WorkflowName,
				wfDesign.FileName,
                    wfDesign.Version.ToString(),
                wfDesign.Author,
                wfDesign.CreatedOn,
                wfDesign.ModifiedOn,
                xml
			};
            database.ExecuteNonQuery("SaveWorkflow", parameters);
        }

        public static void PublishWorkflow(string xml)
        {
            // Parses the XML only to obtain the ID, name, version and other fields that
            // SaveWorkflow sends, while the unchanged text is what gets stored.
            WorkflowDesign wfDesign = WorkflowDesign.Read(xml);
            SaveWorkflow(wfDesign, xml);
        }

        public static List<string> ListWorkflowNames()
        {
            Database database = DatabaseFactory.CreateDatabase("Workflow");
            IDataReader rdr = database.ExecuteReader("ListWorkflowNames");
            List<string> names = new List<string>();
            while (rdr.Read())
            {
                // Reads the first column by position, whatever that column is called.
                names.Add(rdr.GetString(0));
            }
            rdr.Close();
            return names;
        }

        public static void DeleteWorkflowByName(string workflowName)
        {
            Database database = DatabaseFactory.CreateDatabase("Workflow");
            // The name is the only value sent, and the procedure decides which rows are removed.
            database.ExecuteNonQuery("WorkflowDeleteByName", workflowName);
        }

        public static void DeleteWorkflow(Guid workflowID)
        {
            Database database = DatabaseFactory.CreateDatabase("Workflow");
            // Targets a workflow by its ID rather than by its name.
            database.ExecuteNonQuery("WorkflowDelete", workflowID);
        }
    }
}
