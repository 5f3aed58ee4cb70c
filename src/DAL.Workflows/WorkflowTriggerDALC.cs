/*
 * Saves, updates, queries and deletes workflow triggers, each keyed by a component ID, in the
 * "Workflow" database. Writes take the trigger's Instruction, which must be a
 * WorkflowTriggerInstructionBase, and send its schedule fields. Reads rebuild a
 * WorkflowTriggerInstructionBase directly from the row. The span travels as text, with
 * Span.ToString() on write and TimeSpan.Parse on read: a span of 1 day 2 hours is stored as
 * "1.02:00:00" and parsed back to the same value. The existence check reads an output parameter
 * through a raw SqlConnection, while the other methods go through Enterprise Library.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DO.Workflows;
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DAL.Workflows
{
    public class WorkflowTriggerDALC
    {
        public static void InsertWorkflowTrigger(Guid workflowID, WorkflowTrigger trigger)
        {
            Database db = DatabaseFactory.CreateDatabase("Workflow");

            // The cast throws InvalidCastException if Instruction holds another type, before any
            // database call is made.
            WorkflowTriggerInstructionBase instruction = (WorkflowTriggerInstructionBase)trigger.Instruction;

            // Arguments are bound by position, so their order must follow WorkflowTriggerInsert's
            // parameters. TriggerType is sent as its integer value, and the readers turn it back
            // with Enum.Parse, which maps numeric text such as "1" to the member with value 1.
            db.ExecuteNonQuery("WorkflowTriggerInsert", 
                trigger.ComponentID, 
                workflowID, 
                (int)trigger.TriggerType,
                instruction.IsActive,
                instruction.ActivatedOn,
                instruction.Span.ToString(),
                instruction.LastRunTime,
                instruction.NextRunTime);
        }

        public static void ResetWorkflowTrigger(WorkflowTrigger trigger)
        {
            Database db = DatabaseFactory.CreateDatabase("Workflow");

            WorkflowTriggerInstructionBase instruction = (WorkflowTriggerInstructionBase)trigger.Instruction;

            // Only the schedule fields are rewritten, keyed by ComponentID. The workflow and
            // trigger type keep the values they were inserted with.
            db.ExecuteNonQuery("WorkflowTriggerUpdate",
                trigger.ComponentID,
                instruction.IsActive,
                instruction.ActivatedOn,
                instruction.Span.ToString(),
                instruction.LastRunTime,
                instruction.NextRunTime);
        }

        public static bool TriggerExistInWorkflow(Guid componentID, Guid workflowID)
        {
            string connectionString = ConfigurationManager.ConnectionStrings["Workflow"].ConnectionString;

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();

                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "WorkflowTriggerExists";

                // Both IDs are sent as strings rather than Guid values.
                cmd.Parameters.AddWithValue("ComponentID", componentID.ToString());
                cmd.Parameters.AddWithValue("WorkflowID", workflowID.ToString());
                SqlParameter exists = new SqlParameter { ParameterName = "Exists", Direction = ParameterDirection.Output, DbType = DbType.Boolean };
                cmd.Parameters.Add(exists);

                cmd.ExecuteNonQuery();

                // The output value is only filled in once ExecuteNonQuery returns. It is converted
                // through its text form, "True" or "False", into a bool.
                return bool.Parse(exists.Value.ToString());
            }
        }
        
        public static WorkflowTriggerInstructionBase GetWorkflowTrigger(Guid componentID)
        {
            Database db = DatabaseFactory.CreateDatabase("Workflow");
            // A miss returns this default instance, with Guid.Empty as ComponentID, rather than
            // null.
            WorkflowTriggerInstructionBase trigger = new WorkflowTriggerInstructionBase();

            IDataReader dr = db.ExecuteReader("WorkflowTriggerGet", componentID);
            if (dr.Read())
            {
                trigger.ComponentID = new Guid(dr["ComponentID"].ToString());
                trigger.IsActive = bool.Parse(dr["IsActive"].ToString());
                trigger.TriggerType = (TriggerType)Enum.Parse(typeof(TriggerType), dr["TriggerType"].ToString());
                // ActivatedOn, IsActive and Span are parsed without a DBNull check, so those
                // columns must be non-null. LastRunTime and NextRunTime keep the instance's
                // defaults when NULL.
                trigger.ActivatedOn = DateTime.Parse(dr["ActivatedOn"].ToString());

                if (dr["LastRunTime"] != DBNull.Value)
                    trigger.LastRunTime = DateTime.Parse(dr["LastRunTime"].ToString());
                if (dr["NextRunTime"] != DBNull.Value)
                    trigger.NextRunTime = DateTime.Parse(dr["NextRunTime"].ToString());

                trigger.Span = TimeSpan.Parse(dr["Span"].ToString());
            }
            dr.Close();

            return trigger;
        }

        public static WorkflowTriggerInstructionBase GetWorkflowTriggerByWorkflow(Guid workflowID)
        {
            Database db = DatabaseFactory.CreateDatabase("Workflow");
            WorkflowTriggerInstructionBase trigger = new WorkflowTriggerInstructionBase();

            IDataReader dr = db.ExecuteReader("WorkflowTriggerGetByWorkflow", workflowID);
            // Reads only the first trigger row of the workflow; any further rows are ignored.
            if (dr.Read())
            {
                trigger.ComponentID = new Guid(dr["ComponentID"].ToString());
                trigger.IsActive = bool.Parse(dr["IsActive"].ToString());
                trigger.TriggerType = (TriggerType)Enum.Parse(typeof(TriggerType), dr["TriggerType"].ToString());
                trigger.ActivatedOn = DateTime.Parse(dr["ActivatedOn"].ToString());

                if (dr["LastRunTime"] != DBNull.Value)
                    trigger.LastRunTime = DateTime.Parse(dr["LastRunTime"].ToString());
                if (dr["NextRunTime"] != DBNull.Value)
                    trigger.NextRunTime = DateTime.Parse(dr["NextRunTime"].ToString());

                trigger.Span = TimeSpan.Parse(dr["Span"].ToString());
            }
            dr.Close();

            return trigger;
        }

        public static void DeleteWorkflowTrigger(Guid componentID)
        {
            Database db = DatabaseFactory.CreateDatabase("Workflow");

            db.ExecuteNonQuery("DeleteWorkflowTrigger", componentID);
        }
    }
}
