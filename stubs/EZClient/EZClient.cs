// Stand-in for the forecourt controller's client control (EZTech.EZClient). It is not the
// controller: it keeps the controller's records in one data file, named by the environment
// variable EZCLIENT_DATA (by default EZClient/controller.dat in the user's application data
// folder), so every program and every run sees the same controller. The server's ini files are
// kept in the same folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace EZTech
{
	public partial class EZClient : Control
	{
		public const int OK_RESULT = 0;
		public const int NOT_LOGGED_ON_RESULT = 1;
		public const int CANT_CONNECT_RESULT = 2;
		public const int INVALID_PARAMETER_RESULT = 3;
		public const int NOT_LICENSED_RESULT = 4;
		public const int INVALID_ID_RESULT = 6;
		public const int INVALID_INDEX_RESULT = 7;

		static readonly string[] _results = {
			"OK", "Not logged on", "Can't connect to the server", "Invalid parameter",
			"Not licensed", "The record is in use", "Invalid object ID", "Index out of range" };

		// table name -> record id -> field name -> value
		Dictionary<string, SortedDictionary<int, Dictionary<string, object>>> _data;
		DateTime _stamp;
		bool _loggedOn;

		public int CurrentPump;

		public static string DataFile
		{
			get
			{
				string file = Environment.GetEnvironmentVariable("EZCLIENT_DATA");
				if (string.IsNullOrEmpty(file))
					file = Path.Combine(Path.Combine(Environment.GetFolderPath(
						Environment.SpecialFolder.ApplicationData), "EZClient"), "controller.dat");
				return file;
			}
		}

		public static string ServerFolder { get { return Path.GetDirectoryName(Path.GetFullPath(DataFile)); } }

		public string ResultString(int Res)
		{
			return Res >= 0 && Res < _results.Length ? _results[Res] : "Error " + Res;
		}

		public int InternalClientLogon(int ClientID, short ClientType, string AppName, short AppType, string Key,
			int EventsMask, string Server, short CallPort, short EventsPort, int Timeout)
		{
			string s = (Server ?? "").Trim().ToLowerInvariant();
			if (s != "" && s != "<local>" && s != "127.0.0.1" && s != "localhost")
				return CANT_CONNECT_RESULT;
			_loggedOn = true;
			// A controller keeps the logon passwords in its EZLicense.ini, there from its first start.
			if (!File.Exists(IniPath("EZLicense.ini")))
			{
				Directory.CreateDirectory(ServerFolder);
				File.WriteAllText(IniPath("EZLicense.ini"), "[Application]\r\n");
			}
			return OK_RESULT;
		}

		public int ClientLogoff()
		{
			_loggedOn = false;
			return OK_RESULT;
		}

		Dictionary<string, SortedDictionary<int, Dictionary<string, object>>> Data
		{
			get
			{
				DateTime stamp = File.Exists(DataFile) ? File.GetLastWriteTimeUtc(DataFile) : DateTime.MinValue;
				if (_data == null || stamp != _stamp)
				{
					_data = new Dictionary<string, SortedDictionary<int, Dictionary<string, object>>>();
					if (stamp != DateTime.MinValue)
						using (FileStream f = File.OpenRead(DataFile))
							_data = (Dictionary<string, SortedDictionary<int, Dictionary<string, object>>>)new BinaryFormatter().Deserialize(f);
					_stamp = stamp;
				}
				return _data;
			}
		}

		void Save()
		{
			Directory.CreateDirectory(ServerFolder);
			using (FileStream f = File.Create(DataFile))
				new BinaryFormatter().Serialize(f, _data);
			_stamp = File.GetLastWriteTimeUtc(DataFile);
		}

		SortedDictionary<int, Dictionary<string, object>> Table(string name)
		{
			SortedDictionary<int, Dictionary<string, object>> t;
			if (!Data.TryGetValue(name, out t))
				Data[name] = t = new SortedDictionary<int, Dictionary<string, object>>();
			return t;
		}

		/// <summary>Finds a record; a missing one gives INVALID_ID_RESULT.</summary>
		int Find(string table, int id, out Dictionary<string, object> rec)
		{
			rec = null;
			if (!_loggedOn)
				return NOT_LOGGED_ON_RESULT;
			return Table(table).TryGetValue(id, out rec) ? OK_RESULT : INVALID_ID_RESULT;
		}

		static T V<T>(Dictionary<string, object> rec, string field)
		{
			object v;
			if (rec == null || !rec.TryGetValue(field, out v) || v == null)
				return typeof(T) == typeof(string) ? (T)(object)"" : default(T);
			return (T)Convert.ChangeType(v, typeof(T));
		}

		/// <summary>Stores the fields (name, value, name, value ...) in the record, creating it for a new id.</summary>
		int Put(string table, int id, params object[] fields)
		{
			if (!_loggedOn)
				return NOT_LOGGED_ON_RESULT;
			Dictionary<string, object> rec;
			if (!Table(table).TryGetValue(id, out rec))
				Table(table)[id] = rec = new Dictionary<string, object>();
			for (int i = 0; i < fields.Length; i += 2)
				rec[(string)fields[i]] = fields[i + 1];
			Save();
			return OK_RESULT;
		}

		/// <summary>Adds a record under the next free id.</summary>
		int Add(string table, ref int id, params object[] fields)
		{
			if (!_loggedOn)
				return NOT_LOGGED_ON_RESULT;
			id = 1;
			foreach (int used in Table(table).Keys)
				id = Math.Max(id, used + 1);
			return Put(table, id, fields);
		}

		int Delete(string table, int id)
		{
			Dictionary<string, object> rec;
			int res = Find(table, id, out rec);
			if (res != OK_RESULT)
				return res;
			Table(table).Remove(id);
			Save();
			return OK_RESULT;
		}

		int Count(string table, ref int count)
		{
			if (!_loggedOn)
				return NOT_LOGGED_ON_RESULT;
			count = Table(table).Count;
			return OK_RESULT;
		}

		/// <summary>Ordinals run from 1 in id order.</summary>
		int ByOrdinal(string table, int ordinal, ref int id)
		{
			if (!_loggedOn)
				return NOT_LOGGED_ON_RESULT;
			if (ordinal < 1 || ordinal > Table(table).Count)
				return INVALID_INDEX_RESULT;
			foreach (int key in Table(table).Keys)
				if (--ordinal == 0)
					id = key;
			return OK_RESULT;
		}

		#region Grades

		public int GetGradesCount(ref int Count)
		{
			return this.Count("Grade", ref Count);
		}

		public int GetGradeByOrdinal(int Ordinal, ref int GradeID)
		{
			return ByOrdinal("Grade", Ordinal, ref GradeID);
		}

		public int SetGradePropertiesEx(int ID, int Number, string Name, string ShortName, string Code, short Type)
		{
			return Put("Grade", ID, "Number", Number, "Name", Name, "ShortName", ShortName, "Code", Code, "Type", Type);
		}

		public int GetGradePropertiesEx(int ID, ref int Number, ref string Name, ref string ShortName, ref string Code,
			ref short Type)
		{
			Dictionary<string, object> rec;
			int res = Find("Grade", ID, out rec);
			Number = V<int>(rec, "Number");
			Name = V<string>(rec, "Name");
			ShortName = V<string>(rec, "ShortName");
			Code = V<string>(rec, "Code");
			Type = V<short>(rec, "Type");
			return res;
		}

		public int SetGradePrice(int ID, short Level, double Price)
		{
			Dictionary<string, object> rec;
			int res = Find("Grade", ID, out rec);
			if (res == OK_RESULT && (Level < 1 || Level > 8))
				res = INVALID_PARAMETER_RESULT;
			return res != OK_RESULT ? res : Put("Grade", ID, "Price" + Level, Price);
		}

		public int GetGradePrice(int ID, short Level, ref double Price)
		{
			Dictionary<string, object> rec;
			int res = Find("Grade", ID, out rec);
			if (res == OK_RESULT && (Level < 1 || Level > 8))
				res = INVALID_PARAMETER_RESULT;
			Price = V<double>(rec, "Price" + Level);
			return res;
		}

		#endregion

		#region Hoses

		public int GetHosesCount(ref int Count)
		{
			return this.Count("Hose", ref Count);
		}

		public int GetHoseByOrdinal(int Ordinal, ref int HoseID)
		{
			return ByOrdinal("Hose", Ordinal, ref HoseID);
		}

		/// <summary>The electronic totals are the hose's meters: a new hose starts from those given, later only SetHoseETotals sets them.</summary>
		public int SetHosePropertiesEx3(int ID, int Number, int PumpID, int TankID, int PhysicalNumber,
			double MtrTheoValue, double MtrTheoVolume, double MtrElecValue, double MtrElecVolume, short UVEAntenna,
			double Price1, double Price2, double Price3, double Price4, short Enabled)
		{
			Dictionary<string, object> rec;
			if (Find("Hose", ID, out rec) == OK_RESULT)
			{
				MtrElecValue = V<double>(rec, "MtrElecValue");
				MtrElecVolume = V<double>(rec, "MtrElecVolume");
			}
			return Put("Hose", ID, "Number", Number, "PumpID", PumpID, "TankID", TankID, "PhysicalNumber", PhysicalNumber,
				"MtrTheoValue", MtrTheoValue, "MtrTheoVolume", MtrTheoVolume, "MtrElecValue", MtrElecValue,
				"MtrElecVolume", MtrElecVolume, "UVEAntenna", UVEAntenna, "Price1", Price1, "Price2", Price2,
				"Price3", Price3, "Price4", Price4, "Enabled", Enabled);
		}

		public int SetHosePricesEx(int ID, short DurationType, short PriceType, double Price1, double Price2,
			double Price3, double Price4)
		{
			Dictionary<string, object> rec;
			int res = Find("Hose", ID, out rec);
			return res != OK_RESULT ? res : Put("Hose", ID, "DurationType", DurationType, "PriceType", PriceType,
				"Price1", Price1, "Price2", Price2, "Price3", Price3, "Price4", Price4);
		}

		/// <summary>The hose's description is the name of its tank's grade; ProductPrice/2 are the hose's own prices.</summary>
		public int GetHoseSummaryEx(int ID, ref int Number, ref int Compartment, ref int PumpID, ref int GradeOrdinal,
			ref string PumpName, ref int GradeID, ref int GradeNumber, ref string GradeName, ref int PriceSignID,
			ref int PriceSignNumber, ref string Description, ref string NAXMLHoseType, ref string ProductCode,
			ref double Price1, ref double Price2, ref double GradeCost, ref double FuelCost, ref double ProductPrice,
			ref double ProductPrice2, ref short CurrencyDecimals)
		{
			Dictionary<string, object> hose, tank, grade;
			int res = Find("Hose", ID, out hose);
			if (res != OK_RESULT)
				return res;
			Find("Tank", V<int>(hose, "TankID"), out tank);
			Find("Grade", tank != null ? V<int>(tank, "GradeID") : -1, out grade);
			Compartment = V<int>(hose, "Number");
			Description = V<string>(grade, "Name");
			ProductPrice = V<double>(hose, "Price1");
			ProductPrice2 = V<double>(hose, "Price2");
			return OK_RESULT;
		}

		#endregion

		#region Price sign

		public int SetPriceSignElement(short Element, short ElementType, int LinkID, short Decimals, double Price,
			short State, short OnTime, short OffTime)
		{
			if (Element < 1 || Element > 10)
				return INVALID_INDEX_RESULT;
			return Put("PriceSignElement", Element, "Type", ElementType, "LinkID", LinkID, "Decimals", Decimals,
				"Price", Price, "State", State, "OnTime", OnTime, "OffTime", OffTime);
		}

		public int GetPriceSignElement(short Element, ref short ElementType, ref int LinkID, ref short Decimals,
			ref double Price, ref short State, ref short OnTime, ref short OffTime)
		{
			if (Element < 1 || Element > 10)
				return INVALID_INDEX_RESULT;
			Dictionary<string, object> rec;
			int res = Find("PriceSignElement", Element, out rec);
			if (res != OK_RESULT)
				return res;
			ElementType = V<short>(rec, "Type");
			LinkID = V<int>(rec, "LinkID");
			Decimals = V<short>(rec, "Decimals");
			Price = V<double>(rec, "Price");
			State = V<short>(rec, "State");
			OnTime = V<short>(rec, "OnTime");
			OffTime = V<short>(rec, "OffTime");
			return OK_RESULT;
		}

		#endregion
	}
}
