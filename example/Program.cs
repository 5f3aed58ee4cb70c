using System;
using System.IO;
using DAL.Workflows;
using DO.Workflows;

namespace Example
{
    // Publishes the workflow design in the file given, then prints each stored workflow's name and latest version.
    public class Program
    {
        public static void Main(string[] args)
        {
            // args[0] must name a readable file holding workflow XML; it is stored before the
            // listing, so it shows up in it.
            WorkflowDesignDALC.PublishWorkflow(File.ReadAllText(args[0]));
            foreach (WorkflowDesign design in WorkflowDesignDALC.GetAllWorkflows())
            {
                Console.WriteLine(design.WorkflowName + " " + design.Version);
            }
        }
    }
}
