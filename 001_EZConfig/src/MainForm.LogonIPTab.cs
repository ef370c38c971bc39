using System;
using System.Data;
using System.Windows.Forms;
using EZConfig;
using System.IO;
using System.Net;
using ZenteVio;

namespace EZConfig
{
	public partial	class MainForm : System.Windows.Forms.Form
	{
		private void SetButtonsEnabled ()
		{
			// Tanks need at least one grade. Pumps need a tank, a qualifying USB port and
			// HasPumps.
			PortsButton.Enabled = HasPorts;
			GradesButton.Enabled = HasGrades;
			ZigBeeButton.Enabled = HasZigBee;
			TanksButton.Enabled = HasTanks && _gradesTable.Rows.Count > 0 ;
			AttendantsButton.Enabled = HasAttendants ;
			CardClientsButton.Enabled = HasClients ;
			SensorsButton.Enabled = HasSensors;
			ProductsButton.Enabled = HasProducts;

			// Unlike MainForm_Load, this does not check IsAdmin.
			SetupButton.Enabled = (_logonType == ELogonType.INSTALLER_MAINTENANCE ||
								   _logonType == ELogonType.MVC_TECHNICAL_SUPPORT || 
					  		       _logonType == ELogonType.EZTECH_TECHNICAL_SUPPORT);
			bool usbPortFound = false;
			foreach (DataRow row in _portsTable.Rows)
			{
				// This is the same port test the Pumps grid uses to fill its port list, so the
				// Pumps button is off whenever that list would be empty.
				if ((int)row["ProtocolID"] > (int)EZConfigLib.XProtocol.PROTOCOL_AC_DEVICE)
				{
					if (((string)row["Name"]).ToUpper().StartsWith("USB"))
					{
						usbPortFound = true;
						break;
					}
				}
			}
			PumpsButton.Enabled = _tanksTable.Rows.Count > 0 && usbPortFound && HasPumps ;

			// prepare the navigation bar (if any ..)
			if (Grid.DataSource == null)
			{
				ExpandButton.Text = "" ;
				ExpandButton.ImageIndex = -1 ;
				ExpandButton.Enabled = false;
				ExpandButton.Visible = false;
				SaveButton.Enabled = false ;
				NewButton.Enabled = false;
				DeleteButton.Enabled = false ;
				DefaultButton.Enabled = true ;

				SetSetupDefaults();
			}
			else if (((DataView)Grid.DataSource).Table.TableName == "Pumps")
			{
				ExpandButton.Text = GetString(StrID.ToHoses_STR) ;
				ExpandButton.ImageIndex = 0  ;
				ExpandButton.Enabled = _pumpsTable.Rows.Count > 0  ;
				ExpandButton.Visible = true;
				SaveButton.Enabled = !PumpsReadOnly ;
				NewButton.Enabled = !PumpsReadOnly ;
				DeleteButton.Enabled = _pumpsTable.Rows.Count > 0 && !PumpsReadOnly ;
				DefaultButton.Enabled = false ;
				SetPumpDefaults() ;
			}
			else if (((DataView)Grid.DataSource).Table.TableName == "Grades")
			{
				ExpandButton.Text = GetString(StrID.ToPrices_STR) ;
				ExpandButton.ImageIndex = 0  ;
				ExpandButton.Enabled = _gradesTable.Rows.Count > 0 ;
				ExpandButton.Visible = true;
				SaveButton.Enabled = !GradesReadOnly ;
				NewButton.Enabled = !GradesReadOnly ;
				DeleteButton.Enabled = _gradesTable.Rows.Count > 0 && !GradesReadOnly ;
				DefaultButton.Enabled = false ;
				SetGradeDefaults() ;
			}
			else if (((DataView)Grid.DataSource).Table.TableName == "Attendants")
			{
				ExpandButton.Text = "" ;
				ExpandButton.ImageIndex = -1 ;
				ExpandButton.Enabled = false;
				ExpandButton.Visible = false;
				SaveButton.Enabled = !AttendantsReadOnly ;
				NewButton.Enabled = !AttendantsReadOnly ;
				DeleteButton.Enabled = _attendantsTable.Rows.Count > 0 && !AttendantsReadOnly ;
				DefaultButton.Enabled = false ;
				SetAttendantDefaults() ;
			}
			else if (((DataView)Grid.DataSource).Table.TableName == "CardClients")
			{
				ExpandButton.Text = "" ;
				ExpandButton.ImageIndex = -1 ;
				ExpandButton.Enabled = false;
				ExpandButton.Visible = false;
				SaveButton.Enabled = !ClientsReadOnly ;
				NewButton.Enabled = !ClientsReadOnly ;
				DeleteButton.Enabled = _cardClientsTable.Rows.Count > 0 && !ClientsReadOnly ;
				DefaultButton.Enabled = false ;
				SetCardClientDefaults() ;
			}
			else if (((DataView)Grid.DataSource).Table.TableName == "Prices")
			{
				ExpandButton.Text = GetString(StrID.Back_STR) ;
				ExpandButton.ImageIndex = 1  ;
				ExpandButton.Enabled = true ;
				ExpandButton.Visible = true;
				SaveButton.Enabled = !PricesReadOnly ;
				// A grade can have at most 8 prices. Delete needs more than one, so at least one
				// price always remains. Hoses follow the same limits.
				NewButton.Enabled = ((DataView)Grid.DataSource).Count < 8 && !PricesReadOnly ;
				DeleteButton.Enabled = ((DataView)Grid.DataSource).Count > 1 && !PricesReadOnly ;
				DefaultButton.Enabled = false ;
				SetGradePriceDefaults(_parentID) ;
			}
			else if (((DataView)Grid.DataSource).Table.TableName == "Hoses")
			{
				ExpandButton.Text = GetString(StrID.Back_STR) ;
				ExpandButton.ImageIndex = 1  ;
				ExpandButton.Enabled = true ;
				ExpandButton.Visible = true;
				// Hoses can be saved when either prices or hoses are editable.
				SaveButton.Enabled = !PricesReadOnly || !HosesReadOnly;
				NewButton.Enabled = ((DataView)Grid.DataSource).Count < 8 && !HosesReadOnly ;
				DeleteButton.Enabled = ((DataView)Grid.DataSource).Count > 1  && !HosesReadOnly ;
				DefaultButton.Enabled = false ;
				SetHoseDefaults(_parentID) ;
			}
			else if (((DataView)Grid.DataSource).Table.TableName == "Ports")
			{
				ExpandButton.Text = "" ;
				ExpandButton.ImageIndex = -1 ;
				ExpandButton.Enabled = false;
				ExpandButton.Visible = false;
				SaveButton.Enabled = !PortsReadOnly;
				// Adding or deleting ports is limited to INSTALLER_MAINTENANCE and
				// EZTECH_TECHNICAL_SUPPORT; MVC_TECHNICAL_SUPPORT can only edit.
				NewButton.Enabled = (!PortsReadOnly && 
									 (_logonType == ELogonType.INSTALLER_MAINTENANCE ||
									  _logonType == ELogonType.EZTECH_TECHNICAL_SUPPORT));
				DeleteButton.Enabled = (!PortsReadOnly && 
										(_logonType == ELogonType.INSTALLER_MAINTENANCE ||
									     _logonType == ELogonType.EZTECH_TECHNICAL_SUPPORT));
				DefaultButton.Enabled = false ;
				SetPortDefaults() ;
			}
			else if (((DataView)Grid.DataSource).Table.TableName == "Tanks")
			{
				ExpandButton.Text = "" ;
				ExpandButton.ImageIndex = -1 ;
				ExpandButton.Enabled = false;
				ExpandButton.Visible = false;
				SaveButton.Enabled = !TanksReadOnly ;
				NewButton.Enabled = !TanksReadOnly;
				DeleteButton.Enabled = _tanksTable.Rows.Count  > 0  && !TanksReadOnly ;
				DefaultButton.Enabled = false ;
				SetTankDefaults() ;
			}
			else if (((DataView)Grid.DataSource).Table.TableName == "ZigBee")
			{
				ExpandButton.Text = "" ;
				ExpandButton.ImageIndex = -1 ;
				ExpandButton.Enabled = false;
				ExpandButton.Visible = false;
				SaveButton.Enabled = !ZigBeeReadOnly ;
				NewButton.Enabled = !ZigBeeReadOnly;
				DeleteButton.Enabled = _ZigBeeTable.Rows.Count  > 0  && !ZigBeeReadOnly ;
				DefaultButton.Enabled = false ;
				SetZigBeeDefaults() ;
			}
			else if (((DataView)Grid.DataSource).Table.TableName == "Sensors")
			{
				ExpandButton.Text = "" ;
				ExpandButton.ImageIndex = -1 ;
				ExpandButton.Enabled = false;
				ExpandButton.Visible = false;
				SaveButton.Enabled = !SensorsReadOnly ;
				NewButton.Enabled = !SensorsReadOnly;
				DeleteButton.Enabled = _sensorsTable.Rows.Count  > 0  && !SensorsReadOnly ;
				DefaultButton.Enabled = false ;
				SetSensorDefaults() ;
			}
			else if (((DataView)Grid.DataSource).Table.TableName == "Products" && HasProducts)
			{
				ExpandButton.Text = "" ;
				ExpandButton.ImageIndex = -1 ;
				ExpandButton.Enabled = false;
				ExpandButton.Visible = false;
				SaveButton.Enabled = !ProductsReadOnly ;
				NewButton.Enabled = !ProductsReadOnly;
				DeleteButton.Enabled = _productsTable.Rows.Count  > 0  && !ProductsReadOnly;
				DefaultButton.Enabled = false ;
				SetProductDefaults() ;
			}
			else if (((DataView)Grid.DataSource).Table.TableName == "Setup")
			{
				ExpandButton.Text = "" ;
				ExpandButton.ImageIndex = -1 ;
				ExpandButton.Enabled = false;
				ExpandButton.Visible = false;
				SaveButton.Enabled = true;
				NewButton.Enabled = false;
				DeleteButton.Enabled = false;
				DefaultButton.Enabled = true;

				SetSetupDefaults();
			}
		}


		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// Runs only when not yet logged on, so activating the form again never repeats the
			// logon.
			if (!_loggedOn)
			{
				CINIFile ini = new CINIFile(EZClientININame);
				ini.GoToSection("Server");
				// The server name is read upper-cased and trimmed from the [Server] section of the
				// client INI.
				ServerName = (ini.GetValue("name")).ToUpper().Trim();

				// Passed by reference, so the logon dialog may replace the client object and the
				// server name.
				Logon logon = new Logon(ref EZClient, ref ServerName);
				DialogResult result = logon.ShowDialog();

				if (result != DialogResult.OK)
				{
					this.Close();
					Application.Exit();
				}
				else
				{
					_logonType = logon._logonType;

					PortsButton.Text = GetString(StrID.Ports_STR);
					GradesButton.Text = GetString(StrID.Grades_STR);
					TanksButton.Text = GetString(StrID.Tanks_STR);
					PumpsButton.Text = GetString(StrID.Pumps_STR);
					AttendantsButton.Text = GetString(StrID.Attendants_STR);
					CardClientsButton.Text = GetString(StrID.Clients_STR);
					ZigBeeButton.Text = _EZRemoteStr;
					SensorsButton.Text = GetString(StrID.Sensors_STR);
					ProductsButton.Text = GetString(StrID.Products_STR);
					NewButton.Text = GetString(StrID.New_STR);
					DeleteButton.Text = GetString(StrID.Delete_STR);
					SaveButton.Text = GetString(StrID.Save_STR);
					ExitButton.Text = GetString(StrID.Exit_STR);
					SetupButton.Text = GetString(StrID.Setup_STR);
					DefaultButton.Text = GetString(StrID.Default_STR);
					tabIPAddress.Text = GetString(StrID.IPAddress_STR);
					tabLicense.Text = GetString(StrID.LicenseKey_STR);
					tabConfiguration.Text = GetString(StrID.Configuration_STR);
					IsAdmin = IsUserAdministrator();
					// The setup button needs an administrator account as well as one of the three
					// maintenance logons.
					SetupButton.Enabled = IsAdmin && (_logonType == ELogonType.INSTALLER_MAINTENANCE ||
													  _logonType == ELogonType.MVC_TECHNICAL_SUPPORT ||
													  _logonType == ELogonType.EZTECH_TECHNICAL_SUPPORT);

					Application.UseWaitCursor = true;
					Cursor.Current = Cursors.AppStarting;
					InitDataSet();
					if (ReloadAll(ServerName))
					{

						// Only after a successful load are the tabs collapsed, and the ports grid
						// shown if there is one, otherwise the grades grid.
						HideTabs();
						if (HasPorts)
							SelectPortsGrid();
						else
							SelectGradesGrid(-1);
					}
					else if (SetupButton.Enabled)
					{
						SetupButton.Pushed = true;
						SelectIPAddressSetup();
					}
					else
					{
						this.Close();
						Application.Exit();
						return;
					}
					Cursor.Current = Cursors.Default;
					Application.UseWaitCursor = false;
				}
			}
		}

