/*
 * Links a component to a trigger type and the instruction holding that trigger's settings.
 */
using System;

namespace DO.Workflows
{
    public class WorkflowTrigger
    {
        public Guid ComponentID { get; set; }
        public TriggerType TriggerType { get; set; }
        public InstructionBase Instruction { get; set; }
    }
}
