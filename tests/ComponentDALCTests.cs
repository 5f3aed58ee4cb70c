/*
 * Checks that components inserted for one workflow can be looked up singly by id, with their
 * workflow, assembly file and type name intact, and listed together by workflow; since every id is
 * a new Guid, the expected count of two holds even if rows from earlier runs remain.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace DAL.Workflows.Tests
{
    public class ComponentDALCTests
    {
        [Fact]
        public void ComponentsAreRegisteredAndLookedUp()
        {
            Guid workflowID = Guid.NewGuid();
            ComponentReflector first = new ComponentReflector { ComponentID = Guid.NewGuid(), WorkflowID = workflowID, AssemblyFileName = "a.dll", ComponentTypeName = "A.Start" };
            ComponentDALC.InsertComponent(first);
            ComponentDALC.InsertComponent(new ComponentReflector { ComponentID = Guid.NewGuid(), WorkflowID = workflowID, AssemblyFileName = "b.dll", ComponentTypeName = "B.Stop" });

            ComponentReflector found = ComponentDALC.GetComponent(first.ComponentID);
            Assert.Equal(workflowID, found.WorkflowID);
            Assert.Equal("a.dll", found.AssemblyFileName);
            Assert.Equal("A.Start", found.ComponentTypeName);
            List<ComponentReflector> all = ComponentDALC.GetComponentsByWorkflow(workflowID);
            Assert.Equal(2, all.Count);
            Assert.Contains(all, c => c.ComponentTypeName == "B.Stop");
        }
    }
}