		private void SetLoggedOff ()
		{
			LoadEZForecourtIPConfig();
			LoadKeyDescription(1);

			// Clearing the setup table and item count ensures nothing from the previous server
			// remains when setup opens again.
			_iniItemsCount = 0;
			_setupTable.Clear();
			PortsButton.Enabled = false;
			GradesButton.Enabled = false;
			TanksButton.Enabled = false;
			PumpsButton.Enabled = false;
			NewButton.Enabled = false;
			DeleteButton.Enabled = false;
			DefaultButton.Enabled = false;
			AttendantsButton.Enabled = false;
			CardClientsButton.Enabled = false;
			ZigBeeButton.Enabled = false;
			ExpandButton.Visible = false;
			ProductsButton.Enabled = false;
			SensorsButton.Enabled = false;
			SaveButton.Enabled = false;
			SetupButton.Enabled = false;			
		}

		private void SelectIPAddressSetup ()
		{
			ShowTabs();
			SetupIPAddressTab() ;
			MainTab.SelectTab ("tabIPAddress");
			SetLoggedOff();
		}

		private void SelectCardClientRow(int RowNum)
		{
			// The row is taken from CurrentRowIndex, not RowNum. Nothing is recomputed while the
			// same client stays current.
			int count = Grid.BindingContext[Grid.DataSource].Count ;

			if (count <= 0) return;

			int rowid = Convert.ToInt32(Grid[Grid.CurrentRowIndex, 0]);
			if (_currentCardClientID == rowid) return ;
			_currentCardClientID = rowid;

			short ctype;
			foreach (DataRow row in _cardClientsTable.Rows)
			{
				if ((int)row["ID"] == rowid)
				{
					ctype = (short)row["CardType"] ;

					// Only card types from GARAGE to AND (inclusive, by enum value) get a parent
					// list, filtered to that type.
					if (ctype >= (int)ECardType.GARAGE && ctype <= (int)ECardType.AND)
					{
						_cardClientParentLB.AddTableLinkFilter(ctype) ;
						_cardClientParentLB.ReadOnly = ClientsReadOnly ;
					}
					else
					{
						_cardClientParentLB.Clear() ;
						_cardClientParentLB.ReadOnly = true ;
					}

					// Odometer fields are editable only for EZODO cards and only when clients are
					// editable.
					if (ctype == (int)ECardType.EZODO)
					{
						_cardClientEZOdo.ReadOnly = ClientsReadOnly ;
						_cardClientOdometer.ReadOnly = ClientsReadOnly ;
						_cardClientFactor.ReadOnly = ClientsReadOnly ;
					}
					else
					{
						_cardClientEZOdo.ReadOnly = true ;
						_cardClientOdometer.ReadOnly = true ;
						_cardClientFactor.ReadOnly = true ;
					}

					return ;
				}
			}
		}

