/*
 * Checks that a timer trigger stored for a workflow reads back by component and by workflow, that
 * a reset rewrites its active flag, span and last run time, that deleting it leaves an empty
 * result, and that it is found only under its own workflow.
 */
using System;
using DO.Workflows;
using Xunit;

namespace DAL.Workflows.Tests
{
    public class WorkflowTriggerDALCTests
    {
        /// <summary>
        /// Builds an active trigger whose next run is activation plus span, 8:00 plus 90 minutes
        /// giving 9:30; LastRunTime stays null and the instruction's TriggerType stays at its
        /// default, Timer.
        /// </summary>
        private static WorkflowTrigger NewTrigger()
        {
            WorkflowTriggerInstructionBase instruction = new WorkflowTriggerInstructionBase
            {
                IsActive = true,
                ActivatedOn = new DateTime(2026, 12, 1, 8, 0, 0),
                Span = TimeSpan.FromMinutes(90),
                NextRunTime = new DateTime(2026, 12, 1, 9, 30, 0)
            };
            return new WorkflowTrigger { ComponentID = Guid.NewGuid(), TriggerType = TriggerType.Timer, Instruction = instruction };
        }

        [Fact]
        public void TriggerIsInsertedResetReadAndDeleted()
        {
            Guid workflowID = Guid.NewGuid();
            WorkflowTrigger trigger = NewTrigger();
            WorkflowTriggerDALC.InsertWorkflowTrigger(workflowID, trigger);

            WorkflowTriggerInstructionBase found = WorkflowTriggerDALC.GetWorkflowTrigger(trigger.ComponentID);
            Assert.True(found.IsActive);
            Assert.Equal(TriggerType.Timer, found.TriggerType);
            Assert.Equal(TimeSpan.FromMinutes(90), found.Span);
            Assert.Null(found.LastRunTime);
            Assert.Equal(new DateTime(2026, 12, 1, 9, 30, 0), found.NextRunTime);
            Assert.Equal(trigger.ComponentID, WorkflowTriggerDALC.GetWorkflowTriggerByWorkflow(workflowID).ComponentID);

            // The same instruction object is changed in place and passed back through the trigger,
            // so the reset must write the new values.
            WorkflowTriggerInstructionBase instruction = (WorkflowTriggerInstructionBase)trigger.Instruction;
            instruction.IsActive = false;
            instruction.Span = TimeSpan.FromDays(1);
            instruction.LastRunTime = instruction.NextRunTime;
            WorkflowTriggerDALC.ResetWorkflowTrigger(trigger);
            found = WorkflowTriggerDALC.GetWorkflowTriggerByWorkflow(workflowID);
            Assert.False(found.IsActive);
            Assert.Equal(TimeSpan.FromDays(1), found.Span);
            Assert.Equal(new DateTime(2026, 12, 1, 9, 30, 0), found.LastRunTime);

            WorkflowTriggerDALC.DeleteWorkflowTrigger(trigger.ComponentID);
            // After deletion the lookup gives an instruction whose ComponentID is Guid.Empty
            // rather than null.
            Assert.Equal(Guid.Empty, WorkflowTriggerDALC.GetWorkflowTrigger(trigger.ComponentID).ComponentID);
        }

        [Fact]
        public void TriggerExistsOnlyInItsOwnWorkflow()
        {
            Guid workflowID = Guid.NewGuid();
            WorkflowTrigger trigger = NewTrigger();
            WorkflowTriggerDALC.InsertWorkflowTrigger(workflowID, trigger);

            Assert.True(WorkflowTriggerDALC.TriggerExistInWorkflow(trigger.ComponentID, workflowID));
            // Against a fresh workflow id the same component must not be found.
            Assert.False(WorkflowTriggerDALC.TriggerExistInWorkflow(trigger.ComponentID, Guid.NewGuid()));
        }
    }
}
