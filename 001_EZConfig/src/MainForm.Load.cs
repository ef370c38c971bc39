using System;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using EZTech;

namespace EZConfig
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		delegate int RecordCount(ref int Count);
		delegate int RecordByOrdinal(int Ordinal, ref int ID);

		/// <summary>
		/// Refills a table from the controller: one row per record, in ordinal order, with the
		/// values Row reads for the record's ID in the table's column order (null when a read
		/// failed). The table handlers ignore the rows while _populatingTables is set.
		/// </summary>
		private bool Reload(DataTable Table, RecordCount Count, RecordByOrdinal ByOrdinal, Func<int, object[]> Row)
		{
			int count = 0;
			if (!GoodResult(Count(ref count)))
				return false;

			// Under Mono the grid takes no more clicks once a view it shows goes from empty to one
			// row, so it lets go of its view while the tables are refilled.
			object shown = Grid.DataSource;
			Grid.DataSource = null;
			_populatingTables = true;
			Table.Clear();
			for (int ordinal = 1; ordinal <= count; ordinal++)
			{
				int id = 0;
				object[] values = GoodResult(ByOrdinal(ordinal, ref id)) ? Row(id) : null;
				if (values == null)
				{
					_populatingTables = false;
					Grid.DataSource = shown;
					return false;
				}
				Table.Rows.Add(values);
			}
			Table.AcceptChanges();
			_populatingTables = false;
			Grid.DataSource = shown;
			return true;
		}

		private bool LoadPorts()
		{
			int number = 0, protocolID = 0;
			short deviceType = 0;
			string name = "", serialNo = "";

			return Reload(_portsTable, EZClient.GetPortsCount, EZClient.GetPortByOrdinal, id =>
				!GoodResult(EZClient.GetPortProperties(id, ref number, ref name, ref protocolID, ref deviceType, ref serialNo)) ? null
				: new object[] { id, number, name, protocolID, deviceType, serialNo });
		}

		/// <summary>
		/// Also refills the price rows, the levels 1 to 8 (as many as the prices page adds) that
		/// have a price (DeleteGradePrice sets a level's price to 0), and sets _maxPriceLevel to
		/// the highest level loaded.
		/// </summary>
		private bool LoadGrades()
		{
			int number = 0;
			short type = 0;
			string name = "", shortName = "", code = "";
			double price = 0;

			_gradePricesTable.Clear();
			_maxPriceLevel = 0;
			bool loaded = Reload(_gradesTable, EZClient.GetGradesCount, EZClient.GetGradeByOrdinal, id =>
			{
				if (!GoodResult(EZClient.GetGradePropertiesEx(id, ref number, ref name, ref shortName, ref code, ref type)))
					return null;
				for (short level = 1; level <= 8; level++)
				{
					if (!GoodResult(EZClient.GetGradePrice(id, level, ref price)))
						return null;
					if (price <= 0)
						continue;
					_gradePricesTable.Rows.Add(id, level, price);
					_maxPriceLevel = Math.Max(_maxPriceLevel, level);
				}
				return new object[] { id, number, name, shortName, code, type };
			});
			_gradePricesTable.AcceptChanges();
			return loaded;
		}

		private bool LoadTanks()
		{
			int number = 0, gradeID = 0, portID = 0, alarmsMask = 0, slotZBID = 0, probeSerialNo = 0, manifoldID = 0;
			short type = 0, probeNo = 0, probeType = 0;
			string name = "";
			double capacity = 0, diameter = 0, theoVolume = 0, volume = 0, tcVolume = 0, ullage = 0, temperature = 0, level = 0,
				waterVolume = 0, waterLevel = 0;

			return Reload(_tanksTable, EZClient.GetTanksCount, EZClient.GetTankByOrdinal, id =>
				!GoodResult(EZClient.GetTankPropertiesEx3(id, ref number, ref name, ref gradeID, ref type, ref capacity, ref diameter,
					ref theoVolume, ref volume, ref tcVolume, ref ullage, ref temperature, ref level, ref waterVolume, ref waterLevel,
					ref portID, ref probeNo, ref alarmsMask, ref slotZBID, ref probeType, ref probeSerialNo, ref manifoldID)) ? null
				: new object[] { id, number, name, gradeID, type, capacity, diameter, theoVolume, volume, tcVolume, ullage,
					temperature, level, waterVolume, waterLevel, portID, probeNo, alarmsMask, slotZBID, probeType, probeSerialNo,
					manifoldID });
		}

		private bool LoadZigBee()
		{
			int number = 0, portID = 0;
			short deviceType = 0;
			string name = "", serialNumber = "", nodeIdentifier = "";

			return Reload(_ZigBeeTable, EZClient.GetZigBeesCount, EZClient.GetZigBeeByOrdinal, id =>
				!GoodResult(EZClient.GetZigBeeProperties(id, ref number, ref name, ref deviceType, ref serialNumber, ref nodeIdentifier,
					ref portID)) ? null
				: new object[] { id, number, name, deviceType, serialNumber, portID });
		}

		/// <summary>
		/// Also fills _pumpType2ProtocolType from the ProtocolType of each PumpTypeNNN section of
		/// EZDriver.ini, for the pump types the pumps page lists.
		/// </summary>
		private bool LoadPumps()
		{
			for (int pumpType = 1; pumpType < 128; pumpType++)
			{
				DriverIni.GoToSection("PumpType" + pumpType.ToString("000"));
				Int16.TryParse(DriverIni.GetValue("ProtocolType"), out _pumpType2ProtocolType[pumpType]);
			}

			int number = 0, portID = 0, attendantID = 0, slotZBID = 0, muxSlotZBID = 0;
			short physicalNumber = 0, side = 0, address = 0, priceLevel1 = 0, priceLevel2 = 0, priceFormat = 0, volumeFormat = 0,
				valueFormat = 0, type = 0, authMode = 0, stackMode = 0, prepayAllowed = 0, preauthAllowed = 0, priceControl = 0,
				hasPreset = 0;
			string name = "";

			return Reload(_pumpsTable, EZClient.GetPumpsCount, EZClient.GetPumpByOrdinal, id =>
				!GoodResult(EZClient.GetPumpPropertiesEx(id, ref number, ref name, ref physicalNumber, ref side, ref address,
					ref priceLevel1, ref priceLevel2, ref priceFormat, ref volumeFormat, ref valueFormat, ref type, ref portID,
					ref attendantID, ref authMode, ref stackMode, ref prepayAllowed, ref preauthAllowed, ref slotZBID, ref muxSlotZBID,
					ref priceControl, ref hasPreset)) ? null
				: new object[] { id, number, name, physicalNumber, side, address, priceLevel1, priceLevel2, priceFormat, volumeFormat,
					valueFormat, type, portID, attendantID, authMode, stackMode, prepayAllowed, preauthAllowed, slotZBID,
					muxSlotZBID, priceControl, hasPreset });
		}

		/// <summary>
		/// The derived columns: CompanyID from the hose and pump numbers (the pumps table must be
		/// loaded), OldElecValue/OldElecVolume as loaded (SaveHose sends the totals only when they
		/// change), and PriceDuration/PriceType as the hose's prices were last set.
		/// </summary>
		private bool LoadHoses()
		{
			int number = 0, pumpID = 0, tankID = 0, physicalNumber = 0;
			short uveAntenna = 0, enabled = 0, priceDuration = 0, priceType = 0;
			double theoValue = 0, theoVolume = 0, elecValue = 0, elecVolume = 0, price1 = 0, price2 = 0, price3 = 0, price4 = 0;

			return Reload(_hosesTable, EZClient.GetHosesCount, EZClient.GetHoseByOrdinal, id =>
				!GoodResult(EZClient.GetHosePropertiesEx3(id, ref number, ref pumpID, ref tankID, ref physicalNumber, ref theoValue,
					ref theoVolume, ref elecValue, ref elecVolume, ref uveAntenna, ref price1, ref price2, ref price3, ref price4,
					ref enabled))
				|| !GoodResult(EZClient.GetHosePricesEx(id, ref priceDuration, ref priceType, ref price1, ref price2, ref price3,
					ref price4)) ? null
				: new object[] { id, number, CompanyID(number, pumpID), pumpID, tankID, physicalNumber, theoValue, theoVolume,
					elecValue, elecVolume, elecValue, elecVolume, uveAntenna, priceDuration, priceType, price1, price2, price3, price4,
					enabled });
		}

		/// <summary>
		/// Shift times come as minutes after midnight and are shown as times of 1 Jan 2012, as
		/// SetAttendantDefaults has them.
		/// </summary>
		private bool LoadAttendants()
		{
			int number = 0;
			short shiftAStart = 0, shiftAEnd = 0, shiftBStart = 0, shiftBEnd = 0, type = 0;
			string name = "", shortName = "", password = "", tag = "", idNumber = "";
			DateTime day = new DateTime(2012, 1, 1);

			return Reload(_attendantsTable, EZClient.GetAttendantsCount, EZClient.GetAttendantByOrdinal, id =>
				!GoodResult(EZClient.GetAttendantPropertiesEx2(id, ref number, ref name, ref shortName, ref password, ref tag,
					ref idNumber, ref shiftAStart, ref shiftAEnd, ref shiftBStart, ref shiftBEnd, ref type)) ? null
				: new object[] { id, number, name, shortName, password, tag, idNumber, day.AddMinutes(shiftAStart),
					day.AddMinutes(shiftAEnd), day.AddMinutes(shiftBStart), day.AddMinutes(shiftBEnd), type });
		}

		private bool LoadCardClients()
		{
			int number = 0, parentID = 0, factor = 0;
			short enabled = 0, priceLevel = 0, gradeType = 0, cardType = 0, limitType = 0, entryType = 0;
			string name = "", tag = "", plate = "", idNumber = "", shortName = "", password = "", ezOdo = "";
			double limit = 0, odometer = 0;
			DateTime expirationDate = DateTime.MinValue;

			return Reload(_cardClientsTable, EZClient.GetCardClientsCount, EZClient.GetCardClientByOrdinal, id =>
				!GoodResult(EZClient.GetCardClientPropertiesEx4(id, ref number, ref name, ref tag, ref enabled, ref priceLevel,
					ref plate, ref idNumber, ref shortName, ref password, ref gradeType, ref cardType, ref limitType, ref limit,
					ref entryType, ref expirationDate, ref parentID, ref ezOdo, ref odometer, ref factor)) ? null
				: new object[] { id, number, name, tag, priceLevel, plate, shortName, password, idNumber, enabled, gradeType,
					cardType, limitType, limit, entryType, expirationDate, parentID, ezOdo, odometer, factor });
		}

		private bool LoadSensors()
		{
			int number = 0, portID = 0, slotZBID = 0, serialNo = 0;
			short type = 0, address = 0, sensorNo = 0;
			string name = "";

			return Reload(_sensorsTable, EZClient.GetSensorsCount, EZClient.GetSensorByOrdinal, id =>
				!GoodResult(EZClient.GetSensorPropertiesEx(id, ref number, ref name, ref portID, ref type, ref address, ref sensorNo,
					ref slotZBID, ref serialNo)) ? null
				: new object[] { id, number, name, portID, type, address, sensorNo, slotZBID, serialNo });
		}

		private bool LoadProducts()
		{
			int number = 0, quickCode = 0, productGroup = 0;
			short enabled = 0;
			string name = "", tag = "", shortName = "", barcode = "";
			double price1 = 0, price2 = 0, price3 = 0, price4 = 0;

			return Reload(_productsTable, EZClient.GetProductsCount, EZClient.GetProductByOrdinal, id =>
				!GoodResult(EZClient.GetProductPropertiesEx(id, ref number, ref name, ref tag, ref enabled, ref shortName, ref barcode,
					ref quickCode, ref price1, ref price2, ref price3, ref price4, ref productGroup)) ? null
				: new object[] { id, number, name, tag, enabled, shortName, barcode, quickCode, price1, price2, price3, price4,
					productGroup });
		}

		/// <summary>
		/// The setup items are defined in EZConfig.ini, sections Item001 on to the first without an
		/// INIKey, with keys named as IniItem's fields; an option list is OptionValues0/OptionString0,
		/// OptionValues1/OptionString1 ... Each item's value is read from the controller's ini file; a
		/// missing value, or a file the controller has not written yet (2), is the item's default.
		/// The Options and Default cells hold an option's index for type "O", else the text.
		/// </summary>
		private bool LoadSetup()
		{
			_populatingTables = true;
			_setupTable.Clear();
			Array.Clear(_iniItems, 0, _iniItems.Length);
			for (_iniItemsCount = 0; _iniItemsCount < _iniItems.Length; _iniItemsCount++)
			{
				EZConfigIni.GoToSection("Item" + (_iniItemsCount + 1).ToString("000"));
				IniItem item = new IniItem();
				item.INIKey = EZConfigIni.GetValue("INIKey");
				if (item.INIKey == "")
					break;
				item.Number = _iniItemsCount;
				item.Section = EZConfigIni.GetValue("Section");
				item.Name = EZConfigIni.GetValue("Name");
				item.Hint = EZConfigIni.GetValue("Hint");
				item.INIFile = EZConfigIni.GetValue("INIFile");
				item.INISection = EZConfigIni.GetValue("INISection");
				item.INIKeyType = EZConfigIni.GetValue("INIKeyType");
				item.ErrMsg = EZConfigIni.GetValue("ErrMsg");
				item.Default = EZConfigIni.GetValue("Default");
				Double.TryParse(EZConfigIni.GetValue("Minimum"), NumberStyles.Float, DefCulture, out item.Minimum);
				Double.TryParse(EZConfigIni.GetValue("Maximum"), NumberStyles.Float, DefCulture, out item.Maximum);
				Int32.TryParse(EZConfigIni.GetValue("MaxLength"), out item.MaxLength);
				while (item.OptionsCount < item.OptionValues.Length
					&& (item.OptionValues[item.OptionsCount] = EZConfigIni.GetValue("OptionValues" + item.OptionsCount)) != "")
				{
					item.OptionString[item.OptionsCount] = EZConfigIni.GetValue("OptionString" + item.OptionsCount);
					item.OptionsCount++;
				}

				string value = "";
				int res = EZClient.GetIniValueEx(item.INIFile, item.INISection, item.INIKey, ref value);
				if (res != 0 && res != 2 && !GoodResult(res))
				{
					_populatingTables = false;
					return false;
				}
				item.Value = value != "" ? value : item.Default;
				// SaveSetup keeps a decimal in the user's culture and sends it in DefCulture.
				if (item.INIKeyType == "D")
					item.Value = Convert.ToDouble(item.Value, DefCulture).ToString(Application.CurrentCulture);
				_iniItems[_iniItemsCount] = item;
				_setupTable.Rows.Add(_iniItemsCount, item.Section, item.Name, SetupCell(item, item.Value),
					SetupCell(item, item.Default), item.Hint);
			}
			_setupTable.AcceptChanges();
			_populatingTables = false;
			return true;
		}

		/// <summary>
		/// An option item's cell holds the index of its value among the option values (case
		/// ignored, as SaveSetup compares them; -1 when none matches); any other item's cell holds
		/// the value itself.
		/// </summary>
		private static string SetupCell(IniItem Item, string Value)
		{
			if (Item.INIKeyType != "O")
				return Value;
			return Array.FindIndex(Item.OptionValues, 0, Item.OptionsCount,
				option => String.Compare(option, Value, StringComparison.OrdinalIgnoreCase) == 0).ToString();
		}
	}
}
