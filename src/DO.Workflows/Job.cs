/*
 * Holds the stored state of one job in a run: the component it executes, the Guids of jobs it
 * depends on, status flags and priority, and nullable timestamps that remain null until each stage
 * happens.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace DO.Workflows
{
    public class Job
    {
        public Guid JobID { get; set; }
        public Guid RunID { get; set; }
        public Guid ComponentID { get; set; }
        public List<Guid> Dependencies { get; set; }
        public bool IsFirstJob { get; set; }
        public bool IsLastJob { get; set; }
        public bool HasError { get; set; }
        public bool Cancelled { get; set; }
        public ThreadPriority Priority { get; set; }
        public DateTime? SubmissionTime { get; set; }
        public DateTime? ReceiveTime { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? FinishTime { get; set; }
    }
}