		private void LoadVirtualTankList(int GradeID)
		{
			short		nType;
			int			nGradeID, nID;
			string		szTankName;

			_virtualTanksLB.Clear();
			// Key -1 is "none" and always comes first; only VIRTUAL tanks follow.
			_virtualTanksLB.AddItem (-1, " ** none ** ");
			foreach (DataRow row in _tanksTable.Rows)
			{			
				// Unboxing needs TankType stored as a short and TankGradeID and ID stored as ints.
				nType = (short)row["TankType"];
				nGradeID = (int)row["TankGradeID"];
				nID = (int)row["ID"];
				szTankName = row["Name"].ToString() ;

				if (nType == (int)ETankType.VIRTUAL)
				{
					_virtualTanksLB.AddItem(nID, szTankName);
				}

			}
		}

		private void SelectTankRow(int RowNum)
		{
			int count = Grid.BindingContext[Grid.DataSource].Count ;

			// Skips work when the same row is selected again; the cached row number is what makes
			// the repeat check work.
			if (_currentTankRow == RowNum || count <= 0) return;

			_currentTankRow = RowNum;

			short		TankType;
			int			GradeID;

			TankType = System.Convert.ToInt16(Grid[_currentTankRow, (int) ETankCol.TYPE]);
			GradeID = System.Convert.ToInt32(Grid[_currentTankRow, (int) ETankCol.GRADE]);

			// A virtual tank cannot point at another virtual tank.
			if (TankType == (int)ETankType.VIRTUAL)
			{
				_virtualTanksLB.ReadOnly = true;
			}
			else
			{
				_virtualTanksLB.ReadOnly = TanksReadOnly;
			}

			int Slot ;
			Slot = System.Convert.ToInt32(Grid[_currentTankRow, (int) ETankCol.SLOT]);

			// Probe settings are locked when no slot is set (below 1) or the tank is virtual. Tank
			// type stays editable either way.
			if ((Slot < 1) || (TankType == (int)ETankType.VIRTUAL))
			{
				_tanksTypeLB.ReadOnly = TanksReadOnly;
				_tanksProbeNoCol.ReadOnly = true;
				_tanksSlotLB.ReadOnly = true;
				_tanksProbeTypeLB.ReadOnly = true;
				_tanksProbeSerialNoCol.ReadOnly = true;
			}
			else
			{
				_tanksTypeLB.ReadOnly = TanksReadOnly;
				_tanksProbeNoCol.ReadOnly = TanksReadOnly;
				_tanksProbeTypeLB.ReadOnly = TanksReadOnly;
				_tanksSlotLB.ReadOnly = TanksReadOnly;
				_tanksProbeSerialNoCol.ReadOnly = TanksReadOnly;
			}
		}

