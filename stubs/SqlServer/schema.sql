-- Stand-in for the SAP Business One company database on SQL Server: only the tables and columns
-- that the suite reads or writes. MariaDB runs it with --sql-mode=MSSQL.

-- Extension registry of the add-on: extensions, their parameters and workflow scripts.
CREATE TABLE TORDENIA_EXT (
    Code VARCHAR(50) NOT NULL PRIMARY KEY,
    Name VARCHAR(254),
    ExtensionTypeCode VARCHAR(20),
    Type VARCHAR(254)
);

CREATE TABLE TORDENIA_EXTP (
    Code VARCHAR(50) NOT NULL PRIMARY KEY,
    Name VARCHAR(254),
    ExtensionCode VARCHAR(50),
    ConvertorCode VARCHAR(20),
    DefaultValue VARCHAR(254),
    Value VARCHAR(254),
    ParamKey VARCHAR(50)
);

CREATE TABLE TORDENIA_WFSC (
    InternalKey INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Name VARCHAR(100) NOT NULL,
    ExecutionType VARCHAR(20),
    Source LONGTEXT
);
