/*
 * Adds a trigger's schedule to an instruction: an active flag, activation time and interval, plus
 * last and next run times that stay null until set.
 */
using System;

namespace DO.Workflows
{
    public class WorkflowTriggerInstructionBase : InstructionBase
    {
        public bool IsActive { get; set; }
        public TriggerType TriggerType { get; set; }
        public DateTime ActivatedOn { get; set; }
        public TimeSpan Span { get; set; }
        public DateTime? LastRunTime { get; set; }
        public DateTime? NextRunTime { get; set; }
    }
}
