/*
 * Creates and migrates the schema of a SQLite database through Dapper. CheckDb drops and recreates
 * every table its script defines except Reasons, so those tables come back empty. It then adds the
 * IssueReports trimming trigger and runs DbStructure.InsertVersionInTable. CheckComplianceDb opens
 * the same kind of file and brings an existing schema forward step by step: it repairs Versions,
 * creates missing tables, migrates AdvancedSettings into ParcelLockerSettings, adds and removes
 * columns, and recreates the trigger if it is absent. Both methods build their own connection from
 * the file path, run raw SQL scripts wrapped in BEGIN/COMMIT, and close the connection in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Dapper;
using IxdaFen.BasicStructure.DataAccess.Helpers;
using IxdaFen.BasicStructure.Entities;
using Mint.Hardware.ProximitySensor.Entities.Response;
using Serilog;
using IxdaFen.BasicStructure.Helpers;
using Mint.Hardware.Locks.Entities.Responses;

namespace IxdaFen.BasicStructure.DataAccess;

/// <summary>
/// Holds only static members and keeps no state between calls; every public method opens, uses and
/// disposes its own connection.
/// </summary>
internal class DbCreator
{
    /// <summary>
    /// Because this is an expression-bodied property, ForContext runs on every access against
    /// whatever Log.Logger holds at that moment, so a global logger configured after this type
    /// loads is still used.
    /// </summary>
    private static ILogger Logger => Log.Logger.ForContext(typeof(DbCreator));
    /// <summary>
    /// This function ensure that all the tables exist in the dataBaseFile provided
    /// </summary>
    /// <param name="dataBaseFile"></param>
    public static void CheckDb(string dataBaseFile)
    {

        // Logged before the null check, so a call with an empty path still leaves this entry in
        // the log.
        Logger.Here().Information("DbCreator CheckDb Start");
        // A null or empty path makes CheckDb a no-op: no connection is opened and no schema is
        // touched.
        if (String.IsNullOrEmpty(dataBaseFile))
            return;

        // Only logs whether a file already exists next to the application; the result does not
        // change what follows, and the script below runs either way.
        if (File.Exists(Path.Combine(AppContext.BaseDirectory, dataBaseFile)))
        {
            Logger.Here().Information("existDBOnInit");
        }

        // The path is resolved the same way in CheckComplianceDb. A bare file name such as
        // "app.db" has no directory part and is placed under AppContext.BaseDirectory, while a
        // value such as "data/app.db" is passed to SQLite unchanged. The path is wrapped in double
        // quotes inside the connection string.
        IDbConnection connection;

        if (string.IsNullOrWhiteSpace(Path.GetDirectoryName(dataBaseFile)))
            connection = new System.Data.SQLite.SQLiteConnection("Data Source=\"" + Path.Combine(AppContext.BaseDirectory, dataBaseFile) + "\"");
        else
            connection = new System.Data.SQLite.SQLiteConnection("Data Source=\"" + dataBaseFile + "\"");

        // The connection is opened before the try, so the finally below only covers failures that
        // occur after a successful Open.
        connection.Open();
        try
        {
            //Add the Schema of the Database In initialization. If the tables are not written propperly it fails since dapper mixes the namespaces

            Logger.Here().Information("Create Schema Database Start");
            // Each DROP TABLE IF EXISTS is followed by its CREATE, so rows in these tables are
            // discarded on every call; Reasons has no DROP and keeps its rows. SQLite accepts
            // foreign keys that name tables created later in the same script, such as
            // BoxInfoDetails referring to Boxes. At the end, the trigger keeps IssueReports near
            // 1000 rows.
            connection.Execute(@"
				BEGIN TRANSACTION;	
					DROP TABLE IF EXISTS ""BoxInfoDetails"";
					CREATE TABLE IF NOT EXISTS ""BoxInfoDetails"" (
						""Id""	TEXT NOT NULL UNIQUE,
						""BoxId""	TEXT NOT NULL,					
						""UserId""	TEXT NULL,		
						""Action""	TEXT NOT NULL,
						""Description""	TEXT,
						""ParcelId""	TEXT NULL,					
						""ParcelItemId""	TEXT NULL,					
						""ParcelItemNumber""	TEXT NULL,
						""ParcelItemStatus""	INTEGER NULL,	
						""Page""	INTEGER NOT NULL DEFAULT 0,
						""IsSync""	INTEGER NOT NULL DEFAULT 0,
						""IsOnline""	INTEGER NOT NULL DEFAULT 0,
						""DateTime""	TEXT NOT NULL,
						PRIMARY KEY(""Id""),
						FOREIGN KEY(""BoxId"") REFERENCES ""Boxes""(""Id"")
					);				
					DROP TABLE IF EXISTS ""Stacks"";
					CREATE TABLE IF NOT EXISTS ""Stacks"" (
						""Id""	TEXT NOT NULL UNIQUE,
						""Number""	INTEGER NOT NULL,
						""Description""	TEXT,
						""OrderBy""	INTEGER NOT NULL DEFAULT 1,
						""Type""	INTEGER NOT NULL DEFAULT 1,
						""Options""	TEXT DEFAULT '{}',
						PRIMARY KEY(""Id"")
					);	
					DROP TABLE IF EXISTS ""Locks"";
					CREATE TABLE IF NOT EXISTS ""Locks"" (
						""Id""	TEXT NOT NULL UNIQUE,
						""ControllerId""	TEXT NOT NULL,
						""HardwareId""	INTEGER NOT NULL,
						""BoxId""	TEXT,
						""Disable""	INTEGER NOT NULL DEFAULT 0,
						PRIMARY KEY(""Id""),
						FOREIGN KEY(""BoxId"") REFERENCES ""Boxes""(""Id""),
						FOREIGN KEY(""ControllerId"") REFERENCES ""Controllers""(""Id"")
					);
					DROP TABLE IF EXISTS ""Controllers"";
					CREATE TABLE IF NOT EXISTS ""Controllers"" (
						""Id""	TEXT NOT NULL UNIQUE,
						""SlaveId""	INTEGER NOT NULL,
						""PortName""	TEXT NOT NULL,
						""BoundRate""	INTEGER NOT NULL,
						""FirmwareVersion"" INTEGER NOT NULL,
						""HardwareVersion"" INTEGER NOT NULL DEFAULT 0,
						""SerialNumber"" TEXT NOT NULL DEFAULT 0,
						""IsWorking"" INTEGER NOT NULL DEFAULT 1,
						""CommunicationProtocol"" INTEGER NOT NULL DEFAULT 1,
						PRIMARY KEY(""Id"")
					);
					DROP TABLE IF EXISTS ""Boxes"";
					CREATE TABLE IF NOT EXISTS ""Boxes"" (
						""Id""	TEXT NOT NULL UNIQUE,
						""Number""	INTEGER NOT NULL,
						""StackId""	TEXT NOT NULL,
						""Type""	INTEGER NOT NULL DEFAULT 0,
						""Size""	INTEGER NOT NULL DEFAULT 1,
						""Width""	INTEGER NOT NULL DEFAULT 4,
						""DesireTemperature"" REAL DEFAULT NULL,
						""Deviation"" REAL DEFAULT NULL,
						""OpenTime"" REAL DEFAULT NULL,
						""Disable""	REAL DEFAULT 0,
						""OrderBy""	INTEGER NOT NULL DEFAULT 0,
						""IsMaster"" INTEGER NOT NULL DEFAULT 0,
						""Status""	TEXT NOT NULL,
						FOREIGN KEY(""StackId"") REFERENCES ""Stacks""(""Id""),
						PRIMARY KEY(""Id"")
					);	
					DROP TABLE IF EXISTS ""BoxClientStatistic"";
					CREATE TABLE IF NOT EXISTS ""BoxClientStatistic"" (
						""Id""	TEXT NOT NULL UNIQUE,
						""BoxId"" TEXT NOT NULL,
						""Date"" TEXT NOT NULL,
						""QuantityOfUse"" INTEGER NOT NULL,
						""TotalTime""	INTEGER NOT NULL,
						PRIMARY KEY(""Id""),
						FOREIGN KEY(""BoxId"") REFERENCES ""Boxes""(""Id"")
					);
					DROP TABLE IF EXISTS ""Intrusions"";
	                CREATE TABLE IF NOT EXISTS ""Intrusions"" (
                		""Id""	TEXT NOT NULL UNIQUE,
                		""BoxId"" TEXT NOT NULL,
                		""LockId"" TEXT NOT NULL UNIQUE,
                		""DateTime"" TEXT NOT NULL,
                		""CreatedAt"" TEXT NOT NULL,
                		""UpdatedAt"" TEXT NOT NULL,
                		""Status"" INTEGER NOT NULL DEFAULT 0,
						""CheckedByUser"" TEXT NOT NULL,
						""IsSync""	INTEGER NOT NULL DEFAULT 0,
                		PRIMARY KEY(""Id""),
                		FOREIGN KEY(""BoxId"") REFERENCES ""Boxes""(""Id"")
                		FOREIGN KEY(""LockId"") REFERENCES ""Locks""(""Id"")
	                );
					DROP TABLE IF EXISTS ""ParcelLockerSettings"";
	                CREATE TABLE IF NOT EXISTS ""ParcelLockerSettings"" (
						""Id""	TEXT NOT NULL UNIQUE,
						""Key"" TEXT,
                		""ValueType"" TEXT,
						""Value"" TEXT,
                		""Enabled"" INTEGER NOT NULL DEFAULT 0,
                		""Order"" INTEGER NOT NULL DEFAULT 0,
                		PRIMARY KEY(""Id"")
	                ); 
					DROP TABLE IF EXISTS ""StacksLight"";
	                CREATE TABLE IF NOT EXISTS ""StacksLight"" (
						""Id""	TEXT NOT NULL UNIQUE,
						""StackId""	TEXT NOT NULL,
						""ControllerSlaveId"" INTEGER DEFAULT NULL,
						""StartRange"" INTEGER NOT NULL DEFAULT 0,
                		""EndRange"" INTEGER NOT NULL DEFAULT 0,
                		""Enabled"" INTEGER NOT NULL DEFAULT 1,
                		PRIMARY KEY(""Id""),
						FOREIGN KEY(""StackId"") REFERENCES ""Stacks""(""Id"")
	                ); 
					DROP TABLE IF EXISTS ""BoxesLight"";
	                CREATE TABLE IF NOT EXISTS ""BoxesLight"" (
						""Id""	TEXT NOT NULL UNIQUE,
						""BoxId""	TEXT NOT NULL,
						""StartRange""  INTEGER NOT NULL DEFAULT 0,
						""EndRange""  INTEGER NOT NULL DEFAULT 0,
						""CountLed""  INTEGER NOT NULL DEFAULT 1,
                		""Enabled"" INTEGER NOT NULL DEFAULT 1,
                		PRIMARY KEY(""Id""),
						FOREIGN KEY(""BoxId"") REFERENCES ""Boxes""(""Id"")
	                );
					CREATE TABLE IF NOT EXISTS ""Reasons"" (
						""Id""	TEXT NOT NULL UNIQUE,
						""Title""  TEXT,
						""Type""  INTEGER NOT NULL DEFAULT 0,
                		PRIMARY KEY(""Id"")
	                );
					DROP TABLE IF EXISTS ""Versions"";
					CREATE TABLE IF NOT EXISTS ""Versions"" (
						""Id""	TEXT NOT NULL UNIQUE,			
						""Version""	TEXT NOT NULL,
						""Description""	TEXT,
						""CreatedAt"" TEXT,
						""UpdatedAt"" TEXT,
						PRIMARY KEY(""Id"")
					);	
					DROP TABLE IF EXISTS ""IssueReports"";
					CREATE TABLE IF NOT EXISTS ""IssueReports"" (
						""Id"" TEXT NOT NULL UNIQUE,
						""Type"" INTEGER NOT NULL DEFAULT 0,					
						""LogLevel"" INTEGER NOT NULL DEFAULT 0,					
						""Description""	TEXT,
						""IsSync"" INTEGER NOT NULL DEFAULT 0,
						""CreatedAt"" TEXT NOT NULL,
						PRIMARY KEY(""Id"")
					);	
					DROP TABLE IF EXISTS ""ProximitySensorControllers"";
					CREATE TABLE IF NOT EXISTS ""ProximitySensorControllers"" (
						""Id""	TEXT NOT NULL UNIQUE,
						""SlaveId""	INTEGER NOT NULL,
						""PortName""	TEXT NOT NULL,
						""BoundRate""	INTEGER NOT NULL,
						""FirmwareVersion"" INTEGER NOT NULL,
						""SoftwareVersion"" INTEGER NOT NULL DEFAULT 0,
						""HardwareVersion"" INTEGER NOT NULL DEFAULT 0,
						""SerialNumber"" TEXT NOT NULL DEFAULT 0,
						""IsWorking"" INTEGER NOT NULL DEFAULT 1,
						PRIMARY KEY(""Id"")
					);
					DROP TABLE IF EXISTS ""ProximitySensors"";
					CREATE TABLE IF NOT EXISTS ""ProximitySensors"" (
						""Id""	TEXT NOT NULL UNIQUE,
						""ControllerId""	TEXT NOT NULL,
						""BoxId""	TEXT,
						""HardwareId""	INTEGER NOT NULL,
						""Disable""	INTEGER NOT NULL DEFAULT 0,
						PRIMARY KEY(""Id""),
						FOREIGN KEY(""BoxId"") REFERENCES ""Boxes""(""Id""),
						FOREIGN KEY(""ControllerId"") REFERENCES ""ProximitySensorControllers""(""Id"")
					);

					CREATE TRIGGER IF NOT EXISTS ""IssueReportsCountTrigger"" 
					BEFORE INSERT ON ""IssueReports"" 
					WHEN(SELECT COUNT(*) FROM ""IssueReports"") >= 1000
					BEGIN
						DELETE FROM ""IssueReports""
						WHERE[Id] = 
						(SELECT[Id]
							FROM ""IssueReports""
      						ORDER BY [CreatedAt]
							ASC LIMIT 1);
					END;
				COMMIT;
			");
            // Runs only after the script above has committed, so it works against the freshly
            // recreated and still empty Versions table.
            connection.Execute(DbStructure.InsertVersionInTable);
        }
        finally
        {
            // Close and Dispose sit in finally, so the database file is released even when the
            // schema script or the version insert throws.
            connection.Close();
            connection.Dispose();
        }
    }

    /// <summary>
    /// This function ensures that all compliance exist in the version in which we are working
    /// </summary>
    /// <param name="dataBaseFile"></param>
    public static void CheckComplianceDb(string dataBaseFile)
    {

        // Unlike CheckDb there is no early return here; a null path makes Path.GetDirectoryName
        // return null, and the resulting Path.Combine call throws.
        IDbConnection connection;
        if (string.IsNullOrWhiteSpace(Path.GetDirectoryName(dataBaseFile)))
            connection = new System.Data.SQLite.SQLiteConnection("Data Source=\"" + Path.Combine(AppContext.BaseDirectory, dataBaseFile) + "\"");
        else
            connection = new System.Data.SQLite.SQLiteConnection("Data Source=\"" + dataBaseFile + "\"");

        // The order of the following steps matters. Versions is repaired first. Tables are then
        // created before CheckColumns alters them. DeleteColumns rebuilds IssueReports, and
        // because dropping a table in SQLite also drops its triggers, CheckTriggers has to run
        // after it.
        connection.Open();
        try
        {
            //Add the Schema of the Database In initialization. If the tables are not written propperly it fails since dapper mixes the namespaces
            CheckValidTable(connection);
            // Creates missing tables and runs the AdvancedSettings migration before any column is
            // added to them.
            CheckTables(connection);
            // Adds columns to tables that CheckTables guarantees are present.
            CheckColumns(connection);
            // Rebuilds IssueReports; any trigger on it is lost here and recreated by
            // CheckTriggers.
            DeleteColumns(connection);
            CheckValues(connection);
            // Restores the IssueReports trimming trigger after DeleteColumns may have dropped it.
            CheckTriggers(connection);
            CheckColumnTypes(connection);
        }
        finally
        {
            // As in CheckDb, the file is released even if one of the steps above throws.
            connection.Close();
            connection.Dispose();
        }
    }

    /// <summary>
    /// This function is to create tables.
    /// </summary>
    /// <param name="connection">The open connection to be used.</param>
    private static void CheckTables(IDbConnection connection)
    {
        // IF NOT EXISTS makes this a no-op on a database that already has Reasons, so existing
        // reasons are kept.
        connection.Execute(@"
				BEGIN TRANSACTION;	
					CREATE TABLE IF NOT EXISTS ""Reasons"" (
					""Id""	TEXT NOT NULL UNIQUE,
					""Title""  TEXT,
					""Type""  INTEGER NOT NULL DEFAULT 0,
					PRIMARY KEY(""Id"")
					);                   
				COMMIT;
			");

        // Same idempotent pattern: an existing IssueReports table and its rows are left as they
        // are.
        connection.Execute(@"BEGIN TRANSACTION;	
				CREATE TABLE IF NOT EXISTS ""IssueReports"" (
					""Id"" TEXT NOT NULL UNIQUE,
					""Type"" INTEGER NOT NULL DEFAULT 0,					
					""LogLevel"" INTEGER NOT NULL DEFAULT 0,					
					""Description""	TEXT,
					""IsSync"" INTEGER NOT NULL DEFAULT 0,
					""CreatedAt"" TEXT NOT NULL,
					PRIMARY KEY(""Id"")
				);				
			COMMIT;
			");

        // Besides creating BoxesLight, the script seeds one row per existing box, using the box Id
        // both as the row Id and as BoxId, with both ranges at 0, one LED and the row enabled. For
        // example, a box with Id "b1" yields the row (b1, b1, 0, 0, 1, 1).
        DbCreatorHelper.CheckTableExistAndExecute(connection, "BoxesLight", @"
				BEGIN TRANSACTION;
					CREATE TABLE IF NOT EXISTS ""BoxesLight"" (
						""Id""	TEXT NOT NULL UNIQUE,
						""BoxId""	TEXT NOT NULL,
						""StartRange""  INTEGER NOT NULL DEFAULT 0,
						""EndRange""  INTEGER NOT NULL DEFAULT 0,
						""CountLed""  INTEGER NOT NULL DEFAULT 1,
                		""Enabled"" INTEGER NOT NULL DEFAULT 1,
                		PRIMARY KEY(""Id""),
						FOREIGN KEY(""BoxId"") REFERENCES ""Boxes""(""Id"")
	                );
					INSERT INTO ""BoxesLight"" (
						""Id"",
						""BoxId"",
						""StartRange"",
						""EndRange"",
						""CountLed"",
						""Enabled""
					)
					SELECT ""Id"" , ""Id"" , 0, 0, 1, 1
					FROM ""Boxes"";
				COMMIT;
			");

        // Creates the controller table that ProximitySensors references through ControllerId.
        DbCreatorHelper.CheckTableExistAndExecute(connection, "ProximitySensorControllers", @"
				BEGIN TRANSACTION;
					CREATE TABLE IF NOT EXISTS ""ProximitySensorControllers"" (
						""Id""	TEXT NOT NULL UNIQUE,
						""SlaveId""	INTEGER NOT NULL,
						""PortName""	TEXT NOT NULL,
						""BoundRate""	INTEGER NOT NULL,
						""FirmwareVersion"" INTEGER NOT NULL,
						""SoftwareVersion"" INTEGER NOT NULL DEFAULT 0,
						""HardwareVersion"" INTEGER NOT NULL DEFAULT 0,
						""SerialNumber"" TEXT NOT NULL DEFAULT 0,
						""IsWorking"" INTEGER NOT NULL DEFAULT 1,
						PRIMARY KEY(""Id"")
					);
				COMMIT;
			");

        // Each sensor row points to a ProximitySensorControllers row and optionally to a box,
        // since BoxId may be null.
        DbCreatorHelper.CheckTableExistAndExecute(connection, "ProximitySensors", @"
				BEGIN TRANSACTION;
					CREATE TABLE IF NOT EXISTS ""ProximitySensors"" (
						""Id""	TEXT NOT NULL UNIQUE,
						""ControllerId""	TEXT NOT NULL,
						""BoxId""	TEXT,
						""HardwareId""	INTEGER NOT NULL,
						""Disable""	INTEGER NOT NULL DEFAULT 0,
						PRIMARY KEY(""Id""),
						FOREIGN KEY(""BoxId"") REFERENCES ""Boxes""(""Id""),
						FOREIGN KEY(""ControllerId"") REFERENCES ""ProximitySensorControllers""(""Id"")
					);
				COMMIT;
			");

        // Moves AdvancedSettings into the new ParcelLockerSettings layout. The numeric Type
        // becomes a Key name and a ValueType name, Options becomes Value, and Order is Type+1.
        // Enabled is forced to 1 for types 13 and 20. For example, Type 5 becomes Key
        // 'StackLight', ValueType 'StackAndBoxesLightOptionsModel' and Order 6. A type outside 0
        // to 22 keeps its number in both Key and ValueType. The temp table holds the converted
        // rows while ParcelLockerSettings is dropped and recreated, and AdvancedSettings is
        // dropped at the end.
        DbCreatorHelper.CheckTableExistAndExecute(connection, "ParcelLockerSettings", @"
				BEGIN TRANSACTION;	
					DROP TABLE IF EXISTS ""_TempSettingsTable"";
					CREATE TEMP TABLE _TempSettingsTable (
						""Id""	TEXT NOT NULL UNIQUE,
						""Key"" TEXT,
                		""ValueType"" TEXT,
						""Value"" TEXT,
                		""Enabled"" INTEGER NOT NULL DEFAULT 0,
                		""Order"" INTEGER NOT NULL DEFAULT 0,
                		PRIMARY KEY(""Id"")
					);

					INSERT INTO _TempSettingsTable(""Id"", ""Key"", ""ValueType"", ""Value"", ""Enabled"", ""Order"")
					SELECT 
						[Id] AS 'Id',
						CASE 
						    WHEN [Type] = 0 THEN 'TemperatureHumidity' 
						    WHEN [Type] = 1 THEN 'Fan' 
						    WHEN [Type] = 2 THEN 'HeatingElement' 
						    WHEN [Type] = 3 THEN 'Speaker'
						    WHEN [Type] = 4 THEN 'Siren'
						    WHEN [Type] = 5 THEN 'StackLight' 
						    WHEN [Type] = 6 THEN 'ClimateControl' 
						    WHEN [Type] = 7 THEN 'AirQualitiesSensor' 
						    WHEN [Type] = 8 THEN 'ExternalDevicesCommunicator' 
						    WHEN [Type] = 9 THEN 'PowerMeterSensor' 
						    WHEN [Type] = 10 THEN 'PresenceSensor' 
						    WHEN [Type] = 11 THEN 'DoorSensor' 
						    WHEN [Type] = 12 THEN 'BarcodeScanner' 
						    WHEN [Type] = 13 THEN 'Intrusion' 
						    WHEN [Type] = 14 THEN 'LocksStatusControl' 
						    WHEN [Type] = 15 THEN 'MasterStackLight' 
						    WHEN [Type] = 16 THEN 'MainLight' 
						    WHEN [Type] = 17 THEN 'ScreenAdvertisement' 
						    WHEN [Type] = 18 THEN 'RgbLedStrip' 
						    WHEN [Type] = 19 THEN 'Printer' 
						    WHEN [Type] = 20 THEN 'Display' 
						    WHEN [Type] = 21 THEN 'SurveillanceCameras' 
						    WHEN [Type] = 22 THEN 'FaceCamera' 
						    ELSE [Type] 
						END AS 'Key',
						CASE 
						    WHEN [Type] = 0 THEN 'TempHumOptionsModel' 
						    WHEN [Type] = 1 THEN 'FanOptionsModel' 
						    WHEN [Type] = 2 THEN 'HeatElemOptionsModel' 
						    WHEN [Type] = 3 THEN 'SpeakerOptionsModel'
						    WHEN [Type] = 4 THEN 'SirenOptionsModel'
						    WHEN [Type] = 5 THEN 'StackAndBoxesLightOptionsModel' 
						    WHEN [Type] = 6 THEN 'ClimateControlOptionsModel' 
						    WHEN [Type] = 7 THEN 'AirQualitiesSensorOptionsModel' 
						    WHEN [Type] = 8 THEN 'ExternalDevicesOptionsModel' 
						    WHEN [Type] = 9 THEN 'PowerMeterOptionsModel' 
						    WHEN [Type] = 10 THEN 'PresenceOptionsModel' 
						    WHEN [Type] = 11 THEN 'DoorOptionsModel' 
						    WHEN [Type] = 12 THEN 'BarcodeScannerOptionsModel' 
						    WHEN [Type] = 13 THEN 'IntrusionOptionsModel' 
						    WHEN [Type] = 14 THEN 'LocksStatusControlOptionsModel' 
						    WHEN [Type] = 15 THEN 'MasterStackLightOptionsModel' 
						    WHEN [Type] = 16 THEN 'MainLightOptionsModel' 
						    WHEN [Type] = 17 THEN 'ScreenAdvertisementOptionsModel' 
						    WHEN [Type] = 18 THEN 'RgbLedStripOptionsModel' 
						    WHEN [Type] = 19 THEN 'PrinterOptionsModel' 
						    WHEN [Type] = 20 THEN 'DisplayOptionsModel' 
						    WHEN [Type] = 21 THEN 'SurveillanceCamerasOptionsModel' 
						    WHEN [Type] = 22 THEN 'FaceCameraOptionsModel' 
						    ELSE [Type] 
						END AS 'ValueType',
						[Options] AS 'Value',

						CASE
						    WHEN [Type] = 13 THEN 1 
							WHEN [Type] = 20 THEN 1 
						    ELSE [Enabled] 
						END AS 'Enabled',

						([Type]+1) AS 'Order'
					FROM [AdvancedSettings];

					DROP TABLE IF EXISTS ""ParcelLockerSettings"";
					CREATE TABLE IF NOT EXISTS ""ParcelLockerSettings"" (
						""Id""	TEXT NOT NULL UNIQUE,
						""Key"" TEXT,
                		""ValueType"" TEXT,
                		""Value"" TEXT,
						""Enabled"" INTEGER NOT NULL DEFAULT 0,
						""Order"" INTEGER NOT NULL DEFAULT 0,
                		PRIMARY KEY(""Id"")
					);

					INSERT INTO ParcelLockerSettings(""Id"", ""Key"", ""ValueType"", ""Value"", ""Enabled"", ""Order"")
					SELECT [Id], [Key], [ValueType], [Value], [Enabled], [Order]
					FROM _TempSettingsTable;

					DROP TABLE AdvancedSettings;
					DROP TABLE _TempSettingsTable;
				COMMIT;
			");
        // The script only drops the old IntrusionInfo table; its rows are not copied anywhere.
        DbCreatorHelper.CheckTableNotExistAndExecute(connection, "IntrusionInfo", @"
				BEGIN TRANSACTION;
					DROP TABLE IntrusionInfo;
				COMMIT;
			");
        // LockId is UNIQUE, so this table can hold at most one intrusion row per lock.
        DbCreatorHelper.CheckTableExistAndExecute(connection, "Intrusions", @"
				BEGIN TRANSACTION;
					CREATE TABLE IF NOT EXISTS ""Intrusions"" (
						""Id""	TEXT NOT NULL UNIQUE,
						""BoxId"" TEXT NOT NULL,
						""LockId"" TEXT NOT NULL UNIQUE,
						""DateTime"" TEXT NOT NULL,
						""CreatedAt"" TEXT NOT NULL,
						""UpdatedAt"" TEXT NOT NULL,
						""Status"" INTEGER NOT NULL DEFAULT 0,
						""CheckedByUser"" TEXT NOT NULL,
						""IsSync""	INTEGER NOT NULL DEFAULT 0,
                		PRIMARY KEY(""Id""),
						FOREIGN KEY(""BoxId"") REFERENCES ""Boxes""(""Id"")
						FOREIGN KEY(""LockId"") REFERENCES ""Locks""(""Id"")
	                );
				COMMIT;
			");
    }

    /// <summary>
    /// Checks Versions against the five columns its current layout needs. The repair script drops
    /// and recreates the table, so any version rows already stored there are discarded.
    /// </summary>
    private static void CheckValidTable(IDbConnection connection)
    {
        // These names match the columns created by the script below and by the Versions table in
        // CheckDb.
        var requiredColumns = new List<string>{ "Id", "Version", "Description", "CreatedAt", "UpdatedAt" };
        DbCreatorHelper.CheckListColumnsAndExecute(connection, "Versions", requiredColumns, @"BEGIN TRANSACTION;	
				DROP TABLE IF EXISTS ""Versions"";
				CREATE TABLE IF NOT EXISTS ""Versions"" (
					""Id""	TEXT NOT NULL UNIQUE,			
					""Version""	TEXT NOT NULL,
					""Description""	TEXT,
					""CreatedAt"" TEXT,
					""UpdatedAt"" TEXT,
					PRIMARY KEY(""Id"")
				);				
			COMMIT;
			");
    }
    /// <summary>
    /// This function is to add missing columns to existing tables.
    /// </summary>
    /// <param name="connection">The open connection to be used.</param>
    private static void CheckColumns(IDbConnection connection)
    {
        // Each call pairs a table and column with an ALTER TABLE ADD COLUMN. SQLite only accepts
        // an added NOT NULL column when it has a non-null default, which is why every NOT NULL
        // column here carries a DEFAULT that existing rows take.
        DbCreatorHelper.CheckColumns(connection, "BoxInfoDetails", "IsSync", @"BEGIN TRANSACTION;	
				ALTER TABLE ""BoxInfoDetails"" ADD COLUMN ""IsSync"" INTEGER NOT NULL DEFAULT 0;		
			COMMIT;
			");
        DbCreatorHelper.CheckColumns(connection, "BoxInfoDetails", "Page", @"BEGIN TRANSACTION;	
				ALTER TABLE ""BoxInfoDetails"" ADD COLUMN ""Page"" INTEGER NOT NULL DEFAULT 0;		
			COMMIT;
			");
        DbCreatorHelper.CheckColumns(connection, "BoxInfoDetails", "ParcelId", @"BEGIN TRANSACTION;	
				ALTER TABLE ""BoxInfoDetails"" ADD COLUMN ""ParcelId""	TEXT NULL;		
			COMMIT;
			");
        DbCreatorHelper.CheckColumns(connection, "BoxInfoDetails", "ParcelItemId", @"BEGIN TRANSACTION;	
				ALTER TABLE ""BoxInfoDetails"" ADD COLUMN ""ParcelItemId""	TEXT NULL;		
			COMMIT;
			");
        DbCreatorHelper.CheckColumns(connection, "BoxInfoDetails", "ParcelItemNumber", @"BEGIN TRANSACTION;	
				ALTER TABLE ""BoxInfoDetails"" ADD COLUMN ""ParcelItemNumber""	TEXT NULL;	
			COMMIT;
			");
        DbCreatorHelper.CheckColumns(connection, "BoxInfoDetails", "ParcelItemStatus", @"BEGIN TRANSACTION;	
				ALTER TABLE ""BoxInfoDetails"" ADD COLUMN ""ParcelItemStatus""	INTEGER NULL;		
			COMMIT;
			");
        DbCreatorHelper.CheckColumns(connection, "BoxInfoDetails", "IsOnline", @"BEGIN TRANSACTION;	
				ALTER TABLE ""BoxInfoDetails"" ADD COLUMN ""IsOnline"" INTEGER NOT NULL DEFAULT 0;		
			COMMIT;
			");
        // The Controllers table built by CheckDb has no SoftwareVersion column; this ALTER adds it
        // with 0 for every existing controller.
        DbCreatorHelper.CheckColumns(connection, "Controllers", "SoftwareVersion", @"
			BEGIN TRANSACTION;	
				ALTER TABLE ""Controllers"" ADD COLUMN ""SoftwareVersion"" INTEGER NOT NULL DEFAULT 0;		
			COMMIT;
			");
        DbCreatorHelper.CheckColumns(connection, "Controllers", "HardwareVersion", @"
			BEGIN TRANSACTION;	
				ALTER TABLE ""Controllers"" ADD COLUMN ""HardwareVersion"" INTEGER NOT NULL DEFAULT 0;		
			COMMIT;
			");
        DbCreatorHelper.CheckColumns(connection, "Controllers", "SerialNumber", @"
			BEGIN TRANSACTION;	
				ALTER TABLE ""Controllers"" ADD COLUMN ""SerialNumber"" TEXT NOT NULL DEFAULT 0;		
			COMMIT;
			");
        DbCreatorHelper.CheckColumns(connection, "Controllers", "IsWorking", @"
			BEGIN TRANSACTION;	
				ALTER TABLE ""Controllers"" ADD COLUMN ""IsWorking"" INTEGER NOT NULL DEFAULT 1;		
			COMMIT;
			");

        // Existing controllers get protocol value 1, the same default the CheckDb schema declares.
        DbCreatorHelper.CheckColumns(connection, "Controllers", "CommunicationProtocol", @"
			BEGIN TRANSACTION;	
				ALTER TABLE ""Controllers"" ADD COLUMN ""CommunicationProtocol"" INTEGER NOT NULL DEFAULT 1;		
			COMMIT;
			");

        // Declared without NOT NULL, so existing stack lights get NULL here rather than a default
        // number.
        DbCreatorHelper.CheckColumns(connection, "StacksLight", "ControllerSlaveId", @"
				BEGIN TRANSACTION;	
					ALTER TABLE ""StacksLight"" ADD COLUMN ""ControllerSlaveId"" INTEGER DEFAULT NULL;		
				COMMIT;
			");
        // These two ranges match the columns CheckTables creates for a new BoxesLight table, and
        // existing rows get 0 for both.
        DbCreatorHelper.CheckColumns(connection, "BoxesLight", "StartRange", @"
			BEGIN TRANSACTION;	
				ALTER TABLE ""BoxesLight"" ADD COLUMN ""StartRange"" INTEGER NOT NULL DEFAULT 0;		
			COMMIT;
			");

        DbCreatorHelper.CheckColumns(connection, "BoxesLight", "EndRange", @"
			BEGIN TRANSACTION;	
				ALTER TABLE ""BoxesLight"" ADD COLUMN ""EndRange"" INTEGER NOT NULL DEFAULT 0;		
			COMMIT;
			");


    }




    /// <summary>
    /// Removes ParcelTerminalId from IssueReports by rebuilding the table instead of altering it in
    /// place.
    /// </summary>
    private static void DeleteColumns(IDbConnection connection)
    {
        // Rows are copied into a temp table, IssueReports is recreated without the column, and the
        // rows are copied back. The explicit column list in both INSERTs is what leaves
        // ParcelTerminalId behind. Id, CreatedAt and the other kept values are preserved, but the
        // old trigger is dropped together with the table.
        DbCreatorHelper.DeleteColumns(connection, "IssueReports", "ParcelTerminalId", @"
				BEGIN TRANSACTION;	
					CREATE TEMP TABLE _TempIssueReports (
						""Id"" TEXT NOT NULL UNIQUE,
						""Type"" INTEGER NOT NULL DEFAULT 0,					
						""LogLevel"" INTEGER NOT NULL DEFAULT 0,					
						""Description""	TEXT,
						""IsSync"" INTEGER NOT NULL DEFAULT 0,
						""CreatedAt"" TEXT NOT NULL,
						PRIMARY KEY(""Id"")
					);

					INSERT INTO _TempIssueReports(Id, Type, LogLevel, Description, IsSync, CreatedAt)
					SELECT [Id], [Type], [LogLevel], [Description], [IsSync], [CreatedAt]
					FROM [IssueReports];

					DELETE 
					FROM [IssueReports];

					DROP TABLE IF EXISTS ""IssueReports"";
					CREATE TABLE IF NOT EXISTS ""IssueReports"" (
						""Id"" TEXT NOT NULL UNIQUE,
						""Type"" INTEGER NOT NULL DEFAULT 0,					
						""LogLevel"" INTEGER NOT NULL DEFAULT 0,					
						""Description""	TEXT,
						""IsSync"" INTEGER NOT NULL DEFAULT 0,
						""CreatedAt"" TEXT NOT NULL,
						PRIMARY KEY(""Id"")
					);

					INSERT INTO IssueReports(Id, Type, LogLevel, Description, IsSync, CreatedAt)
					SELECT [Id], [Type], [LogLevel], [Description], [IsSync], [CreatedAt]
					FROM _TempIssueReports;

					DROP TABLE _TempIssueReports;
				COMMIT;
			");

    }

    private static void CheckValues(IDbConnection connection)
    {
    }

    private static void CheckColumnTypes(IDbConnection connection)
    {
    }

    /// <summary>
    /// Runs last in CheckComplianceDb because a table rebuild earlier in the sequence removes the
    /// trigger.
    /// </summary>
    private static void CheckTriggers(IDbConnection connection)
    {
        // Before each insert, once IssueReports holds 1000 or more rows, the row whose CreatedAt
        // sorts first as text is deleted. For example, with 1000 rows stored, an insert first
        // removes one row, leaving 999, and then adds the new one, so the count stays at 1000. IF
        // NOT EXISTS leaves an existing trigger as it is.
        connection.Execute(@"BEGIN TRANSACTION;
				CREATE TRIGGER IF NOT EXISTS ""IssueReportsCountTrigger"" 
				BEFORE INSERT ON ""IssueReports"" 
				WHEN(SELECT COUNT(*) FROM ""IssueReports"") >= 1000
				BEGIN
					DELETE FROM ""IssueReports""
					WHERE[Id] = 
					(SELECT[Id]
						FROM ""IssueReports""
      					ORDER BY [CreatedAt]
						ASC LIMIT 1);	
				END;
			COMMIT;
			");

    }
}
