-- The Workflow database for MariaDB, standing in for the SQL Server the DALC code was written for.
-- Procedure parameters carry a p prefix: a parameter named like a column hides that column.

CREATE TABLE Workflow
(
    WorkflowID CHAR(36) NOT NULL PRIMARY KEY,
    WorkflowName VARCHAR(255) NOT NULL,
    FileName VARCHAR(255) NULL,
    Version VARCHAR(50) NOT NULL,
    Author VARCHAR(255) NULL,
    CreatedOn DATETIME NULL,
    ModifiedOn DATETIME NULL,
    Data LONGTEXT NOT NULL,
    UNIQUE (WorkflowName, Version)
);

CREATE TABLE Component
(
    ComponentID CHAR(36) NOT NULL PRIMARY KEY,
    WorkflowID CHAR(36) NOT NULL,
    AssemblyFileName VARCHAR(255) NULL,
    ComponentTypeName VARCHAR(255) NULL
);

CREATE TABLE Run
(
    RunID CHAR(36) NOT NULL PRIMARY KEY,
    WorkflowID CHAR(36) NOT NULL,
    SubmitTime DATETIME NULL,
    ReceiveTime DATETIME NULL,
    StartTime DATETIME NULL,
    FinishTime DATETIME NULL,
    Vars LONGTEXT NULL
);

CREATE TABLE WorkflowTrigger
(
    ComponentID CHAR(36) NOT NULL PRIMARY KEY,
    WorkflowID CHAR(36) NOT NULL,
    TriggerType INT NOT NULL,
    IsActive BOOLEAN NOT NULL,
    ActivatedOn DATETIME NOT NULL,
    Span VARCHAR(50) NOT NULL,
    LastRunTime DATETIME NULL,
    NextRunTime DATETIME NULL
);

CREATE TABLE Job
(
    JobID CHAR(36) NOT NULL PRIMARY KEY,
    RunID CHAR(36) NOT NULL,
    ComponentID CHAR(36) NOT NULL,
    Dependency TEXT NULL,
    IsFirstJob BOOLEAN NOT NULL,
    IsLastJob BOOLEAN NOT NULL,
    HasError BOOLEAN NOT NULL,
    Cancelled BOOLEAN NOT NULL,
    Priority INT NOT NULL,
    SubmitTime DATETIME NULL,
    ReceiveTime DATETIME NULL,
    StartTime DATETIME NULL,
    FinishTime DATETIME NULL,
    MachineName VARCHAR(255) NULL,
    IdentityName VARCHAR(255) NULL
);

CREATE TABLE Instruction
(
    JobID CHAR(36) NOT NULL PRIMARY KEY,
    ComponentID CHAR(36) NOT NULL,
    Data LONGTEXT NOT NULL
);

CREATE TABLE Output
(
    JobID CHAR(36) NOT NULL PRIMARY KEY,
    ComponentID CHAR(36) NOT NULL,
    Data LONGTEXT NOT NULL
);

DELIMITER //

CREATE PROCEDURE WorkflowGet(pWorkflowID CHAR(36))
BEGIN
    SELECT Data FROM Workflow WHERE WorkflowID = pWorkflowID;
END //

CREATE PROCEDURE WorkflowGetByName(pWorkflowName VARCHAR(255))
BEGIN
    SELECT Version, Data FROM Workflow WHERE WorkflowName = pWorkflowName;
END //

-- every version of the workflow that holds the component
CREATE PROCEDURE WorkflowGetByComponent(pComponentID CHAR(36))
BEGIN
    SELECT v.Version, v.Data
    FROM Component c
    JOIN Workflow w ON w.WorkflowID = c.WorkflowID
    JOIN Workflow v ON v.WorkflowName = w.WorkflowName
    WHERE c.ComponentID = pComponentID;
END //

-- every version of the workflow that the run was made from
CREATE PROCEDURE WorkflowGetByRun(pRunID CHAR(36))
BEGIN
    SELECT v.Version, v.Data
    FROM Run r
    JOIN Workflow w ON w.WorkflowID = r.WorkflowID
    JOIN Workflow v ON v.WorkflowName = w.WorkflowName
    WHERE r.RunID = pRunID;
END //

CREATE PROCEDURE WorkflowGetAll()
BEGIN
    SELECT WorkflowName, Version, Data FROM Workflow;
END //

-- a row with the same id, or with the same name and version, is replaced
CREATE PROCEDURE SaveWorkflow(pWorkflowID CHAR(36), pWorkflowName VARCHAR(255), pFileName VARCHAR(255), pVersion VARCHAR(50),
    pAuthor VARCHAR(255), pCreatedOn DATETIME, pModifiedOn DATETIME, pData LONGTEXT)
BEGIN
    REPLACE INTO Workflow (WorkflowID, WorkflowName, FileName, Version, Author, CreatedOn, ModifiedOn, Data)
    VALUES (pWorkflowID, pWorkflowName, pFileName, pVersion, pAuthor, pCreatedOn, pModifiedOn, pData);
END //

