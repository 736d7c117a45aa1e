-- Sample rows of the company database stand-in: the few rows a person needs to try the programs.
-- The start script loads this one file into both company databases.

-- Both robots: the interfaces' input and output folders.
INSERT INTO TORDENIA_CONF (Code, ConfigValue, ConvertorCode) VALUES
    ('IM_I_PTH', '/tmp/interfaces/in', 'CONVSTR'),
    ('IM_O_PTH', '/tmp/interfaces/out', 'CONVSTR');

-- BelviRio (ProductionRobot): juice BR-JUICE (batch and best before date managed) made on line BR-L1
-- by order 5001 from 2 BR-APPLE and 1 BR-BOTTLE each, both waiting on the line's input location.
-- The order's items move to the line before producing; the output label is "printed" by the log.
INSERT INTO OITM (ItemCode, ItemName, ManBtchNum, U_TORDENIA_BBD, U_TORDENIA_CUDE) VALUES
    ('BR-JUICE', 'Apple juice 1 l', 'Y', 'Y', 'Apple juice 1 l'),
    ('BR-APPLE', 'Apples (kg)', 'N', 'N', 'Apples (kg)'),
    ('BR-BOTTLE', 'Bottle 1 l', 'N', 'N', 'Bottle 1 l');
INSERT INTO TORDENIA_OSLO (Code) VALUES ('BR-IN1'), ('BR-PL1'), ('BR-OUT1');
INSERT INTO TORDENIA_OSPL (Code, InputLocationCode, ProductionLocationCode, OutputLocationCode) VALUES ('BR-L1', 'BR-IN1', 'BR-PL1', 'BR-OUT1');
INSERT INTO OWOR (DocEntry, DocNum, ItemCode, Type, PlannedQty, U_TORDENIA_PLCD) VALUES (5001, 5001, 'BR-JUICE', 'S', 100, 'BR-L1');
INSERT INTO WOR1 (DocEntry, LineNum, ItemCode, BaseQty, PlannedQty) VALUES
    (5001, 0, 'BR-APPLE', 2, 200),
    (5001, 1, 'BR-BOTTLE', 1, 100);
INSERT INTO TORDENIA_INVE (StorageLocation, ItemCode, BatchNumber, BestBeforeDate, Quantity) VALUES
    ('BR-IN1', 'BR-APPLE', 'AP-01', '2030-01-31', 150),
    ('BR-IN1', 'BR-BOTTLE', NULL, NULL, 80);
INSERT INTO TORDENIA_CONF (Code, ConfigValue, ConvertorCode) VALUES
    ('OSE_1LOC', 'N', 'CONVSTR'),
    ('PRD_AUTOMOVE', 'Y', 'CONVSTR'),
    ('PRD_MOVEREST', 'N', 'CONVSTR');
INSERT INTO TORDENIA_PREP (Code, EventType, ProductionLineCode, ReportCode, PrinterName) VALUES ('BR-LU', 'Produce', NULL, 'Logistic unit label', 'Label printer BR-L1');

-- PriteDor: tomato sauce PD-SAUCE made on line PD-L1 by order 4001 (batch PD4001) from PD-TOMATO
-- (free stock, loose and on two pallets) and PD-OIL (in tank 7); a CC file's line 1 is received on
-- LC01IN. The receipt robot takes OF_IN_4001_<datetime>.csv; the issue interface (PRDIS-GR, registered
-- by AddUpdateData) reads /tmp/interfaces/issue. Route 4001 has three packed pick lists in two
-- shipping groups (proposals 4011 and 4012), their stock on PD-DISPATCH.
INSERT INTO OITM (ItemCode, ItemName) VALUES
    ('PD-SAUCE', 'Tomato sauce 5 l'),
    ('PD-TOMATO', 'Tomatoes (kg)'),
    ('PD-OIL', 'Olive oil (l)');
INSERT INTO TORDENIA_QUST (Code, CanBeUsedForProduction) VALUES ('OK', 'Y'), ('QC', 'N');
INSERT INTO TORDENIA_OSLO (Code, TankNr) VALUES ('PD-RAW', NULL), ('PD-TANK7', '7'), ('LC01IN', NULL), ('PD-DISPATCH', NULL);
INSERT INTO TORDENIA_OSPL (Code, InputLocationCode, ProductionLocationCode, OutputLocationCode) VALUES ('PD-L1', 'PD-RAW', 'PD-RAW', 'LC01IN');
INSERT INTO OWOR (DocEntry, DocNum, ItemCode, PlannedQty, U_TORDENIA_PLCD, U_TORDENIA_BTCH) VALUES (4001, 4001, 'PD-SAUCE', 100, 'PD-L1', 'PD4001');
INSERT INTO WOR1 (DocEntry, LineNum, ItemCode, BaseQty, PlannedQty) VALUES
    (4001, 0, 'PD-TOMATO', 2, 200),
    (4001, 1, 'PD-OIL', 0.1, 10);
INSERT INTO TORDENIA_LUID (InternalKey, SSCC) VALUES (4001, '000000000000040013'), (4002, '000000000000040020');
INSERT INTO TORDENIA_INVE (StorageLocation, LogUnitIdentKey, ItemCode, BatchNumber, BestBeforeDate, Quantity) VALUES
    ('PD-RAW', NULL, 'PD-TOMATO', 'T-00', '2030-01-31', 50),
    ('PD-RAW', 4001, 'PD-TOMATO', 'T-01', '2030-02-28', 120),
    ('PD-RAW', 4002, 'PD-TOMATO', 'T-02', '2030-03-31', 120),
    ('PD-TANK7', NULL, 'PD-OIL', 'O-01', '2030-06-30', 30),
    ('PD-DISPATCH', NULL, 'PD-SAUCE', 'S-01', '2030-12-31', 40);
INSERT INTO TORDENIA_EXTP (Code, Name, ExtensionCode, ConvertorCode, DefaultValue, Value, ParamKey) VALUES
    ('PRDIS-GR.IM_I_PTH', 'Input path', 'PRDIS-GR', 'CONVSTR', '', '/tmp/interfaces/issue', 'IM_I_PTH');
INSERT INTO TORDENIA_RTHE (DocEntry, RouteDate, TemplateCode, Description) VALUES (4001, '2030-01-15', 'NORTH', 'North tour');
INSERT INTO TORDENIA_PLPH (DocEntry, RouteLineDocEntry, ShippingID) VALUES (4011, 4001, 1), (4012, 4001, 2);
INSERT INTO TORDENIA_PLHE (DocEntry, CardCode, RouteKey, PickListProposalEntry, PickListStatus) VALUES
    (4021, 'C20000', 4001, 4011, 'K'),
    (4022, 'C30000', 4001, 4011, 'L'),
    (4023, 'C20000', 4001, 4012, 'E');
INSERT INTO TORDENIA_PLLI (DocEntry, LineNum, ItemCode, Quantity, StorageLocation, BatchNumber) VALUES
    (4021, 0, 'PD-SAUCE', 10, 'PD-DISPATCH', 'S-01'),
    (4022, 0, 'PD-SAUCE', 5, 'PD-DISPATCH', 'S-01'),
    (4023, 0, 'PD-SAUCE', 8, 'PD-DISPATCH', 'S-01');
