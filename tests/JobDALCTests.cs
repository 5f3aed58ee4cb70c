/*
 * Exercises job storage through its whole cycle: saving and reading a job by id, by component and
 * by run; queueing through submit, receive and disable; the check that all upstream jobs have
 * finished; and instruction and output XML keyed by job. Each test uses fresh Guids, so its
 * results are not mixed with other rows.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Linq;
using DO.Workflows;
using Xunit;

namespace DAL.Workflows.Tests
{
    public class JobDALCTests
    {
        /// <summary>
        /// Stores a job with fresh job and component ids under the given run; the dependency Guids
        /// go into a new list that later asserts compare against.
        /// </summary>
        private static Job AddJob(Guid runID, params Guid[] dependencies)
        {
            Job job = new Job { JobID = Guid.NewGuid(), RunID = runID, ComponentID = Guid.NewGuid(), Dependencies = new List<Guid>(dependencies) };
            JobDALC.AddJob(job);
            return job;
        }

        [Fact]
        public void JobIsStoredSavedAndReadBackWithItsRun()
        {
            Run run = new Run { RunID = Guid.NewGuid(), WorkflowID = Guid.NewGuid() };
            RunDALC.AddRun(run);
            Job job = AddJob(run.RunID, Guid.NewGuid(), Guid.NewGuid());
            job.IsFirstJob = true;
            job.HasError = true;
            job.Priority = ThreadPriority.Highest;
            job.SubmissionTime = new DateTime(2026, 12, 1, 8, 0, 0);
            job.FinishTime = new DateTime(2026, 12, 1, 8, 30, 0);
            JobDALC.SaveJob(job);

            // Each of the three lookups, by id, by component within the run, and the run's job
            // list whose only entry is this job, must give the same saved values.
            foreach (Job found in new Job[] { JobDALC.GetJob(job.JobID), JobDALC.GetJobByComponent(job.ComponentID, run.RunID), JobDALC.GetJobsByRun(run.RunID)[0] })
            {
                Assert.Equal(job.JobID, found.JobID);
                Assert.Equal(job.Dependencies, found.Dependencies);
                Assert.True(found.IsFirstJob);
                Assert.False(found.IsLastJob);
                Assert.True(found.HasError);
                Assert.False(found.Cancelled);
                Assert.Equal(ThreadPriority.Highest, found.Priority);
                Assert.Equal(job.SubmissionTime, found.SubmissionTime);
                Assert.Null(found.ReceiveTime);
                Assert.Equal(job.FinishTime, found.FinishTime);
            }
            Assert.Equal(run.RunID, RunDALC.GetRunByJob(job.JobID).RunID);
        }

        [Fact]
        public void QueueHoldsSubmittedJobsUntilReceivedOrCancelled()
        {
            Guid runID = Guid.NewGuid();
            Job received = AddJob(runID);
            Job cancelled = AddJob(runID);
            JobDALC.SubmitJob(received.JobID, DateTime.Now, "host", "ann");
            JobDALC.SubmitJob(cancelled.JobID, DateTime.Now, "host", "ann");
            // Filtered by this test's run id because the queue may hold jobs from other runs; both
            // submitted jobs must be queued.
            Assert.Equal(2, JobDALC.GetAllQueuedJobs().FindAll(j => j.RunID == runID).Count);

            JobDALC.ReceiveJob(received.JobID, DateTime.Now, "worker", "bob");
            JobDALC.DisableJob(cancelled.JobID);
            // Receiving one job and disabling the other must each take it out of the queue.
            Assert.Empty(JobDALC.GetAllQueuedJobs().FindAll(j => j.RunID == runID));
        }

        [Fact]
        public void UpstreamJobsAreDoneOnlyWhenAllHaveFinished()
        {
            Guid runID = Guid.NewGuid();
            Job first = AddJob(runID);
            Job second = AddJob(runID);
            Job last = AddJob(runID, first.JobID, second.JobID);

            first.FinishTime = DateTime.Now;
            JobDALC.SaveJob(first);
            // With one of the two dependencies finished the check must still fail; GetJob rereads
            // last so its Dependencies come from storage.
            Assert.False(JobDALC.AreUpstreamJobsDone(JobDALC.GetJob(last.JobID)));
            second.FinishTime = DateTime.Now;
            JobDALC.SaveJob(second);
            Assert.True(JobDALC.AreUpstreamJobsDone(JobDALC.GetJob(last.JobID)));
            // last has no FinishTime, so only the two upstream jobs count as finished.
            List<Guid> finished = JobDALC.GetFinishedJobs(runID);
            Assert.Equal(2, finished.Count);
            Assert.Contains(first.JobID, finished);
            Assert.Contains(second.JobID, finished);
        }

        [Fact]
        public void InstructionReadsBackAsItsXml()
        {
            InstructionBase instruction = new InstructionBase { JobTicketID = Guid.NewGuid(), ComponentID = Guid.NewGuid() };
            JobDALC.SaveJobInstruction(instruction);

            // The instruction is looked up by its JobTicketID; XmlSerializer names child elements
            // after properties, so ComponentID comes back as an element.
            XElement xml = XElement.Parse(JobDALC.GetJobInstructionByJob(instruction.JobTicketID));
            Assert.Equal(instruction.ComponentID.ToString(), xml.Element("ComponentID").Value);
        }

        [Fact]
        public void OutputReadsBackAsItsXml()
        {
            ResultBase output = new ResultBase { JobID = Guid.NewGuid(), ComponentID = Guid.NewGuid() };
            JobDALC.SaveJobOutput(output);

            XElement xml = XElement.Parse(JobDALC.GetJobOutputByJob(output.JobID));
            Assert.Equal(output.ComponentID.ToString(), xml.Element("ComponentID").Value);
        }
    }
}