		private void SelectSetupRow (int RowNum)
		{
			int count = Grid.BindingContext[Grid.DataSource].Count ;

			if (count <= 0) return;

			int Num = Convert.ToInt32(Grid[Grid.CurrentRowIndex, 0]);
			if (_currentSetupNum == Num) return ;
			_currentSetupNum = Num;

			_iniValuesLB.LoadIniList (Num);

		}

		private void SelectSensorRow(int RowNum)
		{
			int count = Grid.BindingContext[Grid.DataSource].Count ;

			if (_currentSensorRow == RowNum || count <= 0) return;

			_currentSensorRow = RowNum;

			int Type ;
			Type = System.Convert.ToInt32(Grid[_currentSensorRow, (int) ESensorCol.TYPE]);

			// There are three bands by numeric enum order: below LOCAL_TILT nothing is editable;
			// up to LOCAL_MANISON, slot, type and serial; above it, address and number.
			if (Type < (int)ESensorType.LOCAL_TILT)
			{
				_sensorsAddressCol.ReadOnly = true;
				_sensorsNoCol.ReadOnly = true;
				_sensorsSlotLB.ReadOnly = true;
				_sensorsSensorTypeLB.ReadOnly = true;
				_sensorsSerialNoCol.ReadOnly = true;
			}
			else if (Type <= (int)ESensorType.LOCAL_MANISON)
			{
				_sensorsAddressCol.ReadOnly = true;
				_sensorsNoCol.ReadOnly = true;
				_sensorsSlotLB.ReadOnly = SensorsReadOnly ;
				_sensorsSensorTypeLB.ReadOnly = SensorsReadOnly;
				_sensorsSerialNoCol.ReadOnly = SensorsReadOnly;
			}
			else
			{

				_sensorsAddressCol.ReadOnly = SensorsReadOnly;
				_sensorsNoCol.ReadOnly = SensorsReadOnly;
				_sensorsSensorTypeLB.ReadOnly = true;
				_sensorsSlotLB.ReadOnly = true;
				_sensorsSerialNoCol.ReadOnly = true;
			}
		}

