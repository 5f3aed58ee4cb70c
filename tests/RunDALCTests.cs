/*
 * Checks that a run's times and variables survive adding and then saving it, and that
 * GetWorkflowRuns lists every run of one workflow, each with its variables read back.
 */
using System;
using System.Collections.Generic;
using DO.Workflows;
using Xunit;

namespace DAL.Workflows.Tests
{
    public class RunDALCTests
    {
        [Fact]
        public void RunIsAddedUpdatedAndListedWithItsVariables()
        {
            Guid workflowID = Guid.NewGuid();
            Run run = new Run
            {
                RunID = Guid.NewGuid(),
                WorkflowID = workflowID,
                SubmitTime = new DateTime(2026, 12, 1, 8, 0, 0),
                Variables = new List<GlobalVariable>
                {
                    new GlobalVariable { Name = "Source", Value = "/in" },
                    new GlobalVariable { Name = "Target", Value = "/out" }
                }
            };
            RunDALC.AddRun(run);
            run.StartTime = new DateTime(2026, 12, 1, 8, 5, 0);
            run.FinishTime = new DateTime(2026, 12, 1, 9, 0, 0);
            RunDALC.SaveRun(run);
            // This run has a null Variables list, which must read back as an empty list; it also
            // makes the expected count two.
            RunDALC.AddRun(new Run { RunID = Guid.NewGuid(), WorkflowID = workflowID });

            List<Run> runs = RunDALC.GetWorkflowRuns(workflowID);
            Assert.Equal(2, runs.Count);
            Run saved = runs.Find(r => r.RunID == run.RunID);
            Assert.Equal(run.SubmitTime, saved.SubmitTime);
            Assert.Null(saved.ReceiveTime);
            Assert.Equal(run.StartTime, saved.StartTime);
            Assert.Equal(run.FinishTime, saved.FinishTime);
            // Variables keep their order through storage: index 0 is Source and index 1 Target.
            Assert.Equal("Source", saved.Variables[0].Name);
            Assert.Equal("/out", saved.Variables[1].Value);
            Assert.Empty(runs.Find(r => r.RunID != run.RunID).Variables);
        }
    }
}
