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

-- SAP Business One: items, production orders and their BOM lines.
CREATE TABLE OITM (
    ItemCode VARCHAR(50) NOT NULL PRIMARY KEY,
    ItemName VARCHAR(100),
    InvntItem CHAR(1) NOT NULL DEFAULT 'Y',
    ManBtchNum CHAR(1) NOT NULL DEFAULT 'N',
    U_TORDENIA_BBD CHAR(1) NOT NULL DEFAULT 'N',
    U_TORDENIA_CUDE VARCHAR(100)
);

CREATE TABLE OWOR (
    DocEntry INT NOT NULL PRIMARY KEY,
    DocNum INT NOT NULL,
    ItemCode VARCHAR(50) NOT NULL,
    Type CHAR(1) NOT NULL DEFAULT 'S',
    Status CHAR(1) NOT NULL DEFAULT 'R',
    PlannedQty DECIMAL(19,6) NOT NULL DEFAULT 0,
    CmpltQty DECIMAL(19,6) NOT NULL DEFAULT 0,
    U_TORDENIA_PLCD VARCHAR(20),
    U_TORDENIA_BTCH VARCHAR(36),
    U_TORDENIA_BBDT DATETIME
);

CREATE TABLE WOR1 (
    DocEntry INT NOT NULL,
    LineNum INT NOT NULL,
    ItemCode VARCHAR(50) NOT NULL,
    BaseQty DECIMAL(19,6) NOT NULL DEFAULT 0,
    PlannedQty DECIMAL(19,6) NOT NULL DEFAULT 0,
    IssuedQty DECIMAL(19,6) NOT NULL DEFAULT 0,
    PRIMARY KEY (DocEntry, LineNum)
);

-- Warehouse add-on: configuration, locations, production lines, quality statuses, logistic units
-- and the stock on them.
CREATE TABLE TORDENIA_CONF (
    Code VARCHAR(20) NOT NULL PRIMARY KEY,
    ConfigValue VARCHAR(254),
    ConvertorCode VARCHAR(20) NOT NULL DEFAULT 'CONVSTR'
);

CREATE TABLE TORDENIA_OSLO (
    Code VARCHAR(20) NOT NULL PRIMARY KEY,
    WarehouseCode VARCHAR(8) NOT NULL DEFAULT '01',
    TankNr VARCHAR(20)
);

CREATE TABLE TORDENIA_OSPL (
    Code VARCHAR(20) NOT NULL PRIMARY KEY,
    InputLocationCode VARCHAR(20),
    ProductionLocationCode VARCHAR(20),
    OutputLocationCode VARCHAR(20)
);

CREATE TABLE TORDENIA_QUST (
    Code VARCHAR(8) NOT NULL PRIMARY KEY,
    CanBeUsedForProduction CHAR(1) NOT NULL DEFAULT 'Y'
);

CREATE TABLE TORDENIA_LUID (
    InternalKey INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    SSCC VARCHAR(18) NOT NULL,
    Locked CHAR(1) NOT NULL DEFAULT 'N',
    ReadyForShipping CHAR(1) NOT NULL DEFAULT 'N'
);

CREATE TABLE TORDENIA_INVE (
    InternalKey INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    WarehouseCode VARCHAR(8) NOT NULL DEFAULT '01',
    StorageLocation VARCHAR(20) NOT NULL,
    LogUnitIdentKey INT,
    ItemCode VARCHAR(50) NOT NULL,
    BatchNumber VARCHAR(36),
    BatchNumber2 VARCHAR(36),
    BestBeforeDate DATETIME,
    QualityStatusCode VARCHAR(8) NOT NULL DEFAULT 'OK',
    Quantity DECIMAL(19,6) NOT NULL
);

-- SAP Business One documents: issues for production (OIGE) and receipts from production (OIGN).
CREATE TABLE OIGE (
    DocEntry INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    DocDate DATETIME NOT NULL
);

