// The rest of the controller stand-in (see EZClient.cs): the members EZConfig calls, and the getters
// that mirror its setters. Records are kept in the store; the server's ini files lie in the server
// folder (ServerFolder) and are read and written through the KERNEL32 profile calls (on Mono the
// kernel32 stand-in, mapped in EZClient.dll.config). The licence server is not here: every licence
// call is refused.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace EZTech
{
	/// <summary>A tag read by a card reader at a pump (see EZClient.ReadCard).</summary>
	public delegate void CardReadEventHandler(int PumpID, string Tag);

	public partial class EZClient
	{
		/// <summary>The server's main config ini in the server folder, which GetIniValue reads.</summary>
		public const string ServerIniName = "EZServer.ini";

		public enum DBAttendantType
		{
			ATTTYPE_DISABLED, ATTTYPE_ATTENDANT, ATTTYPE_LOGONOFFONLY, ATTTYPE_USER, ATTTYPE_MANAGER, ATTTYPE_ADMIN,
			ATTTYPE_TESTDELIVERY, ATTTYPE_PRICE1ATC, ATTTYPE_PRICE2ATC, ATTTYPE_PRICE3ATC, ATTTYPE_PRICE4ATC
		}

		/// <summary>In the order of the probe types (generic, magnetostrictive, direct).</summary>
		public enum DBSensorDevice
		{
			SENSOR_MAGNETOSTRICTIVE = 1
		}

		public event CardReadEventHandler CardReadEvent;

		/// <summary>A reader at a pump reads a tag: the controller hands it to the client logged on (CardReadEvent).</summary>
		public int ReadCard(int PumpID, string Tag)
		{
			if (!_loggedOn)
				return NOT_LOGGED_ON_RESULT;
			if (CardReadEvent != null)
				CardReadEvent(PumpID, Tag);
			return OK_RESULT;
		}

		[DllImport("KERNEL32.DLL", CharSet = CharSet.Unicode)]
		static extern int GetPrivateProfileStringW(string Section, string Key, string Default, StringBuilder Value, int Size, string FileName);

		[DllImport("KERNEL32.DLL", CharSet = CharSet.Unicode)]
		static extern int WritePrivateProfileStringW(string Section, string Key, string Value, string FileName);

		/// <summary>A bare file name lies in the server folder; a path is a path on this machine.</summary>
		static string IniPath(string File)
		{
			return File.IndexOfAny(new char[] { '\\', '/' }) < 0 ? System.IO.Path.Combine(ServerFolder, File) : File;
		}

		#region System

		/// <summary>A file that is not there (no sections) gives 2, so the caller may try another path; a missing key reads as empty.</summary>
		public int GetIniValueEx(string File, string Section, string Key, ref string Value)
		{
			if (!_loggedOn)
				return NOT_LOGGED_ON_RESULT;
			StringBuilder s = new StringBuilder(1024);
			if (GetPrivateProfileStringW(null, null, "", s, s.Capacity, IniPath(File)) == 0)
				return CANT_CONNECT_RESULT;
			GetPrivateProfileStringW(Section, Key, "", s, s.Capacity, IniPath(File));
			Value = s.ToString();
			return OK_RESULT;
		}

		public int SetIniValueEx(string File, string Section, string Key, string Value)
		{
			if (!_loggedOn)
				return NOT_LOGGED_ON_RESULT;
			System.IO.Directory.CreateDirectory(ServerFolder);
			return WritePrivateProfileStringW(Section, Key, Value, IniPath(File)) != 0 ? OK_RESULT : INVALID_PARAMETER_RESULT;
		}

		/// <summary>Reads the server's main config ini; until it is written it has no keys.</summary>
		public int GetIniValue(string Section, string Key, ref string Value)
		{
			int res = GetIniValueEx(ServerIniName, Section, Key, ref Value);
			if (res == CANT_CONNECT_RESULT)
				Value = "";
			return res == CANT_CONNECT_RESULT ? OK_RESULT : res;
		}

		/// <summary>1 when the key in the main config ini's [Configuration] (or the default) says yes, else 0; needs no logon.</summary>
		public int GetConfigurationValue(string Key, string Default)
		{
			StringBuilder s = new StringBuilder(1024);
			GetPrivateProfileStringW("Configuration", Key, Default, s, s.Capacity, IniPath(ServerIniName));
			string v = s.ToString().Trim().ToUpperInvariant();
			return v == "YES" || v == "SIM" || v == "TRUE" || v == "1" ? 1 : 0;
		}

		public int GetDLLVersion(ref string Version)
		{
			Version = typeof(EZClient).Assembly.GetName().Version.ToString();
			return OK_RESULT;
		}

		public int GetServerVersion(ref string Version)
		{
			if (!_loggedOn)
				return NOT_LOGGED_ON_RESULT;
			Version = typeof(EZClient).Assembly.GetName().Version.ToString();
			return OK_RESULT;
		}

		/// <summary>The stand-in keeps no log of calls: it reports none, so callers fall back on ResultString.</summary>
		public int GetLastAPIResult(ref string LastCall, ref int Status, ref int ProcessErrorCode, ref string Result)
		{
			LastCall = "";
			Status = OK_RESULT;
			ProcessErrorCode = 0;
			Result = "";
			return OK_RESULT;
		}

		/// <summary>The licence server is not here: no licence type is ever given.</summary>
		public int GetLicenseType(ref short LicenseType)
		{
			return NOT_LICENSED_RESULT;
		}

		/// <summary>The licence server is not here: every key is refused (state 0, invalid) and nothing is stored.</summary>
		public int EZLicenseOP(short OPType, ref string Key, ref short LicensedFor, ref short KeyState, ref DateTime ExpireDate,
			ref string LicenseSerialNo, ref string SerialNo)
		{
			LicensedFor = 0;
			KeyState = 0;
			return NOT_LICENSED_RESULT;
		}

		/// <summary>Until one is set, the controller's network settings are this machine's loopback.</summary>
		public int GetTCPIPConfig(ref string IPAddress, ref string SubnetMask, ref string Gateway, ref string DNS,
			ref short DHCP, ref string DeviceName)
		{
			Dictionary<string, object> rec;
			int res = Find("TCPIPConfig", 1, out rec);
			if (res == INVALID_ID_RESULT)
			{
				string loopback = System.Net.IPAddress.Loopback.ToString();
				return SetTCPIPConfig(loopback, "255.0.0.0", loopback, loopback, 0, Environment.MachineName) != OK_RESULT ? res
					: GetTCPIPConfig(ref IPAddress, ref SubnetMask, ref Gateway, ref DNS, ref DHCP, ref DeviceName);
			}
			IPAddress = V<string>(rec, "IPAddress");
			SubnetMask = V<string>(rec, "SubnetMask");
			Gateway = V<string>(rec, "Gateway");
			DNS = V<string>(rec, "DNS");
			DHCP = V<short>(rec, "DHCP");
			DeviceName = V<string>(rec, "DeviceName");
			return res;
		}

		public int SetTCPIPConfig(string IPAddress, string SubnetMask, string Gateway, string DNS, short DHCP, string DeviceName)
		{
			return Put("TCPIPConfig", 1, "IPAddress", IPAddress, "SubnetMask", SubnetMask, "Gateway", Gateway, "DNS", DNS,
				"DHCP", DHCP, "DeviceName", DeviceName);
		}

		/// <summary>Restarts the controller, which ends this client's session.</summary>
		public int WDReset()
		{
			if (!_loggedOn)
				return NOT_LOGGED_ON_RESULT;
			_loggedOn = false;
			return OK_RESULT;
		}

		/// <summary>Assigns the next id and the next number, one above the highest in the table.</summary>
		int AddNumbered(string table, ref int ID, ref int Number)
		{
			Number = 1;
			foreach (Dictionary<string, object> rec in Table(table).Values)
				Number = Math.Max(Number, V<int>(rec, "Number") + 1);
			return Add(table, ref ID);
		}

		#endregion

		#region Ports

		/// <summary>
		/// A controller comes with its own ports 1 to 12, USB1-USB4 for the pump interfaces and COM1-COM8,
		/// not installed (protocol 1) until a protocol is set; they are there when its ports are first counted.
		/// </summary>
		public int GetPortsCount(ref int Count)
		{
			if (_loggedOn && !Data.ContainsKey("Port"))
				for (int id = 1; id <= 12; id++)
					Put("Port", id, "Number", id, "Name", id <= 4 ? "USB" + id : "COM" + (id - 4), "ProtocolID", 1,
						"DeviceType", (short)0, "SerialNo", "");
			return this.Count("Port", ref Count);
		}
		public int GetPortByOrdinal(int Ordinal, ref int ID) { return ByOrdinal("Port", Ordinal, ref ID); }
		public int RemovePort(int ID) { return Delete("Port", ID); }

		public int SetPortProperties(int ID, int Number, string Name, int ProtocolID, short DeviceType, string SerialNo)
		{
			return Put("Port", ID, "Number", Number, "Name", Name, "ProtocolID", ProtocolID, "DeviceType", DeviceType,
				"SerialNo", SerialNo);
		}

		public int GetPortProperties(int ID, ref int Number, ref string Name, ref int ProtocolID, ref short DeviceType, ref string SerialNo)
		{
			Dictionary<string, object> r;
			int res = Find("Port", ID, out r);
			Number = V<int>(r, "Number"); Name = V<string>(r, "Name"); ProtocolID = V<int>(r, "ProtocolID");
			DeviceType = V<short>(r, "DeviceType"); SerialNo = V<string>(r, "SerialNo");
			return res;
		}

		#endregion

		#region Grades, tanks, hoses

		public int DeleteGrade(int ID) { return Delete("Grade", ID); }
		public int GetTanksCount(ref int Count) { return this.Count("Tank", ref Count); }
		public int GetTankByOrdinal(int Ordinal, ref int ID) { return ByOrdinal("Tank", Ordinal, ref ID); }
		public int DeleteTank(int ID) { return Delete("Tank", ID); }
		public int DeleteHose(int ID) { return Delete("Hose", ID); }

		public int SetTankPropertiesEx3(int ID, int Number, string Name, int GradeID, short Type, double Capacity, double Diameter,
			double TheoVolume, double GaugeVolume, double GaugeTCVolume, double GaugeUllage, double GaugeTemperature,
			double GaugeLevel, double GaugeWaterVolume, double GaugeWaterLevel, int PortID, short ProbeNo, int GaugeAlarmsMask,
			int SlotZBID, short ProbeType, int ProbeSerialNo, int ManifoldID)
		{
			return Put("Tank", ID, "Number", Number, "Name", Name, "GradeID", GradeID, "Type", Type, "Capacity", Capacity,
				"Diameter", Diameter, "TheoVolume", TheoVolume, "GaugeVolume", GaugeVolume, "GaugeTCVolume", GaugeTCVolume,
				"GaugeUllage", GaugeUllage, "GaugeTemperature", GaugeTemperature, "GaugeLevel", GaugeLevel,
				"GaugeWaterVolume", GaugeWaterVolume, "GaugeWaterLevel", GaugeWaterLevel, "PortID", PortID, "ProbeNo", ProbeNo,
				"GaugeAlarmsMask", GaugeAlarmsMask, "SlotZBID", SlotZBID, "ProbeType", ProbeType, "ProbeSerialNo", ProbeSerialNo,
				"ManifoldID", ManifoldID);
		}

		public int GetTankPropertiesEx3(int ID, ref int Number, ref string Name, ref int GradeID, ref short Type, ref double Capacity,
			ref double Diameter, ref double TheoVolume, ref double GaugeVolume, ref double GaugeTCVolume, ref double GaugeUllage,
			ref double GaugeTemperature, ref double GaugeLevel, ref double GaugeWaterVolume, ref double GaugeWaterLevel, ref int PortID,
			ref short ProbeNo, ref int GaugeAlarmsMask, ref int SlotZBID, ref short ProbeType, ref int ProbeSerialNo, ref int ManifoldID)
		{
			Dictionary<string, object> r;
			int res = Find("Tank", ID, out r);
			Number = V<int>(r, "Number"); Name = V<string>(r, "Name"); GradeID = V<int>(r, "GradeID"); Type = V<short>(r, "Type");
			Capacity = V<double>(r, "Capacity"); Diameter = V<double>(r, "Diameter"); TheoVolume = V<double>(r, "TheoVolume");
			GaugeVolume = V<double>(r, "GaugeVolume"); GaugeTCVolume = V<double>(r, "GaugeTCVolume");
			GaugeUllage = V<double>(r, "GaugeUllage"); GaugeTemperature = V<double>(r, "GaugeTemperature");
			GaugeLevel = V<double>(r, "GaugeLevel"); GaugeWaterVolume = V<double>(r, "GaugeWaterVolume");
			GaugeWaterLevel = V<double>(r, "GaugeWaterLevel"); PortID = V<int>(r, "PortID"); ProbeNo = V<short>(r, "ProbeNo");
			GaugeAlarmsMask = V<int>(r, "GaugeAlarmsMask"); SlotZBID = V<int>(r, "SlotZBID"); ProbeType = V<short>(r, "ProbeType");
			ProbeSerialNo = V<int>(r, "ProbeSerialNo"); ManifoldID = V<int>(r, "ManifoldID");
			return res;
		}

		public int GetHosePropertiesEx3(int ID, ref int Number, ref int PumpID, ref int TankID, ref int PhysicalNumber,
			ref double MtrTheoValue, ref double MtrTheoVolume, ref double MtrElecValue, ref double MtrElecVolume, ref short UVEAntenna,
			ref double Price1, ref double Price2, ref double Price3, ref double Price4, ref short Enabled)
		{
			Dictionary<string, object> r;
			int res = Find("Hose", ID, out r);
			Number = V<int>(r, "Number"); PumpID = V<int>(r, "PumpID"); TankID = V<int>(r, "TankID");
			PhysicalNumber = V<int>(r, "PhysicalNumber"); MtrTheoValue = V<double>(r, "MtrTheoValue");
			MtrTheoVolume = V<double>(r, "MtrTheoVolume"); MtrElecValue = V<double>(r, "MtrElecValue");
			MtrElecVolume = V<double>(r, "MtrElecVolume"); UVEAntenna = V<short>(r, "UVEAntenna");
			Price1 = V<double>(r, "Price1"); Price2 = V<double>(r, "Price2"); Price3 = V<double>(r, "Price3");
			Price4 = V<double>(r, "Price4"); Enabled = V<short>(r, "Enabled");
			return res;
		}

		public int GetHosePricesEx(int ID, ref short DurationType, ref short PriceType, ref double Price1, ref double Price2,
			ref double Price3, ref double Price4)
		{
			Dictionary<string, object> r;
			int res = Find("Hose", ID, out r);
			DurationType = V<short>(r, "DurationType"); PriceType = V<short>(r, "PriceType");
			Price1 = V<double>(r, "Price1"); Price2 = V<double>(r, "Price2"); Price3 = V<double>(r, "Price3");
			Price4 = V<double>(r, "Price4");
			return res;
		}

		public int SetHoseETotals(int ID, double Volume, double Value)
		{
			Dictionary<string, object> r;
			int res = Find("Hose", ID, out r);
			return res != OK_RESULT ? res : Put("Hose", ID, "MtrElecVolume", Volume, "MtrElecValue", Value);
		}

		#endregion

		#region Pumps

		public int GetPumpsCount(ref int Count) { return this.Count("Pump", ref Count); }
		public int GetPumpByOrdinal(int Ordinal, ref int ID) { return ByOrdinal("Pump", Ordinal, ref ID); }
		public int DeletePump(int ID) { return Delete("Pump", ID); }

		public int SetPumpPropertiesEx(int ID, int Number, string Name, short PhysicalNumber, short Side, short Address,
			short PriceLevel1, short PriceLevel2, short PriceDisplayFormat, short VolumeDisplayFormat, short ValueDisplayFormat,
			short PumpType, int PortID, int AttendantID, short AuthMode, short StackMode, short PrepayAllowed,
			short PreauthAllowed, int SlotZBID, int MuxSlotZBID, short PriceControl, short HasPreset)
		{
			return Put("Pump", ID, "Number", Number, "Name", Name, "PhysicalNumber", PhysicalNumber, "Side", Side,
				"Address", Address, "PriceLevel1", PriceLevel1, "PriceLevel2", PriceLevel2, "PriceDisplayFormat", PriceDisplayFormat,
				"VolumeDisplayFormat", VolumeDisplayFormat, "ValueDisplayFormat", ValueDisplayFormat, "PumpType", PumpType,
				"PortID", PortID, "AttendantID", AttendantID, "AuthMode", AuthMode, "StackMode", StackMode,
				"PrepayAllowed", PrepayAllowed, "PreauthAllowed", PreauthAllowed, "SlotZBID", SlotZBID, "MuxSlotZBID", MuxSlotZBID,
				"PriceControl", PriceControl, "HasPreset", HasPreset);
		}

		public int GetPumpPropertiesEx(int ID, ref int Number, ref string Name, ref short PhysicalNumber, ref short Side,
			ref short Address, ref short PriceLevel1, ref short PriceLevel2, ref short PriceDisplayFormat,
			ref short VolumeDisplayFormat, ref short ValueDisplayFormat, ref short PumpType, ref int PortID, ref int AttendantID,
			ref short AuthMode, ref short StackMode, ref short PrepayAllowed, ref short PreauthAllowed, ref int SlotZBID,
			ref int MuxSlotZBID, ref short PriceControl, ref short HasPreset)
		{
			Dictionary<string, object> r;
			int res = Find("Pump", ID, out r);
			Number = V<int>(r, "Number"); Name = V<string>(r, "Name"); PhysicalNumber = V<short>(r, "PhysicalNumber");
			Side = V<short>(r, "Side"); Address = V<short>(r, "Address"); PriceLevel1 = V<short>(r, "PriceLevel1");
			PriceLevel2 = V<short>(r, "PriceLevel2"); PriceDisplayFormat = V<short>(r, "PriceDisplayFormat");
			VolumeDisplayFormat = V<short>(r, "VolumeDisplayFormat"); ValueDisplayFormat = V<short>(r, "ValueDisplayFormat");
			PumpType = V<short>(r, "PumpType"); PortID = V<int>(r, "PortID"); AttendantID = V<int>(r, "AttendantID");
			AuthMode = V<short>(r, "AuthMode"); StackMode = V<short>(r, "StackMode"); PrepayAllowed = V<short>(r, "PrepayAllowed");
			PreauthAllowed = V<short>(r, "PreauthAllowed"); SlotZBID = V<int>(r, "SlotZBID"); MuxSlotZBID = V<int>(r, "MuxSlotZBID");
			PriceControl = V<short>(r, "PriceControl"); HasPreset = V<short>(r, "HasPreset");
			return res;
		}

		/// <summary>
		/// Deliveries counts the deliveries recorded for the pump that are still pending (table "Delivery",
		/// field "PumpID"), so none unless some were recorded; the other outputs stay as passed.
		/// </summary>
		public int GetPumpStatus(int ID, ref short NozzleCount, ref short Authorized, ref int PresetType, ref int PresetValue,
			ref short IdleGradeID, ref int GradeID, ref string PumpDesc, ref string IdleGradePrices, ref short Status,
			ref double RunningVolume, ref double RunningValue, ref double RunningPrice, ref short Deliveries)
		{
			Dictionary<string, object> r;
			int res = Find("Pump", ID, out r);
			if (res != OK_RESULT)
				return res;
			Deliveries = 0;
			foreach (Dictionary<string, object> delivery in Table("Delivery").Values)
				if (V<int>(delivery, "PumpID") == ID)
					Deliveries++;
			return OK_RESULT;
		}

		#endregion

		#region ZigBee

		public int GetZigBeesCount(ref int Count) { return this.Count("ZigBee", ref Count); }
		public int GetZigBeeByOrdinal(int Ordinal, ref int ID) { return ByOrdinal("ZigBee", Ordinal, ref ID); }
		public int DeleteZigBee(int ID) { return Delete("ZigBee", ID); }

		public int SetZigBeeProperties(int ID, int Number, string Name, short DeviceType, string SerialNumber,
			string NodeIdentifier, int PortID)
		{
			return Put("ZigBee", ID, "Number", Number, "Name", Name, "DeviceType", DeviceType, "SerialNumber", SerialNumber,
				"NodeIdentifier", NodeIdentifier, "PortID", PortID);
		}

		public int GetZigBeeProperties(int ID, ref int Number, ref string Name, ref short DeviceType, ref string SerialNumber,
			ref string NodeIdentifier, ref int PortID)
		{
			Dictionary<string, object> r;
			int res = Find("ZigBee", ID, out r);
			Number = V<int>(r, "Number"); Name = V<string>(r, "Name"); DeviceType = V<short>(r, "DeviceType");
			SerialNumber = V<string>(r, "SerialNumber"); NodeIdentifier = V<string>(r, "NodeIdentifier"); PortID = V<int>(r, "PortID");
			return res;
		}

		#endregion

		#region Attendants

		public int GetAttendantsCount(ref int Count) { return this.Count("Attendant", ref Count); }
		public int GetAttendantByOrdinal(int Ordinal, ref int ID) { return ByOrdinal("Attendant", Ordinal, ref ID); }
		public int DeleteAttendant(int ID) { return Delete("Attendant", ID); }

		/// <summary>Shift times are minutes after midnight.</summary>
		public int SetAttendantPropertiesEx2(int ID, int Number, string Name, string ShortName, string Password, string Tag,
			string IDNumber, short ShiftAStart, short ShiftAEnd, short ShiftBStart, short ShiftBEnd, short Type)
		{
			return Put("Attendant", ID, "Number", Number, "Name", Name, "ShortName", ShortName, "Password", Password, "Tag", Tag,
				"IDNumber", IDNumber, "ShiftAStart", ShiftAStart, "ShiftAEnd", ShiftAEnd, "ShiftBStart", ShiftBStart,
				"ShiftBEnd", ShiftBEnd, "Type", Type);
		}

		public int AddAttendant(ref int ID, ref int Number, string Name, string ShortName, string Password, string Tag,
			string IDNumber, short ShiftAStart, short ShiftAEnd, short ShiftBStart, short ShiftBEnd, short Type)
		{
			int res = AddNumbered("Attendant", ref ID, ref Number);
			return res != OK_RESULT ? res : SetAttendantPropertiesEx2(ID, Number, Name, ShortName, Password, Tag, IDNumber,
				ShiftAStart, ShiftAEnd, ShiftBStart, ShiftBEnd, Type);
		}

		public int GetAttendantPropertiesEx2(int ID, ref int Number, ref string Name, ref string ShortName, ref string Password,
			ref string Tag, ref string IDNumber, ref short ShiftAStart, ref short ShiftAEnd, ref short ShiftBStart,
			ref short ShiftBEnd, ref short Type)
		{
			Dictionary<string, object> r;
			int res = Find("Attendant", ID, out r);
			Number = V<int>(r, "Number"); Name = V<string>(r, "Name"); ShortName = V<string>(r, "ShortName");
			Password = V<string>(r, "Password"); Tag = V<string>(r, "Tag"); IDNumber = V<string>(r, "IDNumber");
			ShiftAStart = V<short>(r, "ShiftAStart"); ShiftAEnd = V<short>(r, "ShiftAEnd"); ShiftBStart = V<short>(r, "ShiftBStart");
			ShiftBEnd = V<short>(r, "ShiftBEnd"); Type = V<short>(r, "Type");
			return res;
		}

		#endregion

		#region Card clients

		public int GetCardClientsCount(ref int Count) { return this.Count("CardClient", ref Count); }
		public int GetCardClientByOrdinal(int Ordinal, ref int ID) { return ByOrdinal("CardClient", Ordinal, ref ID); }
		public int DeleteCardClient(int ID) { return Delete("CardClient", ID); }

		public int SetCardClientPropertiesEx4(int ID, int Number, string Name, string Tag, short Enabled, short PriceLevel,
			string Plate, string IDNumber, string ShortName, string Password, short GradeType, short CardType, short LimitType,
			double Limit, short EntryType, DateTime ExpirationDate, int ParentID, string EZOdo, double Odometer, int Factor)
		{
			return Put("CardClient", ID, "Number", Number, "Name", Name, "Tag", Tag, "Enabled", Enabled, "PriceLevel", PriceLevel,
				"Plate", Plate, "IDNumber", IDNumber, "ShortName", ShortName, "Password", Password, "GradeType", GradeType,
				"CardType", CardType, "LimitType", LimitType, "Limit", Limit, "EntryType", EntryType,
				"ExpirationDate", ExpirationDate, "ParentID", ParentID, "EZOdo", EZOdo, "Odometer", Odometer, "Factor", Factor);
		}

		public int AddCardClient(ref int ID, ref int Number, string Name, string Tag, short Enabled, short PriceLevel,
			string Plate, string IDNumber, string ShortName, string Password, short GradeType, short CardType, short LimitType,
			double Limit, short EntryType, DateTime ExpirationDate, int ParentID, string EZOdo, double Odometer, int Factor)
		{
			int res = AddNumbered("CardClient", ref ID, ref Number);
			return res != OK_RESULT ? res : SetCardClientPropertiesEx4(ID, Number, Name, Tag, Enabled, PriceLevel, Plate, IDNumber,
				ShortName, Password, GradeType, CardType, LimitType, Limit, EntryType, ExpirationDate, ParentID, EZOdo, Odometer,
				Factor);
		}

		public int GetCardClientPropertiesEx4(int ID, ref int Number, ref string Name, ref string Tag, ref short Enabled,
			ref short PriceLevel, ref string Plate, ref string IDNumber, ref string ShortName, ref string Password,
			ref short GradeType, ref short CardType, ref short LimitType, ref double Limit, ref short EntryType,
			ref DateTime ExpirationDate, ref int ParentID, ref string EZOdo, ref double Odometer, ref int Factor)
		{
			Dictionary<string, object> r;
			int res = Find("CardClient", ID, out r);
			Number = V<int>(r, "Number"); Name = V<string>(r, "Name"); Tag = V<string>(r, "Tag"); Enabled = V<short>(r, "Enabled");
			PriceLevel = V<short>(r, "PriceLevel"); Plate = V<string>(r, "Plate"); IDNumber = V<string>(r, "IDNumber");
			ShortName = V<string>(r, "ShortName"); Password = V<string>(r, "Password"); GradeType = V<short>(r, "GradeType");
			CardType = V<short>(r, "CardType"); LimitType = V<short>(r, "LimitType"); Limit = V<double>(r, "Limit");
			EntryType = V<short>(r, "EntryType"); ExpirationDate = V<DateTime>(r, "ExpirationDate"); ParentID = V<int>(r, "ParentID");
			EZOdo = V<string>(r, "EZOdo"); Odometer = V<double>(r, "Odometer"); Factor = V<int>(r, "Factor");
			return res;
		}

		#endregion

		#region Sensors

		public int GetSensorsCount(ref int Count) { return this.Count("Sensor", ref Count); }
		public int GetSensorByOrdinal(int Ordinal, ref int ID) { return ByOrdinal("Sensor", Ordinal, ref ID); }
		public int DeleteSensor(int ID) { return Delete("Sensor", ID); }

		public int SetSensorPropertiesEx(int ID, int Number, string Name, int PortID, short Type, short Address, short SensorNo,
			int SlotZBID, int SerialNo)
		{
			return Put("Sensor", ID, "Number", Number, "Name", Name, "PortID", PortID, "Type", Type, "Address", Address,
				"SensorNo", SensorNo, "SlotZBID", SlotZBID, "SerialNo", SerialNo);
		}

		public int GetSensorPropertiesEx(int ID, ref int Number, ref string Name, ref int PortID, ref short Type, ref short Address,
			ref short SensorNo, ref int SlotZBID, ref int SerialNo)
		{
			Dictionary<string, object> r;
			int res = Find("Sensor", ID, out r);
			Number = V<int>(r, "Number"); Name = V<string>(r, "Name"); PortID = V<int>(r, "PortID"); Type = V<short>(r, "Type");
			Address = V<short>(r, "Address"); SensorNo = V<short>(r, "SensorNo"); SlotZBID = V<int>(r, "SlotZBID");
			SerialNo = V<int>(r, "SerialNo");
			return res;
		}

		#endregion

		#region Products

		public int GetProductsCount(ref int Count) { return this.Count("Product", ref Count); }
		public int GetProductByOrdinal(int Ordinal, ref int ID) { return ByOrdinal("Product", Ordinal, ref ID); }
		public int DeleteProduct(int ID) { return Delete("Product", ID); }

		public int SetProductPropertiesEx(int ID, int Number, string Name, string Tag, short Enabled, string ShortName,
			string Barcode, int QuickCode, double Price1, double Price2, double Price3, double Price4, int ProductGroup)
		{
			return Put("Product", ID, "Number", Number, "Name", Name, "Tag", Tag, "Enabled", Enabled, "ShortName", ShortName,
				"Barcode", Barcode, "QuickCode", QuickCode, "Price1", Price1, "Price2", Price2, "Price3", Price3, "Price4", Price4,
				"ProductGroup", ProductGroup);
		}

		public int AddProduct(ref int ID, ref int Number, string Name, string Tag, short Enabled, string ShortName,
			string Barcode, int QuickCode, double Price1, double Price2, double Price3, double Price4, int ProductGroup)
		{
			int res = AddNumbered("Product", ref ID, ref Number);
			return res != OK_RESULT ? res : SetProductPropertiesEx(ID, Number, Name, Tag, Enabled, ShortName, Barcode, QuickCode,
				Price1, Price2, Price3, Price4, ProductGroup);
		}

		public int GetProductPropertiesEx(int ID, ref int Number, ref string Name, ref string Tag, ref short Enabled,
			ref string ShortName, ref string Barcode, ref int QuickCode, ref double Price1, ref double Price2, ref double Price3,
			ref double Price4, ref int ProductGroup)
		{
			Dictionary<string, object> r;
			int res = Find("Product", ID, out r);
			Number = V<int>(r, "Number"); Name = V<string>(r, "Name"); Tag = V<string>(r, "Tag"); Enabled = V<short>(r, "Enabled");
			ShortName = V<string>(r, "ShortName"); Barcode = V<string>(r, "Barcode"); QuickCode = V<int>(r, "QuickCode");
			Price1 = V<double>(r, "Price1"); Price2 = V<double>(r, "Price2"); Price3 = V<double>(r, "Price3");
			Price4 = V<double>(r, "Price4"); ProductGroup = V<int>(r, "ProductGroup");
			return res;
		}

		#endregion
	}
}
