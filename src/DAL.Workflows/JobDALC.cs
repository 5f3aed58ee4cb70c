/*
 * Reads and writes workflow jobs, their instructions and their outputs through stored procedures
 * on the database configured under the name "Workflow". Every method creates its own Database
 * object, so calls share no state and need no set order. The readers rebuild Job objects column by
 * column. They turn the stored dependency text back into a de-duplicated list of Guids, the
 * integer priority back into a ThreadPriority, and null time columns into empty nullable
 * DateTimes. AreUpstreamJobsDone builds on GetFinishedJobs to decide whether every job a given job
 * depends on has finished in the same run. Instructions and outputs are kept as serialized text
 * keyed by job and component.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;

namespace DAL.Workflows
{
    using DO = global::DO.Workflows;

    /// <summary>
    /// Holds only static methods and no fields, so callers need no instance and no setup before
    /// using it.
    /// </summary>
    public class JobDALC
    {
        #region Job

        /// <summary>
        /// Inserts a new job row via JobInsert. The dependency list is flattened to one string by
        /// Common.StringUtil.ToString, and the priority is stored as its integer value; the readers
        /// below undo both encodings.
        /// </summary>
        public static void AddJob(DO.Job job)
        {
            Database db = DatabaseFactory.CreateDatabase("Workflow");
            // The values are passed positionally, so their order must match the stored procedure's
            // parameter list; reordering them here silently writes fields into the wrong columns.
            db.ExecuteNonQuery("JobInsert",
                job.JobID,
                job.RunID,
                job.ComponentID,
                Common.StringUtil.ToString(job.Dependencies),
                job.IsFirstJob,
                job.IsLastJob,
                job.HasError,
                job.Cancelled,
                (int)job.Priority,
                job.SubmissionTime,
                job.ReceiveTime,
                job.StartTime,
                job.FinishTime);
        }

        /// <summary>
        /// Loads one job by ID, or returns null when JobGet yields no row. If several rows come
        /// back, each overwrites retVal, so the last one is kept. The JobID is taken from the
        /// argument rather than read from the row.
        /// </summary>
        public static DO.Job GetJob(Guid jobID)
        {
            DO.Job retVal = null;
            Database db = DatabaseFactory.CreateDatabase("Workflow");
            IDataReader dr = db.ExecuteReader("JobGet",
                jobID);
            while (dr.Read())
            {
                // Guid columns are read through their text form, so a value that is not a valid
                // Guid string makes the constructor throw FormatException.
                Guid runID = new Guid(dr["RunID"].ToString());
                Guid componentID = new Guid(dr["ComponentID"].ToString());
                // A null Dependency column becomes an empty string before splitting, so a job with
                // no dependencies still gets a list rather than null.
                string[] strDependency = Common.StringUtil.Split(dr["Dependency"] == DBNull.Value ? string.Empty : dr["Dependency"].ToString());
                List<Guid> dependencies = new List<Guid>();
                if (strDependency != null && strDependency.Length > 0)
                {
                    foreach (string item in strDependency)
                    {
                        Guid dependency = new Guid(item);
                        // Repeated Guids in the stored text are dropped, which keeps
                        // AreUpstreamJobsDone's count comparison meaningful; text holding A twice
                        // and B once gives the list {A, B}.
                        if (!dependencies.Contains(dependency)) dependencies.Add(dependency);
                    }
                }
                // Flags are parsed from the column's text, which must read "True" or "False" (in
                // any case); anything else makes Boolean.Parse throw.
                bool hasError = Boolean.Parse(dr["HasError"].ToString());
                bool isFirstJob = Boolean.Parse(dr["IsFirstJob"].ToString());
                bool isLastJob = Boolean.Parse(dr["IsLastJob"].ToString());
                bool cancelled = Boolean.Parse(dr["Cancelled"].ToString());
                // Reverses the (int) cast used when saving; for example, a stored 2 becomes
                // ThreadPriority.Normal and a stored 4 becomes ThreadPriority.Highest.
                System.Threading.ThreadPriority priority = (System.Threading.ThreadPriority)Int32.Parse(dr["Priority"].ToString());
                // Each time column maps DBNull to an empty DateTime? and otherwise parses its text
                // with the current culture. The job's SubmissionTime is read from the SubmitTime
                // column.
                DateTime? receiveTime = dr["ReceiveTime"] != DBNull.Value ? DateTime.Parse(dr["ReceiveTime"].ToString()) : new DateTime?();
                DateTime? submissionTime = dr["SubmitTime"] != DBNull.Value ? DateTime.Parse(dr["SubmitTime"].ToString()) : new DateTime?();
                DateTime? startTime = dr["StartTime"] != DBNull.Value ? DateTime.Parse(dr["StartTime"].ToString()) : new DateTime?();
                DateTime? finishTime = dr["FinishTime"] != DBNull.Value ? DateTime.Parse(dr["FinishTime"].ToString()) : new DateTime?();
                retVal = new DO.Job()
                {
                    JobID = jobID,
                    RunID = runID,
                    ComponentID = componentID,
                    Dependencies = dependencies,
                    HasError = hasError,
                    Cancelled = cancelled,
                    IsFirstJob = isFirstJob,
                    IsLastJob = isLastJob,
                    Priority = priority,
                    ReceiveTime = receiveTime,
                    SubmissionTime = submissionTime,
                    StartTime = startTime,
                    FinishTime = finishTime
                };
            }
            // Closing the reader also releases the connection that ExecuteReader opened for it.
            dr.Close();
            return retVal;
        }

        /// <summary>
        /// Finds the job for one component within one run via JobGeByComponent. It returns null if
        /// no row matches and keeps the last row if several do. RunID and ComponentID come from the
        /// arguments; only JobID is read from the row.
        /// </summary>
        public static DO.Job GetJobByComponent(Guid componentID, Guid runID)
        {
            DO.Job retVal = null;
            Database db = DatabaseFactory.CreateDatabase("Workflow");
            IDataReader dr = db.ExecuteReader("JobGeByComponent",
                componentID, runID);
            while (dr.Read())
            {
                Guid jobID = new Guid(dr["JobID"].ToString());
                string[] strDependency = Common.StringUtil.Split(dr["Dependency"] == DBNull.Value ? string.Empty : dr["Dependency"].ToString());
                List<Guid> dependencies = new List<Guid>();
                if (strDependency != null && strDependency.Length > 0)
                {
                    foreach (string item in strDependency)
                    {
                        Guid dependency = new Guid(item);
                        if (!dependencies.Contains(dependency)) dependencies.Add(dependency);
                    }
                }
                bool hasError = Boolean.Parse(dr["HasError"].ToString());
                bool isFirstJob = Boolean.Parse(dr["IsFirstJob"].ToString());
                bool isLastJob = Boolean.Parse(dr["IsLastJob"].ToString());
                bool cancelled = Boolean.Parse(dr["Cancelled"].ToString());
                System.Threading.ThreadPriority priority = (System.Threading.ThreadPriority)Int32.Parse(dr["Priority"].ToString());
                DateTime? receiveTime = dr["ReceiveTime"] != DBNull.Value ? DateTime.Parse(dr["ReceiveTime"].ToString()) : new DateTime?();
                DateTime? submissionTime = dr["SubmitTime"] != DBNull.Value ? DateTime.Parse(dr["SubmitTime"].ToString()) : new DateTime?();
                DateTime? startTime = dr["StartTime"] != DBNull.Value ? DateTime.Parse(dr["StartTime"].ToString()) : new DateTime?();
                DateTime? finishTime = dr["FinishTime"] != DBNull.Value ? DateTime.Parse(dr["FinishTime"].ToString()) : new DateTime?();
                retVal = new DO.Job()
                {
                    JobID = jobID,
                    RunID = runID,
                    ComponentID = componentID,
                    Dependencies = dependencies,
                    HasError = hasError,
                    Cancelled = cancelled,
                    IsFirstJob = isFirstJob,
                    IsLastJob = isLastJob,
                    Priority = priority,
                    ReceiveTime = receiveTime,
                    SubmissionTime = submissionTime,
                    StartTime = startTime,
                    FinishTime = finishTime
                };
            }
            dr.Close();
            return retVal;
        }

        /// <summary>
        /// Updates an existing job via JobUpdate with the same positional values and encodings as
        /// AddJob, so GetJob and the other readers decode the dependencies and priority the same
        /// way.
        /// </summary>
        public static void SaveJob(DO.Job job)
        {
            Database db = DatabaseFactory.CreateDatabase("Workflow");
            db.ExecuteNonQuery("JobUpdate",
                job.JobID,
                job.RunID,
                job.ComponentID,
                Common.StringUtil.ToString(job.Dependencies),
                job.IsFirstJob,
                job.IsLastJob,
                job.HasError,
                job.Cancelled,
                (int)job.Priority,
                job.SubmissionTime,
                job.ReceiveTime,
                job.StartTime,
                job.FinishTime);
        }

        /// <summary>
        /// Returns every job that JobsGetAllQueued selects, across all runs, with all three IDs
        /// read from each row. The result is an empty list, not null, when nothing matches; which
        /// rows count as queued is decided by the procedure.
        /// </summary>
        public static List<DO.Job> GetAllQueuedJobs()
        {
            List<DO.Job> retVal = new List<DO.Job>();
            Database db = DatabaseFactory.CreateDatabase("Workflow");
            IDataReader dr = db.ExecuteReader("JobsGetAllQueued");
            while (dr.Read())
            {
                Guid jobID = new Guid(dr["JobID"].ToString());
                Guid runID = new Guid(dr["RunID"].ToString());
                Guid componentID = new Guid(dr["ComponentID"].ToString());
                string[] strDependency = Common.StringUtil.Split(dr["Dependency"] == DBNull.Value ? string.Empty : dr["Dependency"].ToString());
                List<Guid> dependencies = new List<Guid>();
                if (strDependency != null && strDependency.Length > 0)
                {
                    foreach (string item in strDependency)
                    {
                        Guid dependency = new Guid(item);
                        if (!dependencies.Contains(dependency)) dependencies.Add(dependency);
                    }
                }
                bool hasError = Boolean.Parse(dr["HasError"].ToString());
                bool isFirstJob = Boolean.Parse(dr["IsFirstJob"].ToString());
                bool isLastJob = Boolean.Parse(dr["IsLastJob"].ToString());
                bool cancelled = Boolean.Parse(dr["Cancelled"].ToString());
                System.Threading.ThreadPriority priority = (System.Threading.ThreadPriority)Int32.Parse(dr["Priority"].ToString());
                DateTime? receiveTime = dr["ReceiveTime"] != DBNull.Value ? DateTime.Parse(dr["ReceiveTime"].ToString()) : new DateTime?();
                DateTime? submissionTime = dr["SubmitTime"] != DBNull.Value ? DateTime.Parse(dr["SubmitTime"].ToString()) : new DateTime?();
                DateTime? startTime = dr["StartTime"] != DBNull.Value ? DateTime.Parse(dr["StartTime"].ToString()) : new DateTime?();
                DateTime? finishTime = dr["FinishTime"] != DBNull.Value ? DateTime.Parse(dr["FinishTime"].ToString()) : new DateTime?();
                // Each row gets its own freshly built dependency list, so jobs in the result never
                // share a list instance.
                retVal.Add(new DO.Job()
                {
                    JobID = jobID,
                    RunID = runID,
                    ComponentID = componentID,
                    Dependencies = dependencies,
                    HasError = hasError,
                    Cancelled = cancelled,
                    IsFirstJob = isFirstJob,
                    IsLastJob = isLastJob,
                    Priority = priority,
                    ReceiveTime = receiveTime,
                    SubmissionTime = submissionTime,
                    StartTime = startTime,
                    FinishTime = finishTime
                });
            }
            dr.Close();
            return retVal;
        }

        /// <summary>
        /// Lists the jobs of one run. RunID is filled from the argument, so the row's RunID column
        /// is not read. The result is an empty list when the run has no jobs.
        /// </summary>
        public static List<DO.Job> GetJobsByRun(Guid runID)
        {
            List<DO.Job> retVal = new List<DO.Job>();
            Database db = DatabaseFactory.CreateDatabase("Workflow");
            IDataReader dr = db.ExecuteReader("JobGetByRun", runID);
            while (dr.Read())
            {
                Guid jobID = new Guid(dr["JobID"].ToString());
                Guid componentID = new Guid(dr["ComponentID"].ToString());
                string[] strDependency = Common.StringUtil.Split(dr["Dependency"] == DBNull.Value ? string.Empty : dr["Dependency"].ToString());
                List<Guid> dependencies = new List<Guid>();
                if (strDependency != null && strDependency.Length > 0)
                {
                    foreach (string item in strDependency)
                    {
                        Guid dependency = new Guid(item);
                        if (!dependencies.Contains(dependency)) dependencies.Add(dependency);
                    }
                }
                bool hasError = Boolean.Parse(dr["HasError"].ToString());
                bool isFirstJob = Boolean.Parse(dr["IsFirstJob"].ToString());
                bool isLastJob = Boolean.Parse(dr["IsLastJob"].ToString());
                bool cancelled = Boolean.Parse(dr["Cancelled"].ToString());
                System.Threading.ThreadPriority priority = (System.Threading.ThreadPriority)Int32.Parse(dr["Priority"].ToString());
                DateTime? receiveTime = dr["ReceiveTime"] != DBNull.Value ? DateTime.Parse(dr["ReceiveTime"].ToString()) : new DateTime?();
                DateTime? submissionTime = dr["SubmitTime"] != DBNull.Value ? DateTime.Parse(dr["SubmitTime"].ToString()) : new DateTime?();
                DateTime? startTime = dr["StartTime"] != DBNull.Value ? DateTime.Parse(dr["StartTime"].ToString()) : new DateTime?();
                DateTime? finishTime = dr["FinishTime"] != DBNull.Value ? DateTime.Parse(dr["FinishTime"].ToString()) : new DateTime?();
                retVal.Add(new DO.Job()
                {
                    JobID = jobID,
                    RunID = runID,
                    ComponentID = componentID,
                    Dependencies = dependencies,
                    HasError = hasError,
                    Cancelled = cancelled,
                    IsFirstJob = isFirstJob,
                    IsLastJob = isLastJob,
                    Priority = priority,
                    ReceiveTime = receiveTime,
                    SubmissionTime = submissionTime,
                    StartTime = startTime,
                    FinishTime = finishTime
                });
            }
            dr.Close();
            return retVal;
        }

        /// <summary>
        /// Records that a job was picked up by passing the receive time, machine name and identity
        /// name to JobCheckout, in that order.
        /// </summary>
        public static void ReceiveJob(Guid jobID, DateTime? receiveTime, string machineName, string identityName)
        {
            Database db = DatabaseFactory.CreateDatabase("Workflow");
            db.ExecuteNonQuery("JobCheckout", jobID, receiveTime, machineName, identityName);
        }

        /// <summary>
        /// Has the same shape as ReceiveJob, but sends the submit time, machine name and identity
        /// name to JobSubmit.
        /// </summary>
        public static void SubmitJob(Guid jobID, DateTime? submitTime, string machineName, string identityName)
        {
            Database db = DatabaseFactory.CreateDatabase("Workflow");
            db.ExecuteNonQuery("JobSubmit", jobID, submitTime, machineName, identityName);
        }

        /// <summary>
        /// Marks a job as cancelled through JobCancel, identified only by its ID.
        /// </summary>
        public static void DisableJob(Guid jobID)
        {
            Database db = DatabaseFactory.CreateDatabase("Workflow");
            db.ExecuteNonQuery("JobCancel", jobID);
        }

        /// <summary>
        /// Decides whether a job may run. It returns true at once when the job has no dependencies.
        /// Otherwise it counts how many finished jobs of the same run appear in the dependency list
        /// and requires that count to equal the list's size. With dependencies {A, B} and finished
        /// {A, C}, one of two is found, so the result is false; with finished {A, B, C}, both are
        /// found, so it is true.
        /// </summary>
        public static bool AreUpstreamJobsDone(DO.Job job)
        {
            if (job.Dependencies == null || job.Dependencies.Count == 0) return true;
            // This costs one database query per call, and the returned IDs are distinct, so each
            // finished job adds at most one to the count.
            List<Guid> finishedJobs = GetFinishedJobs(job.RunID);
            int count = 0;
            if (finishedJobs != null && finishedJobs.Count > 0)
            {
                foreach (Guid item in finishedJobs)
                {
                    if (job.Dependencies.Contains(item)) count++;
                }
            }
            if (count == job.Dependencies.Count) return true;
            return false;
        }

        /// <summary>
        /// Returns the distinct IDs of the jobs that JobsGetFinished reports for the run; an ID
        /// repeated across rows is added once. The procedure decides what counts as finished, and
        /// the result is an empty list when nothing has finished.
        /// </summary>
        public static List<Guid> GetFinishedJobs(Guid runID)
        {
            Database db = DatabaseFactory.CreateDatabase("Workflow");
            IDataReader dr = db.ExecuteReader("JobsGetFinished", runID);
            List<Guid> retVal = new List<Guid>();
            while (dr.Read())
            {
                Guid item = new Guid(dr["JobID"].ToString());
                // List.Contains scans the whole list, so de-duplication grows quadratically with
                // the number of rows returned.
                if (!retVal.Contains(item))
                {
                    retVal.Add(item);
                }
            }
            dr.Close();
            return retVal;
        }

        #endregion Job

        #region Instruction

        /// <summary>
        /// Stores an instruction keyed by its JobTicketID and ComponentID, as the string form of
        /// whatever Serialize returns.
        /// </summary>
        public static void SaveJobInstruction(DO.InstructionBase instruction)
        {
            Database db = DatabaseFactory.CreateDatabase("Workflow");
            db.ExecuteNonQuery("InstructionInsert",
                instruction.JobTicketID,
                instruction.ComponentID,
                instruction.Serialize().ToString());
        }

        /// <summary>
        /// Returns the Data text of the first row that InstructionGet yields for the job, or null
        /// when there is none; any extra rows are ignored. Callers receive raw serialized text and
        /// must deserialize it themselves.
        /// </summary>
        public static string GetJobInstructionByJob(Guid jobID)
        {
            string retVal = null;
            Database db = DatabaseFactory.CreateDatabase("Workflow");
            IDataReader dr = db.ExecuteReader("InstructionGet", jobID);
            if (dr.Read())
            {
                retVal = dr["Data"].ToString();
            }
            dr.Close();
            return retVal;
        }

        #endregion Instruction

        #region Output

        /// <summary>
        /// Stores a result keyed by its JobID and ComponentID, as the string form of Serialize's
        /// return value.
        /// </summary>
        public static void SaveJobOutput(DO.ResultBase output)
        {
            Database db = DatabaseFactory.CreateDatabase("Workflow");
            db.ExecuteNonQuery("OutputInsert",
                output.JobID,
                output.ComponentID,
                output.Serialize().ToString());
        }

        /// <summary>
        /// Follows the same pattern as GetJobInstructionByJob but reads from OutputGet. It returns
        /// the first row's Data text, or null when the job has no stored output.
        /// </summary>
        public static string GetJobOutputByJob(Guid jobID)
        {
            string retVal = null;
            Database db = DatabaseFactory.CreateDatabase("Workflow");
            IDataReader dr = db.ExecuteReader("OutputGet", jobID);
            if (dr.Read())
            {
                retVal = dr["Data"].ToString();
            }
            dr.Close();
            return retVal;
        }

        #endregion Output
    }
}