CREATE TABLE IGE1 (
    DocEntry INT NOT NULL,
    LineNum INT NOT NULL,
    BaseEntry INT NOT NULL,
    ItemCode VARCHAR(50) NOT NULL,
    Quantity DECIMAL(19,6) NOT NULL,
    StorageLocation VARCHAR(20),
    LogUnitIdentKey INT,
    BatchNumber VARCHAR(36),
    PRIMARY KEY (DocEntry, LineNum)
);

CREATE TABLE OIGN (
    DocEntry INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    DocDate DATETIME NOT NULL
);

CREATE TABLE IGN1 (
    DocEntry INT NOT NULL,
    LineNum INT NOT NULL,
    BaseEntry INT NOT NULL,
    ItemCode VARCHAR(50) NOT NULL,
    Quantity DECIMAL(19,6) NOT NULL,
    StorageLocation VARCHAR(20),
    LogUnitIdentKey INT,
    BatchNumber VARCHAR(36),
    PRIMARY KEY (DocEntry, LineNum)
);

-- Warehouse add-on (PriteDor issue interface and route release): lost-and-found locations, the
-- interface monitor, routes, pick list proposals, pick lists and their lines; SAP Business One
-- deliveries (ODLN/DLN1).
ALTER TABLE TORDENIA_OSLO ADD LostAndFound CHAR(1) NOT NULL DEFAULT 'N';

CREATE TABLE TORDENIA_IMON (
    DocEntry INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    FileName VARCHAR(254),
    ProcessType VARCHAR(20),
    Message VARCHAR(2000),
    ResultDocEntry INT,
    StartTime DATETIME,
    EndTime DATETIME
);

CREATE TABLE TORDENIA_RTHE (
    DocEntry INT NOT NULL PRIMARY KEY,
    RouteDate DATETIME NOT NULL,
    TemplateCode VARCHAR(20),
    Description VARCHAR(100),
    Canceled CHAR(1) NOT NULL DEFAULT 'N',
    DocStatus CHAR(1) NOT NULL DEFAULT 'O'
);

CREATE TABLE TORDENIA_PLPH (
    DocEntry INT NOT NULL PRIMARY KEY,
    RouteLineDocEntry INT,
    ShippingID INT NOT NULL,
    DocStatus CHAR(1) NOT NULL DEFAULT 'O'
);

CREATE TABLE TORDENIA_PLHE (
    DocEntry INT NOT NULL PRIMARY KEY,
    CardCode VARCHAR(15) NOT NULL,
    RouteKey INT,
    PickListProposalEntry INT,
    PickListStatus CHAR(1) NOT NULL,
    DocStatus CHAR(1) NOT NULL DEFAULT 'O'
);

CREATE TABLE TORDENIA_PLLI (
    DocEntry INT NOT NULL,
    LineNum INT NOT NULL,
    ItemCode VARCHAR(50) NOT NULL,
    Quantity DECIMAL(19,6) NOT NULL,
    StorageLocation VARCHAR(20),
    LogUnitIdentKey INT,
    BatchNumber VARCHAR(36),
    LineStatus CHAR(1) NOT NULL DEFAULT 'O',
    PRIMARY KEY (DocEntry, LineNum)
);

CREATE TABLE ODLN (
    DocEntry INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    CardCode VARCHAR(15) NOT NULL,
    DocDate DATETIME NOT NULL
);

CREATE TABLE DLN1 (
    DocEntry INT NOT NULL,
    LineNum INT NOT NULL,
    BaseEntry INT NOT NULL,
    BaseLine INT NOT NULL,
    ItemCode VARCHAR(50) NOT NULL,
    Quantity DECIMAL(19,6) NOT NULL,
    StorageLocation VARCHAR(20),
    LogUnitIdentKey INT,
    BatchNumber VARCHAR(36),
    PRIMARY KEY (DocEntry, LineNum)
);

-- Warehouse add-on: the reports printed on an event (its print report setup); no line is every line.
CREATE TABLE TORDENIA_PREP (
    Code VARCHAR(20) NOT NULL PRIMARY KEY,
    EventType VARCHAR(20) NOT NULL,
    ProductionLineCode VARCHAR(20),
    ReportCode VARCHAR(50) NOT NULL,
    PrinterName VARCHAR(100)
);
