/*
 * Persists workflow runs and reads them back through stored procedures on the "Workflow" database.
 * On write, Run.SerializeVariables flattens a run's variable list to one string. On read,
 * Run.InstantiateVariables rebuilds it from the Vars column, so both sides depend on that pair
 * staying compatible. The four nullable timestamps go to the database as they are and come back as
 * null wherever the column holds DBNull. AddRun inserts a new row, and SaveRun rewrites an
 * existing one with the same argument list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DO.Workflows;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DAL.Workflows
{
    public class RunDALC
    {
        public static void AddRun(Run run)
        {
            Database db = DatabaseFactory.CreateDatabase("Workflow");

            // Arguments are bound to RunInsert's parameters by position, so their order must match
            // the procedure. SaveRun below sends RunUpdate the same order.
            db.ExecuteNonQuery("RunInsert",
                run.RunID,
                run.WorkflowID,
                run.SubmitTime,
                run.ReceiveTime,
                run.StartTime,
                run.FinishTime,
                Run.SerializeVariables(run.Variables));
        }

        public static void SaveRun(Run run)
        {
            Database db = DatabaseFactory.CreateDatabase("Workflow");

            db.ExecuteNonQuery("RunUpdate",
                run.RunID,
                run.WorkflowID,
                run.SubmitTime,
                run.ReceiveTime,
                run.StartTime,
                run.FinishTime,
                Run.SerializeVariables(run.Variables));
        }

        public static List<Run> GetWorkflowRuns(Guid workflowId)
        {
            List<Run> runs = new List<Run>();
            Database db = DatabaseFactory.CreateDatabase("Workflow");

            IDataReader dr = db.ExecuteReader("RunGetByWorkflow", workflowId);
            while (dr.Read())
            {
                Guid runId = new Guid(dr["RunID"].ToString());
                Guid wfId = new Guid(dr["WorkflowID"].ToString());
                // Each timestamp is tested for DBNull first because DBNull.ToString() yields an
                // empty string, which DateTime.Parse rejects. A set value is turned into text and
                // parsed back, so it passes through the current culture's date format.
                DateTime? submitTime = dr["SubmitTime"] != DBNull.Value ? DateTime.Parse(dr["SubmitTime"].ToString()) : (DateTime?)null;
                DateTime? receiveTime = dr["ReceiveTime"] != DBNull.Value ? DateTime.Parse(dr["ReceiveTime"].ToString()) : (DateTime?)null;
                DateTime? startTime = dr["StartTime"] != DBNull.Value ? DateTime.Parse(dr["StartTime"].ToString()) : (DateTime?)null;
                DateTime? finishTime = dr["FinishTime"] != DBNull.Value ? DateTime.Parse(dr["FinishTime"].ToString()) : (DateTime?)null;
                string serializedVars = dr["Vars"].ToString();
                // Rebuilds the variable list from the text that SerializeVariables wrote in AddRun
                // or SaveRun.
                List<GlobalVariable> vars = Run.InstantiateVariables(serializedVars);

                Run run = new Run
                {
                    RunID = runId,
                    WorkflowID = wfId,
                    SubmitTime = submitTime,
                    ReceiveTime = receiveTime,
                    StartTime = startTime,
                    FinishTime = finishTime,
                    Variables = vars
                };
                runs.Add(run);
            }
            dr.Close();

            return runs;
        }

        public static Run GetRunByJob(Guid jobID)
        {
            // Stays null when RunGetByJob returns no row, so callers get null for an unknown job.
            // If several rows come back, only the first is read.
            Run run = null;
            Database db = DatabaseFactory.CreateDatabase("Workflow");

            IDataReader dr = db.ExecuteReader("RunGetByJob", jobID);
            if (dr.Read())
            {
                Guid runId = new Guid(dr["RunID"].ToString());
                Guid wfId = new Guid(dr["WorkflowID"].ToString());
                DateTime? submitTime = dr["SubmitTime"] != DBNull.Value ? DateTime.Parse(dr["SubmitTime"].ToString()) : (DateTime?)null;
                DateTime? receiveTime = dr["ReceiveTime"] != DBNull.Value ? DateTime.Parse(dr["ReceiveTime"].ToString()) : (DateTime?)null;
                DateTime? startTime = dr["StartTime"] != DBNull.Value ? DateTime.Parse(dr["StartTime"].ToString()) : (DateTime?)null;
                DateTime? finishTime = dr["FinishTime"] != DBNull.Value ? DateTime.Parse(dr["FinishTime"].ToString()) : (DateTime?)null;
                string serializedVars = dr["Vars"].ToString();
                List<GlobalVariable> vars = Run.InstantiateVariables(serializedVars);

                run = new Run
                {
                    RunID = runId,
                    WorkflowID = wfId,
                    SubmitTime = submitTime,
                    ReceiveTime = receiveTime,
                    StartTime = startTime,
                    FinishTime = finishTime,
                    Variables = vars
                };
            }
            dr.Close();

            return run;

        }
    }
}
