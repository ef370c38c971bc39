/*
 * Validates edits to the tanks and hoses tables, builds the DataGrid column styles that show them,
 * and sends hose changes to the controller through EZClient. Column-changing handlers check each
 * proposed value and hand one message, possibly empty, to ProcessError. Rows are added only
 * through AddTank and AddHose and removed only through DeleteTank and DeleteHose, because the
 * grid's DataView forbids adding and deleting rows. The shared _populatingTables flag makes every
 * table event handler here return at once while rows are filled or added by code. SetHoseDefaults
 * must run before a hose NewRow so the new row picks up the next free ID and numbers.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZTech;


namespace EZConfig
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		#region Tanks Table Methods

		/// <summary>
		/// Runs before a tank cell value is stored, with one branch per column. A branch leaves
		/// error empty when the value is acceptable. Input that cannot be converted is caught and
		/// keeps its sentinel value (-1 or empty), so it reports the range error instead of
		/// throwing.
		/// </summary>
		private void Tanks_ColumnChanging(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			// AddTank sets this flag while it adds a row, so defaults and loaded values are not
			// validated.
			if (_populatingTables)
			{
				return;
			}

			string	error = "";

			if (e.Column.ColumnName == "Number")
			{
				int	number = -1;
				try
				{
					// A failed conversion keeps -1, which is below 1, so "abc" reports
					// TankNumberRange_ERR.
					number = Convert.ToInt32(e.ProposedValue);
				}
				catch (Exception)
				{
				}

				if (number < 1 || number > 999)
				{
					error = GetString(StrID.TankNumberRange_ERR);
				}
				else
				{
					// Rows are compared by ID so the row being edited is not flagged as a clash
					// with its own current number.
					int	ID = (int)e.Row["ID"];
					foreach (DataRow tank in _tanksTable.Rows)
					{
						if (ID != (int)tank["ID"] && number == (int)tank["Number"])
						{
							error = GetString(StrID.TankNumberUnique_ERR);
							break;
						}
					}
				}
			}
			else if (e.Column.ColumnName == "Name")
			{
				string	name = "";
				try
				{
					// Trimming makes a name of only spaces count as empty, so "   " reports
					// NoTankName_ERR.
					name = Convert.ToString(e.ProposedValue).Trim();
				}
				catch (Exception)
				{
				}

				if (name.Length == 0)
				{
					error = GetString(StrID.NoTankName_ERR);
				}
			}
			else if (e.Column.ColumnName == "Capacity")
			{
				double	capacity = -1;
				try
				{
					capacity = Convert.ToDouble(e.ProposedValue);
				}
				catch (Exception)
				{
				}

				// Both bounds are inclusive: 1000 and 999999 pass, 999.5 fails.
				if (capacity < 1000 || capacity > 999999)
				{
					error = GetString(StrID.TankCapacity_ERR);
				}
			}
			else if (e.Column.ColumnName == "Diameter")
			{
				double	diameter = -1;
				try
				{
					diameter = Convert.ToDouble(e.ProposedValue);
				}
				catch (Exception )
				{
				}

				if (diameter < 1 || diameter > 500)
				{
					error = GetString(StrID.TankDiameter_ERR);
				}
			}
			else if (e.Column.ColumnName == "ProbeNo")
			{
				short	probeNo = -1;
				try
				{
					// A conversion failure, including a value beyond the short range such as
					// 40000, leaves -1 and fails both checks below.
					probeNo = Convert.ToInt16(e.ProposedValue);
				}
				catch (Exception)
				{
				}

				// This test reads the row's stored port, not a proposed one, so a port change must
				// be committed before the probe number is checked. With port -1, a probe of 2
				// reports ProbeNo_ERR. With port 3, a probe of 0 reports ProbeNoRange_ERR.
				if ((int)e.Row["TankPortID"] < 1)	// isolated entry port 0 or none selected -1.
				{
					if (probeNo != 0)
					{
						error = GetString(StrID.ProbeNo_ERR);
					}
				}
				else if (probeNo < 1 || probeNo > 16)
				{
					error = GetString(StrID.ProbeNoRange_ERR);
				}
			}
			else if (e.Column.ColumnName == "SlotZBID")
			{
				// SlotCount fills these counts for the chosen port and slot or ZigBee ID.
				int	zigBeeCount = 0;
				int	pumpCount = 0;
				int	probeSensorCount = 0;

				int	slotZB = Convert.ToInt32(e.ProposedValue);
				int	portID = (int)e.Row["TankPortID"];

				//Check slot use
				SlotCount(portID, slotZB, ref zigBeeCount, ref pumpCount, ref probeSensorCount);
				// Tanks and sensors on the slot are counted but not checked here, so only ZigBee
				// devices and pumps on it keep a tank from taking the slot.
				if ((pumpCount > 0) || (zigBeeCount > 0))
				{
					error = GetString(StrID.SlotInUse_ERR);
				}
			}
			else if (e.Column.ColumnName == "ProbeSerialNo")
			{
				int	probeSerialNo = -1;
				try
				{
					probeSerialNo = Convert.ToInt32(e.ProposedValue);
				}
				catch (Exception)
				{
				}

				// Zero passes the range check and is also exempt from the uniqueness test below,
				// so any number of tanks may keep serial 0. A non-zero serial must differ from
				// every other tank's serial.
				if (probeSerialNo < 0 || probeSerialNo > 999999)	// serial number is limited to 999999
				{
					error = GetString(StrID.SerialNoNumberRange_ERR);
				}
				else
				{
					int	ID = (int)e.Row["ID"];
					foreach (DataRow tank in _tanksTable.Rows)
					{
						if (ID != (int)tank["ID"] && probeSerialNo != 0 && probeSerialNo == (int)tank["ProbeSerialNo"])
						{
							error = GetString(StrID.SerialNumberUnique_ERR);
							break;
						}
					}
				}
			}

			// Called on every path, including with an empty string when the value is accepted.
			ProcessError(error);
		}

		/// <summary>
		/// Returns without adding when the grades table is empty. NewRow fills each column from its
		/// DefaultValue, so the ID is read before anything is saved. The row joins the table only
		/// if SaveTank succeeds.
		/// </summary>
		private void AddTank()
		{
			if (_gradesTable.Rows.Count == 0)
			{
				return;
			}

			_populatingTables = true;

			DataRow	row = _tanksTable.NewRow();
			int		ID = (int)row["ID"];

			if (SaveTank(row))
			{
				AddRow(_tanksTable, row);
				SetCurrentRow(ID);
				SetButtonsEnabled();
			}

			// Cleared whether or not the save succeeded, so later user edits are validated again.
			_populatingTables = false;
		}

		private void DeleteTank()
		{
			if (_tanksTable.Rows.Count <= 0)
			{
				return;
			}

			// Reads column 0 of the grid's current row, which holds the hidden ID because every
			// table style here adds ID first.
			int		ID = Convert.ToInt32(Grid[Grid.CurrentRowIndex, 0]);
			// check if tank has hoses
			foreach (DataRow hose in _hosesTable.Rows)
			{
				// Any hose that still points at the tank blocks the delete, and no confirmation is
				// asked for.
				if ((int)hose["HoseTankID"] == ID)
				{
					MessageBox.Show(this, GetString(StrID.DeleteHoses_ERR), _EZConfigStr, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}

			foreach (DataRow tank in _tanksTable.Rows)
			{
				if ((int)tank["ID"] == ID)
				{
					if (MessageBox.Show(this, (GetString(StrID.DeleteConfirm_STR) + tank["Name"].ToString() + "\" ?"), _EZConfigStr, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
					{
						// Answering No leaves the tank in place.
						break;
					}

					// The local row is removed only after the controller accepts the delete.
					// AcceptChanges then drops the deleted row from the table instead of keeping
					// it in the Deleted state.
					if (GoodResult(EZClient.DeleteTank(ID)))
					{
						LeaveLastRow();
						tank.Delete();
						_tanksTable.AcceptChanges();
						SetButtonsEnabled();
					}
					break;
				}
			}
		}

		/// <summary>
		/// Loads the tanks and returns with the grid unchanged if loading fails. Otherwise it marks
		/// the Tanks button, binds the table and builds one column style per field. TanksReadOnly
		/// applies to every editable column, while ID is always read-only.
		/// </summary>
		private void SelectTanksGrid()
		{
			if (!LoadTanks())
			{
				return;
			}

			PortsButton.Pushed = false;
			GradesButton.Pushed = false;
			TanksButton.Pushed = true;
			PumpsButton.Pushed = false;
			AttendantsButton.Pushed = false;
			CardClientsButton.Pushed = false;
			ZigBeeButton.Pushed = false;
			SensorsButton.Pushed = false;
			ProductsButton.Pushed = false;
			SetupButton.Pushed = false;
			
			// The view forbids adding and deleting in the grid, so tank rows change only through
			// AddTank and DeleteTank.
			DataView	dataView = new DataView(_tanksTable);
			dataView.AllowDelete = false;
			dataView.AllowNew = false;
			Grid.DataSource = dataView;
			Grid.CaptionText = GetString(StrID.Tanks_STR);

			DataGridTableStyle	tableStyle = new DataGridTableStyle();
			// The DataGrid applies this style only when the mapping name matches the bound table's
			// name.
			tableStyle.MappingName = "Tanks";
			tableStyle.AlternatingBackColor = Color.LightGray;
			tableStyle.PreferredRowHeight = _preferredRowHeight;

			DataGridTextBoxColumn	editCol;

			editCol = new DataGridTextBoxColumn();
			editCol.MappingName = "ID";						// Tank ID, this to be in the first column always
			editCol.HeaderText = "ID";
			editCol.ReadOnly = true;
			// Width 0 hides the ID but keeps it at index 0, where DeleteTank reads it.
			editCol.Width = 0;
			tableStyle.GridColumnStyles.Add(editCol);

			editCol = new DataGridTextBoxColumn();
			editCol.MappingName = "Number";
			editCol.HeaderText = GetString(StrID.Number_STR);
			editCol.ReadOnly = TanksReadOnly;
			editCol.Width = 70;
			// Three digits match the 1 to 999 range in Tanks_ColumnChanging.
			editCol.TextBox.MaxLength = 3;
			editCol.Format = "D";
			editCol.Alignment = HorizontalAlignment.Center;
			tableStyle.GridColumnStyles.Add(editCol);

			editCol = new DataGridTextBoxColumn();
			editCol.MappingName = "Name";
			editCol.HeaderText = GetString(StrID.Name_STR);
			editCol.ReadOnly = TanksReadOnly;
			editCol.Width = 150;
			editCol.TextBox.MaxLength = 20;
			editCol.Alignment = HorizontalAlignment.Left;
			tableStyle.GridColumnStyles.Add(editCol);

			DataGridComboBoxColumn	cbCol;
			cbCol = new DataGridComboBoxColumn();
			// The grade combo takes its choices from the grades table.
			cbCol.AddTableLink(_gradesTable);
			cbCol.MappingName = "TankGradeID";
			cbCol.HeaderText = GetString(StrID.Grade_STR);
			cbCol.ReadOnly = TanksReadOnly;
			cbCol.Width = 150;
			tableStyle.GridColumnStyles.Add(cbCol);

			editCol = new DataGridTextBoxColumn();
			editCol.MappingName = "Capacity";
			editCol.HeaderText = GetString(StrID.Capacity_STR);
			editCol.ReadOnly = TanksReadOnly;
			editCol.Width = 100;
			editCol.Format = "N3";
			editCol.Alignment = HorizontalAlignment.Right;
			tableStyle.GridColumnStyles.Add(editCol);

			editCol = new DataGridTextBoxColumn();
			editCol.MappingName = "Diameter";
			editCol.HeaderText = GetString(StrID.Diameter_STR);
			editCol.ReadOnly = TanksReadOnly;
			editCol.Format = "N3";
			editCol.Width = 100;
			editCol.Alignment = HorizontalAlignment.Right;
			tableStyle.GridColumnStyles.Add(editCol);

			// Kept in a field, like the other combo and probe columns below. With HasMVC only the
			// two calculating types are offered; otherwise all nine types are listed.
			_tanksTypeLB = new DataGridComboBoxColumn();
			if (HasMVC)
			{
				_tanksTypeLB.AddItem((int)ETankType.CALCULATING, GetString(StrID.Calculating_STR));
				_tanksTypeLB.AddItem((int)ETankType.CALCULATING_VERTICAL, GetString(StrID.CalculatingVertical_STR));
			}
			else
			{
				_tanksTypeLB.AddItem((int)ETankType.MANUAL_DIP, GetString(StrID.ManualDip_STR));
				_tanksTypeLB.AddItem((int)ETankType.GAUGED, GetString(StrID.Gauged_STR));
				_tanksTypeLB.AddItem((int)ETankType.CALCULATING, GetString(StrID.Calculating_STR));
				_tanksTypeLB.AddItem((int)ETankType.CALCULATING_VERTICAL, GetString(StrID.CalculatingVertical_STR));
				_tanksTypeLB.AddItem((int)ETankType.CALIBRATING, GetString(StrID.Calibrating_STR));
				_tanksTypeLB.AddItem((int)ETankType.CALIBRATING_VERTICAL, GetString(StrID.CalibratingVertical_STR));
				_tanksTypeLB.AddItem((int)ETankType.CALIBRATING_MANUAL, GetString(StrID.CalibratingManual_STR));
				_tanksTypeLB.AddItem((int)ETankType.RECONCILING, GetString(StrID.Reconciling_STR));
				_tanksTypeLB.AddItem((int)ETankType.VIRTUAL_TANK, GetString(StrID.VirtualTank_STR));
			}
			_tanksTypeLB.MappingName = "TankType";
			_tanksTypeLB.HeaderText = GetString(StrID.Type_STR);
			_tanksTypeLB.ReadOnly = TanksReadOnly;
			_tanksTypeLB.Width = 120;
			tableStyle.GridColumnStyles.Add(_tanksTypeLB);

			_virtualTanksLB = new DataGridComboBoxColumn(("** none **"), Grid, _tanksTable, null, null, "TankManifoldID", 8);
			// The virtual tank list is filled right after the column is built and before it is
			// added to the style.
			LoadVirtualTankList(-1);
			_virtualTanksLB.MappingName = "TankManifoldID";
			_virtualTanksLB.HeaderText = GetString(StrID.VirtualTank_STR);
			_virtualTanksLB.ReadOnly = TanksReadOnly;
			_virtualTanksLB.Width = 120;
			tableStyle.GridColumnStyles.Add(_virtualTanksLB);

			_tanksPortLB = new DataGridComboBoxColumn();
			// The -1 "not gauged" entry matches the ProbeNo rule that a port below 1 allows only
			// probe 0.
			_tanksPortLB.AddItem(-1, GetString(StrID.NotGauged_STR));
			foreach (DataRow port in _portsTable.Rows)
			{
				// Only ports whose ProtocolID is greater than 1 appear as gauge ports.
				if ((int)port["ProtocolID"] > 1)		// dirty trick to get ports that are capable of gauging
				{
					_tanksPortLB.AddItem((int)port["ID"], port["Name"].ToString());
				}
			}
			_tanksPortLB.MappingName = "TankPortID";
			_tanksPortLB.HeaderText = GetString(StrID.GaugePort_STR);
			_tanksPortLB.ReadOnly = TanksReadOnly;
			_tanksPortLB.Width = 100;
			tableStyle.GridColumnStyles.Add(_tanksPortLB);

			_tanksProbeNoCol = new DataGridTextBoxColumn();
			_tanksProbeNoCol.MappingName = "ProbeNo";
			_tanksProbeNoCol.HeaderText = GetString(StrID.Probe_STR);
			_tanksProbeNoCol.ReadOnly = TanksReadOnly;
			_tanksProbeNoCol.Width = 80;
			_tanksProbeNoCol.TextBox.MaxLength = 3;
			_tanksProbeNoCol.Format = "D";
			_tanksProbeNoCol.Alignment = HorizontalAlignment.Center;
			tableStyle.GridColumnStyles.Add(_tanksProbeNoCol);

			_tanksSlotLB = new DataGridComboBoxColumn();
			// Values -1 and 1 to 4 are slot choices, and ZigBee row IDs are appended after them,
			// so SlotZBID holds either a slot number or a device ID. i.ToString(" 0") produces "
			// 1", giving the slot label plus " 1".
			_tanksSlotLB.AddItem(-1, "Not used");
			for (int i = 1; i <= 4; i++)
			{
				_tanksSlotLB.AddItem(i, GetString(StrID.Slot_STR) + i.ToString(" 0"));
			}
			//Add the EzIbr's
			foreach (DataRow row in _ZigBeeTable.Rows)
			{
				// Relies on the device types from EZIBR_WIRELESS_ZBDEVICE through
				// EZIBR_SLOT4_ZBDEVICE being consecutive enum values, bounds included.
				if (((short)(row["DeviceType"])) >= (int)EZBDeviceType.EZIBR_WIRELESS_ZBDEVICE && ((short)(row["DeviceType"])) <= (int)EZBDeviceType.EZIBR_SLOT4_ZBDEVICE)
				{
					_tanksSlotLB.AddItem((int)row["ID"], (string)row["Name"]);
				}
			}
			_tanksSlotLB.MappingName = "SlotZBID";
			_tanksSlotLB.HeaderText = "Slot / EZIBr";
			_tanksSlotLB.ReadOnly = TanksReadOnly;
			_tanksSlotLB.Width = 80;
			tableStyle.GridColumnStyles.Add(_tanksSlotLB);

			_tanksProbeTypeLB = new DataGridComboBoxColumn();
			_tanksProbeTypeLB.AddItem((int)EProbeType.UNKNOWN, "Unknown");
			// HasMVC chooses between the XPTEC_MVC and XPTEC entries. The other five probe types
			// are always listed.
			if (HasMVC)
			{
				_tanksProbeTypeLB.AddItem((int)EProbeType.XPTEC_MVC, "XPTec MVC");
			}
			else
			{
				_tanksProbeTypeLB.AddItem((int)EProbeType.XPTEC, "XPTec");
			}
			_tanksProbeTypeLB.AddItem((int)EProbeType.EZTECH, "EZTech");
			_tanksProbeTypeLB.AddItem((int)EProbeType.OEM, "OEM");
			_tanksProbeTypeLB.AddItem((int)EProbeType.XMT_SI485, "XMT-SI-485");
			_tanksProbeTypeLB.AddItem((int)EProbeType.EZTECH_9600, "EZTech 9600");
			_tanksProbeTypeLB.MappingName = "ProbeType";
			_tanksProbeTypeLB.HeaderText = GetString(StrID.Type_STR);
			_tanksProbeTypeLB.ReadOnly = TanksReadOnly;
			_tanksProbeTypeLB.Width = 80;
			tableStyle.GridColumnStyles.Add(_tanksProbeTypeLB);

			_tanksProbeSerialNoCol = new DataGridTextBoxColumn();
			_tanksProbeSerialNoCol.MappingName = "ProbeSerialNo";
			_tanksProbeSerialNoCol.HeaderText = GetString(StrID.SerialNo_STR);
			_tanksProbeSerialNoCol.ReadOnly = TanksReadOnly;
			_tanksProbeSerialNoCol.Width = 80;
			// Six characters and the D6 format match the 999999 limit; D6 shows 42 as 000042.
			_tanksProbeSerialNoCol.TextBox.MaxLength = 6;
			_tanksProbeSerialNoCol.Format = "D6";
			_tanksProbeSerialNoCol.Alignment = HorizontalAlignment.Center;
			tableStyle.GridColumnStyles.Add(_tanksProbeSerialNoCol);

			// Clearing first leaves only the tanks style on the grid.
			Grid.TableStyles.Clear();
			HideTabs();
			Grid.TableStyles.Add(tableStyle);

			SetButtonsEnabled();

			_currentTankRow = -1;
			SelectTankRow(0);
		}

		#endregion Tanks Table Methods

		#region Hoses Table Methods

		/// <summary>
		/// On Delete the hose is removed on the controller and the defaults are recomputed for that
		/// pump. On Add the row is saved. All other actions are ignored.
		/// </summary>
		private void Hoses_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
		{
			if (_populatingTables)
			{
				return;
			}

			switch (e.Action)
			{
				case DataRowAction.Delete:
					GoodResult(EZClient.DeleteHose((int)e.Row["ID"]));
					SetHoseDefaults((int)e.Row["HosePumpID"]);
					break;

				case DataRowAction.Add:
					SaveHose(e.Row);
					break;
			}
		}

		/// <summary>
		/// Every committed cell change resends the whole hose through SaveHose.
		/// </summary>
		private void Hoses_ColumnChanged(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			if (_populatingTables)
			{
				return;
			}

			SaveHose(e.Row);
		}

		/// <summary>
		/// Same pattern as Tanks_ColumnChanging: an empty error means the value is accepted, and
		/// ProcessError always runs.
		/// </summary>
		private void Hoses_ColumnChanging(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			if (_populatingTables)
			{
				return;
			}

			string	error = "";
			if (e.Column.ColumnName == "PhysicalNumber")
			{
				int	physicalNumber = -1;
				try
				{
					physicalNumber = Convert.ToInt32(e.ProposedValue);
				}
				catch (Exception)
				{
				}

				// Failed conversions keep -1 and report the range error. A value in range must
				// also differ from every other hose's physical number, across all pumps.
				if (physicalNumber < 1 || physicalNumber > 999)
				{
					error = GetString(StrID.PhysicalNumberRange_ERR);
				}
				else
				{
					int	ID = (int)e.Row["ID"];
					foreach (DataRow hose in _hosesTable.Rows)
					{
						if (ID != (int)hose["ID"] && physicalNumber == (int)hose["PhysicalNumber"])
						{
							error = GetString(StrID.PhysicalHoseNumberUnique_ERR);
							break;
						}
					}
				}
			}
			else if (e.Column.ColumnName == "Price1" || e.Column.ColumnName == "Price2" || e.Column.ColumnName == "Price3" || e.Column.ColumnName == "Price4")
			{
				double	price = -1;
				try
				{
					price = Convert.ToDouble(e.ProposedValue);
				}
				catch (Exception)
				{
				}

				// Inclusive range from 0 to 10000000, so a price of 0 is allowed.
				if (price < 0 || price > 10000000)
				{
					error = GetString(StrID.PriceRange_ERR);
				}
			}
			else if (e.Column.ColumnName == "MtrElecValue" || e.Column.ColumnName == "MtrElecVolume")
			{
				// Unlike the other branches, a conversion failure has its own message here: 0
				// reports ETotalRange_ERR, while "x" reports ETotalInvalid_ERR.
				try
				{
					double	total = Convert.ToDouble(e.ProposedValue);
					if (total <= 0)
					{
						error = GetString(StrID.ETotalRange_ERR);
					}
				}
				catch (Exception)
				{
					error = GetString(StrID.ETotalInvalid_ERR);
				}
			}

			ProcessError(error);
		}

		/// <summary>
		/// Builds a two-digit hex code from a base chosen by hose number plus the pump's Number
		/// minus 1. For hose 2 on the pump numbered 3, this gives 68 + 2 = 70, or "46". Hose
		/// numbers other than 2 to 4 use base 4, and an unknown PumpID keeps pumpNumber 1, so hose
		/// 1 gives "04".
		/// </summary>
		private string CompanyID(int HoseNumber, int PumpID)
		{
			int	numberBase;
			switch (HoseNumber)
			{
				case 2:
					numberBase = 68;	// 0x 4 4
					break;

				case 3:
					numberBase = 132;	// 0x 8 4
					break;

				case 4:
					numberBase = 196;	// 0x c 4
					break;

				case 1:
				default:
					numberBase = 4;		// 0x 0 4
					break;
			}

			int	pumpNumber = 1;
			foreach (DataRow pump in _pumpsTable.Rows)
			{
				if ((int)pump["ID"] == PumpID)
				{
					pumpNumber = (int)pump["Number"];
					break;
				}
			}
			int	toEncode = pumpNumber - 1 + numberBase;		// pump number 1 is 00 at the protocol level - hence the -1 in this code.
			return toEncode.ToString("X2");
		}

		/// <summary>
		/// Scans every hose and stores column defaults so the next NewRow gets fresh values. ID and
		/// PhysicalNumber become the highest value over all hoses plus 1, and Number becomes the
		/// highest value for this pump plus 1. For example, with hose IDs 1, 2 and 5 and pump 7
		/// holding numbers 1 and 2, the new row gets ID 6 and Number 3. An empty table gives 1 for
		/// all three.
		/// </summary>
		private void SetHoseDefaults(int HosePumpID)
		{
			int	nextID = 1;
			int	nextNumber = 1;
			// A new hose is linked to the first tank row, or to -1 when no tanks exist.
			int	tankID = (_tanksTable.Rows.Count > 0 ? (int)_tanksTable.Rows[0]["ID"] : -1);
			int	nextPhysicalNumber = 1;
			foreach (DataRow hose in _hosesTable.Rows)
			{
				if ((int)hose["ID"] >= nextID)
				{
					nextID = (int)hose["ID"] + 1;
				}

				if ((int)hose["HosePumpID"] == HosePumpID && (int)hose["Number"] >= nextNumber)
				{
					nextNumber = (int)hose["Number"] + 1;
				}
				if ((int)hose["PhysicalNumber"] >= nextPhysicalNumber)
				{
					nextPhysicalNumber = (int)hose["PhysicalNumber"] + 1;
				}
			}
			_hosesTable.Columns["ID"].DefaultValue = nextID;
			_hosesTable.Columns["Number"].DefaultValue = nextNumber;
			_hosesTable.Columns["HosePumpID"].DefaultValue = HosePumpID;
			_hosesTable.Columns["HoseTankID"].DefaultValue = tankID;
			_hosesTable.Columns["PhysicalNumber"].DefaultValue = nextPhysicalNumber;
			// CompanyID is derived from the default hose number and pump, so it matches the row
			// that NewRow will create.
			_hosesTable.Columns["CompanyID"].DefaultValue = CompanyID(nextNumber, HosePumpID);

			// Explicit zeros give a fresh row typed values, so the unboxing casts in SaveHose do
			// not meet DBNull.
			_hosesTable.Columns["MtrTheoValue"].DefaultValue = 0.0;
			_hosesTable.Columns["MtrTheoVolume"].DefaultValue = 0.0;
			_hosesTable.Columns["MtrElecValue"].DefaultValue = 0.0;
			_hosesTable.Columns["MtrElecVolume"].DefaultValue = 0.0;
			_hosesTable.Columns["OldElecValue"].DefaultValue = 0.0;
			_hosesTable.Columns["OldElecVolume"].DefaultValue = 0.0;
			_hosesTable.Columns["UVEAntenna"].DefaultValue = (short)0;
			_hosesTable.Columns["PriceDuration"].DefaultValue = (short)0;
			_hosesTable.Columns["PriceType"].DefaultValue = (short)0;
			_hosesTable.Columns["Price1"].DefaultValue = 0.0;
			_hosesTable.Columns["Price2"].DefaultValue = 0.0;
			_hosesTable.Columns["Price3"].DefaultValue = 0.0;
			_hosesTable.Columns["Price4"].DefaultValue = 0.0;
			_hosesTable.Columns["Enabled"].DefaultValue = 1;
		}

		/// <summary>
		/// Recomputes the defaults for the row's pump first. When either electronic total differs
		/// from its Old value, SetHoseETotals is sent first, and a failure there returns false
		/// before any other property is sent. In HosesReadOnly mode only the four prices are sent,
		/// as cash level 1; otherwise the full property set is sent.
		/// </summary>
		private bool SaveHose(DataRow dr)
		{
			bool	result = true;

			SetHoseDefaults((int)dr["HosePumpID"]);

			if ((double)dr["MtrElecVolume"] != (double)dr["OldElecVolume"] || (double)dr["MtrElecValue"] != (double)dr["OldElecValue"])
			{
				result = GoodResult(EZClient.SetHoseETotals((int)dr["ID"], (double)dr["MtrElecVolume"], (double)dr["MtrElecValue"]));
				if (!result)
				{
					return false;
				}
			}

			if (HosesReadOnly)
			{
				return GoodResult(EZClient.SetHosePricesEx((int)dr["ID"], (short)EEZTransactionType.CASH, (short)EEZPriceLevel.LEVEL1, (double)dr["Price1"], (double)dr["Price2"], (double)dr["Price3"], (double)dr["Price4"]));
			}
			else
			{
				return GoodResult(EZClient.SetHosePropertiesEx3((int)dr["ID"], (int)dr["Number"], (int)dr["HosePumpID"], (int)dr["HoseTankID"], (int)dr["PhysicalNumber"], (double)dr["MtrTheoValue"], (double)dr["MtrTheoVolume"], (double)dr["MtrElecValue"], (double)dr["MtrElecVolume"], (short)dr["UVEAntenna"], (double)dr["Price1"], (double)dr["Price2"], (double)dr["Price3"], (double)dr["Price4"], (short)dr["Enabled"]));
			}
		}

		/// <summary>
		/// Needs at least one tank and a positive pump ID. The new row takes the defaults that
		/// SetHoseDefaults last stored. The flag stops Hoses_RowChanged from saving the row a
		/// second time when AddRow adds it.
		/// </summary>
		private void AddHose(int HosePumpID)
		{
			if (_tanksTable.Rows.Count == 0 || HosePumpID < 1)
			{
				return;
			}

			_populatingTables = true;
			DataRow	row = _hosesTable.NewRow();

			if (SaveHose(row))
			{
				AddRow(_hosesTable, row);
				SetCurrentRow((int)row["ID"]);
				SetButtonsEnabled();
			}

			_populatingTables = false;
		}

		/// <summary>
		/// Removes only the pump's highest-numbered hose. Returns true only when the controller
		/// delete succeeds and the local row is removed. Returns false when the user declines, the
		/// delete fails or the pump has no hose. With Confirm false, no dialog is shown.
		/// </summary>
		private bool DeleteHose(int HosePumpID, bool Confirm)
		{
			// find the highest hose number
			int	maxHoseNumber = 1;
			// Starting at 1 means a pump with no hoses matches nothing in the second loop.
			foreach (DataRow hose in _hosesTable.Rows)
			{
				if ((int)hose["HosePumpID"] == HosePumpID && (int)hose["Number"] > maxHoseNumber)
				{
					maxHoseNumber = (int)hose["Number"];
				}
			}

			// now find the last hose
			foreach (DataRow hose in _hosesTable.Rows)
			{
				if ((int)hose["HosePumpID"] == HosePumpID && (int)hose["Number"] == maxHoseNumber)
				{
					if (Confirm && MessageBox.Show(this, (GetString(StrID.ConfirmHoseDelete_STR) + maxHoseNumber.ToString() + " ?"), _EZConfigStr, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
					{
						break;
					}

					if (GoodResult(EZClient.DeleteHose((int)hose["ID"])))
					{
						LeaveLastRow();
						hose.Delete();
						_hosesTable.AcceptChanges();
						SetButtonsEnabled();
						return true;
					}
					break;
				}
			}
			return false;
		}

		/// <summary>
		/// Maps a price format code to a currency format string, with codes in steps of four
		/// sharing a result: 2, 6 and 10 give C2; 3, 7 and 11 give C1; 4, 8 and 12 give C0. Any
		/// other code gives C3, so 7 gives "C1" and 13 gives "C3".
		/// </summary>
		private string FieldFormat(short Format)
		{
			switch (Format)
			{
				case 2:
				case 6:
				case 10:
					return "C2";

				case 3:
				case 7:
				case 11:
					return "C1";

				case 4:
				case 8:
				case 12:
					return "C0";

				case 0:
				case 1:
				case 5:
				case 9:
				default:
					return "C3";
			}
		}

		// SelectHosesGrid is called after row from the pump table is selected then it gets the right set of hoses
		private void SelectHosesGrid(int PumpID, short PriceFormat)
		{
			if (!LoadHoses())
			{
				return;
			}

			DataGridTextBoxColumn	editCol;

			// The table holds the hoses of all pumps, and the row filter shows only those of
			// PumpID.
			DataView	dataView = new DataView(_hosesTable);
			dataView.AllowDelete = false;
			dataView.AllowNew = false;
			dataView.RowFilter = "HosePumpID = " + PumpID.ToString();
			Grid.DataSource = dataView;

			// display pump name for hose(s)
			foreach (DataRow pump in _pumpsTable.Rows)
			{
				if ((int)pump["ID"] == PumpID)
				{
					// If no pump has this ID, the caption keeps its previous text.
					Grid.CaptionText = GetString(StrID.HosesFor_STR) + (string)pump["Name"] + "'";
					break;
				}
			}

			DataGridTableStyle	tableStyle = new DataGridTableStyle();
			tableStyle.MappingName = "Hoses";
			tableStyle.AlternatingBackColor = Color.LightGray;
			tableStyle.PreferredRowHeight = _preferredRowHeight;


			editCol = new DataGridTextBoxColumn();
			editCol.MappingName = "ID";						// Hose ID, this to be in the first column always
			editCol.HeaderText = "ID";
			editCol.ReadOnly = true;
			editCol.Width = 0;
			tableStyle.GridColumnStyles.Add(editCol);

			editCol = new DataGridTextBoxColumn();
			editCol.MappingName = "HosePumpID";				// hidden
			editCol.HeaderText = "PumpID";
			editCol.ReadOnly = true;
			editCol.Width = 0;
			tableStyle.GridColumnStyles.Add(editCol);

			editCol = new DataGridTextBoxColumn();
			editCol.MappingName = "Number";					// user can't edit these fields
			editCol.HeaderText = GetString(StrID.HoseNumber_STR);
			editCol.ReadOnly = HosesReadOnly;
			editCol.Width = 70;
			editCol.ReadOnly = true;
			editCol.Alignment = HorizontalAlignment.Center;
			tableStyle.GridColumnStyles.Add(editCol);

			editCol = new DataGridTextBoxColumn();
			editCol.MappingName = "PhysicalNumber";
			editCol.HeaderText = GetString(StrID.PhysicalNumber_STR);
			editCol.ReadOnly = HosesReadOnly;
			editCol.Width = 70;
			editCol.TextBox.MaxLength = 3;
			editCol.Format = "D";
			editCol.Alignment = HorizontalAlignment.Center;
			tableStyle.GridColumnStyles.Add(editCol);

			DataGridComboBoxColumn	cbCol;
			cbCol = new DataGridComboBoxColumn();
			cbCol.AddTableLink(_tanksTable);
			cbCol.MappingName = "HoseTankID";
			cbCol.HeaderText = GetString(StrID.Tank_STR);
			cbCol.ReadOnly = HosesReadOnly;
			cbCol.Width = 150;
			tableStyle.GridColumnStyles.Add(cbCol);

			editCol = new DataGridTextBoxColumn();
			editCol.MappingName = "CompanyID";
			editCol.HeaderText = "ID CompanyTec";
			editCol.ReadOnly = true;
			editCol.Width = 100;
			editCol.ReadOnly = true;
			editCol.Alignment = HorizontalAlignment.Center;
			tableStyle.GridColumnStyles.Add(editCol);

			editCol = new DataGridTextBoxColumn();
			editCol.MappingName = "MtrElecVolume";
			editCol.HeaderText = GetString(StrID.VolumeTotal_STR);
			editCol.ReadOnly = HosesReadOnly;
			editCol.Width = 110;
			editCol.Format = "N3";
			editCol.Alignment = HorizontalAlignment.Right;
			tableStyle.GridColumnStyles.Add(editCol);

			editCol = new DataGridTextBoxColumn();
			editCol.MappingName = "MtrElecValue";
			editCol.HeaderText = GetString(StrID.ValueTotal_STR);
			editCol.ReadOnly = HosesReadOnly;
			editCol.Width = 110;
			editCol.Format = "C2";
			editCol.Alignment = HorizontalAlignment.Right;
			tableStyle.GridColumnStyles.Add(editCol);

			// NOTE the "Price" format must be "C" only
			string	priceFormat = FieldFormat(PriceFormat);
			editCol = new DataGridTextBoxColumn();
			editCol.MappingName = "Price1";
			editCol.HeaderText = GetString(StrID.Price1_STR);
			editCol.ReadOnly = PricesReadOnly;
			editCol.Width = 80;
			editCol.Format = priceFormat;
			editCol.Alignment = HorizontalAlignment.Right;
			tableStyle.GridColumnStyles.Add(editCol);

			// Price1 is always shown. Price2 to Price4 appear only when _priceLevels reaches their
			// level, and they use the same format and PricesReadOnly.
			if (_priceLevels >= 2)
			{
				editCol = new DataGridTextBoxColumn();
				editCol.MappingName = "Price2";
				editCol.HeaderText = GetString(StrID.Price2_STR);
				editCol.ReadOnly = PricesReadOnly;
				editCol.Width = 80;
				editCol.Format = priceFormat;
				editCol.Alignment = HorizontalAlignment.Right;
				tableStyle.GridColumnStyles.Add(editCol);
			}

			if (_priceLevels >= 3)
			{
				editCol = new DataGridTextBoxColumn();
				editCol.MappingName = "Price3";
				editCol.HeaderText = GetString(StrID.Price3_STR);
				editCol.ReadOnly = PricesReadOnly;
				editCol.Width = 80;
				editCol.Format = priceFormat;
				editCol.Alignment = HorizontalAlignment.Right;
				tableStyle.GridColumnStyles.Add(editCol);
			}

			if (_priceLevels >= 4)
			{
				editCol = new DataGridTextBoxColumn();
				editCol.MappingName = "Price4";
				editCol.HeaderText = GetString(StrID.Price4_STR);
				editCol.ReadOnly = PricesReadOnly;
				editCol.Width = 80;
				editCol.Format = priceFormat;
				editCol.Alignment = HorizontalAlignment.Right;
				tableStyle.GridColumnStyles.Add(editCol);
			}

			cbCol = new DataGridComboBoxColumn();
			cbCol.AddItem(0, GetString(StrID.No_STR));
			cbCol.AddItem(1, GetString(StrID.Yes_STR));
			cbCol.MappingName = "Enabled";
			cbCol.HeaderText = GetString(StrID.Enabled_STR);
			// Enabled is read-only only for SITE_USER logons, regardless of HosesReadOnly.
			cbCol.ReadOnly = (_logonType == ELogonType.SITE_USER);
			cbCol.Width = 100;
			tableStyle.GridColumnStyles.Add(cbCol);

			// Records which pump's hoses the grid now shows.
			_parentID = PumpID;
			Grid.TableStyles.Clear();
			HideTabs();
			Grid.TableStyles.Add(tableStyle);

			SetButtonsEnabled();
		}

		#endregion Hoses Table Methods

		#region Pump Table Methods

		/// <summary>
		/// Mirrors Hoses_RowChanged: Delete removes the pump on the controller and resets the pump
		/// defaults, and Add saves the new row.
		/// </summary>
		private void Pumps_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
		{
			if (_populatingTables)
			{
				return;
			}

			switch (e.Action)
			{
				case DataRowAction.Delete:
					GoodResult(EZClient.DeletePump((int)e.Row["ID"]));
					SetPumpDefaults();
					break;

				case DataRowAction.Add:
					SavePump(e.Row);
					break;
			}
		}

		/// <summary>
		/// Every committed pump cell change is saved through SavePump, except while tables are
		/// being populated.
		/// </summary>
		private void Pumps_ColumnChanged(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			if (_populatingTables)
			{
				return;
			}

			SavePump(e.Row);
		}
		#endregion Pump Table Methods
	}
}