CREATE PROCEDURE ListWorkflowNames()
BEGIN
    SELECT DISTINCT WorkflowName FROM Workflow ORDER BY WorkflowName;
END //

CREATE PROCEDURE WorkflowDeleteByName(pWorkflowName VARCHAR(255))
BEGIN
    DELETE FROM Workflow WHERE WorkflowName = pWorkflowName;
END //

CREATE PROCEDURE WorkflowDelete(pWorkflowID CHAR(36))
BEGIN
    DELETE FROM Workflow WHERE WorkflowID = pWorkflowID;
END //

CREATE PROCEDURE ComponentInsert(pComponentID CHAR(36), pWorkflowID CHAR(36), pAssemblyFileName VARCHAR(255), pComponentTypeName VARCHAR(255))
BEGIN
    INSERT INTO Component (ComponentID, WorkflowID, AssemblyFileName, ComponentTypeName)
    VALUES (pComponentID, pWorkflowID, pAssemblyFileName, pComponentTypeName);
END //

CREATE PROCEDURE ComponentGet(pComponentID CHAR(36))
BEGIN
    SELECT WorkflowID, AssemblyFileName, ComponentTypeName FROM Component WHERE ComponentID = pComponentID;
END //

CREATE PROCEDURE ComponentGetByWorkflow(pWorkflowID CHAR(36))
BEGIN
    SELECT ComponentID, AssemblyFileName, ComponentTypeName FROM Component WHERE WorkflowID = pWorkflowID;
END //

CREATE PROCEDURE RunInsert(pRunID CHAR(36), pWorkflowID CHAR(36), pSubmitTime DATETIME, pReceiveTime DATETIME,
    pStartTime DATETIME, pFinishTime DATETIME, pVars LONGTEXT)
BEGIN
    INSERT INTO Run (RunID, WorkflowID, SubmitTime, ReceiveTime, StartTime, FinishTime, Vars)
    VALUES (pRunID, pWorkflowID, pSubmitTime, pReceiveTime, pStartTime, pFinishTime, pVars);
END //

CREATE PROCEDURE RunUpdate(pRunID CHAR(36), pWorkflowID CHAR(36), pSubmitTime DATETIME, pReceiveTime DATETIME,
    pStartTime DATETIME, pFinishTime DATETIME, pVars LONGTEXT)
BEGIN
    UPDATE Run SET WorkflowID = pWorkflowID, SubmitTime = pSubmitTime, ReceiveTime = pReceiveTime,
        StartTime = pStartTime, FinishTime = pFinishTime, Vars = pVars
    WHERE RunID = pRunID;
END //

CREATE PROCEDURE RunGetByWorkflow(pWorkflowID CHAR(36))
BEGIN
    SELECT RunID, WorkflowID, SubmitTime, ReceiveTime, StartTime, FinishTime, Vars FROM Run WHERE WorkflowID = pWorkflowID;
END //

CREATE PROCEDURE WorkflowTriggerInsert(pComponentID CHAR(36), pWorkflowID CHAR(36), pTriggerType INT, pIsActive BOOLEAN,
    pActivatedOn DATETIME, pSpan VARCHAR(50), pLastRunTime DATETIME, pNextRunTime DATETIME)
BEGIN
    INSERT INTO WorkflowTrigger (ComponentID, WorkflowID, TriggerType, IsActive, ActivatedOn, Span, LastRunTime, NextRunTime)
    VALUES (pComponentID, pWorkflowID, pTriggerType, pIsActive, pActivatedOn, pSpan, pLastRunTime, pNextRunTime);
END //

CREATE PROCEDURE WorkflowTriggerUpdate(pComponentID CHAR(36), pIsActive BOOLEAN, pActivatedOn DATETIME, pSpan VARCHAR(50),
    pLastRunTime DATETIME, pNextRunTime DATETIME)
BEGIN
    UPDATE WorkflowTrigger SET IsActive = pIsActive, ActivatedOn = pActivatedOn, Span = pSpan,
        LastRunTime = pLastRunTime, NextRunTime = pNextRunTime
    WHERE ComponentID = pComponentID;
END //

CREATE PROCEDURE WorkflowTriggerGet(pComponentID CHAR(36))
BEGIN
    SELECT * FROM WorkflowTrigger WHERE ComponentID = pComponentID;
END //

CREATE PROCEDURE WorkflowTriggerGetByWorkflow(pWorkflowID CHAR(36))
BEGIN
    SELECT * FROM WorkflowTrigger WHERE WorkflowID = pWorkflowID;
END //

CREATE PROCEDURE DeleteWorkflowTrigger(pComponentID CHAR(36))
BEGIN
    DELETE FROM WorkflowTrigger WHERE ComponentID = pComponentID;
END //

-- called through SqlClient by parameter name, so the parameters keep the code's names and the columns are qualified
CREATE PROCEDURE WorkflowTriggerExists(ComponentID CHAR(36), WorkflowID CHAR(36), OUT `Exists` BOOLEAN)
BEGIN
    SELECT COUNT(*) > 0 INTO `Exists` FROM WorkflowTrigger t
    WHERE t.ComponentID = ComponentID AND t.WorkflowID = WorkflowID;
