/*
 * Holds SQLite script text that either builds the whole schema from scratch or changes an existing
 * database one step at a time, plus one script that records the running assembly's file version.
 * Each script wraps its statements in BEGIN TRANSACTION and COMMIT, and the class runs none of
 * them itself. Several scripts rely on being run in a set order: a table must exist before an
 * ALTER adds a column to it, and rebuilding IssueReports removes its trigger, which
 * AddIssueReportsCountTrigger then recreates. The only computed state is Version, read once during
 * type initialization and built into InsertVersionInTable together with the timestamps of that
 * moment.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace IxdaFen.BasicStructure.DataAccess
{
    /// <summary>
    /// Every member is a constant or a static read-only string, so each script's text is fixed once
    /// the type has been initialized; nothing here opens a connection or checks which scripts were
    /// already applied.
    /// </summary>
    public static class DbStructure
    {
    	/// <summary>
    	/// Builds a fresh schema. Every table except Reasons is dropped before it is created, so
    	/// running this on a populated database discards those rows; Reasons only gets CREATE IF
    	/// NOT EXISTS, so its rows survive. The script also creates the IssueReports trigger, which
    	/// makes a later AddIssueReportsCountTrigger a no-op because that script also uses IF NOT
    	/// EXISTS. Under SQLite's TEXT affinity, the numeric defaults on SerialNumber are stored as
    	/// the text '0'.
    	/// </summary>
    	public const string SchemaQuery = @"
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
			";

		/// <summary>
		/// Creates Versions only if it is missing, so an existing version row is kept; compare
		/// DropAndAddVersionTable, which discards it.
		/// </summary>
		public const string AddVersionTable = @"BEGIN TRANSACTION;	
				CREATE TABLE IF NOT EXISTS ""Versions"" (
					""Id""	TEXT NOT NULL UNIQUE,			
					""Version""	TEXT NOT NULL,
					""Description""	TEXT,
					""CreatedAt"" TEXT,
					""UpdatedAt"" TEXT,
					PRIMARY KEY(""Id"")
				);				
			COMMIT;
			";

		/// <summary>
		/// Same column layout as the IssueReports table in SchemaQuery, but without the row-count
		/// trigger, which is added separately by AddIssueReportsCountTrigger.
		/// </summary>
		public const string AddIssueReportsTable = @"BEGIN TRANSACTION;	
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
			";

		/// <summary>
		/// This ALTER and the other single ADD COLUMN scripts fail in SQLite if the column already
		/// exists, so each can only be applied to a database that lacks it; running one twice
		/// aborts with a duplicate-column error.
		/// </summary>
		public const string AddDesiredTemperatureColl = @"
				BEGIN TRANSACTION;	
					ALTER TABLE ""Boxes"" ADD COLUMN ""DesireTemperature"" REAL DEFAULT NULL;		
				COMMIT;
			";

		/// <summary>
		/// Deviation is nullable with a NULL default, so existing Boxes rows get NULL rather than a
		/// number.
		/// </summary>
		public const string AddDeviationTemperatureColl = @"BEGIN TRANSACTION;	
				ALTER TABLE ""Boxes"" ADD COLUMN ""Deviation"" REAL DEFAULT NULL;		
			COMMIT;
			";

        /// <summary>
        /// Existing Boxes rows receive NULL for OpenTime, matching the column definition in
        /// SchemaQuery.
        /// </summary>
        public const string AddOpenTimeTemperatureColl = @"BEGIN TRANSACTION;	
				ALTER TABLE ""Boxes"" ADD COLUMN ""OpenTime"" REAL DEFAULT NULL;		
			COMMIT;
			";

        /// <summary>
        /// SQLite only accepts a NOT NULL column in ADD COLUMN when it has a non-null default,
        /// which is why DEFAULT 0 is required here; existing rows all start with IsSync = 0.
        /// </summary>
        public const string AddIsSyncCollInBoxInfoDetails = @"BEGIN TRANSACTION;	
				ALTER TABLE ""BoxInfoDetails"" ADD COLUMN ""IsSync"" INTEGER NOT NULL DEFAULT 0;		
			COMMIT;
			";

		/// <summary>
		/// Existing BoxInfoDetails rows get IsOnline = 0 through the required non-null default.
		/// </summary>
		public const string AddIsOnlineCollInBoxInfoDetails = @"BEGIN TRANSACTION;	
				ALTER TABLE ""BoxInfoDetails"" ADD COLUMN ""IsOnline"" INTEGER NOT NULL DEFAULT 0;		
			COMMIT;
			";

		/// <summary>
		/// Existing BoxInfoDetails rows are given Page = 0.
		/// </summary>
		public const string AddPageCollInBoxInfoDetails = @"BEGIN TRANSACTION;	
				ALTER TABLE ""BoxInfoDetails"" ADD COLUMN ""Page"" INTEGER NOT NULL DEFAULT 0;		
			COMMIT;
			";

		/// <summary>
		/// The four Parcel* columns are added one script at a time and are all nullable, so rows
		/// written before them read back NULL in each.
		/// </summary>
		public const string AddParcelIdCollInBoxInfoDetails = @"BEGIN TRANSACTION;	
				ALTER TABLE ""BoxInfoDetails"" ADD COLUMN ""ParcelId""	TEXT NULL;		
			COMMIT;
			";

		/// <summary>
		/// Existing rows get NULL for ParcelItemId.
		/// </summary>
		public const string AddParcelItemIdCollInBoxInfoDetails = @"BEGIN TRANSACTION;	
				ALTER TABLE ""BoxInfoDetails"" ADD COLUMN ""ParcelItemId""	TEXT NULL;		
			COMMIT;
			";

		/// <summary>
		/// Existing rows get NULL for ParcelItemNumber.
		/// </summary>
		public const string AddParcelItemNumberCollInBoxInfoDetails = @"BEGIN TRANSACTION;	
				ALTER TABLE ""BoxInfoDetails"" ADD COLUMN ""ParcelItemNumber""	TEXT NULL;	
			COMMIT;
			";

		/// <summary>
		/// ParcelItemStatus is an INTEGER column, unlike the other three Parcel* columns, which are
		/// TEXT; existing rows get NULL.
		/// </summary>
		public const string AddParcelItemStatusCollInBoxInfoDetails = @"BEGIN TRANSACTION;	
				ALTER TABLE ""BoxInfoDetails"" ADD COLUMN ""ParcelItemStatus""	INTEGER NULL;		
			COMMIT;
			";

		/// <summary>
		/// Existing Controllers rows get HardwareVersion = 0.
		/// </summary>
		public const string AddHardwareVersionColInControllers = @"
			BEGIN TRANSACTION;	
				ALTER TABLE ""Controllers"" ADD COLUMN ""HardwareVersion"" INTEGER NOT NULL DEFAULT 0;		
			COMMIT;
			";

		/// <summary>
		/// SchemaQuery's Controllers table has no SoftwareVersion column, so this adds a column
		/// that a freshly built schema does not have.
		/// </summary>
		public const string AddSoftwareVersionColInControllers = @"
			BEGIN TRANSACTION;	
				ALTER TABLE ""Controllers"" ADD COLUMN ""SoftwareVersion"" INTEGER NOT NULL DEFAULT 0;		
			COMMIT;
			";

		/// <summary>
		/// The numeric default 0 is stored as the text '0' because the column has TEXT affinity.
		/// </summary>
		public const string AddSerialNumberColInControllers = @"
			BEGIN TRANSACTION;	
				ALTER TABLE ""Controllers"" ADD COLUMN ""SerialNumber"" TEXT NOT NULL DEFAULT 0;		
			COMMIT;
			";

		/// <summary>
		/// Existing Controllers rows are given IsWorking = 1, not 0.
		/// </summary>
		public const string AddIsWorkingColInControllers = @"
			BEGIN TRANSACTION;	
				ALTER TABLE ""Controllers"" ADD COLUMN ""IsWorking"" INTEGER NOT NULL DEFAULT 1;		
			COMMIT;
			";

        /// <summary>
        /// Existing Controllers rows are given CommunicationProtocol = 1.
        /// </summary>
        public const string AddCommunicationProtocolColInControllers = @"
			BEGIN TRANSACTION;	
				ALTER TABLE ""Controllers"" ADD COLUMN ""CommunicationProtocol"" INTEGER NOT NULL DEFAULT 1;		
			COMMIT;
			";

		/// <summary>
		/// Drops AdvancedSettings before creating it, so any existing settings rows are lost.
		/// ChangeSettingsTable later reads Id, Type, Enabled and Options from this table and then
		/// drops it.
		/// </summary>
		public const string AddAdvancedSettingsTable = @"BEGIN TRANSACTION;	
				DROP TABLE IF EXISTS ""AdvancedSettings"";
                CREATE TABLE IF NOT EXISTS ""AdvancedSettings"" (
					""Id""	TEXT NOT NULL UNIQUE,
					""Name"" TEXT,
                	""Type"" TEXT,
                	""Enabled"" INTEGER NOT NULL DEFAULT 0,
                	""Options"" TEXT,
                	PRIMARY KEY(""Id"")
                ); 
			COMMIT;
			";

		/// <summary>
		/// Drops and recreates StacksLight without ControllerSlaveId, so
		/// AddControllerSlaveIdCollInStackLight has to run after this script; running this again
		/// later removes that column and all rows.
		/// </summary>
		public const string AddStacksLightTable = @"BEGIN TRANSACTION;	
				DROP TABLE IF EXISTS ""StacksLight"";
                CREATE TABLE IF NOT EXISTS ""StacksLight"" (
					""Id""	TEXT NOT NULL UNIQUE,
					""StackId""	TEXT NOT NULL,
					""StartRange"" INTEGER NOT NULL DEFAULT 0,
                	""EndRange"" INTEGER NOT NULL DEFAULT 0,
                	""Enabled"" INTEGER NOT NULL DEFAULT 1,
                	PRIMARY KEY(""Id""),
					FOREIGN KEY(""StackId"") REFERENCES ""Stacks""(""Id"")
                );  
			COMMIT;
			";

		/// <summary>
		/// Existing Stacks rows get '{}' as Options, the same default used in SchemaQuery.
		/// </summary>
		public const string AddOptionsColl = @"BEGIN TRANSACTION;	
				ALTER TABLE ""Stacks"" ADD COLUMN ""Options"" Text DEFAULT '{}';		
			COMMIT;
			";

		/// <summary>
		/// Existing Boxes rows get Width = 1, whereas a table built by SchemaQuery defaults Width
		/// to 4.
		/// </summary>
		public const string AddBoxWidthColl = @"BEGIN TRANSACTION;	
				ALTER TABLE ""Boxes"" ADD COLUMN ""Width"" INTEGER NOT NULL DEFAULT 1;		
			COMMIT;
			";

		/// <summary>
		/// Existing Stacks rows get Type = 1.
		/// </summary>
		public const string AddStackTypeColl = @"BEGIN TRANSACTION;	
				ALTER TABLE ""Stacks"" ADD COLUMN ""Type"" INTEGER NOT NULL DEFAULT 1;
			COMMIT;
			";

		/// <summary>
		/// Creates Reasons only if it is missing, so running it again leaves existing reasons
		/// untouched.
		/// </summary>
		public const string AddReasonsTable = @"
				BEGIN TRANSACTION;	
					CREATE TABLE IF NOT EXISTS ""Reasons"" (
					""Id""	TEXT NOT NULL UNIQUE,
					""Title""  TEXT,
					""Type""  INTEGER NOT NULL DEFAULT 0,
					PRIMARY KEY(""Id"")
					);                   
				COMMIT;
			";
		/// <summary>
		/// Before each insert into IssueReports, if the table already holds 1000 or more rows, the
		/// row that sorts first by CreatedAt is deleted. For example, with 1000 rows one insert
		/// removes the oldest row and adds the new one, leaving 1000. CreatedAt is TEXT, so
		/// "oldest" means first in string order, which matches time order only if the stored
		/// timestamp format sorts that way.
		/// </summary>
		public const string AddIssueReportsCountTrigger = @"BEGIN TRANSACTION;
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
			";

		/// <summary>
		/// Rebuilds IssueReports keeping only the six listed columns, so any other column, such as
		/// the one named in this constant, is discarded. Rows are copied into a temp table, the
		/// original is emptied and dropped, recreated and refilled from the temp table. In SQLite,
		/// dropping a table also drops its triggers, so IssueReportsCountTrigger is gone after this
		/// runs and has to be recreated with AddIssueReportsCountTrigger.
		/// </summary>
		public const string DeleteParcelTerminalIdColFromIssueReports = @"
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
			";

		/// <summary>
		/// Moves AdvancedSettings rows into a newly created ParcelLockerSettings table. Each
		/// numeric Type becomes a Key name and a ValueType model name, Options becomes Value, and
		/// Order is Type + 1. For example, Type 5 gives Key 'StackLight', ValueType
		/// 'StackAndBoxesLightOptionsModel' and Order 6. Types outside 0 to 22 keep the raw Type in
		/// both Key and ValueType. Enabled is forced to 1 for types 13 and 20 and copied otherwise.
		/// The Name column is not carried over. The final DROP has no IF EXISTS, so
		/// AdvancedSettings must exist or the script fails.
		/// </summary>
		public const string ChangeSettingsTable = @"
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
			";

		/// <summary>
		/// BoxesLight as created by AddBoxesLightTable or SchemaQuery already has StartRange, so
		/// this only applies to a BoxesLight table that lacks it; existing rows get 0.
		/// </summary>
		public const string AddStartRangeCollInBoxesLight = @"
			BEGIN TRANSACTION;	
				ALTER TABLE ""BoxesLight"" ADD COLUMN ""StartRange"" INTEGER NOT NULL DEFAULT 0;		
			COMMIT;
			";

		/// <summary>
		/// As with StartRange, existing rows get EndRange = 0, and the script fails if the column
		/// is already present.
		/// </summary>
		public const string AddEndRangeCollInBoxesLight = @"
			BEGIN TRANSACTION;	
				ALTER TABLE ""BoxesLight"" ADD COLUMN ""EndRange"" INTEGER NOT NULL DEFAULT 0;		
			COMMIT;
			";

		/// <summary>
		/// Nullable with a NULL default, so stack lights created before this step have no
		/// controller slave id until one is written.
		/// </summary>
		public const string AddControllerSlaveIdCollInStackLight = @"
				BEGIN TRANSACTION;	
					ALTER TABLE ""StacksLight"" ADD COLUMN ""ControllerSlaveId"" INTEGER DEFAULT NULL;		
				COMMIT;
			";

		/// <summary>
		/// Creates BoxesLight and seeds one row per box, reusing the box's Id as both the light
		/// row's Id and its BoxId, with range 0 to 0, one LED and enabled. CREATE uses IF NOT
		/// EXISTS but the INSERT does not guard against duplicates, so a second run fails on the
		/// unique Id.
		/// </summary>
		public const string AddBoxesLightTable = @"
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
			";

		/// <summary>
		/// LockId is UNIQUE, so the table holds at most one intrusion row per lock.
		/// </summary>
		public const string AddIntrusionsTable = @"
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
			";

		/// <summary>
		/// The DROP has no IF EXISTS, so this fails unless IntrusionInfo is present.
		/// </summary>
		public const string DeleteIntrusionInfoTable = @"
				BEGIN TRANSACTION;
					DROP TABLE IntrusionInfo;
				COMMIT;
			";

		/// <summary>
		/// Matches the ProximitySensorControllers definition in SchemaQuery, including the
		/// SoftwareVersion column that Controllers lacks there.
		/// </summary>
		public const string AddProximitySensorControllersTable = @"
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
			";

		/// <summary>
		/// References ProximitySensorControllers, so it belongs after
		/// AddProximitySensorControllersTable; BoxId is nullable, so a sensor need not be tied to a
		/// box.
		/// </summary>
		public const string AddProximitySensorsTable = @"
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
			";

		/// <summary>
		/// Unlike AddVersionTable, this discards the stored version row, so the next
		/// InsertVersionInTable inserts a new row with new CreatedAt and UpdatedAt values instead
		/// of updating the old one.
		/// </summary>
		public const string DropAndAddVersionTable = @"BEGIN TRANSACTION;	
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
			";

		/// <summary>
		/// Returns the file version string from the version resource of the assembly file this code
		/// runs from.
		/// </summary>
		private static string GetVersion()
		{
			// GetExecutingAssembly returns the assembly that contains DbStructure, not the one
			// that called into it.
			var assembly = Assembly.GetExecutingAssembly();
			// Reads the version resource from the assembly's file on disk via its Location path.
			var versionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
			return versionInfo.FileVersion;
		}

		/// <summary>
		/// Static initializers run in textual order, so Version has to be declared before
		/// InsertVersionInTable; moved below it, Version would still be null when the interpolation
		/// runs.
		/// </summary>
		private static readonly string Version = GetVersion();

		/// <summary>
		/// Built once during type initialization, so Version and both DateTime.Now values are fixed
		/// from the first use of DbStructure, not from when the script is executed. DateTime.Now is
		/// formatted with the current culture. The row uses a fixed Id: the first run inserts it,
		/// and later runs hit the conflict and update only Version, leaving CreatedAt and UpdatedAt
		/// from the first insert.
		/// </summary>
		public static readonly string InsertVersionInTable = $@"
				BEGIN TRANSACTION;
					INSERT INTO ""Versions"" 
						(Id, Version, Description, CreatedAt, UpdatedAt) 
					VALUES 
					    (""A1316B31-1756-469C-8964-8572E385E8C7"", ""{Version}"", ""Info"", ""{DateTime.Now}"", ""{DateTime.Now}"")
					ON CONFLICT(Id) 
					DO UPDATE SET 
					    Version=""{Version}""
					WHERE Id=""A1316B31-1756-469C-8964-8572E385E8C7"";		
				COMMIT;
			";
	}
}