		private void EZForecourtPlusDefBN_Click(object sender, System.EventArgs e)
		{
			// Neither field is touched in local mode.
			if (IPByNameRB.Checked)
				this.EZClientDeviceNameTB.Text = "EZSERVERCE";
			else if (IPFixedRB.Checked)
				this.EZClientIPAddressTB.Text = "192.168.001.111";
		}

		private void VisionDefBN_Click(object sender, System.EventArgs e)
		{
			if (IPByNameRB.Checked)
				this.EZClientDeviceNameTB.Text = "EZFP3G";
			else if (IPFixedRB.Checked)
				this.EZClientIPAddressTB.Text = "192.168.001.113";
		}

		private void IPLocalRB_CheckedChanged(object sender, System.EventArgs e)
		{
			// Default buttons do nothing in local mode, so they are disabled there.
			EZForecourtPlusDefBN.Enabled = !IPLocalRB.Checked;
			VisionDefBN.Enabled = !IPLocalRB.Checked ;
		}

		private void IPByNameRB_CheckedChanged(object sender, System.EventArgs e)
		{
			if (IPByNameRB.Checked)
			{
				EZClientDeviceNameTB.Enabled = true;
				// Choosing by-name fills the default device name; leaving it clears the field.
				EZClientDeviceNameTB.Text = "EZSERVERCE";
			}
			else
			{
				EZClientDeviceNameTB.Enabled = false;
				EZClientDeviceNameTB.Text = "";
			}
		}