END //

CREATE PROCEDURE JobInsert(pJobID CHAR(36), pRunID CHAR(36), pComponentID CHAR(36), pDependency TEXT, pIsFirstJob BOOLEAN,
    pIsLastJob BOOLEAN, pHasError BOOLEAN, pCancelled BOOLEAN, pPriority INT, pSubmitTime DATETIME, pReceiveTime DATETIME,
    pStartTime DATETIME, pFinishTime DATETIME)
BEGIN
    INSERT INTO Job (JobID, RunID, ComponentID, Dependency, IsFirstJob, IsLastJob, HasError, Cancelled, Priority,
        SubmitTime, ReceiveTime, StartTime, FinishTime)
    VALUES (pJobID, pRunID, pComponentID, pDependency, pIsFirstJob, pIsLastJob, pHasError, pCancelled, pPriority,
        pSubmitTime, pReceiveTime, pStartTime, pFinishTime);
END //

CREATE PROCEDURE JobUpdate(pJobID CHAR(36), pRunID CHAR(36), pComponentID CHAR(36), pDependency TEXT, pIsFirstJob BOOLEAN,
    pIsLastJob BOOLEAN, pHasError BOOLEAN, pCancelled BOOLEAN, pPriority INT, pSubmitTime DATETIME, pReceiveTime DATETIME,
    pStartTime DATETIME, pFinishTime DATETIME)
BEGIN
    UPDATE Job SET RunID = pRunID, ComponentID = pComponentID, Dependency = pDependency, IsFirstJob = pIsFirstJob,
        IsLastJob = pIsLastJob, HasError = pHasError, Cancelled = pCancelled, Priority = pPriority, SubmitTime = pSubmitTime,
        ReceiveTime = pReceiveTime, StartTime = pStartTime, FinishTime = pFinishTime
    WHERE JobID = pJobID;
END //

CREATE PROCEDURE JobGet(pJobID CHAR(36))
BEGIN
    SELECT * FROM Job WHERE JobID = pJobID;
END //

-- the code calls it by this name
CREATE PROCEDURE JobGeByComponent(pComponentID CHAR(36), pRunID CHAR(36))
BEGIN
    SELECT * FROM Job WHERE ComponentID = pComponentID AND RunID = pRunID;
END //

CREATE PROCEDURE JobGetByRun(pRunID CHAR(36))
BEGIN
    SELECT * FROM Job WHERE RunID = pRunID;
END //

-- submitted, not yet received, not cancelled
CREATE PROCEDURE JobsGetAllQueued()
BEGIN
    SELECT * FROM Job WHERE SubmitTime IS NOT NULL AND ReceiveTime IS NULL AND NOT Cancelled;
END //

CREATE PROCEDURE JobCheckout(pJobID CHAR(36), pReceiveTime DATETIME, pMachineName VARCHAR(255), pIdentityName VARCHAR(255))
BEGIN
    UPDATE Job SET ReceiveTime = pReceiveTime, MachineName = pMachineName, IdentityName = pIdentityName WHERE JobID = pJobID;
END //

CREATE PROCEDURE JobSubmit(pJobID CHAR(36), pSubmitTime DATETIME, pMachineName VARCHAR(255), pIdentityName VARCHAR(255))
BEGIN
    UPDATE Job SET SubmitTime = pSubmitTime, MachineName = pMachineName, IdentityName = pIdentityName WHERE JobID = pJobID;
END //

CREATE PROCEDURE JobCancel(pJobID CHAR(36))
BEGIN
    UPDATE Job SET Cancelled = TRUE WHERE JobID = pJobID;
END //

CREATE PROCEDURE JobsGetFinished(pRunID CHAR(36))
BEGIN
    SELECT JobID FROM Job WHERE RunID = pRunID AND FinishTime IS NOT NULL;
END //

CREATE PROCEDURE RunGetByJob(pJobID CHAR(36))
BEGIN
    SELECT r.* FROM Run r JOIN Job j ON j.RunID = r.RunID WHERE j.JobID = pJobID;
END //

-- one instruction and one output a job
CREATE PROCEDURE InstructionInsert(pJobID CHAR(36), pComponentID CHAR(36), pData LONGTEXT)
BEGIN
    REPLACE INTO Instruction (JobID, ComponentID, Data) VALUES (pJobID, pComponentID, pData);
END //

CREATE PROCEDURE InstructionGet(pJobID CHAR(36))
BEGIN
    SELECT Data FROM Instruction WHERE JobID = pJobID;
END //

CREATE PROCEDURE OutputInsert(pJobID CHAR(36), pComponentID CHAR(36), pData LONGTEXT)
BEGIN
    REPLACE INTO Output (JobID, ComponentID, Data) VALUES (pJobID, pComponentID, pData);
END //

CREATE PROCEDURE OutputGet(pJobID CHAR(36))
BEGIN
    SELECT Data FROM Output WHERE JobID = pJobID;
END //

DELIMITER ;
