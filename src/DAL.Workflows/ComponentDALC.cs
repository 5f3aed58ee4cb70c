/*
 * Stores and loads component rows in the database configured under the "Workflow" connection name.
 * Each row becomes a ComponentReflector that records which assembly file and type name a component
 * of a workflow comes from. Each call opens its own Database from the factory and runs one stored
 * procedure. Nothing is shared between calls, so they can be made in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DO.Workflows;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DAL.Workflows
{
    /// <summary>
    /// Plain data carrier for one component row. ComponentDALC fills all four properties from a
    /// result row, or sends them in this order as stored-procedure arguments.
    /// </summary>
    public class ComponentReflector
    {
        public Guid ComponentID { get; set; }
        public Guid WorkflowID { get; set; }
        public string AssemblyFileName { get; set; }
        public string ComponentTypeName { get; set; }
    }


    internal class ReflectionUtil
    {
    }

    public class ComponentDALC
    {
        public static void InsertComponent(ComponentReflector componentReflector)
        {
            Database db = DatabaseFactory.CreateDatabase("Workflow");
            // Enterprise Library assigns these values to the procedure's parameters by position,
            // so this argument order has to match ComponentInsert's parameter list.
            db.ExecuteNonQuery("ComponentInsert",
                componentReflector.ComponentID,
                componentReflector.WorkflowID,
                componentReflector.AssemblyFileName,
                componentReflector.ComponentTypeName);
        }

        public static ComponentReflector GetComponent(Guid componentID)
        {
            Database db = DatabaseFactory.CreateDatabase("Workflow");
            // With no matching row, this empty instance is returned instead of null: its IDs are
            // Guid.Empty and its strings are null. Callers must check ComponentID to detect a
            // miss.
            ComponentReflector instance = new ComponentReflector();

            IDataReader dr = db.ExecuteReader("ComponentGet", componentID);
            if (dr.Read())
            {
                Guid workflowID = new Guid(dr["WorkflowID"].ToString());
                string assemblyFileName = dr["AssemblyFileName"].ToString();
                string componentTypeName = dr["ComponentTypeName"].ToString();

                instance = new ComponentReflector
                {
                    ComponentID = componentID,
                    WorkflowID = workflowID,
                    AssemblyFileName = assemblyFileName,
                    ComponentTypeName = componentTypeName
                };
            }
            dr.Close();

            return instance;
        }

        public static List<ComponentReflector> GetComponentsByWorkflow(Guid workflowID)
        {
            List<ComponentReflector> instances = new List<ComponentReflector>();
            Database db = DatabaseFactory.CreateDatabase("Workflow");

            IDataReader dr = db.ExecuteReader("ComponentGetByWorkflow", workflowID);
            while (dr.Read())
            {
                // Only ComponentID is read from the row; WorkflowID below is taken from the
                // argument, since every row belongs to that workflow.
                Guid componentID = new Guid(dr["ComponentID"].ToString());
                string assemblyFileName = dr["AssemblyFileName"].ToString();
                string componentTypeName = dr["ComponentTypeName"].ToString();

                ComponentReflector componentReflector = new ComponentReflector
                {
                    ComponentID = componentID,
                    WorkflowID = workflowID,
                    AssemblyFileName = assemblyFileName,
                    ComponentTypeName = componentTypeName
                };
                instances.Add(componentReflector);
            }
            dr.Close();

            return instances;
        }
    }
}
