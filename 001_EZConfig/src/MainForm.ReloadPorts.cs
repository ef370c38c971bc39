/*
 * Logs this form on to the server named by the caller, reads license bits and ini parameters to
 * decide which configuration tables are shown and which are read-only, then loads those tables in
 * order. The later handlers keep the ports and ZigBee tables in step with the server: row and
 * column events push each add, edit or delete through EZClient, and the column-changing handler
 * validates edits first. These handlers share the _populatingTables flag, which must be set
 * whenever rows are changed by code rather than by the user, so that no event makes a second
 * server call.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Resources;
using EZTech;

namespace EZConfig
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Returns false if logon fails or any required table fails to load, and true only after
		/// every load step has run.
		/// </summary>
		private bool ReloadAll(string ServerName)
		{
			const int EZSHMLIB_NOTAUTHORIZED = 9;

			int iRtn;
			short sLicType = 0;

			_loggedOn = true;

			// The logon type picks the client name and key passed to InternalClientLogon; all
			// other arguments are the same in every branch.
			if (_logonType == ELogonType.EZTECH_TECHNICAL_SUPPORT)
			{
				iRtn = EZClient.InternalClientLogon(75, 7, "EZTechSupport", 10, "<SUPPORT_LOGON_KEY>", SINK_CARD_READ_EVENT, ServerName, 5123, 5124, 5000);
			}
			else if (_logonType == ELogonType.MVC_TECHNICAL_SUPPORT)
			{
				iRtn = EZClient.InternalClientLogon(75, 7, "MVCSupport", 9, "<CLIENT_LOGON_KEY>", SINK_CARD_READ_EVENT, ServerName, 5123, 5124, 5000);
			}
			else
			{
				iRtn = EZClient.InternalClientLogon(75, 7, "EZConfig", 9, "<CLIENT_LOGON_KEY>", SINK_CARD_READ_EVENT, ServerName, 5123, 5124, 5000);
			}

			// Return code 9 means the server refused this logon, so the user is warned and the
			// application is asked to exit. Any other non-zero code is reported as a connection
			// failure instead.
			if (iRtn == EZSHMLIB_NOTAUTHORIZED)
			{
				MessageBox.Show(this, GetString(StrID.AlreadyLoggedOn_ERR), _EZConfigStr, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				Application.Exit();
				_loggedOn = false;
				return false;
			}
			else if (iRtn != 0)
			{
				MessageBox.Show(this, GetString(StrID.FailedToConnect_ERR), _EZConfigStr, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				_loggedOn = false;
				return false;
			}

			// Each license bit is tested with one of the SINK_* masks. Some features are enabled
			// when their bit is set and others when it is clear, so check each test before
			// changing it. Nothing here runs if GetLicenseType fails, which leaves the licensed
			// flags at their prior values.
			if (this.GoodResult(EZClient.GetLicenseType(ref sLicType)))
			{

				if ((sLicType & SINK_CARD_READ_EVENT) != 0)
				{
					_EZConfigStr = "BRASARENConfig";
					_EZForecourtStr = "BRASAREN IP/W";
					_EZRemoteStr = "UR IP-W";
					_EZiDStr = "IP-W";

				}

				if ((sLicType & SINK_ZERO_DELIVERY_EVENT) != 0)
				{
					_defaultPump = 4;
				}

				if ((sLicType & SINK_DB_HOSE_ETOTS_EVENT) == 0)
				{
					_EZFleetLicensed = true;
				}

				if ((sLicType & SINK_DB_LOG_EVENT) == 0)
				{
					_ProductsLicensed = true;
				}

				if ((sLicType & SINK_DB_LOG_DEL_EVENT) != 0)
				{
					_EZOdoLicensed = true;
				}

				if ((sLicType & SINK_SALE_ITEM_EVENT) == 0)
				{
					_EZSensorLicensed = true;
				}

			}

			// szPriceLevels is reused below to read every ini value. When a GetIniValue call
			// fails, its flag keeps the value it had before.
			string szPriceLevels = "";
			GoodResult(EZClient.GetIniValue("Parameters", "PriceLevels", ref szPriceLevels));

			try
			{
				// An empty or non-numeric value makes Convert.ToInt16 throw, and the count falls
				// back to 2. A value below 1 becomes 3 and one above 4 becomes 4, so "0" gives 3,
				// "6" gives 4 and "3" stays 3.
				_priceLevels = Convert.ToInt16(szPriceLevels);
			}
			catch (Exception)
			{
				_priceLevels = 2;
			}


			if (_priceLevels < 1)
			{
				_priceLevels = 3;
			}
			else if (_priceLevels > 4)
			{
				_priceLevels = 4;
			}


			if (GoodResult(EZClient.GetIniValue("Parameters", "HasMVC", ref szPriceLevels)))
			{
				// Every yes/no ini value is upper-cased and then counted as true only when it is
				// YES, SIM, TRUE or 1. Anything else, "Y" included, counts as false.
				szPriceLevels = szPriceLevels.ToUpper();

				HasMVC = (szPriceLevels == "YES" || szPriceLevels == "SIM" || szPriceLevels == "TRUE" || szPriceLevels == "1");
			}


			if (GoodResult(EZClient.GetIniValue("Parameters", "HasProducts", ref szPriceLevels)))
			{
				szPriceLevels = szPriceLevels.ToUpper();
				// Products are offered only when the ini enables them and the license allows them.
				HasProducts = (szPriceLevels == "YES" || szPriceLevels == "SIM" || szPriceLevels == "TRUE" || szPriceLevels == "1") && _ProductsLicensed;
			}

			// These start from the license flags. The mode branches below may then override them.
			HasClients = _EZFleetLicensed;
			HasSensors = _EZSensorLicensed;

			// Technical support logon makes every table editable, whatever the ini says.
			if (_logonType == ELogonType.EZTECH_TECHNICAL_SUPPORT)
			{
				// Support mode
				PortsReadOnly = false;
				HasPorts = true;
				GradesReadOnly = false;
				HasGrades = true;
				TanksReadOnly = false;
				HasTanks = true;
				PumpsReadOnly = false;
				HasPumps = true;
				HosesReadOnly = false;
				HasHoses = true;
				AttendantsReadOnly = false;
				HasAttendants = true;
				ZigBeeReadOnly = false;
				HasZigBee = true;
				ClientsReadOnly = false;
				SensorsReadOnly = false;
				ProductsReadOnly = false;
				PricesReadOnly= false;
				TagsReadOnly = false;
			}
			else if (HasMVC)
			{
				// In this mode the attendant, client and product tables are hidden and read-only,
				// and sensors are shown only if licensed.
				if (_logonType == ELogonType.MVC_TECHNICAL_SUPPORT)
				{
					// MVC Tech Support mode
					PortsReadOnly = false;
					HasPorts = true;
					GradesReadOnly = false;
					HasGrades = true;
					TanksReadOnly = false;
					HasTanks = true;
					PumpsReadOnly = false;
					HasPumps = true;
					HosesReadOnly = false;
					HasHoses = true;
					AttendantsReadOnly = true;
					HasAttendants = false;
					ClientsReadOnly = true;
					HasClients = false;
					ZigBeeReadOnly = false;
					HasZigBee = true;
					SensorsReadOnly = false;
					HasSensors = _EZSensorLicensed;
					ProductsReadOnly = true;
					HasProducts = false;
					PricesReadOnly= true;
					TagsReadOnly = true;
				}
				else
				{
					// MVC mode
					// In MVC mode products are read-only when the ini says so, when they are
					// unlicensed, or when the user is not an admin.
					if (GoodResult(EZClient.GetIniValue("Parameters", "ProductsReadOnly", ref szPriceLevels)))
					{
						szPriceLevels = szPriceLevels.ToUpper();
						ProductsReadOnly = (szPriceLevels == "YES" || szPriceLevels == "SIM" || szPriceLevels == "TRUE" || szPriceLevels == "1" || !_ProductsLicensed || !IsAdmin);
					}

					if (GoodResult(EZClient.GetIniValue("Parameters", "TagsReadOnly", ref szPriceLevels)))
					{
						szPriceLevels = szPriceLevels.ToUpper();
						TagsReadOnly = (szPriceLevels == "YES" || szPriceLevels == "SIM" || szPriceLevels == "TRUE" || szPriceLevels == "1");
					}

					if (GoodResult(EZClient.GetIniValue("Parameters", "PricesReadOnly", ref szPriceLevels)))
					{
						szPriceLevels = szPriceLevels.ToUpper();
						PricesReadOnly = (szPriceLevels == "YES" || szPriceLevels == "SIM" || szPriceLevels == "TRUE" || szPriceLevels == "1");
					}

					// Ports, ZigBee and sensors are hidden here. Grades, pumps and hoses are
					// read-only and are shown only when prices are editable, while tanks are
					// always shown read-only.
					PortsReadOnly = false;
					HasPorts = false;
					GradesReadOnly = true;
					HasGrades = !PricesReadOnly;
					TanksReadOnly = true;
					HasTanks = true;
					PumpsReadOnly = true;
					HasPumps = !PricesReadOnly;
					HosesReadOnly = true;
					HasHoses = !PricesReadOnly;
					AttendantsReadOnly = false;
					HasAttendants = true;
					ClientsReadOnly = false;
					ZigBeeReadOnly = true;
					HasZigBee = false;
					SensorsReadOnly = true;
					HasSensors = false;
				}
			}
			else
			{
				// Normal mode
				HasPorts = (IsAdmin && _logonType == ELogonType.INSTALLER_MAINTENANCE);
				if (GoodResult(EZClient.GetIniValue("Parameters", "PortsReadOnly", ref szPriceLevels)))
				{
					szPriceLevels = szPriceLevels.ToUpper();
					PortsReadOnly = (szPriceLevels == "YES" || szPriceLevels == "SIM" || szPriceLevels == "TRUE" || szPriceLevels == "1" || !IsAdmin || _logonType < ELogonType.INSTALLER_MAINTENANCE);
				}

				HasGrades = true;
				if (GoodResult(EZClient.GetIniValue("Parameters", "GradesReadOnly", ref szPriceLevels)))
				{
					szPriceLevels = szPriceLevels.ToUpper();
					GradesReadOnly = (szPriceLevels == "YES" || szPriceLevels == "SIM" || szPriceLevels == "TRUE" || szPriceLevels == "1" || !IsAdmin || _logonType < ELogonType.INSTALLER_MAINTENANCE);
				}

				HasTanks = true;
				if (GoodResult(EZClient.GetIniValue("Parameters", "TanksReadOnly", ref szPriceLevels)))
				{
					szPriceLevels = szPriceLevels.ToUpper();
					TanksReadOnly = (szPriceLevels == "YES" || szPriceLevels == "SIM" || szPriceLevels == "TRUE" || szPriceLevels == "1" || !IsAdmin || _logonType < ELogonType.INSTALLER_MAINTENANCE);
				}

				HasZigBee = (IsAdmin && _logonType == ELogonType.INSTALLER_MAINTENANCE);
				if (GoodResult(EZClient.GetIniValue("Parameters", "ZigBeeReadOnly", ref szPriceLevels)))
				{
					szPriceLevels = szPriceLevels.ToUpper();
					ZigBeeReadOnly = (szPriceLevels == "YES" || szPriceLevels == "SIM" || szPriceLevels == "TRUE" || szPriceLevels == "1" || !IsAdmin || _logonType < ELogonType.INSTALLER_MAINTENANCE);
				}

				HasPumps = true;
				if (GoodResult(EZClient.GetIniValue("Parameters", "PumpsReadOnly", ref szPriceLevels)))
				{
					szPriceLevels = szPriceLevels.ToUpper();
					PumpsReadOnly = (szPriceLevels == "YES" || szPriceLevels == "SIM" || szPriceLevels == "TRUE" || szPriceLevels == "1" || !IsAdmin || _logonType < ELogonType.INSTALLER_MAINTENANCE);
				}

				HasHoses = true;
				if (GoodResult(EZClient.GetIniValue("Parameters", "HosesReadOnly", ref szPriceLevels)))
				{
					szPriceLevels = szPriceLevels.ToUpper();
					HosesReadOnly = (szPriceLevels == "YES" || szPriceLevels == "SIM" || szPriceLevels == "TRUE" || szPriceLevels == "1" || !IsAdmin || _logonType < ELogonType.INSTALLER_MAINTENANCE);
				}

				HasAttendants = true;
				if (GoodResult(EZClient.GetIniValue("Parameters", "AttendantsReadOnly", ref szPriceLevels)))
				{
					szPriceLevels = szPriceLevels.ToUpper();
					AttendantsReadOnly = (szPriceLevels == "YES" || szPriceLevels == "SIM" || szPriceLevels == "TRUE" || szPriceLevels == "1");
				}

				if (GoodResult(EZClient.GetIniValue("Parameters", "ClientsReadOnly", ref szPriceLevels)))
				{
					szPriceLevels = szPriceLevels.ToUpper();
					ClientsReadOnly = (szPriceLevels == "YES" || szPriceLevels == "SIM" || szPriceLevels == "TRUE" || szPriceLevels == "1" || !_EZFleetLicensed);
				}

				if (GoodResult(EZClient.GetIniValue("Parameters", "SensorsReadOnly", ref szPriceLevels)))
				{
					szPriceLevels = szPriceLevels.ToUpper();
					SensorsReadOnly = (szPriceLevels == "YES" || szPriceLevels == "SIM" || szPriceLevels == "TRUE" || szPriceLevels == "1" || !_EZSensorLicensed || !IsAdmin || _logonType < ELogonType.INSTALLER_MAINTENANCE);
				}

				if (GoodResult(EZClient.GetIniValue("Parameters", "ProductsReadOnly", ref szPriceLevels)))
				{
					szPriceLevels = szPriceLevels.ToUpper();
					ProductsReadOnly = (szPriceLevels == "YES" || szPriceLevels == "SIM" || szPriceLevels == "TRUE" || szPriceLevels == "1" || !_ProductsLicensed);
				}

				if (GoodResult(EZClient.GetIniValue("Parameters", "TagsReadOnly", ref szPriceLevels)))
				{
					szPriceLevels = szPriceLevels.ToUpper();
					TagsReadOnly = (szPriceLevels == "YES" || szPriceLevels == "SIM" || szPriceLevels == "TRUE" || szPriceLevels == "1");
				}

				if (GoodResult(EZClient.GetIniValue("Parameters", "PricesReadOnly", ref szPriceLevels)))
				{
					szPriceLevels = szPriceLevels.ToUpper();
					PricesReadOnly = (szPriceLevels == "YES" || szPriceLevels == "SIM" || szPriceLevels == "TRUE" || szPriceLevels == "1");
				}
			}

			// Button visibility follows the Has* flags worked out above. Setup appears only for
			// the installer and the two support logon types.
			PortsButton.Visible = HasPorts;
			GradesButton.Visible = this.HasGrades;
			ZigBeeButton.Visible = HasZigBee;
			TanksButton.Visible = this.HasTanks;
			PumpsButton.Visible = this.HasPumps;
			AttendantsButton.Visible = this.HasAttendants;
			CardClientsButton.Visible = this.HasClients;
			SensorsButton.Visible = this.HasSensors;
			ProductsButton.Visible = this.HasProducts;
			SetupButton.Visible = this._logonType == ELogonType.INSTALLER_MAINTENANCE || this._logonType == ELogonType.MVC_TECHNICAL_SUPPORT || this._logonType == ELogonType.EZTECH_TECHNICAL_SUPPORT;

			string czVer  = "";
			string czSVer = "";

			EZClient.GetDLLVersion(ref czVer);
			EZClient.GetServerVersion(ref czSVer);

			// The title shows the display name, the application version, then the DLL and server
			// versions in that order.
			Text = _EZConfigStr + " Version " + Application.ProductVersion + "  -  " + czVer + "  -  " + czSVer;


			
			// Register events sinked...
			EZClient.CardReadEvent += EZClient_CardReadEvent;

			// The loads run in a fixed order and stop at the first one that fails. Because of the
			// short-circuit, hoses are not loaded when pumps fail. Sensors and products are loaded
			// only when their tables are enabled.
			_loggedOn = true;

			if (!LoadPorts())
				return false;

			if (!LoadGrades())
				return false;

			if (!LoadTanks())
				return false;

			if (!LoadZigBee())
				return false;

			if (!LoadPumps() || !LoadHoses())
				return false;

			if (!LoadAttendants())
				return false;

			if (HasSensors && !LoadSensors())
				return false;

			if (HasProducts && !LoadProducts())
				return false;

			LoadEZForecourtIPConfig();
			LoadKeyDescription(1);

			return true;
		}

		/// <summary>
		/// Which table the grid shows is found from the MappingName of its first table style. That
		/// tells the handler how to refresh state for the newly current cell.
		/// </summary>
		protected void Grid_CurCellChange(object sender, System.EventArgs e)
		{
			if (Grid.TableStyles[0].MappingName == "Pumps")
			{
				// The pump's slot drop-down is rebuilt each time its cell gets focus. It always
				// starts with the -1 entry and then adds slots 1 to 4, leaving out the pump's
				// current slot. For current slot 2 the list is -1, 1, 3, 4. If the current slot is
				// above 4, only -1 is listed.
				if (Grid.TableStyles["Pumps"].GridColumnStyles[Grid.CurrentCell.ColumnNumber].MappingName == "MuxSlotZBID")
				{
					var PumpID = Convert.ToInt32(Grid[Grid.CurrentRowIndex, 0]);

					var ddc = (DataGridComboBoxColumn)Grid.TableStyles["Pumps"].GridColumnStyles["MuxSlotZBID"];
					ddc.Clear();
					ddc.AddItem(-1, GetString(StrID.NotMux_STR));

					foreach (DataRow row in _pumpsTable.Rows)
					{
						if ((int)row["ID"] == PumpID)
						{
							var CurrentSlot = (int)row["SlotZBID"];
							if (CurrentSlot > 4)
							{
								break;
							}
							for (int Slot = 1; Slot <= 4; Slot++)
							{
								if (CurrentSlot == Slot)
								{
									continue;
								}
								ddc.AddItem(Slot, GetString(StrID.Slot_STR) + Slot.ToString(" 0"));
							}
							break;
						}
					}
				}
			}
			else if (Grid.TableStyles[0].MappingName == "Ports")
			{
				int ID = Convert.ToInt32(Grid[Grid.CurrentRowIndex, 0]);
				// Port names are fixed for IDs 1 to 12. The serial number can be edited only on
				// ports 1 to 4 with a protocol ID of 2 or more, and only while ports are not
				// read-only.
				_portPortNameCol.ReadOnly = ID <= 12;
				_portPortNameCol.Alignment = HorizontalAlignment.Left;

				int ProtocolID = 0;
				foreach (DataRow dr in _portsTable.Rows)
				{
					if ((int)dr["ID"] == ID)
					{
						ProtocolID = (int)dr["ProtocolID"];
						break;
					}
				}
				_portSerialNoCol.ReadOnly = ID < 1 || ID > 4 || ProtocolID < 2 || PortsReadOnly;
				_portSerialNoCol.Alignment = HorizontalAlignment.Left;
			}
			else if (Grid.TableStyles[0].MappingName == "CardClients")
			{
				SelectCardClientRow(Grid.CurrentRowIndex);
			}
			else if (Grid.TableStyles[0].MappingName == "Tanks")
			{
				SelectTankRow(Grid.CurrentRowIndex);
			}
			else if (Grid.TableStyles[0].MappingName == "Sensors")
			{
				SelectSensorRow(Grid.CurrentRowIndex);
			}
			else if (Grid.TableStyles[0].MappingName == "Setup")
			{
				SelectSetupRow(Grid.CurrentRowIndex);
			}
		}



		private void Exit_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		/// <summary>
		/// Sets the next port row's ID and Number to one past the highest existing values, starting
		/// at 1. With IDs 1 to 13 in the table, the next ID is 14. AddPort depends on this because
		/// NewRow takes its ID from these defaults.
		/// </summary>
		private void SetPortDefaults()
		{
			int id = 1;
			int number = 1;

			foreach (DataRow dr in _portsTable.Rows)
			{
				if ((int)dr["ID"] >= id)
					id = (int)dr["ID"] + 1;
				if ((int)	dr["Number"] >= number)
					number = (int)dr["Number"] + 1;
			}

			_portsTable.Columns["ID"].DefaultValue = id;
			_portsTable.Columns["Number"].DefaultValue = number;
			_portsTable.Columns["Name"].DefaultValue = "127.0.0.1";
			_portsTable.Columns["DeviceType"].DefaultValue = (short)5;
			_portsTable.Columns["ProtocolID"].DefaultValue = (int)Constants.ProtocolID.MODEM;
			_portsTable.Columns["SerialNo"].DefaultValue = "";
		}

		/// <summary>
		/// Rows changed by code while _populatingTables is set are ignored, so loading the table
		/// makes no server calls. A user delete removes the port on the server and recomputes the
		/// defaults, and a user add saves the new row.
		/// </summary>
		private void Ports_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
		{
			if (_populatingTables)
				return;

			switch (e.Action)
			{
				case DataRowAction.Delete:
					GoodResult(EZClient.RemovePort((int)e.Row["ID"]));
					SetPortDefaults();
					break;

				case DataRowAction.Add:
					SavePort(e.Row);
					break;
			}
		}


		/// <summary>
		/// Marks the form as saved and refreshes the buttons before the server call, whether or not
		/// that call succeeds. Name and serial number are trimmed before they are sent.
		/// </summary>
		private bool SavePort(DataRow dr)
		{
			SetButtonsEnabled();
			HasSaved = true;
			return GoodResult(EZClient.SetPortProperties((int)dr["ID"], (int)dr["Number"], ((string)dr["Name"]).Trim(), (int)dr["ProtocolID"], (Int16)dr["DeviceType"], ((string)dr["SerialNo"]).Trim()));
		}

		/// <summary>
		/// For a ProtocolID change the proposed value is used. A protocol below 2 removes the port
		/// on the server instead of saving it. The serial number is cleared on any port that cannot
		/// have one, which is the same rule Grid_CurCellChange applies.
		/// </summary>
		private void Ports_ColumnChanged(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			if (_populatingTables)
				return;

			int ID = (int)e.Row["ID"];
			int ProtocolID = (int)e.Row["ProtocolID"];

			if (e.Column.ColumnName == "ProtocolID")
			{
				ProtocolID = Convert.ToInt32(e.ProposedValue);
				if (ID < 1 || ID > 4 || ProtocolID < 2)
					e.Row["SerialNo"] = "";

				if (ProtocolID < 2)
				{
					GoodResult(EZClient.RemovePort(ID));
					SetButtonsEnabled();
				}
			}

			if (ProtocolID >= 2)
				SavePort(e.Row);
		}

		/// <summary>
		/// Any error found here goes to ProcessError, which throws. The exception cancels the
		/// column change, so the proposed value is never stored.
		/// </summary>
		private void Ports_ColumnChanging(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			if (_populatingTables)
				return;

			string ErrorMsg = "";
			if (e.Column.ColumnName == "SerialNo")
			{
				string SerialNo = (string)e.ProposedValue;
				SerialNo = SerialNo.Trim().ToUpper();
				// A valid serial is empty or exactly nine characters: one of the listed
				// two-character prefixes, four digits, a slash and two digits. "CL1234/56" passes.
				// "CL1234-56" fails, and so does any other non-empty length.
				if (SerialNo.Length >= 9)
				{
					if (SerialNo.Length == 9)
					{
						string Test = SerialNo.Substring(0, 2).ToUpper();
						if (Test != "CL" && Test != "EP" && Test != "2M" && Test != "3M" && Test != "2R" && Test != "MR" && Test != "ZA"
							|| SerialNo[2] < '0' || SerialNo[2] > '9' || SerialNo[3] < '0' || SerialNo[3] > '9' || SerialNo[4] < '0' || SerialNo[4] > '9' || SerialNo[5] < '0' || SerialNo[5] > '9' || SerialNo[6] != '/' || SerialNo[7] < '0' || SerialNo[7] > '9' || SerialNo[8] < '0' || SerialNo[8] > '9')
						{
							ErrorMsg = GetString(StrID.InvalidSerial_ERR);
						}
					}
					else
						ErrorMsg = GetString(StrID.InvalidSerial_ERR);
				}
				else if (SerialNo != "")
					ErrorMsg = GetString(StrID.InvalidSerial_ERR);
			}
			else if (e.Column.ColumnName == "ProtocolID")
			{
				var ProtocolID = Convert.ToInt32(e.ProposedValue);
				// A port cannot be switched to the AC device protocol while any pump or tank still
				// points to it. Pumps are checked first, so only one error is reported.
				if (ProtocolID == (int)EZConfigLib.XProtocol.PROTOCOL_AC_DEVICE)
				{
					int ParentPortID = (int)e.Row["ID"];
					foreach (DataRow dr in _pumpsTable.Rows)
					{
						if ((int)dr["PumpPortID"] == ParentPortID)
						{
							ErrorMsg = GetString(StrID.DeletePumpPort_ERR);
							break;
						}
					}
					
					if (ErrorMsg == "")
					{
						foreach (DataRow dr in _tanksTable.Rows)
						{
							if ((int)dr["TankPortID"] == ParentPortID)
							{
								ErrorMsg =  GetString(StrID.DeleteTankPort_ERR);
								break;
							}
						}
					}
				}
				else
				{
					var ddc = (DataGridComboBoxColumn)Grid.TableStyles["Ports"].GridColumnStyles["ProtocolID"];
					// The driver is looked up in the ini section "Protocol" followed by the ID
					// padded to three digits, so ID 7 reads "Protocol007". Only the last 11
					// characters of its DAL value are compared.
					var Section = "Protocol" + ProtocolID.ToString("000");
					DriverIni.GoToSection(Section);
					var szName = DriverIni.GetValue("Name");
					var DALName = DriverIni.GetValue("DAL");
					var DAL = DALName.Length >= 11 ? DALName.Substring(DALName.Length - 11).ToUpper() : "";
					// The port type comes from column 2 of the grid's current row. A USB port
					// needs PUMPDRV.DLL and any other type needs TANKDRV.DLL. A driver name
					// shorter than three characters is also rejected.
					var Type = Convert.ToString(Grid[Grid.CurrentRowIndex, 2]);
					if (Type.Length >= 3)
					{
						Type = Type.Substring(0, 3).ToUpper();
					}

					if (szName.Length < 3 || (Type == "USB" && DAL != "PUMPDRV.DLL" || Type != "USB" && DAL != "TANKDRV.DLL")) 
					{
						ErrorMsg = GetString(StrID.PortDriverMismatch_ERR);
					}
				}
			}

			ProcessError(ErrorMsg);
		}


		/// <summary>
		/// _populatingTables is set so that AddRow does not fire Ports_RowChanged and save a second
		/// time. The row is saved to the server first and added to the table only if that save
		/// succeeds. The ID is read from the defaults set by SetPortDefaults.
		/// </summary>
		private void AddPort()
		{
			if (MessageBox.Show(GetString(StrID.AddPort_ERR), _EZConfigStr, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
			{
				_populatingTables = true;
				DataRow dr = _portsTable.NewRow();
				int ID = (int)dr["ID"];

				if (SavePort(dr))
				{
					AddRow(_portsTable, dr);
					SetCurrentRow(ID);
					SetButtonsEnabled();
				}
				_populatingTables = false;
			}
		}


		/// <summary>
		/// The port comes from the grid's current row. Ports 1 to 12 cannot be deleted, and neither
		/// can any port that a tank or pump still refers to.
		/// </summary>
		private void DeletePort()
		{
			if (_portsTable.Rows.Count <= 0)
				return;

			int id = Convert.ToInt32(Grid[Grid.CurrentRowIndex, 0]);

			if (id <= 12)
			{
				MessageBox.Show(this, GetString(StrID.DeletePort_ERR), _EZConfigStr, MessageBoxButtons.OK, MessageBoxIcon.Error); return;
			}

			foreach (DataRow dr in _tanksTable.Rows)
			{
				if ((int)dr["TankPortID"] == id)
				{
					MessageBox.Show(this, GetString(StrID.DeleteTankPort_ERR), _EZConfigStr, MessageBoxButtons.OK, MessageBoxIcon.Error); return;
				}
			}
			foreach (DataRow dr in _pumpsTable.Rows)
			{
				if ((int)dr["PumpPortID"] == id)
				{
					MessageBox.Show(this, GetString(StrID.DeletePumpPort_ERR), _EZConfigStr, MessageBoxButtons.OK, MessageBoxIcon.Error); return;
				}
			}
			foreach (DataRow dr in _portsTable.Rows)
			{
				if ((int)dr["ID"] == id)
				{
					if (MessageBox.Show(this, GetString(StrID.DeleteConfirm_STR) + dr["Name"].ToString() + "\" ?", 
						_EZConfigStr, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
						break; 

					_parentID = id;


					// The server delete must succeed before the local row is deleted.
					// AcceptChanges then drops the row from the table rather than leaving it
					// marked as deleted.
					if (!GoodResult(EZClient.RemovePort(id)))
						break;
					LeaveLastRow();
					dr.Delete();
					_portsTable.AcceptChanges();
					SetButtonsEnabled();
					break;
				}
			}
		}



		/// <summary>
		/// An empty message means no error and does nothing. Otherwise the message is shown and
		/// then thrown, so callers stop at this point.
		/// </summary>
		private void ProcessError(string ErrorMsg)
		{
			if (ErrorMsg != "")
			{
				MessageBox.Show(this, ErrorMsg, _EZConfigStr, MessageBoxButtons.OK, MessageBoxIcon.Error);
				throw new System.Exception(ErrorMsg);
			}
		}




		/// <summary>
		/// ZigBee IDs start at 5, so an empty table gives ID 5 and Number 1. The default name uses
		/// the next number, for example "EZR 3" when the highest Number is 2.
		/// </summary>
		private void SetZigBeeDefaults()
		{
			int ID = 5;
			int Number = 1;

			foreach (DataRow dr in _ZigBeeTable.Rows)
			{
				if ((int)dr["ID"] >= ID)
					ID = (int)dr["ID"] + 1;
				if ((int)	dr["Number"] >= Number)
					Number = (int)dr["Number"] + 1;
			}

			_ZigBeeTable.Columns["ID"].DefaultValue = ID;
			_ZigBeeTable.Columns["Number"].DefaultValue = Number;
			_ZigBeeTable.Columns["Name"].DefaultValue = "EZR " + Number.ToString() ;//EZR#.
			_ZigBeeTable.Columns["DeviceType"].DefaultValue = (short)EZBDeviceType.EZREMOTE_WIRELESS_ZBDEVICE;
			_ZigBeeTable.Columns["SerialNumber"].DefaultValue = "0000/00";
			_ZigBeeTable.Columns["PortID"].DefaultValue = 1;
		}




		/// <summary>
		/// Works like Ports_RowChanged: rows changed while populating are skipped, deletes go to
		/// the server and reset the defaults, and adds are saved.
		/// </summary>
		private void ZigBee_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
		{
			if (_populatingTables)
				return;

			switch (e.Action)
			{
				case DataRowAction.Delete:
					GoodResult(EZClient.DeleteZigBee((int) e.Row["ID"]));
					SetZigBeeDefaults();
					break;

				case DataRowAction.Add:
					SaveZigBee(e.Row);
					break;
			}
		}

		/// <summary>
		/// Every user edit saves the whole ZigBee row to the server straight away.
		/// </summary>
		private void ZigBee_ColumnChanged(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			if (_populatingTables)
				return;

			SaveZigBee(e.Row);
		}

		/// <summary>
		/// For a slot device type of one of the three families, returns its offset from that
		/// family's wireless type. Any other device type returns 0, which never matches a slot that
		/// SlotCount counts.
		/// </summary>
		private int DeviceType2Slot(Int16 DeviceType)
		{
			if (DeviceType >= (int)EZBDeviceType.EZREMOTE_SLOT1_ZBDEVICE && DeviceType <= (int)EZBDeviceType.EZREMOTE_SLOT4_ZBDEVICE)
				return DeviceType - (int)EZBDeviceType.EZREMOTE_WIRELESS_ZBDEVICE;
			else if (DeviceType >= (int)EZBDeviceType.EZPS_SLOT1_ZBDEVICE && DeviceType <= (int)EZBDeviceType.EZPS_SLOT4_ZBDEVICE)
				return DeviceType - (int)EZBDeviceType.EZPS_WIRELESS_ZBDEVICE;
			else if (DeviceType >= (int)EZBDeviceType.EZIBR_SLOT1_ZBDEVICE && DeviceType <= (int)EZBDeviceType.EZIBR_SLOT4_ZBDEVICE)
				return DeviceType - (int)EZBDeviceType.EZIBR_WIRELESS_ZBDEVICE;
			else
				return 0;
		}

		/// <summary>
		/// All three counts are zeroed first, so the caller never sees old values. A slot outside 1
		/// to 4, or a PortID of -1, returns all zeros.
		/// </summary>
		private void SlotCount(int PortID, int Slot, ref int ZigBeeCount, ref int PumpCount, ref int ProbeSensorCount)
		{
			ZigBeeCount = 0;
			PumpCount = 0;			
			ProbeSensorCount = 0;			
			if (Slot < 1 || Slot > 4 || PortID == -1)
				return;

			foreach (DataRow dr in _pumpsTable.Rows)
			{
				if ((int) dr["SlotZBID"] == Slot && (int) dr["PumpPortID"] == PortID)
					PumpCount += 1;
			}

			foreach (DataRow dr in _ZigBeeTable.Rows)
			{
				int TempSlot = DeviceType2Slot((short)dr["DeviceType"]);

				if (TempSlot == Slot && (int)dr["PortID"] == PortID)
					ZigBeeCount += 1;
			}

			// Tanks and sensors on the same slot and port both add to ProbeSensorCount. Pumps and
			// ZigBee devices are counted separately.
			foreach (DataRow dr in _tanksTable.Rows)
			{
				if ((int)dr["SlotZBID"] == Slot && (int)dr["TankPortID"] == PortID)
					ProbeSensorCount += 1;
			}

			foreach (DataRow dr in _sensorsTable.Rows)
			{
				if ((int)dr["SlotZBID"] == Slot && (int)dr["SensorPortID"] == PortID)
					ProbeSensorCount += 1;
			}
		}
	}
}
