/*
 * Builds the in-memory DataSet that holds the configuration data. It creates twelve DataTables
 * with typed columns and adds each one to _EZDataSet. Every table gets ColumnChanging,
 * ColumnChanged and RowChanged handlers while it is still empty, so every row later added or
 * edited through a table raises them. No primary keys, constraints, relations or defaults are
 * declared, so the DataSet itself enforces neither unique IDs nor links such as TankGradeID to a
 * Grades row. The Prices and Hoses tables refuse new rows from their default view, and the method
 * ends by hooking the grid's current-cell change.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace EZConfig
{
	/// <summary>
	/// MainForm
	/// </summary>
	public partial class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Creates a fresh DataSet on each call and reassigns every table field, so no rows from an
		/// earlier set are carried over. The grid event subscription at the end is added again on
		/// each call.
		/// </summary>
		private void InitDataSet()
		{
			// The table names passed below are what name-based lookups such as Tables["Prices"]
			// must use. Adding a second table whose name is already in the set would throw
			// DuplicateNameException.
			_EZDataSet = new DataSet("EZDataSet");
			// Ports
			_portsTable = new DataTable("Ports");
			// Columns get no AllowDBNull or DefaultValue setting, so a new row holds DBNull in
			// every column until a value is set. Reading such a column with a cast, such as
			// (int)row["ID"], throws InvalidCastException.
			_portsTable.Columns.Add( new DataColumn("ID",						typeof(int)));
			_portsTable.Columns.Add( new DataColumn("Number",					typeof(int)));
			_portsTable.Columns.Add( new DataColumn("Name",						typeof(string)));
			_portsTable.Columns.Add( new DataColumn("ProtocolID",				typeof(int)));
			// short and Int16 are the same type, so columns declared either way here accept
			// identical values. A value out of range, such as 70000, cannot be converted, and the
			// assignment throws an ArgumentException instead of storing it.
			_portsTable.Columns.Add( new DataColumn("DeviceType",				typeof(short)));
			_portsTable.Columns.Add( new DataColumn("SerialNo",					typeof(string)));
			// The table joins the set before its handlers are attached. Since it has no rows yet,
			// no change events are missed.
			_EZDataSet.Tables.Add(_portsTable);
			// ColumnChanging runs before a new value is stored and carries the proposed value in
			// its event args, so a handler can inspect or replace that value. ColumnChanged runs
			// only after the store succeeds.
			_portsTable.ColumnChanging	+= new DataColumnChangeEventHandler(Ports_ColumnChanging);
			_portsTable.ColumnChanged	+= new DataColumnChangeEventHandler(Ports_ColumnChanged);
			// RowChanged fires after a row-level change such as an Add or a Change, with e.Action
			// naming which kind. It follows any ColumnChanged raised by the same assignment.
			_portsTable.RowChanged		+= new DataRowChangeEventHandler(Ports_RowChanged);
			// Grades
			_gradesTable = new DataTable("Grades");
			// Grades has no price columns. The Prices table is separate, and nothing here relates
			// rows of the two tables.
			_gradesTable.Columns.Add( new DataColumn("ID",				typeof(int)));
			_gradesTable.Columns.Add( new DataColumn("Number",			typeof(int)));
			_gradesTable.Columns.Add( new DataColumn("Name",			typeof(string)));
			_gradesTable.Columns.Add( new DataColumn("GradeShortName",	typeof(string)));
			_gradesTable.Columns.Add( new DataColumn("GradeCode",		typeof(string)));
			_gradesTable.Columns.Add( new DataColumn("GradeType",		typeof(short)));
			_EZDataSet.Tables.Add(_gradesTable);
			_gradesTable.ColumnChanging	+= new DataColumnChangeEventHandler(Grades_ColumnChanging);
			_gradesTable.ColumnChanged	+= new DataColumnChangeEventHandler(Grades_ColumnChanged);
			_gradesTable.RowChanged		+= new DataRowChangeEventHandler(Grades_RowChanged);
			// Grade Prices
			_gradePricesTable = new DataTable("Prices");
			// The table is named "Prices", not "GradePrices", so name-based lookups must use that
			// string. Its ID column is a plain int with no relation declared.
			_gradePricesTable.Columns.Add( new DataColumn("ID",		typeof(int)));
			_gradePricesTable.Columns.Add( new DataColumn("Level",	typeof(Int16)));
			_gradePricesTable.Columns.Add( new DataColumn("Price",	typeof(double)));
			// AllowNew false stops a grid bound to the default view from offering an append row,
			// so rows reach this table only through code such as Rows.Add. It does not block
			// Rows.Add itself.
			_gradePricesTable.DefaultView.AllowNew = false;
			_EZDataSet.Tables.Add(_gradePricesTable);
			_gradePricesTable.ColumnChanging	+= new DataColumnChangeEventHandler(GradePrices_ColumnChanging);
			_gradePricesTable.ColumnChanged		+= new DataColumnChangeEventHandler(GradePrices_ColumnChanged);
			_gradePricesTable.RowChanged		+= new DataRowChangeEventHandler(GradePrices_RowChanged);
			// Tanks
			_tanksTable = new DataTable("Tanks");
			_tanksTable.Columns.Add( new DataColumn("ID",				typeof(int)) );
			_tanksTable.Columns.Add( new DataColumn("Number",			typeof(int)) );
			_tanksTable.Columns.Add( new DataColumn("Name",				typeof(string)) );
			// TankGradeID, TankPortID and TankManifoldID are plain int columns. Nothing here ties
			// them to rows in Grades, Ports or any other table, so a value with no matching row is
			// stored as is.
			_tanksTable.Columns.Add( new DataColumn("TankGradeID",		typeof(int)) );
			_tanksTable.Columns.Add( new DataColumn("TankType",			typeof(short)) );
			_tanksTable.Columns.Add( new DataColumn("Capacity",			typeof(double)) );
			_tanksTable.Columns.Add( new DataColumn("Diameter",			typeof(double)) );
			_tanksTable.Columns.Add( new DataColumn("TheoVolume",		typeof(double)) );
			_tanksTable.Columns.Add( new DataColumn("GaugeVolume",		typeof(double)) );
			_tanksTable.Columns.Add( new DataColumn("GaugeTCVolume",	typeof(double)) );
			_tanksTable.Columns.Add( new DataColumn("GaugeUllage",		typeof(double)) );
			_tanksTable.Columns.Add( new DataColumn("GaugeTemperature",	typeof(double)) );
			_tanksTable.Columns.Add( new DataColumn("GaugeLevel",		typeof(double)) );
			_tanksTable.Columns.Add( new DataColumn("GaugeWaterVolume",	typeof(double)) );
			_tanksTable.Columns.Add( new DataColumn("GaugeWaterLevel",	typeof(double)) );
			_tanksTable.Columns.Add( new DataColumn("TankPortID",		typeof(int)) );
			_tanksTable.Columns.Add( new DataColumn("ProbeNo",			typeof(Int16)) );
			_tanksTable.Columns.Add( new DataColumn("GaugeAlarmsMask",	typeof(int)) );
			_tanksTable.Columns.Add( new DataColumn("SlotZBID",			typeof(int)) );
			_tanksTable.Columns.Add( new DataColumn("ProbeType",		typeof(short)) );
			_tanksTable.Columns.Add( new DataColumn("ProbeSerialNo",	typeof(int)) );
			_tanksTable.Columns.Add( new DataColumn("TankManifoldID",	typeof(int)) );
			_EZDataSet.Tables.Add(_tanksTable);
			_tanksTable.ColumnChanging	+= new DataColumnChangeEventHandler(Tanks_ColumnChanging);
			_tanksTable.ColumnChanged	+= new DataColumnChangeEventHandler(Tanks_ColumnChanged);
			_tanksTable.RowChanged		+= new DataRowChangeEventHandler(Tanks_RowChanged);
			// Pumps
			_pumpsTable = new DataTable("Pumps");
			_pumpsTable.Columns.Add( new DataColumn("ID",				typeof(int)));
			_pumpsTable.Columns.Add( new DataColumn("Number",			typeof(int)));
			_pumpsTable.Columns.Add( new DataColumn("Name",				typeof(string)));
			// Most pump settings are Int16, so each accepts values from -32768 to 32767.
			// PumpPortID and AttendantID are int and, like the other ID columns here, are not
			// checked against Ports or Attendants.
			_pumpsTable.Columns.Add( new DataColumn("PhysicalNumber",	typeof(Int16)));
			_pumpsTable.Columns.Add( new DataColumn("Side",				typeof(Int16)));
			_pumpsTable.Columns.Add( new DataColumn("Address",			typeof(Int16)));
			_pumpsTable.Columns.Add( new DataColumn("PriceLevel1",		typeof(Int16)));
			_pumpsTable.Columns.Add( new DataColumn("PriceLevel2",		typeof(Int16)));
			_pumpsTable.Columns.Add( new DataColumn("PriceDisplayFormat",typeof(Int16)));
			_pumpsTable.Columns.Add( new DataColumn("VolumeDisplayFormat",typeof(Int16)));
			_pumpsTable.Columns.Add( new DataColumn("ValueDisplayFormat",typeof(Int16)));
			_pumpsTable.Columns.Add( new DataColumn("PumpType",		typeof(Int16)));
			_pumpsTable.Columns.Add( new DataColumn("PumpPortID",	typeof(int)));
			_pumpsTable.Columns.Add( new DataColumn("AttendantID",	typeof(int)));
			_pumpsTable.Columns.Add( new DataColumn("AuthMode",		typeof(Int16)));
			_pumpsTable.Columns.Add( new DataColumn("StackMode",	typeof(Int16)));
			// PrepayAllowed, PreauthAllowed, PriceControl and HasPreset are short rather than
			// bool, so any short value is accepted, not only 0 and 1.
			_pumpsTable.Columns.Add( new DataColumn("PrepayAllowed",	typeof(short)));
			_pumpsTable.Columns.Add( new DataColumn("PreauthAllowed",	typeof(short)));
			_pumpsTable.Columns.Add( new DataColumn("SlotZBID",			typeof(int)) );
			_pumpsTable.Columns.Add( new DataColumn("MuxSlotZBID",		typeof(int)) );
			_pumpsTable.Columns.Add( new DataColumn("PriceControl",		typeof(short)) );
			_pumpsTable.Columns.Add( new DataColumn("HasPreset",		typeof(short)) );
			_EZDataSet.Tables.Add(_pumpsTable);
			_pumpsTable.ColumnChanging	+= new DataColumnChangeEventHandler(Pumps_ColumnChanging);
			_pumpsTable.ColumnChanged	+= new DataColumnChangeEventHandler(Pumps_ColumnChanged);
			_pumpsTable.RowChanged		+= new DataRowChangeEventHandler(Pumps_RowChanged);
			// Hoses
			_hosesTable = new DataTable("Hoses");
			// Hoses refers to pumps and tanks through the int columns HosePumpID and HoseTankID.
			// CompanyID is a string, unlike the int ID columns, so comparing it with a number
			// needs a conversion first.
			_hosesTable.Columns.Add( new DataColumn("ID",				typeof(int)));
			_hosesTable.Columns.Add( new DataColumn("Number",			typeof(int)));
			_hosesTable.Columns.Add( new DataColumn("CompanyID",		typeof(string)));
			_hosesTable.Columns.Add( new DataColumn("HosePumpID",		typeof(int)));
			_hosesTable.Columns.Add( new DataColumn("HoseTankID",		typeof(int)));
			_hosesTable.Columns.Add( new DataColumn("PhysicalNumber",	typeof(int)));
			_hosesTable.Columns.Add( new DataColumn("MtrTheoValue",		typeof(double)));
			_hosesTable.Columns.Add( new DataColumn("MtrTheoVolume",	typeof(double)));
			_hosesTable.Columns.Add( new DataColumn("MtrElecValue",		typeof(double)));
			_hosesTable.Columns.Add( new DataColumn("MtrElecVolume",	typeof(double)));
			_hosesTable.Columns.Add( new DataColumn("OldElecValue",		typeof(double)));
			_hosesTable.Columns.Add( new DataColumn("OldElecVolume",	typeof(double)));
			_hosesTable.Columns.Add( new DataColumn("UVEAntenna",		typeof(Int16)) );
			_hosesTable.Columns.Add( new DataColumn("PriceDuration",	typeof(Int16)) );
			_hosesTable.Columns.Add( new DataColumn("PriceType",		typeof(Int16)) );
			_hosesTable.Columns.Add( new DataColumn("Price1",			typeof(double)) );
			_hosesTable.Columns.Add( new DataColumn("Price2",			typeof(double)) );
			_hosesTable.Columns.Add( new DataColumn("Price3",			typeof(double)) );
			_hosesTable.Columns.Add( new DataColumn("Price4",			typeof(double)) );
			_hosesTable.Columns.Add( new DataColumn("Enabled",			typeof(short)) );
			_EZDataSet.Tables.Add(_hosesTable);
			_hosesTable.ColumnChanging	+= new DataColumnChangeEventHandler(Hoses_ColumnChanging);
			_hosesTable.ColumnChanged	+= new DataColumnChangeEventHandler(Hoses_ColumnChanged);
			_hosesTable.RowChanged		+= new DataRowChangeEventHandler(Hoses_RowChanged);
			// The append row is switched off for Hoses after its handlers are attached. The order
			// makes no difference, because the view setting and the table events are independent.
			_hosesTable.DefaultView.AllowNew = false;
			// ZigBee
			_ZigBeeTable = new DataTable("ZigBee");
			// ZigBee names its serial column SerialNumber and its port column PortID, while Ports
			// uses SerialNo. Code reading these columns by name must use each table's own
			// spelling.
			_ZigBeeTable.Columns.Add( new DataColumn("ID",				typeof(int)));
			_ZigBeeTable.Columns.Add( new DataColumn("Number",			typeof(int)));
			_ZigBeeTable.Columns.Add( new DataColumn("Name",			typeof(string)));
			_ZigBeeTable.Columns.Add( new DataColumn("DeviceType",		typeof(short)));
			_ZigBeeTable.Columns.Add( new DataColumn("SerialNumber",	typeof(string)));
			_ZigBeeTable.Columns.Add( new DataColumn("PortID",			typeof(int)));
			_EZDataSet.Tables.Add(_ZigBeeTable);
			_ZigBeeTable.ColumnChanging	+= new DataColumnChangeEventHandler(ZigBee_ColumnChanging);
			_ZigBeeTable.ColumnChanged	+= new DataColumnChangeEventHandler(ZigBee_ColumnChanged);
			_ZigBeeTable.RowChanged		+= new DataRowChangeEventHandler(ZigBee_RowChanged);
			// Attendants
			_attendantsTable = new DataTable("Attendants");
			// Password, Tag and IDNumber are plain string columns with no MaxLength set. MaxLength
			// therefore stays -1, and text of any length is accepted.
			_attendantsTable.Columns.Add( new DataColumn("ID",			typeof(int)));
			_attendantsTable.Columns.Add( new DataColumn("Number",			typeof(int)));
			_attendantsTable.Columns.Add( new DataColumn("Name",			typeof(string)));
			_attendantsTable.Columns.Add( new DataColumn("ShortName",		typeof(string)));
			_attendantsTable.Columns.Add( new DataColumn("Password",		typeof(string)));
			_attendantsTable.Columns.Add( new DataColumn("Tag",				typeof(string)));
			_attendantsTable.Columns.Add( new DataColumn("IDNumber",		typeof(string)));
			// The shift columns store full DateTime values, date part included. Comparing only the
			// time of day requires taking TimeOfDay from each value first.
			_attendantsTable.Columns.Add( new DataColumn("ShiftAStart",		typeof(DateTime)));
			_attendantsTable.Columns.Add( new DataColumn("ShiftAEnd",		typeof(DateTime)));
			_attendantsTable.Columns.Add( new DataColumn("ShiftBStart",		typeof(DateTime)));
			_attendantsTable.Columns.Add( new DataColumn("ShiftBEnd",		typeof(DateTime)));
			_attendantsTable.Columns.Add( new DataColumn("Type",			typeof(Int16)) );
			_EZDataSet.Tables.Add(_attendantsTable);
			_attendantsTable.ColumnChanging	+= new DataColumnChangeEventHandler(Attendant_ColumnChanging);
			_attendantsTable.ColumnChanged	+= new DataColumnChangeEventHandler(Attendant_ColumnChanged);
			_attendantsTable.RowChanged		+= new DataRowChangeEventHandler(Attendant_RowChanged);
			// Card Clients
			_cardClientsTable = new DataTable("CardClients");
			// ParentID is an int column with no relation declared. A card client row may therefore
			// hold its own ID or an ID that matches no row, without any error.
			_cardClientsTable.Columns.Add( new DataColumn("ID",				typeof(int)));
			_cardClientsTable.Columns.Add( new DataColumn("Number",			typeof(int)));
			_cardClientsTable.Columns.Add( new DataColumn("Name",			typeof(string)));
			_cardClientsTable.Columns.Add( new DataColumn("Tag",			typeof(string)));
			_cardClientsTable.Columns.Add( new DataColumn("PriceLevel",		typeof(Int16)));
			_cardClientsTable.Columns.Add( new DataColumn("Plate",			typeof(string)));
			_cardClientsTable.Columns.Add( new DataColumn("ShortName",		typeof(string)));
			_cardClientsTable.Columns.Add( new DataColumn("Password",		typeof(string)));
			_cardClientsTable.Columns.Add( new DataColumn("IDNumber",		typeof(string)));
			_cardClientsTable.Columns.Add( new DataColumn("Enabled",		typeof(Int16)));
			_cardClientsTable.Columns.Add( new DataColumn("GradeType",		typeof(Int16)));
			_cardClientsTable.Columns.Add( new DataColumn("CardType",		typeof(Int16)));
			_cardClientsTable.Columns.Add( new DataColumn("LimitType",		typeof(Int16)));
			_cardClientsTable.Columns.Add( new DataColumn("Limit",			typeof(double)));
			_cardClientsTable.Columns.Add( new DataColumn("EntryType",		typeof(Int16)));
			_cardClientsTable.Columns.Add( new DataColumn("ExpirationDate",	typeof(DateTime)));
			// Limit and Odometer are double while Factor is int, so only the first two keep
			// fractional values as stored.
			_cardClientsTable.Columns.Add( new DataColumn("ParentID",		typeof(int)));
			_cardClientsTable.Columns.Add( new DataColumn("EZOdo",			typeof(string)));
			_cardClientsTable.Columns.Add( new DataColumn("Odometer",		typeof(double)));
			_cardClientsTable.Columns.Add( new DataColumn("Factor",			typeof(int)));

			// CardClients joins the set and gets its handlers in the same order as the other
			// tables: added first, then handlers wired while the table is still empty.
			_EZDataSet.Tables.Add(_cardClientsTable);
			_cardClientsTable.ColumnChanging	+= new DataColumnChangeEventHandler(CardClient_ColumnChanging);
			_cardClientsTable.ColumnChanged		+= new DataColumnChangeEventHandler(CardClient_ColumnChanged);
			_cardClientsTable.RowChanged		+= new DataRowChangeEventHandler(CardClient_RowChanged);
			// Sensors
			_sensorsTable = new DataTable("Sensors");
			_sensorsTable.Columns.Add( new DataColumn("ID",					typeof(int)));
			_sensorsTable.Columns.Add( new DataColumn("Number",				typeof(int)));
			_sensorsTable.Columns.Add( new DataColumn("Name",				typeof(string)));
			// SensorPortID, SlotZBID and SensorSerialNo are int columns with no relation declared.
			// Address and SensorNo are short, with the same range as the other short columns.
			_sensorsTable.Columns.Add( new DataColumn("SensorPortID",		typeof(int)));
			_sensorsTable.Columns.Add( new DataColumn("SensorType",			typeof(short)));
			_sensorsTable.Columns.Add( new DataColumn("Address",			typeof(short)));
			_sensorsTable.Columns.Add( new DataColumn("SensorNo",			typeof(short)));
			_sensorsTable.Columns.Add( new DataColumn("SlotZBID",			typeof(int)) );
			_sensorsTable.Columns.Add( new DataColumn("SensorSerialNo",		typeof(int)) );
			_EZDataSet.Tables.Add(_sensorsTable);
			_sensorsTable.ColumnChanging	+= new DataColumnChangeEventHandler(Sensor_ColumnChanging);
			_sensorsTable.ColumnChanged		+= new DataColumnChangeEventHandler(Sensor_ColumnChanged);
			_sensorsTable.RowChanged		+= new DataRowChangeEventHandler(Sensor_RowChanged);
			// Setup
			_setupTable = new DataTable("Setup");
			// Setup is the only table here without an ID column. Every column except Number is a
			// string, so values such as Default and Options are held as text.
			_setupTable.Columns.Add( new DataColumn("Number",				typeof(int)));
			_setupTable.Columns.Add( new DataColumn("Section",				typeof(string)));
			_setupTable.Columns.Add( new DataColumn("Name",					typeof(string)));
			_setupTable.Columns.Add( new DataColumn("Options",				typeof(string)));
			_setupTable.Columns.Add( new DataColumn("Default",				typeof(string)));
			_setupTable.Columns.Add( new DataColumn("Hint",					typeof(string)));
			_EZDataSet.Tables.Add(_setupTable);
			_setupTable.ColumnChanging	+= new DataColumnChangeEventHandler(Setup_ColumnChanging);
			_setupTable.ColumnChanged	+= new DataColumnChangeEventHandler(Setup_ColumnChanged);
			_setupTable.RowChanged		+= new DataRowChangeEventHandler(Setup_RowChanged);
			// Products
			_productsTable = new DataTable("Products");
			// Products uses the same Price1 to Price4 layout of double columns as Hoses. Barcode
			// is a string, so leading zeros in a code are kept, while QuickCode and ProductGroup
			// are int.
			_productsTable.Columns.Add( new DataColumn("ID",				typeof(int)));
			_productsTable.Columns.Add( new DataColumn("Number",			typeof(int)));
			_productsTable.Columns.Add( new DataColumn("Name",				typeof(string)));
			_productsTable.Columns.Add( new DataColumn("Tag",				typeof(string)));
			_productsTable.Columns.Add( new DataColumn("Enabled",			typeof(short)));
			_productsTable.Columns.Add( new DataColumn("ShortName",			typeof(string)));
			_productsTable.Columns.Add( new DataColumn("Barcode",			typeof(string)));
			_productsTable.Columns.Add( new DataColumn("QuickCode",			typeof(int)));
			_productsTable.Columns.Add( new DataColumn("Price1",			typeof(double)));
			_productsTable.Columns.Add( new DataColumn("Price2",			typeof(double)));
			_productsTable.Columns.Add( new DataColumn("Price3",			typeof(double)));
			_productsTable.Columns.Add( new DataColumn("Price4",			typeof(double)));
			_productsTable.Columns.Add( new DataColumn("ProductGroup",		typeof(int)));
			_EZDataSet.Tables.Add(_productsTable);
			_productsTable.ColumnChanging	+= new DataColumnChangeEventHandler(Product_ColumnChanging);
			_productsTable.ColumnChanged	+= new DataColumnChangeEventHandler(Product_ColumnChanged);
			_productsTable.RowChanged		+= new DataRowChangeEventHandler(Product_RowChanged);
			// Grid is hooked only after every table has been created and added. Any
			// Grid_CurCellChange call made after this point therefore finds all twelve table
			// fields assigned by this method.
			Grid.CurrentCellChanged += new EventHandler(Grid_CurCellChange);
		}
	}
}
