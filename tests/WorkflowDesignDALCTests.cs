/*
 * Checks publishing, saving, finding and deleting workflow designs, where lookups by name,
 * component or run must pick the highest Version of a name. Names carry a fresh Guid so versions
 * from other tests stay apart.
 */
using System;
using System.Collections.Generic;
using DO.Workflows;
using Xunit;

namespace DAL.Workflows.Tests
{
    public class WorkflowDesignDALCTests
    {
        /// <summary>
        /// Builds a one-element design whose attributes are the ones WorkflowDesign.Read parses,
        /// with ISO 8601 dates that the XAttribute casts accept.
        /// </summary>
        public static string DesignXml(Guid workflowID, string workflowName, string version)
        {
            return "<Workflow WorkflowID=\"" + workflowID + "\" WorkflowName=\"" + workflowName + "\" FileName=\"wf.xml\" Version=\"" + version
                + "\" Author=\"ann\" CreatedOn=\"2026-12-01T08:00:00\" ModifiedOn=\"2026-12-02T09:30:00\" />";
        }

        public static Guid Publish(string workflowName, string version)
        {
            Guid workflowID = Guid.NewGuid();
            WorkflowDesignDALC.PublishWorkflow(DesignXml(workflowID, workflowName, version));
            return workflowID;
        }

        [Fact]
        public void PublishedAndSavedDesignsReadBackById()
        {
            Guid workflowID = Publish("Publish" + Guid.NewGuid(), "1.2");
            WorkflowDesign design = WorkflowDesignDALC.GetWorkflow(workflowID);
            Assert.Equal(new Version(1, 2), design.Version);
            Assert.Equal(new DateTime(2026, 12, 2, 9, 30, 0), design.ModifiedOn);

            // "ann" occurs only in Author here, since the name's Guid holds hex digits and
            // hyphens; saving the edited XML must change the Author read back.
            design.XmlData = design.XmlData.Replace("ann", "bob");
            WorkflowDesignDALC.SaveWorkflow(design);
            Assert.Equal("bob", WorkflowDesignDALC.GetWorkflow(workflowID).Author);
            Assert.Null(WorkflowDesignDALC.GetWorkflow(Guid.NewGuid()));
        }

        [Fact]
        public void LatestVersionIsFoundByNameComponentAndRun()
        {
            string name = "Latest" + Guid.NewGuid();
            Guid oldID = Publish(name, "1.9");
            // 1.10 must beat 1.9: as Version values minor 10 is above 9, though the string "1.10"
            // sorts below "1.9".
            Publish(name, "1.10");
            ComponentReflector component = new ComponentReflector { ComponentID = Guid.NewGuid(), WorkflowID = oldID };
            ComponentDALC.InsertComponent(component);
            Run run = new Run { RunID = Guid.NewGuid(), WorkflowID = oldID };
            RunDALC.AddRun(run);

            // The component and run point at the old version's id, yet lookups through them must
            // still return the newest version of that name.
            Assert.Equal(new Version(1, 10), WorkflowDesignDALC.GetWorkflowByName(name).Version);
            Assert.Equal(new Version(1, 10), WorkflowDesignDALC.GetWorkflowByComponent(component.ComponentID).Version);
            Assert.Equal(new Version(1, 10), WorkflowDesignDALC.GetWorkflowByRun(run.RunID).Version);
            Assert.Null(WorkflowDesignDALC.GetWorkflowByName("Missing" + Guid.NewGuid()));
        }

        [Fact]
        public void ListingHoldsOnlyTheLatestVersionOfEachName()
        {
            string name = "List" + Guid.NewGuid();
            Publish(name, "2.0");
            // Published out of order, 10.0 must still be chosen because Version compares majors as
            // numbers, 10 above 9 above 2.
            Publish(name, "10.0");
            Publish(name, "9.1");

            List<WorkflowDesign> found = WorkflowDesignDALC.GetAllWorkflows().FindAll(w => w.WorkflowName == name);
            Assert.Single(found);
            Assert.Equal(new Version(10, 0), found[0].Version);
            Assert.Single(WorkflowDesignDALC.ListWorkflowNames().FindAll(n => n == name));
        }

        [Fact]
        public void DeletingByNameRemovesAllVersionsAndByIdOnlyThatOne()
        {
            string name = "Delete" + Guid.NewGuid();
            Guid firstID = Publish(name, "1.0");
            Guid secondID = Publish(name, "2.0");

            // Deleting the newer id leaves 1.0 as the latest; deleting by name then removes the
            // remaining version.
            WorkflowDesignDALC.DeleteWorkflow(secondID);
            Assert.Equal(new Version(1, 0), WorkflowDesignDALC.GetWorkflowByName(name).Version);
            WorkflowDesignDALC.DeleteWorkflowByName(name);
            Assert.Null(WorkflowDesignDALC.GetWorkflow(firstID));
        }
    }
}