		private void IPFixedRB_CheckedChanged(object sender, System.EventArgs e)
		{
			if (IPFixedRB.Checked)
			{
				EZClientIPAddressTB.Enabled = true;
				EZClientIPAddressTB.Text = "192.168.001.111";
			}
			else
			{
				EZClientIPAddressTB.Enabled = false;
				EZClientIPAddressTB.Text = "";
			}

		}

		private void EZClientReloadBN_Click(object sender, System.EventArgs e)
		{
			SetupIPAddressTab();
		}

		private void EZServerReloadBN_Click(object sender, System.EventArgs e)
		{
			LoadEZForecourtIPConfig();
		}


		private void EZClientSaveBN_Click(object sender, System.EventArgs e)
		{
			// "<local>" is written when neither by-name nor fixed IP is chosen.
			string	serverIP = "<local>";

			if (IPByNameRB.Checked) serverIP = EZClientDeviceNameTB.Text.ToUpper();
			else if (IPFixedRB.Checked) serverIP = PackIPAddress(EZClientIPAddressTB.Text.ToUpper());

			// Save EZClient.ini file
			if (System.IO.File.Exists (EZClientININame))
			{
				CINIFile EZClientINI = new CINIFile(EZClientININame);
				EZClientINI.GoToSection("Server");
				EZClientINI.PutValue ("Name", serverIP);
			}
			// Save EZPrint.ini file
			if (System.IO.File.Exists (EZPrintININame))
			{
				CINIFile EZPrintINI = new CINIFile(EZPrintININame);
				EZPrintINI.GoToSection("Server");
				EZPrintINI.PutValue ("Name", serverIP);
			}
            // Save EZMonitor.ini file
            if (System.IO.File.Exists(EZMonitorININame))
            {
                CINIFile EZMonitorINI = new CINIFile(EZMonitorININame);
                EZMonitorINI.GoToSection("Server");
                EZMonitorINI.PutValue("Name", serverIP);
            }
            // Save EZPasso.ini file
            if (System.IO.File.Exists(EZPassoININame))
            {
                CINIFile EZPassoINI = new CINIFile(EZPassoININame);
                EZPassoINI.GoToSection("Server");
                EZPassoINI.PutValue("Name", serverIP);
            }

			// The config files are rewritten only for a remote server, and only if they already
			// exist.
			if (!IPLocalRB.Checked)
			{
				// Save EZServerCE.cfg file
				if (System.IO.File.Exists(PlusCFGName))
				{
					// Deleting first lets CreateNew succeed. The whole file is replaced with fixed
					// values and serverIP as host, using "\n" line endings.
					File.Delete (PlusCFGName);
					System.IO.FileStream fs = new System.IO.FileStream(PlusCFGName,System.IO.FileMode.CreateNew, System.IO.FileAccess.Write);
					System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
					sw.Write("host " + serverIP + "\n" + "port 5125\n" + "user EZAdmin\n" + "pass YOUR_PASSWORD\n" + "telnet 5126\n") ;
					sw.Close(); 
				}

				// Save Vision.cfg file
				if (System.IO.File.Exists(VisionCFGName))
				{
					File.Delete (VisionCFGName);
					System.IO.FileStream fs = new System.IO.FileStream(VisionCFGName,System.IO.FileMode.CreateNew, System.IO.FileAccess.Write);
					System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
					sw.Write("host " + serverIP + "\n" + "port 5125\n" + "user EZAdmin\n" + "pass YOUR_PASSWORD\n" + "telnet 5126\n");
					sw.Close(); 
				}
			}
		}


