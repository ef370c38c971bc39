/*
 * Switches the form's one DataGrid between configuration tables and routes every toolbar click.
 * SelectPumpsGrid loads pumps and hoses, binds them through a DataView, and builds a table style
 * whose columns map pump fields. Its combo lists come from the ports table, the ZigBee table, pump
 * types read from DriverIni, and fixed code lists. ToolBar_ButtonClick commits any pending cell
 * edit, clears stale row selection, then dispatches by button and by the TableName of the bound
 * DataView, so Grid.DataSource is expected to hold a DataView. HideTabs and ShowTabs collapse and
 * restore the tab strip using the _oldSize, _oldAppearance and _oldSizeMode values they share, and
 * GoodResult turns nonzero API results into warning boxes.
 */
namespace EZConfig
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Data;
	
	using EZTech;
	
	public partial class MainForm : System.Windows.Forms.Form
	{
		#region Display helpers
		///////////////////////////////////////////////////////////////////////
		void SelectPumpsGrid(int PumpID)
		{
			// Both tables must load; if either fails, the method returns before any button, data
			// source or style is changed.
			if (!LoadPumps() ||	!LoadHoses())
				return;

			// Only the Pumps button is left pushed, marking which grid is on view.
			PortsButton.Pushed = false;
			GradesButton.Pushed = false;
			TanksButton.Pushed = false;
			PumpsButton.Pushed = true;
			AttendantsButton.Pushed = false;
			CardClientsButton.Pushed = false;
			ZigBeeButton.Pushed = false;
			SensorsButton.Pushed = false;
			ProductsButton.Pushed = false;
			SetupButton.Pushed = false;

			DataGridTextBoxColumn	ctrl_Any;
			DataGridComboBoxColumn  ctrl_Combo;

			// With AllowNew and AllowDelete off, the grid shows no append row and its Delete key
			// removes nothing, so rows change only through the New and Delete branches of
			// ToolBar_ButtonClick.
			DataView view = new DataView(_pumpsTable);
			view.AllowDelete = false;
			view.AllowNew	= false;
			Grid.DataSource = view;

			Grid.CaptionText	= GetString(StrID.Pumps_STR);

			DataGridTableStyle tableStyle = new DataGridTableStyle();
			// The style applies only while this matches the bound table's name, the same "Pumps"
			// name ToolBar_ButtonClick tests.
			tableStyle.MappingName = "Pumps";
			tableStyle.AlternatingBackColor = Color.LightGray;

			tableStyle.PreferredRowHeight	= _preferredRowHeight;

			// The ID column is hidden with width 0 but must stay at index 0, because SetCurrentRow
			// and the Expand branch read Grid[row, 0] as the pump ID.
			ctrl_Any = new DataGridTextBoxColumn();
			ctrl_Any.MappingName = "ID";
			ctrl_Any.HeaderText = "ID";
			ctrl_Any.ReadOnly = true;
			ctrl_Any.Width = 0;
			tableStyle.GridColumnStyles.Add(ctrl_Any);

			ctrl_Any = new DataGridTextBoxColumn();
			ctrl_Any.MappingName = "Number";
			ctrl_Any.HeaderText = GetString(StrID.Number_STR);
			ctrl_Any.ReadOnly = PumpsReadOnly;
			ctrl_Any.Width = 70;
			// Three characters shown with format "D" allow pump numbers up to 999 as plain
			// integers.
			ctrl_Any.TextBox.MaxLength = 3;
			ctrl_Any.Format	= "D";
			ctrl_Any.Alignment = HorizontalAlignment.Center;
			tableStyle.GridColumnStyles.Add(ctrl_Any);

			ctrl_Any = new DataGridTextBoxColumn();
			ctrl_Any.MappingName = "Name";
			ctrl_Any.HeaderText = GetString(StrID.Name_STR);
			ctrl_Any.ReadOnly = PumpsReadOnly;
			ctrl_Any.Width = 150;
			ctrl_Any.TextBox.MaxLength = 20;
			ctrl_Any.Alignment = HorizontalAlignment.Left;
			tableStyle.GridColumnStyles.Add(ctrl_Any);

			ctrl_Any = new DataGridTextBoxColumn();
			ctrl_Any.MappingName = "PhysicalNumber";
			ctrl_Any.HeaderText = GetString(StrID.PhysicalPumpNumber_STR);
			ctrl_Any.ReadOnly = PumpsReadOnly;
			ctrl_Any.Width = 75;
			ctrl_Any.TextBox.MaxLength = 3;
			ctrl_Any.Format	= "D";
			ctrl_Any.Alignment = HorizontalAlignment.Center;
			tableStyle.GridColumnStyles.Add(ctrl_Any);

			// The combo stores the codes 1 to 4 and shows the localized side text followed by the
			// number.
			ctrl_Combo = new DataGridComboBoxColumn();
			ctrl_Combo.AddItem(1, GetString(StrID.Side_STR) + " 1");
			ctrl_Combo.AddItem(2, GetString(StrID.Side_STR) + " 2");
			ctrl_Combo.AddItem(3, GetString(StrID.Side_STR) + " 3");
			ctrl_Combo.AddItem(4, GetString(StrID.Side_STR) + " 4");

			ctrl_Combo.MappingName = "Side";
			ctrl_Combo.HeaderText = GetString(StrID.Side_STR);
			ctrl_Combo.ReadOnly = PumpsReadOnly;
			ctrl_Combo.Width = 75;
			tableStyle.GridColumnStyles.Add(ctrl_Combo);

			ctrl_Combo = new DataGridComboBoxColumn();
			foreach (DataRow row in _portsTable.Rows)
			{
				// Only ports whose name starts with USB, compared in upper case, and whose
				// ProtocolID is above PROTOCOL_AC_DEVICE are offered; the combo stores the port ID
				// and shows its name.
				if (row["Name"].ToString().ToUpper().StartsWith("USB") && (int)row["ProtocolID"] > (int)EZConfigLib.XProtocol.PROTOCOL_AC_DEVICE)
					ctrl_Combo.AddItem((int)row["ID"], row["Name"].ToString());
			}

			ctrl_Combo.MappingName = "PumpPortID";
			ctrl_Combo.HeaderText = GetString(StrID.Port_STR);
			ctrl_Combo.ReadOnly = PumpsReadOnly;
			ctrl_Combo.Width = 75;
			tableStyle.GridColumnStyles.Add(ctrl_Combo);

			ctrl_Combo = new DataGridComboBoxColumn();
			// The same combo first holds slot codes 1 to 4, then the IDs of qualifying ZigBee
			// rows. The format " 0" adds a space, so i = 2 gives the slot text plus " 2".
			for (int i = 1; i <= 4; i++)
				ctrl_Combo.AddItem(i, GetString(StrID.Slot_STR) + i.ToString(" 0"));

			// Populate with only EZB I/O pump controllers.
			foreach (DataRow row in _ZigBeeTable.Rows)
			{
				// The column holds a boxed short, so it is unboxed as short before the enum cast;
				// unboxing straight to int would throw.
				EZBDeviceType type = (EZBDeviceType)(short)row["DeviceType"];
				// Two inclusive ranges of device types qualify: the remote range and the embedded
				// range, from wireless through slot 4.
				if ((type >= EZBDeviceType.EZREMOTE_WIRELESS_ZBDEVICE && type <= EZBDeviceType.EZREMOTE_SLOT4_ZBDEVICE) || (type >= EZBDeviceType.EZEMB_WIRELESS_ZBDEVICE && type <= EZBDeviceType.EZEMB_SLOT4_ZBDEVICE))
				{
					ctrl_Combo.AddItem((int)row["ID"], (string)row["Name"]);
				}
			}

			ctrl_Combo.MappingName = "SlotZBID";
			ctrl_Combo.HeaderText = GetString(StrID.Slot_EZR_STR);
			ctrl_Combo.ReadOnly = PumpsReadOnly;
			ctrl_Combo.Width = 90;
			tableStyle.GridColumnStyles.Add(ctrl_Combo);

			ctrl_Any = new DataGridTextBoxColumn();
			ctrl_Any.MappingName = "Address";
			ctrl_Any.HeaderText = GetString(StrID.Address_STR);
			ctrl_Any.ReadOnly = PumpsReadOnly;
			ctrl_Any.Width = 75;
			ctrl_Any.TextBox.MaxLength = 2;
			ctrl_Any.Format	= "D";
			ctrl_Any.Alignment = HorizontalAlignment.Center;
			tableStyle.GridColumnStyles.Add(ctrl_Any);

			// The two price level columns exist only when _priceLevels is at least 2. This shifts
			// later column indexes, which the Expand branch allows for when it reads the price
			// format.
			if (_priceLevels >= 2)
			{
				ctrl_Combo = new DataGridComboBoxColumn();
				// Each level combo offers 1 to _maxPriceLevel; with _maxPriceLevel = 3 it lists
				// three entries, each the level text followed by " 1", " 2" or " 3".
				for (int priceLevel = 1; priceLevel <= _maxPriceLevel; priceLevel++)
					ctrl_Combo.AddItem(priceLevel, GetString(StrID.Level_STR) + priceLevel.ToString(" 0"));

				ctrl_Combo.MappingName = "PriceLevel1";
				ctrl_Combo.HeaderText = GetString(StrID.PriceLevel_STR) + " 1";
				ctrl_Combo.ReadOnly = PumpsReadOnly;
				ctrl_Combo.Width = 80;
				tableStyle.GridColumnStyles.Add(ctrl_Combo);

				ctrl_Combo = new DataGridComboBoxColumn();
				for (int priceLevel = 1; priceLevel <= _maxPriceLevel; priceLevel++)
					ctrl_Combo.AddItem(priceLevel, GetString(StrID.Level_STR) + priceLevel.ToString(" 0"));

				ctrl_Combo.MappingName = "PriceLevel2";
				ctrl_Combo.HeaderText = GetString(StrID.PriceLevel_STR) + " 2";
				ctrl_Combo.ReadOnly = PumpsReadOnly;
				ctrl_Combo.Width = 80;
				tableStyle.GridColumnStyles.Add(ctrl_Combo);
			}

			// The stored value is the format code; the pattern is only its label. Items show in
			// the order added, so codes 13 to 15 sit after code 4 and codes 16 to 18 after code 8.
			ctrl_Combo = new DataGridComboBoxColumn();
			ctrl_Combo.AddItem(1, "9.999");
			ctrl_Combo.AddItem(2, "99.99");
			ctrl_Combo.AddItem(3, "999.9");
			ctrl_Combo.AddItem(4, "9999");
			ctrl_Combo.AddItem(13, "99990");
			ctrl_Combo.AddItem(14, "999900");
			ctrl_Combo.AddItem(15, "9999000");
			ctrl_Combo.AddItem(5, "99.999");
			ctrl_Combo.AddItem(6, "999.99");
			ctrl_Combo.AddItem(7, "9999.9");
			ctrl_Combo.AddItem(8, "99999");
			ctrl_Combo.AddItem(16, "999990");
			ctrl_Combo.AddItem(17, "9999900");
			ctrl_Combo.AddItem(18, "99999000");

			ctrl_Combo.MappingName = "PriceDisplayFormat";
			ctrl_Combo.HeaderText = GetString(StrID.PriceFormat_STR);
			ctrl_Combo.ReadOnly = PumpsReadOnly;
			ctrl_Combo.Width = 100;
			tableStyle.GridColumnStyles.Add(ctrl_Combo);

			// Volume formats share codes 5 to 8 and 16 to 18 with the price list and add 9 to 12
			// and 19 to 21.
			ctrl_Combo = new DataGridComboBoxColumn();
			ctrl_Combo.AddItem(5, "99.999");
			ctrl_Combo.AddItem(6, "999.99");
			ctrl_Combo.AddItem(7, "9999.9");
			ctrl_Combo.AddItem(8, "99999");
			ctrl_Combo.AddItem(16, "999990");
			ctrl_Combo.AddItem(17, "9999900");
			ctrl_Combo.AddItem(18, "99999000");
			ctrl_Combo.AddItem(9, "999.999");
			ctrl_Combo.AddItem(10, "9999.99");
			ctrl_Combo.AddItem(11, "99999.9");
			ctrl_Combo.AddItem(12, "999999");
			ctrl_Combo.AddItem(19, "9999990");
			ctrl_Combo.AddItem(20, "99999900");
			ctrl_Combo.AddItem(21, "999999000");

			ctrl_Combo.MappingName = "VolumeDisplayFormat";
			ctrl_Combo.HeaderText = GetString(StrID.VolumeFormat_STR);
			ctrl_Combo.ReadOnly = PumpsReadOnly;
			ctrl_Combo.Width = 100;
			tableStyle.GridColumnStyles.Add(ctrl_Combo);

			// Value formats offer the same codes and patterns as the volume list.
			ctrl_Combo = new DataGridComboBoxColumn();
			ctrl_Combo.AddItem(5, "99.999");
			ctrl_Combo.AddItem(6, "999.99");
			ctrl_Combo.AddItem(7, "9999.9");
			ctrl_Combo.AddItem(8, "99999");
			ctrl_Combo.AddItem(16, "999990");
			ctrl_Combo.AddItem(17, "9999900");
			ctrl_Combo.AddItem(18, "99999000");
			ctrl_Combo.AddItem(9, "999.999");
			ctrl_Combo.AddItem(10, "9999.99");
			ctrl_Combo.AddItem(11, "99999.9");
			ctrl_Combo.AddItem(12, "999999");
			ctrl_Combo.AddItem(19, "9999990");
			ctrl_Combo.AddItem(20, "99999900");
			ctrl_Combo.AddItem(21, "999999000");

			ctrl_Combo.MappingName = "ValueDisplayFormat";
			ctrl_Combo.HeaderText = GetString(StrID.ValueFormat_STR);
			ctrl_Combo.ReadOnly = PumpsReadOnly;
			ctrl_Combo.Width = 100;
			tableStyle.GridColumnStyles.Add(ctrl_Combo);

			ctrl_Combo = new DataGridComboBoxColumn();

			int	pTypesCount = 0;
			// Pump types run from 1 to 127, so at most 127 names are kept and the 128-slot arrays
			// never overflow.
			string[]	pTypesNames = new string[128];					   
			int[]	   pTypesIDs   = new int[128];					   
 
			for (int pumpType = 1; pumpType < 128; pumpType++)
			{
				// Section names are padded to three digits; type 4 reads section "PumpType004".
				string	sectName = "PumpType" + pumpType.ToString("000");
				DriverIni.GoToSection(sectName);
				string	tmp = DriverIni.GetValue("Name");
				// A type whose section gives an empty Name is left out of the list.
				if (tmp.Length > 0)
				{
					// Unless _defaultPump is 2, only types 4, 29 and 36 are offered, and then only
					// if they have a name.
					if ((_defaultPump == 2) || pumpType == 4 || pumpType == 29 || pumpType == 36){
					
						int pos;

						// Insertion sort by case-insensitive ordinal name. With names B and D kept
						// and tmp = C, D moves to slot 2, the compare with B stops at pos 1, and C
						// goes there. Equal names stop the shift, so the lower type number stays
						// first.
						for (pos = pTypesCount; pos > 0; pos--)
						{
							if (String.Compare(pTypesNames[pos-1], tmp, StringComparison.OrdinalIgnoreCase) <= 0)
								break;

							pTypesNames[pos] = pTypesNames[pos-1];
							pTypesIDs[pos]   = pTypesIDs  [pos-1];
						}

						pTypesIDs[pos]	 = pumpType;
						pTypesNames[pos] = tmp;
						pTypesCount++;
					}
				}
			}

			for (int i = 0; i < pTypesCount; i++)
				ctrl_Combo.AddItem(pTypesIDs[i], pTypesNames[i]);

			ctrl_Combo.MappingName = "PumpType";
			ctrl_Combo.HeaderText = GetString(StrID.PumpType_STR);
			ctrl_Combo.ReadOnly = PumpsReadOnly;
			ctrl_Combo.Width = 170;
			tableStyle.GridColumnStyles.Add(ctrl_Combo);

			// AttendantID is carried as a hidden, read-only column.
			ctrl_Any = new DataGridTextBoxColumn();
			ctrl_Any.MappingName = "AttendantID";
			ctrl_Any.HeaderText = "AttendantID";
			ctrl_Any.Width = 0;
			ctrl_Any.ReadOnly = true;
			tableStyle.GridColumnStyles.Add(ctrl_Any);

			// Code 7 is not offered. Tag-based modes get the _EZiDStr suffix, and each tag mode is
			// listed next to its price variant, so codes 10 to 13 and 15 to 19 alternate.
			ctrl_Combo = new DataGridComboBoxColumn();
			ctrl_Combo.AddItem(1, GetString(StrID.Never_STR));
			ctrl_Combo.AddItem(2, GetString(StrID.Manual_STR));
			ctrl_Combo.AddItem(3, GetString(StrID.Automatic_STR));
			ctrl_Combo.AddItem(4, GetString(StrID.Monitor_STR));
			ctrl_Combo.AddItem(5, GetString(StrID.Attendant_STR));
			ctrl_Combo.AddItem(6, GetString(StrID.MonitorAtt_STR));

			ctrl_Combo.AddItem(8, GetString(StrID.TagAuth_STR));
			ctrl_Combo.AddItem(9, GetString(StrID.OfflineAuth_STR));
			ctrl_Combo.AddItem(15, GetString(StrID.PriceTagAuth_STR) + _EZiDStr);
			ctrl_Combo.AddItem(10, GetString(StrID.AttendantTagAuth_STR) + _EZiDStr);
			ctrl_Combo.AddItem(16, GetString(StrID.AttendantPriceTagAuth_STR) + _EZiDStr);
			ctrl_Combo.AddItem(11, GetString(StrID.ClientTagAuth_STR) + _EZiDStr);
			ctrl_Combo.AddItem(17, GetString(StrID.ClientPriceTagAuth_STR) + _EZiDStr);
			ctrl_Combo.AddItem(12, GetString(StrID.ClientAndAttendantTagAuth_STR) + _EZiDStr);
			ctrl_Combo.AddItem(18, GetString(StrID.ClientAndAttendantPriceTagAuth_STR) + _EZiDStr);
			ctrl_Combo.AddItem(13, GetString(StrID.ClientOrAttendantTagAuth_STR) + _EZiDStr);
			ctrl_Combo.AddItem(19, GetString(StrID.ClientOrAttendantPriceTagAuth_STR) + _EZiDStr);

			ctrl_Combo.AddItem(14, GetString(StrID.ExternalAuth_STR));
			ctrl_Combo.MappingName = "AuthMode";
			ctrl_Combo.HeaderText = GetString(StrID.Authorize_STR);
			// AuthMode and StackMode lock for a SITE_USER logon, while the other editable columns
			// follow PumpsReadOnly.
			ctrl_Combo.ReadOnly = _logonType == ELogonType.SITE_USER;
			ctrl_Combo.Width = 180;
			tableStyle.GridColumnStyles.Add(ctrl_Combo);

			ctrl_Combo = new DataGridComboBoxColumn();
			ctrl_Combo.AddItem(1, GetString(StrID.Disabled_STR));
			ctrl_Combo.AddItem(2, GetString(StrID.Manual_STR));
			ctrl_Combo.AddItem(3, GetString(StrID.Automatic_STR));
			ctrl_Combo.MappingName = "StackMode";
			ctrl_Combo.HeaderText = GetString(StrID.Stacking_STR);
			ctrl_Combo.ReadOnly = _logonType == ELogonType.SITE_USER;
			ctrl_Combo.Width = 100;
			tableStyle.GridColumnStyles.Add(ctrl_Combo);

			ctrl_Combo = new DataGridComboBoxColumn();
			// Prepay and preauth store 0 for no and 1 for yes.
			ctrl_Combo.AddItem(0, GetString(StrID.No_STR));
			ctrl_Combo.AddItem(1, GetString(StrID.Yes_STR));
			ctrl_Combo.MappingName = "PrepayAllowed";
			ctrl_Combo.HeaderText = GetString(StrID.Prepays_STR);
			ctrl_Combo.ReadOnly = PumpsReadOnly;
			ctrl_Combo.Width = 100;
			tableStyle.GridColumnStyles.Add(ctrl_Combo);

			ctrl_Combo = new DataGridComboBoxColumn();
			ctrl_Combo.AddItem(0, GetString(StrID.No_STR));
			ctrl_Combo.AddItem(1, GetString(StrID.Yes_STR));
			ctrl_Combo.MappingName = "PreauthAllowed";
			ctrl_Combo.HeaderText = GetString(StrID.Preauths_STR);
			ctrl_Combo.ReadOnly = PumpsReadOnly;
			ctrl_Combo.Width = 100;
			tableStyle.GridColumnStyles.Add(ctrl_Combo);

			// Clearing first leaves exactly one style, which ToolBar_ButtonClick reads as
			// TableStyles[0].
			Grid.TableStyles.Clear();
			HideTabs();
			Grid.TableStyles.Add(tableStyle);
			SetButtonsEnabled();
			// If no row's ID equals PumpID, as with the -1 the toolbar passes, the grid's current
			// row is left as it was.
			SetCurrentRow(PumpID);
		}

		void HideTabs()
		{
			// A tab height of 1 or less marks the strip as already hidden; returning here keeps a
			// second call from replacing the saved values.
			if (MainTab.ItemSize.Height <= 1)
				return;

			MainTab.Visible = false;

			// Originals are captured only the first time, while _oldSize is still empty, so
			// ShowTabs can always restore the designer settings.
			if (_oldSize.IsEmpty)
			{
				_oldSize		= MainTab.ItemSize;
				_oldAppearance  = MainTab.Appearance;
				_oldSizeMode	= MainTab.SizeMode;
			}
	
			MainTab.Appearance  = TabAppearance.FlatButtons;
			// Fixed size mode with height 1 collapses the headers. This height is also the marker
			// both tab methods test.
			MainTab.ItemSize	= new Size(0, 1);
			MainTab.SizeMode	= TabSizeMode.Fixed;

			tabConfiguration.Text	= "";
			tabIPAddress.Text		= "";
			tabLicense.Text			= "";

			// Selecting the configuration tab makes its page the one on view while the headers
			// cannot be clicked.
			MainTab.SelectTab("tabConfiguration");
			MainTab.Visible = true;
		}

		void ShowTabs()
		{
			// A height above 1 means the tabs are already shown.
			if (MainTab.ItemSize.Height > 1)
				return;

			MainTab.Visible = false;

			// Only values that HideTabs saved are restored.
			if (!_oldSize.IsEmpty)
			{
				MainTab.ItemSize	= _oldSize;
				MainTab.Appearance  = _oldAppearance;
				MainTab.SizeMode	= _oldSizeMode;
			}

			// The captions are reloaded from localized strings because HideTabs blanked them.
			tabIPAddress.Text   = GetString(StrID.IPAddress_STR);
			tabLicense.Text		= GetString(StrID.LicenseKey_STR);
			tabConfiguration.Text=GetString(StrID.Configuration_STR);


			MainTab.Visible = true;
		}

		void ToolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// When the current cell is past column 0, a begin and end edit on column 0 with no
			// abort moves editing off that cell. This runs before any grid switch, add or delete
			// below.
			if (Grid.CurrentCell.ColumnNumber > 0)
			{
				DataGridTableStyle sty = Grid.TableStyles[0];
				DataGridColumnStyle col = sty.GridColumnStyles[0];

				Grid.BeginEdit(col, Grid.CurrentCell.RowNumber);
				Grid.EndEdit(col, Grid.CurrentCell.RowNumber, false);

				Grid.Refresh();
			}

			// Under Mono the grid keeps the rows selected on one page selected on the next, past its rows.
			if (Grid.DataSource != null)
				for (int row = 0; row < ((DataView)Grid.DataSource).Count; row++)
					if (Grid.IsSelected(row))
						Grid.UnSelect(row);

			// Grids...
			if (e.Button == PortsButton)
			{
				SelectPortsGrid();
				return;
			}
			if (e.Button == GradesButton)
			{
				SelectGradesGrid(-1);
				return;
			}
			if (e.Button == TanksButton)
			{
				SelectTanksGrid();
				return;
			}
			if (e.Button == PumpsButton)
			{
				SelectPumpsGrid(-1);
				return;
			}
			if (e.Button == AttendantsButton)
			{
				SelectAttendantGrid();
				return;
			}
			if (e.Button == CardClientsButton)
			{
				SelectCardClientGrid();
				return;
			}
			if (e.Button == ZigBeeButton)
			{
				SelectZigBeeGrid();
				return;
			}
			if (e.Button == SensorsButton)
			{
				SelectSensorsGrid();
				return;
			}
			// Without HasProducts the Products button matches no later test, so the click does
			// nothing.
			if (e.Button == ProductsButton && HasProducts)
			{
				SelectProductsGrid();
				return;
			}
			if (e.Button == SetupButton)
			{
				SelectSetupGrid();
				return;
			}

			if (e.Button == ExitButton)
			{
				Application.Exit();
				return;
			}

			if (e.Button == NewButton)
			{
				// The New, Delete and Expand branches cast DataSource to DataView and choose by
				// its table's name. Prices and Hoses act on _parentID, the grade or pump whose
				// child rows are on view.
				if (((DataView)Grid.DataSource).Table.TableName == "Ports")
				{
					AddPort();
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "Grades")
				{
					AddGrade();
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "Prices")
				{
					AddGradePrice(_parentID);
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "Tanks")
				{
					AddTank();
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "Pumps")
				{
					AddPump();
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "Attendants")
				{
					AddAttendant();
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "CardClients")
				{
					AddCardClient();
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "ZigBee")
				{
					AddZigBee();
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "Hoses")
				{
					AddHose(_parentID);
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "Sensors")
				{
					AddSensor();
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "Products" && HasProducts)
				{
					AddProduct();
					return;
				}
			}
			else if (e.Button == DeleteButton)
			{
				if (((DataView)Grid.DataSource).Table.TableName == "Ports")
				{
					DeletePort();
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "Grades")
				{
					DeleteGrade();
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "Prices")
				{
					DeleteGradePrice(_parentID, true);
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "Tanks")
				{
					DeleteTank();
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "Pumps")
				{
					DeletePump();
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "Attendants")
				{
					DeleteAttendant();
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "CardClients")
				{
					DeleteCardClient();
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "ZigBee")
				{
					DeleteZigBee();
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "Hoses")
				{
					DeleteHose(_parentID, true);
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "Sensors")
				{
					DeleteSensor();
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "Products" && HasProducts)
				{
					DeleteProduct();
					return;
				}
			}
			else if (e.Button == ExpandButton)
			{
				if (((DataView)Grid.DataSource).Table.TableName == "Grades")
				{
					// Expand switches between parent and child grids: a grade's ID from column 0
					// opens its prices, and Prices goes back to Grades with _parentID reselected.
					SelectGradePricesGrid((int)Grid[Grid.CurrentRowIndex, 0]);
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "Prices")
				{
					SelectGradesGrid(_parentID);
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "Pumps")
				{
					// The price format column sits at index 8, or at 10 when the two price level
					// columns come first; with _priceLevels = 2, Side through Address fill 4 to 7
					// and levels fill 8 and 9.
					short priceFormat = (short)Grid[Grid.CurrentRowIndex, _priceLevels < 2 ? 8 : 10];
					SelectHosesGrid((int)Grid[Grid.CurrentRowIndex, 0], priceFormat);
					return;
				}
				if (((DataView)Grid.DataSource).Table.TableName == "Hoses")
				{
					// Returning from hoses reselects the pump they belong to.
					SelectPumpsGrid(_parentID);
					return;
				}
			}
			else if (e.Button == DefaultButton)
			{
				// Default copies the Default column into Options for the current row. The grid row
				// number is used directly as the index into _setupTable.Rows.
				if (((DataView)Grid.DataSource).Table.TableName == "Setup" && _setupTable.Rows.Count > 0)
				{
					int ColNum  = _setupTable.Columns["Options"].Ordinal;
					int ColNum2 = _setupTable.Columns["Default"].Ordinal;

					DataGridCell cell	   = Grid.CurrentCell;
					int		  nRow	   = cell.RowNumber;
					DataRow	  row	   = _setupTable.Rows[nRow];
					DataGridColumnStyle sty = Grid.TableStyles[0].GridColumnStyles[ColNum];

					if (Grid.BeginEdit(sty, nRow))
					{
						row.BeginEdit();
						row[ColNum] = row[ColNum2];
						// Accepting the changes marks the copied value as unchanged; it is not
						// passed to SaveSetup here, as the Save branch does that for the current
						// row.
						row.AcceptChanges();
						_setupTable.AcceptChanges();
						Grid.EndEdit(sty, nRow, false);
					}
				}
			}
			else if (e.Button == SaveButton)
			{
				if (((DataView)Grid.DataSource).Table.TableName == "Setup" && _setupTable.Rows.Count > 0)
				{
					int	  nRow = Grid.CurrentCell.RowNumber;
					DataRow row  = _setupTable.Rows[nRow];

					// Save acts only on the Setup grid and hands SaveSetup the row under the
					// current cell.
					SaveSetup(row);
				}
			}
		}
		#endregion

		bool GoodResult(int Res)
		{
			// Returns true for a zero result; any other code shows a warning and returns false.
			string lastCall = "";
			string result = "";
			int	apistatus = 0, processerrorcode = 0;

			// Most of the code calls us if the result is 0, but just in case...
			if (Res == 0)
				return true;

			EZClient.GetLastAPIResult(ref lastCall, 
							ref apistatus, ref processerrorcode, ref result);

			// The last API result's own text is shown only when its status equals Res, so text
			// from an earlier call is not shown for this failure; otherwise the generic text for
			// the code is used.
			if (apistatus == Res)
				MessageBox.Show(this, result, _EZConfigStr,
											  MessageBoxButtons.OK, MessageBoxIcon.Warning);
			else
				MessageBox.Show(this, EZClient.ResultString(Res), _EZConfigStr,
											  MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return false;
		}

		private void MainForm_Activated(object sender, System.EventArgs e)
		{
		}

		void SetCurrentRow(int RowID)
		{
			// Linear scan of column 0, cast to int, for the first row whose ID equals RowID; that
			// row becomes current and selected.
			for (int i = 0; i < ((DataView)Grid.DataSource).Count; i++)
			{
				if ((int)Grid[i, 0] == RowID)
				{
					Grid.CurrentRowIndex = i;
					Grid.Select(Grid.CurrentRowIndex);
					break;
				}
			}
		}

		/// <summary>
		/// Adds a row the user made to the table the grid may show. Under Mono the grid takes no
		/// more clicks after the first row goes into an empty view, so it lets go of the view while
		/// that row is added.
		/// </summary>
		void AddRow(DataTable Table, DataRow Row)
		{
			DataView view = (DataView)Grid.DataSource;
			// Emptiness is checked before the add, and the same view object is bound again
			// afterwards.
			bool empty = view.Count == 0;
			if (empty)
				Grid.DataSource = null;
			Table.Rows.Add(Row);
			if (empty)
				Grid.DataSource = view;
		}

		/// <summary>
		/// Called before the current row is deleted: under Mono the grid keeps a current row past
		/// the end when the last row goes, and takes no more clicks; the row above is made current
		/// first.
		/// </summary>
		void LeaveLastRow()
		{
			// Acts only when the current row is the last and not the only one: with 5 rows and row
			// 4 current, row 3 becomes current. A single row at index 0 is left alone.
			if (Grid.CurrentRowIndex > 0 && Grid.CurrentRowIndex == ((DataView)Grid.DataSource).Count - 1)
				Grid.CurrentRowIndex--;
		}
	} // END class MainForm.
} // END namespace EZConfig.