		private void EZClientConnectBN_Click(object sender, System.EventArgs e)
		{
			string	serverIP = "<local>";

			if (IPByNameRB.Checked)
			{
				serverIP = EZClientDeviceNameTB.Text.Trim().ToUpper();
				// Device names shorter than 6 characters after trimming are refused before any
				// connection attempt.
				if (serverIP.Length < 6)
				{
					MessageBox.Show (this, GetString(StrID.InvalidDeviceName_ERR),_EZConfigStr,MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
					EZClientDeviceNameTB.Focus();
					return ;
				}
			}
			else if (IPFixedRB.Checked)
			{
				// The fixed address is validated before it is packed.
				if (!ValidIPAddress (EZClientIPAddressTB.Text))
				{
					MessageBox.Show (this, GetString(StrID.InvalidIPAddress_ERR),_EZConfigStr,MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
					EZClientIPAddressTB.Focus();
					return ;
				}
				serverIP = PackIPAddress (EZClientIPAddressTB.Text.ToUpper());
			}

			Application.UseWaitCursor = true;
			Cursor.Current = Cursors.WaitCursor ;

			if (ReloadAll (serverIP)) SetButtonsEnabled();
			else SetLoggedOff();

			Cursor.Current = Cursors.Default;
			Application.UseWaitCursor = false;

			// Saving is allowed only after a successful connection.
			EZClientSaveBN.Enabled = _loggedOn;
			EZClientConnectBN.Text = (_loggedOn) ? GetString(StrID.ReConnect_STR) : GetString(StrID.Connect_STR);

		}

		private void EZServerSaveBN_Click(object sender, System.EventArgs e)
		{
			string	DeviceName ;
			string	IPAddress;
			string	SubnetMask;
			string	Gateway;
			string	DNS;
			short	nFlags;

			nFlags = (short) ((EZServerDHCPCB.Checked) ? 1 : 0);

			// The IP address and mask are checked only without DHCP. Gateway and DNS are always
			// checked.
			if (nFlags <= 0 && !ValidIPAddress (EZServerIPAddress.Text))
			{
					MessageBox.Show (this, GetString(StrID.InvalidIPAddress_ERR),_EZConfigStr,
						MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
					EZServerIPAddress.Focus();
					return ;
			}
			if (nFlags <= 0 && !ValidIPAddress (EZServerSubnetMaskTB.Text))
			{
				MessageBox.Show (this, GetString(StrID.InvalidSubNetMask_ERR),_EZConfigStr,
					MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				EZServerSubnetMaskTB.Focus();
				return ;
			}
			if (!ValidIPAddress (EZServerGatewayTB.Text))
			{
				MessageBox.Show (this, GetString(StrID.InvalidIPAddress_ERR),_EZConfigStr,
					MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				EZServerGatewayTB.Focus();
				return ;
			}
			if (!ValidIPAddress (EZServerDNSTB.Text))
			{
				MessageBox.Show (this, GetString(StrID.InvalidIPAddress_ERR),_EZConfigStr,
					MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				EZServerDNSTB.Focus();
				return ;
			}

			DeviceName = EZServerDeviceNameTB.Text.Trim();

			if (DeviceName.Length < 6)
			{
				MessageBox.Show (this, GetString(StrID.InvalidDeviceName_ERR),_EZConfigStr,
					MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				EZServerDeviceNameTB.Focus();
				return ;
			}

			Gateway = PackIPAddress(EZServerGatewayTB.Text);
			DNS = PackIPAddress(EZServerDNSTB.Text);

			if (nFlags <= 0)
			{
				IPAddress = PackIPAddress (EZServerIPAddress.Text);
				SubnetMask = PackIPAddress (EZServerSubnetMaskTB.Text);
			}
			else
			{
				// With DHCP on, the address and mask are sent as empty strings.
				IPAddress = "";
				SubnetMask = "";
			}

			// The confirmation defaults to No. A failure is reported by GoodResult and nothing
			// else happens.
			if ( MessageBox.Show ( GetString(StrID.SaveTCPIPConfigEZForecourt_STR),	_EZConfigStr,
				MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
				== DialogResult.Yes)
			{
				GoodResult (EZClient.SetTCPIPConfig (IPAddress, SubnetMask, Gateway,DNS,nFlags, DeviceName));
			}

		}

		private void EZServerDHCPCB_CheckedChanged(object sender, System.EventArgs e)
		{
			if (EZServerDHCPCB.Checked)
			{
				EZServerIPAddress.Text = "";
				EZServerIPAddress.Enabled = false;
				EZServerSubnetMaskTB.Text = "";
				EZServerSubnetMaskTB.Enabled = false;
			}
			else
			{
				// Turning DHCP off refills both fields with defaults.
				EZServerIPAddress.Text = "192.168.001.111";
				EZServerIPAddress.Enabled = true;
				EZServerSubnetMaskTB.Text = "255.255.255.000";
				EZServerSubnetMaskTB.Enabled = true;
			}
		}

		private void EZServerResetBN_Click(object sender, System.EventArgs e)
		{
			if ( MessageBox.Show ( GetString(StrID.ResetEZForecourt_STR),
				_EZConfigStr,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button2	) == DialogResult.Yes)
			{
				GoodResult(EZClient.WDReset());
				// Logs off and returns to the IP tab whatever the reset returned.
				EZClient.ClientLogoff();
				_loggedOn = false;
				SelectIPAddressSetup();
			}

		}
	}
}
