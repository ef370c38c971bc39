/*
 * Keeps the sensors, products and card-client DataTables in step with the EZClient service and
 * builds the DataGrid views that edit them. Each table's ColumnChanging handler checks a proposed
 * value and hands any message to ProcessError, while ColumnChanged and RowChanged push the whole
 * row through a Save method and a Delete action removes the record on the service. The Add and
 * Delete methods change the service first and touch the local table only when GoodResult reports
 * success. The shared _populatingTables flag makes every handler return at once, so rows loaded or
 * added in code are not validated or saved again.
 */
using System;
using System.Drawing;
using System.Data;
using System.Timers;
using System.Resources;
using System.Windows.Forms;
using System.ComponentModel;


namespace EZConfig
{
	#region MainForm : Form
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public partial class MainForm : System.Windows.Forms.Form
	{
		//Sensors event handlers
		private void Sensor_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
		{
			// The flag is set while tables are filled or a row is added in code; without this
			// early return each programmatic change would be saved back to the service a second
			// time.
			if (_populatingTables)
				return;
			switch (e.Action)
			{
				// A Delete action removes the sensor on the service by its ID, then
				// SetSensorDefaults runs.
				case DataRowAction.Delete:
					GoodResult(EZClient.DeleteSensor((int)e.Row["ID"]));
					SetSensorDefaults();
					break;
				// Add saves the new row; a Change action is ignored here because
				// Sensor_ColumnChanged already saves each edited column.
				case DataRowAction.Add:
					SaveSensor(e.Row);
					break;
			}
		}

		/// <summary>
		/// Runs after a column value is stored. A new SensorPortID sets the sensor type, serial
		/// number and slot that fit the port and locks or unlocks the dependent grid columns; every
		/// column change then ends with SaveSensor.
		/// </summary>
		private void Sensor_ColumnChanged(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			if (_populatingTables)
				return;
			if (e.Column.ColumnName=="SensorPortID")
			{
				int sPortID = Convert.ToInt32(e.ProposedValue);
				// Port IDs below LOCAL_TILT get an OEM sensor with no serial number and no slot,
				// and every dependent column is locked.
				if (sPortID<(int)ESensorType.LOCAL_TILT)
				{
					// Assigning columns of e.Row inside this handler raises ColumnChanging and
					// ColumnChanged again for each of them, so these values are validated and
					// saved one by one before the final SaveSensor.
					e.Row["SensorType"]=(int)Constants.SensorType.OEM;
					e.Row["SensorSerialNo"]=0;
					e.Row["SlotZBID"]=-1;
					// These are the column styles SelectSensorsGrid keeps in fields, which is how
					// a port change can lock columns on the visible grid.
					_sensorsAddressCol.ReadOnly=true;
					_sensorsNoCol.ReadOnly=true;
					_sensorsSlotLB.ReadOnly=true;
					_sensorsSensorTypeLB.ReadOnly=true;
					_sensorsSerialNoCol.ReadOnly=true;
				}
				else if (sPortID<=(int)ESensorType.LOCAL_MANISON)
				{
					// Ports 1 to 4 take the first slot with no ZigBee device or pump; if all four are taken
					// the loop leaves Slot at 5.
					e.Row["SensorType"]=(int)Constants.SensorType.XPTec;
					e.Row["SensorSerialNo"]=0;
					// SlotCount fills all three counters through ref, but only the ZigBee and pump
					// counts decide whether a slot is taken.
					int ZigBeeCount=0;
					int PumpCount=0;
					int ProbeSensorCount=0;
					int Slot=1;
					for (Slot=1;Slot<=4;Slot++)
					{
						// Example: if SlotCount reports no ZigBee device and no pump for slot 1,
						// the loop breaks at once and SlotZBID becomes 1.
						SlotCount(sPortID,Slot,ref ZigBeeCount,ref PumpCount,ref ProbeSensorCount);
						if (ZigBeeCount==0 && PumpCount==0) break;
					}
					e.Row["SlotZBID"]=Slot;
					_sensorsAddressCol.ReadOnly=true;
					_sensorsNoCol.ReadOnly=true;
					// For these ports slot, type and serial number follow SensorsReadOnly, while
					// address and sensor number stay locked.
					_sensorsSlotLB.ReadOnly=SensorsReadOnly;
					_sensorsSensorTypeLB.ReadOnly=SensorsReadOnly;
					_sensorsSerialNoCol.ReadOnly=SensorsReadOnly;
				}
				else
				{
					// Ports above LOCAL_MANISON go back to OEM with no slot; here address and
					// sensor number follow SensorsReadOnly and slot, type and serial are locked.
					e.Row["SensorType"]=(int)Constants.SensorType.OEM;
					e.Row["SensorSerialNo"]=0;
					e.Row["SlotZBID"]=-1;
					_sensorsAddressCol.ReadOnly=SensorsReadOnly;
					_sensorsNoCol.ReadOnly=SensorsReadOnly;
					_sensorsSensorTypeLB.ReadOnly=true;
					_sensorsSlotLB.ReadOnly=true;
					_sensorsSerialNoCol.ReadOnly=true;
				}
			}
			// Reached for every column, including SensorPortID after the dependent values above
			// have been set.
			SaveSensor(e.Row);
		}

		/// <summary>
		/// Runs before a value is stored. Each branch checks e.ProposedValue for one column and
		/// builds a message, which is passed to ProcessError at the end and stays empty when the
		/// value passes. In the branches that convert inside try, a value that cannot be converted
		/// keeps its -1 start and is reported as out of range.
		/// </summary>
		private void Sensor_ColumnChanging(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			if (_populatingTables)
				return;
			string error="";
			if (e.Column.ColumnName=="Number")
			{
				int num=-1;
				try{num = Convert.ToInt32(e.ProposedValue);}catch(Exception){}
				// Number must be 1 to 99 and unused by any other row; the loop skips the edited
				// row by comparing IDs, so re-entering the row's own number passes.
				if (num<1 || num>99)
					error=GetString(StrID.SensorNumRange_ERR);
				else
				{
					int id = (int)e.Row["ID"];
					foreach (DataRow dr in _sensorsTable.Rows)
						if (id!=(int)dr["ID"])
						{
							if (num==(int)dr["Number"])
							{
								error=GetString(StrID.SensorNumUnique_ERR);
								break;
							}
						}
				}
			}
			else if (e.Column.ColumnName=="Name")
			{ //validate Name
				string tag = "";
				try
				{
					tag = Convert.ToString(e.ProposedValue).Trim();
				}
				catch(Exception){}
				// Trim makes an all-blank name count as empty, so a name of only spaces is
				// rejected.
				if (tag.Length==0)
					error=GetString(StrID.NoSensorName_ERR);
			}
			else if (e.Column.ColumnName=="Address")
			{ //validate Address
				short addr=-1;
				try{addr = Convert.ToInt16(e.ProposedValue);}catch(Exception){}
				// Address must be 1 to 16; converting through Int16 means an entry such as 40000
				// overflows, is caught and fails here. Address and SensorNo must be unique as a
				// pair: address 5 with sensor 2 is refused only if another row has both 5 and 2.
				if (addr<1 || addr>16)
					error=GetString(StrID.AddressRange_ERR);
				else
				{
					int id = (int)e.Row["ID"];
					// The partner value comes from the row as stored, so the pair check combines
					// the new Address with the current SensorNo.
					short num=((short)e.Row["SensorNo"]);
					foreach (DataRow dr in _sensorsTable.Rows)
						if (id!=(int)dr["ID"])
						{
							if ((addr==(short)dr["Address"]) && (num==(short)dr["SensorNo"]))
							{
								error=GetString(StrID.SensorNumberUnique_ERR);
								break;
							}
						}
				}
			}
			else if (e.Column.ColumnName=="SensorNo")
			{ //validate SensorNo
				short num=-1;
				try{num = Convert.ToInt16(e.ProposedValue);}catch(Exception){}
				// Same 1 to 16 range and the same pair rule as Address, seen from the SensorNo
				// side.
				if (num<1 || num>16)
					error=GetString(StrID.SensorNumRange_ERR);
				else
				{
					int id = (int)e.Row["ID"];
					short addr=((short)e.Row["Address"]);
					foreach (DataRow dr in _sensorsTable.Rows)
						if (id!=(int)dr["ID"])
						{
							if ((addr==(short)dr["Address"]) && (num==(short)dr["SensorNo"]))
							{
								error=GetString(StrID.SensorNumberUnique_ERR);
								break;
							}
						}
				}
			}
			else if (e.Column.ColumnName=="SlotZBID")
			{
				// A slot counts as in use on this port when a ZigBee device or a pump uses it.
				int ZigBeeCount=0;
				int PumpCount=0;
				int ProbeSensorCount=0;
				int Slot=Convert.ToInt32(e.ProposedValue);
				int PortID=(int)e.Row["SensorPortID"];
				// The slot is tested against the row's current port; the slot combo also offers
				// ZigBee device IDs as values, and those go through the same SlotCount call.
				SlotCount(PortID,Slot,ref ZigBeeCount,ref PumpCount,ref ProbeSensorCount);
				if (PumpCount>0 || ZigBeeCount>0)
				{
					error=GetString(StrID.SlotInUse_ERR);
				}
			}
			else if (e.Column.ColumnName=="SensorSerialNo")
			{
				int sN=-1;
				try{sN = Convert.ToInt32(e.ProposedValue);}catch(Exception){}
				// Serial numbers run from 0 to 999999, the six digits the D6 format shows; 0 may
				// repeat across rows, any other value must be unique, so two rows with 0 pass but
				// two with 123 do not.
				if (sN<0 || sN>999999)
					error=GetString(StrID.SerialNoNumberRange_ERR);
				else
				{
					int id = (int)e.Row["ID"];
					foreach (DataRow dr in _sensorsTable.Rows)
						if (id!=(int)dr["ID"])
						{
							if (sN!=0 && (sN==(int)dr["SensorSerialNo"]))
							{
								error=GetString(StrID.SerialNumberUnique_ERR);
								break;
							}
						}
				}
			}
			ProcessError(error);
		}

		/// <summary>
		/// Pushes all nine sensor fields to the service and returns GoodResult's verdict. The
		/// unboxing casts need each column to hold exactly that type, such as short for SensorType
		/// and Address, so a column of another type or a DBNull value throws instead of saving.
		/// HasSaved is set before the call, whatever its outcome.
		/// </summary>
		private bool SaveSensor(DataRow dr)
		{
			SetButtonsEnabled();
			HasSaved=true;
			return GoodResult(EZClient.SetSensorPropertiesEx(
				(int)dr["ID"],
				(int)dr["Number"],
				((string)dr["Name"]).Trim(),
				(int)dr["SensorPortID"],
				(short)dr["SensorType"],
				(short)dr["Address"],
				(short)dr["SensorNo"],
				(int)dr["SlotZBID"],
				(int)dr["SensorSerialNo"])
				);
		}

		/// <summary>
		/// Builds a row from the column defaults and saves it to the service before adding it
		/// locally, so a rejected save leaves the table unchanged. The flag stays set throughout so
		/// the row events raised while the row is added are ignored.
		/// </summary>
		private void AddSensor()
		{
			_populatingTables=true;
			DataRow dr = _sensorsTable.NewRow();
			// The ID is read now because SetCurrentRow needs it once the row has joined the table.
			int id=(int)dr["ID"];
			if (SaveSensor(dr))
			{
				AddRow(_sensorsTable, dr);
				SetCurrentRow(id);
				SetButtonsEnabled();
			}
			_populatingTables=false;
		}

		/// <summary>
		/// Finds the row whose ID matches the hidden ID column of the grid's current row. Because
		/// &amp;&amp; short-circuits, the service deletion runs only after the user answers Yes,
		/// and the local row is removed only when that deletion succeeds.
		/// </summary>
		private void DeleteSensor()
		{
			if (_sensorsTable.Rows.Count <= 0) 
				return;
			int i = Convert.ToInt32(Grid[Grid.CurrentRowIndex, 0]);
			foreach (DataRow dr in _sensorsTable.Rows)
			{
				if ((int)dr["ID"]==i)
				{
					if (MessageBox.Show(this, GetString(StrID.DeleteConfirm_STR) + dr["Name"].ToString() + "\" ?",_EZConfigStr, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes && GoodResult(EZClient.DeleteSensor(i)))
					{
						LeaveLastRow();
						dr.Delete();
						// AcceptChanges drops the row marked as deleted, so it no longer appears
						// in Rows.
						_sensorsTable.AcceptChanges();
						SetButtonsEnabled();
					}
					break;
				}
			}
		}

		/// <summary>
		/// Builds the sensors grid once LoadSensors succeeds: only the Sensors toolbar button is
		/// left pushed, a DataView is bound, and one column style is added per field. The view
		/// forbids adding and deleting from the grid, so rows change only through AddSensor and
		/// DeleteSensor.
		/// </summary>
		private void SelectSensorsGrid()
		{
			if (!LoadSensors())
				return;
			PortsButton.Pushed = false;
			GradesButton.Pushed = false;
			TanksButton.Pushed = false;
			PumpsButton.Pushed = false;
			AttendantsButton.Pushed = false;
			ZigBeeButton.Pushed = false;
			CardClientsButton.Pushed = false;
			SensorsButton.Pushed = true;
			ProductsButton.Pushed = false;
			SetupButton.Pushed = false;

			System.Windows.Forms.DataGridTextBoxColumn ColumnStyle;

			DataView view = new DataView(_sensorsTable);
			view.AllowDelete = false;
			view.AllowNew = false;
			Grid.DataSource = view;
			Grid.CaptionText = GetString(StrID.Sensors_STR);
			System.Windows.Forms.DataGridTableStyle TableStyle = new System.Windows.Forms.DataGridTableStyle();
			TableStyle.MappingName = "Sensors";
			TableStyle.AlternatingBackColor = Color.LightGray;
			TableStyle.PreferredRowHeight = _preferredRowHeight;

			ColumnStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			ColumnStyle.MappingName = "ID";
			ColumnStyle.HeaderText = "ID";
			ColumnStyle.ReadOnly = true;
			// Width 0 hides the ID column, yet it stays column 0, which DeleteSensor reads through
			// Grid[row, 0].
			ColumnStyle.Width = 0;
			TableStyle.GridColumnStyles.Add(ColumnStyle);

			ColumnStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			ColumnStyle.MappingName = "Number";
			ColumnStyle.HeaderText = GetString(StrID.Number_STR);
			ColumnStyle.ReadOnly = SensorsReadOnly;
			ColumnStyle.Width = 70;
			ColumnStyle.TextBox.MaxLength = 3;
			ColumnStyle.Format = "D";
			ColumnStyle.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			TableStyle.GridColumnStyles.Add(ColumnStyle);

			ColumnStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			ColumnStyle.MappingName = "Name";
			ColumnStyle.HeaderText = GetString(StrID.Name_STR);
			ColumnStyle.ReadOnly = SensorsReadOnly;
			ColumnStyle.Width = 80;
			ColumnStyle.TextBox.MaxLength = 20;
			ColumnStyle.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
			TableStyle.GridColumnStyles.Add(ColumnStyle);

			// The port combo offers -1 for no gauge plus every port whose ProtocolID is above
			// PROTOCOL_AC_DEVICE, keyed by port ID, so the chosen entry is stored in SensorPortID.
			_sensorsPortLB = new DataGridComboBoxColumn();
			_sensorsPortLB.AddItem(-1,GetString(StrID.NotGauged_STR));
			foreach (DataRow dr in _portsTable.Rows)
				if ((int)dr["ProtocolID"]>(int)EZConfigLib.XProtocol.PROTOCOL_AC_DEVICE)
					_sensorsPortLB.AddItem((int)dr["ID"],dr["Name"].ToString());
			_sensorsPortLB.MappingName = "SensorPortID";
			_sensorsPortLB.HeaderText = GetString(StrID.GaugePort_STR);
			_sensorsPortLB.ReadOnly = SensorsReadOnly;
			_sensorsPortLB.Width = 120;
			TableStyle.GridColumnStyles.Add(_sensorsPortLB);

			// Kept in a field, like the slot, type and serial styles, so Sensor_ColumnChanged can
			// toggle ReadOnly when the port changes.
			_sensorsAddressCol = new System.Windows.Forms.DataGridTextBoxColumn();
			_sensorsAddressCol.MappingName = "Address";
			_sensorsAddressCol.HeaderText = GetString(StrID.Address_STR);
			_sensorsAddressCol.ReadOnly = SensorsReadOnly;
			_sensorsAddressCol.Width = 80;
			_sensorsAddressCol.TextBox.MaxLength = 3;
			_sensorsAddressCol.Format = "D";
			_sensorsAddressCol.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			TableStyle.GridColumnStyles.Add(_sensorsAddressCol);

			_sensorsNoCol = new System.Windows.Forms.DataGridTextBoxColumn();
			_sensorsNoCol.MappingName = "SensorNo";
			_sensorsNoCol.HeaderText = GetString(StrID.SensorNo_STR);
			_sensorsNoCol.ReadOnly = SensorsReadOnly;
			_sensorsNoCol.Width = 80;
			_sensorsNoCol.TextBox.MaxLength = 3;
			_sensorsNoCol.Format = "D";
			_sensorsNoCol.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			TableStyle.GridColumnStyles.Add(_sensorsNoCol);

			// Slot values are -1, slots 1 to 4, then each ZigBee device whose DeviceType lies
			// between the wireless and slot-4 device types, keyed by its ID, so SlotZBID holds
			// either a slot number or a device ID.
			_sensorsSlotLB = new DataGridComboBoxColumn();
			_sensorsSlotLB.AddItem(-1,"Not used");
			for (int i=1;i<=4;i++)
				_sensorsSlotLB.AddItem(i,GetString(StrID.Slot_STR)+i.ToString(" 0"));
			foreach(DataRow dr in _ZigBeeTable.Rows)
				if ((short)dr["DeviceType"]>=(int)EZBDeviceType.EZIBR_WIRELESS_ZBDEVICE && (short)dr["DeviceType"]<=(int)EZBDeviceType.EZIBR_SLOT4_ZBDEVICE)
					_sensorsSlotLB.AddItem((int)dr["ID"],(string)dr["Name"]);
			
			_sensorsSlotLB.MappingName = "SlotZBID";
			_sensorsSlotLB.HeaderText = "Slot / EZIBr";
			_sensorsSlotLB.ReadOnly = SensorsReadOnly;
			_sensorsSlotLB.Width = 90;
			TableStyle.GridColumnStyles.Add(_sensorsSlotLB);

			_sensorsSensorTypeLB = new DataGridComboBoxColumn();
			_sensorsSensorTypeLB.AddItem((int)Constants.SensorType.Unknown,"Unknown");
			_sensorsSensorTypeLB.AddItem((int)Constants.SensorType.XPTec,"XPTec");
			_sensorsSensorTypeLB.AddItem((int)Constants.SensorType.RalvaTo,"RalvaTo");
			_sensorsSensorTypeLB.AddItem((int)Constants.SensorType.OEM,"OEM");
			_sensorsSensorTypeLB.AddItem((int)Constants.SensorType.RalvaTo9600,"RalvaTo 9600");
			_sensorsSensorTypeLB.MappingName = "SensorType";
			_sensorsSensorTypeLB.HeaderText = GetString(StrID.Type_STR);
			_sensorsSensorTypeLB.ReadOnly = SensorsReadOnly;
			_sensorsSensorTypeLB.Width = 80;
			TableStyle.GridColumnStyles.Add(_sensorsSensorTypeLB);


			_sensorsSerialNoCol = new System.Windows.Forms.DataGridTextBoxColumn();
			_sensorsSerialNoCol.MappingName = "SensorSerialNo";
			_sensorsSerialNoCol.HeaderText = GetString(StrID.SerialNo_STR);
			_sensorsSerialNoCol.ReadOnly = SensorsReadOnly;
			_sensorsSerialNoCol.Width = 100;
			_sensorsSerialNoCol.TextBox.MaxLength = 6;
			// D6 pads with zeros, so 42 shows as 000042; MaxLength 6 matches the 999999 limit in
			// Sensor_ColumnChanging.
			_sensorsSerialNoCol.Format = "D6";
			_sensorsSerialNoCol.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			TableStyle.GridColumnStyles.Add(_sensorsSerialNoCol);

			// Old styles are cleared before the new one is added; the grid applies a style only
			// when its MappingName matches the table name.
			Grid.TableStyles.Clear();
			HideTabs();
			Grid.TableStyles.Add(TableStyle);
			SetButtonsEnabled();
			_currentSensorRow = -1;
			SelectSensorRow(0);
		}
		/// <summary>
		/// Computes defaults for the next new product: ID and Number each become one more than the
		/// largest in the table, or 1 when it is empty. Example: IDs 3 and 7 with Numbers 1 and 2
		/// give ID 8, Number 3 and the name "*Product 3".
		/// </summary>
		private void SetProductDefaults()
		{
			int newID=1;
			int newNumber=1;
			foreach (DataRow dr in _productsTable.Rows)
			{
				if ((int)dr["ID"]>=newID)
					newID=(int)dr["ID"]+1;
				if ((int)dr["Number"]>=newNumber)
					newNumber=(int)dr["Number"]+1;
			}
			_productsTable.Columns["ID"].DefaultValue=newID;
			_productsTable.Columns["Number"].DefaultValue=newNumber;
			_productsTable.Columns["Name"].DefaultValue="*Product "+newNumber.ToString();
			_productsTable.Columns["Tag"].DefaultValue="";
			_productsTable.Columns["Enabled"].DefaultValue=1;
			_productsTable.Columns["ShortName"].DefaultValue="";
			_productsTable.Columns["Barcode"].DefaultValue="";
			_productsTable.Columns["QuickCode"].DefaultValue=1;
			_productsTable.Columns["Price1"].DefaultValue=0;
			_productsTable.Columns["Price2"].DefaultValue=0;
			_productsTable.Columns["Price3"].DefaultValue=0;
			_productsTable.Columns["Price4"].DefaultValue=0;
			_productsTable.Columns["ProductGroup"].DefaultValue=1;

		}
		/// <summary>
		/// Same pattern as Sensor_RowChanged: a Delete removes the product on the service and
		/// recomputes the defaults, an Add saves the row.
		/// </summary>
		private void Product_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
		{
			if (_populatingTables) return;
			switch (e.Action)
			{
				case DataRowAction.Delete:
					GoodResult(EZClient.DeleteProduct((int)e.Row["ID"]));
					SetProductDefaults();
					break;
				case DataRowAction.Add:
					SaveProduct(e.Row);
					break;
			}
		}

		/// <summary>
		/// Products have no dependent columns, so every accepted change is saved straight away.
		/// </summary>
		private void Product_ColumnChanged(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			if (_populatingTables) return;
			SaveProduct(e.Row);
		}

		/// <summary>
		/// Validates product edits before they are stored and reports through ProcessError, as the
		/// sensor handler does.
		/// </summary>
		private void Product_ColumnChanging(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			if (_populatingTables) return;
			string error="";
			if (e.Column.ColumnName=="Number")
			{
				int number=-1;
				try{number = Convert.ToInt32(e.ProposedValue);}catch(Exception){}
				// The range 1 to 99999999 matches the eight-character limit on the grid's Number
				// column; uniqueness is checked against all other rows by ID.
				if (number<1 || number>99999999)
					error=GetString(StrID.ProductNumRange_ERR);
				else
				{
					int id = (int)e.Row["ID"];
					foreach (DataRow dr in _productsTable.Rows)
						if (id!=(int)dr["ID"])
							if (number==(int)dr["Number"])
							{
								error=GetString(StrID.ProductNumUnique_ERR);
								break;
							}
				}
			}
			else if (e.Column.ColumnName=="Name")
			{ //validate Name
				string tag = "";
				try
				{
					tag = Convert.ToString(e.ProposedValue).Trim();
				}
				catch(Exception){}
				if (tag.Length==0)
					error=GetString(StrID.NoProductName_ERR);
			}
			else if (e.Column.ColumnName=="Tag")
			{ //validate Tag
				string tag = "";
				try
				{
					// The tag is trimmed and upper-cased only for the check, so "a1f" passes as
					// hex while the stored value stays as typed; an empty tag passes because the
					// loop never runs.
					tag = Convert.ToString(e.ProposedValue).Trim().ToUpper();
				}
				catch(Exception){}
				for (int i=0;i<tag.Length;i++)
					if ((tag[i]<'0' || tag[i]>'9') && (tag[i]<'A' || tag[i]>'F'))
					{
						error=GetString(StrID.Tag_ERR);
						break;
					}
			}
            else if (e.Column.ColumnName == "Barcode")
			{
				string barcode = "";
				try
				{
					barcode = Convert.ToString(e.ProposedValue).Trim();
				}
				catch(Exception){}
				// Only digits are allowed after trimming, and an empty barcode passes; length is
				// limited by the grid's MaxLength of 13, not here.
				for (int i=0;i<barcode.Length;i++)
					if ((barcode[i]<'0' || barcode[i]>'9'))
					{
						error=GetString(StrID.Barcode_ERR);
						break;
					}
			}
			ProcessError(error);
		}

		/// <summary>
		/// Sends the thirteen product fields to the service. As in SaveSensor the casts require
		/// exact column types; the name is trimmed, while Tag, ShortName and Barcode are sent as
		/// stored.
		/// </summary>
		private bool SaveProduct(DataRow dr)
		{
			SetButtonsEnabled();
			HasSaved=true;
			return GoodResult(EZClient.SetProductPropertiesEx(
				(int)dr["ID"],
				(int)dr["Number"],
				((string)dr["Name"]).Trim(),
				(string)dr["Tag"],
				(short)dr["Enabled"],
				(string)dr["ShortName"],
				(string)dr["Barcode"],
				(int)dr["QuickCode"],
				(double)dr["Price1"],
				(double)dr["Price2"],
				(double)dr["Price3"],
				(double)dr["Price4"],
				(int)dr["ProductGroup"])
				);
		}

		/// <summary>
		/// Unlike AddSensor, the service creates the product first and returns its ID and number
		/// through ref parameters; on failure the flag is cleared and nothing is added. Example: if
		/// the service returns ID 12 and number 5, the row becomes ID 12, Number 5, name "*Product
		/// 5".
		/// </summary>
		private void AddProduct()
		{
			_populatingTables=true;
			DataRow dr = _productsTable.NewRow();
			int id=0;
			int number=0;
			if (!GoodResult(EZClient.AddProduct(ref id,ref number,"*Product","",1,"","",1,0,0,0,0,1)))
			{
				_populatingTables=false;
				return;
			}
			dr["ID"]=id;
			dr["Number"]=number;
			dr["Name"]="*Product "+number.ToString();
			// The row is then saved in full, including the column defaults NewRow filled in, and
			// joins the table only if that save succeeds.
			if (SaveProduct(dr))
			{
				AddRow(_productsTable, dr);
				SetCurrentRow(id);
				SetButtonsEnabled();
			}
			_populatingTables=false;
		}

		/// <summary>
		/// Same flow as DeleteSensor: match the hidden ID of the current grid row, confirm, delete
		/// on the service, then remove the local row.
		/// </summary>
		private void DeleteProduct()
		{
			if (_productsTable.Rows.Count <= 0) 
				return;
			int i = Convert.ToInt32(Grid[Grid.CurrentRowIndex, 0]);
			foreach (DataRow dr in _productsTable.Rows)
			{
				if ((int)dr["ID"]==i)
				{
					if (MessageBox.Show(this, GetString(StrID.DeleteConfirm_STR) + dr["Name"].ToString() + "\" ?",_EZConfigStr, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes && GoodResult(EZClient.DeleteProduct(i)))
					{
						LeaveLastRow();
						dr.Delete();
						_productsTable.AcceptChanges();
						SetButtonsEnabled();
					}
					break;
				}
			}
		}

		/// <summary>
		/// Returns without changing the view when HasProducts is false or LoadProducts fails;
		/// otherwise builds the products grid with the same DataView and style pattern as the
		/// sensors grid.
		/// </summary>
		private void SelectProductsGrid()
		{
			if (!HasProducts)
				return;
            if ( !LoadProducts() ) 
                return;

			PortsButton.Pushed = false;
			GradesButton.Pushed = false;
			TanksButton.Pushed = false;
			PumpsButton.Pushed = false;
			AttendantsButton.Pushed = false;
			ZigBeeButton.Pushed = false;
			CardClientsButton.Pushed = false;
			SensorsButton.Pushed = false;
			ProductsButton.Pushed = true;
			SetupButton.Pushed = false;

			System.Windows.Forms.DataGridTextBoxColumn ColumnStyle;
			DataGridComboBoxColumn ComboBoxStyle;

            DataView view = new DataView(_productsTable);
			view.AllowDelete = false;
			view.AllowNew = false;
			Grid.DataSource = view;
			Grid.CaptionText = GetString(StrID.Products_STR);
			System.Windows.Forms.DataGridTableStyle TableStyle = new System.Windows.Forms.DataGridTableStyle();
			TableStyle.MappingName = "Products";
			TableStyle.AlternatingBackColor = Color.LightGray;
			TableStyle.PreferredRowHeight = _preferredRowHeight;

			ColumnStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			ColumnStyle.MappingName = "ID";
			ColumnStyle.HeaderText = "ID";
			ColumnStyle.ReadOnly = true;
			ColumnStyle.Width = 0;
			TableStyle.GridColumnStyles.Add(ColumnStyle);

			ColumnStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			ColumnStyle.MappingName = "Number";
			ColumnStyle.HeaderText = GetString(StrID.Number_STR);
			ColumnStyle.ReadOnly = ProductsReadOnly;
			ColumnStyle.Width = 70;
			ColumnStyle.TextBox.MaxLength = 8;
			ColumnStyle.Format = "D";
			ColumnStyle.ReadOnly = ProductsReadOnly;
			ColumnStyle.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			TableStyle.GridColumnStyles.Add(ColumnStyle);

			ColumnStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			ColumnStyle.MappingName = "Name";
			ColumnStyle.HeaderText = GetString(StrID.Name_STR);
			ColumnStyle.ReadOnly = ProductsReadOnly;
			ColumnStyle.Width = 80;
			ColumnStyle.TextBox.MaxLength = 20;
			ColumnStyle.ReadOnly = ProductsReadOnly;
			ColumnStyle.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
			TableStyle.GridColumnStyles.Add(ColumnStyle);

			ColumnStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			ColumnStyle.MappingName = "ShortName";
			ColumnStyle.HeaderText = GetString(StrID.ShortName_STR);
			ColumnStyle.ReadOnly = ProductsReadOnly;
			ColumnStyle.Width = 80;
			ColumnStyle.TextBox.MaxLength = 10;
			ColumnStyle.ReadOnly = ProductsReadOnly;
			ColumnStyle.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
			TableStyle.GridColumnStyles.Add(ColumnStyle);

			ColumnStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			ColumnStyle.MappingName = "Tag";
			ColumnStyle.HeaderText = GetString(StrID.TagNo_STR);
			ColumnStyle.ReadOnly = TagsReadOnly;
			ColumnStyle.Width = 80;
			ColumnStyle.TextBox.MaxLength = 10;
			ColumnStyle.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
			TableStyle.GridColumnStyles.Add(ColumnStyle);

			ComboBoxStyle = new DataGridComboBoxColumn();
			ComboBoxStyle.AddItem(0,GetString(StrID.No_STR));
			ComboBoxStyle.AddItem(1,GetString(StrID.Yes_STR));
			ComboBoxStyle.MappingName = "Enabled";
			ComboBoxStyle.HeaderText = GetString(StrID.Enabled_STR);
			ComboBoxStyle.ReadOnly = ProductsReadOnly;
			ComboBoxStyle.Width = 100;
			TableStyle.GridColumnStyles.Add(ComboBoxStyle);

			ColumnStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			ColumnStyle.MappingName = "Barcode";
			ColumnStyle.HeaderText = GetString(StrID.Barcode_STR);
			ColumnStyle.ReadOnly = ProductsReadOnly;
			ColumnStyle.Width = 100;
            ColumnStyle.TextBox.MaxLength = 13;
			ColumnStyle.ReadOnly = ProductsReadOnly;
			ColumnStyle.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
			TableStyle.GridColumnStyles.Add(ColumnStyle);

			ColumnStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			ColumnStyle.MappingName = "QuickCode";
			ColumnStyle.HeaderText = GetString(StrID.Quickcode_STR);
			ColumnStyle.Width = 80;
			ColumnStyle.TextBox.MaxLength = 6;
			ColumnStyle.Format = "D";
			ColumnStyle.ReadOnly = ProductsReadOnly;
			ColumnStyle.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
			TableStyle.GridColumnStyles.Add(ColumnStyle);

			ColumnStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			ColumnStyle.MappingName = "Price1";
			ColumnStyle.HeaderText = GetString(StrID.Price1_STR);
			ColumnStyle.ReadOnly = ProductsReadOnly;
			ColumnStyle.Width = 80;
			ColumnStyle.Format = "C2";
			ColumnStyle.ReadOnly = ProductsReadOnly;
			ColumnStyle.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
			TableStyle.GridColumnStyles.Add(ColumnStyle);

			// Extra price columns appear only up to _priceLevels: with 2 the grid shows Price1 and
			// Price2, with 4 all four; hidden prices are still sent by SaveProduct.
			if (_priceLevels>=2)
			{
				ColumnStyle = new System.Windows.Forms.DataGridTextBoxColumn();
				ColumnStyle.MappingName = "Price2";
				ColumnStyle.HeaderText = GetString(StrID.Price2_STR);
				ColumnStyle.ReadOnly = ProductsReadOnly;
				ColumnStyle.Width = 80;
				ColumnStyle.Format = "C2";
				ColumnStyle.ReadOnly = ProductsReadOnly;
				ColumnStyle.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
				TableStyle.GridColumnStyles.Add(ColumnStyle);
			}
		
			if (_priceLevels>=3)
			{
				ColumnStyle = new System.Windows.Forms.DataGridTextBoxColumn();
				ColumnStyle.MappingName = "Price3";
				ColumnStyle.HeaderText = GetString(StrID.Price3_STR);
				ColumnStyle.ReadOnly = ProductsReadOnly;
				ColumnStyle.Width = 80;
				ColumnStyle.Format = "C2";
				ColumnStyle.ReadOnly = ProductsReadOnly;
				ColumnStyle.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
				TableStyle.GridColumnStyles.Add(ColumnStyle);
			}
			if (_priceLevels>=4)
			{
				ColumnStyle = new System.Windows.Forms.DataGridTextBoxColumn();
				ColumnStyle.MappingName = "Price4";
				ColumnStyle.HeaderText = GetString(StrID.Price4_STR);
				ColumnStyle.ReadOnly = ProductsReadOnly;
				ColumnStyle.Width = 80;
				ColumnStyle.Format = "C2";
				ColumnStyle.ReadOnly = ProductsReadOnly;
				ColumnStyle.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
				TableStyle.GridColumnStyles.Add(ColumnStyle);
			}
			// Group names come from sections ProductGroup001 up to ProductGroup998 of
			// EZProductGroup.ini, and a return of 2 retries the same section in the \EZForecourt
			// copy. The loop stops at the first empty name, so names in 001 and 002 but none in
			// 003 give two entries even if 004 has one.
			ComboBoxStyle = new DataGridComboBoxColumn();
			for (int i=1;i<999;i++)
			{
				string section="ProductGroup"+i.ToString("000");
				string val="";
				int ret = EZClient.GetIniValueEx("EZProductGroup.ini",section, "Name", ref val);
				if (ret==2) ret = EZClient.GetIniValueEx("\\EZForecourt\\EZProductGroup.ini",section,"Name",ref val);
				GoodResult(ret);

				if (val.Length<=0)
					break;
				ComboBoxStyle.AddItem(i,val);
			}
			ComboBoxStyle.MappingName = "ProductGroup";
			ComboBoxStyle.HeaderText = "Product group";
			ComboBoxStyle.Width = 150;
			ComboBoxStyle.ReadOnly = ProductsReadOnly;
			TableStyle.GridColumnStyles.Add(ComboBoxStyle);
		
			Grid.TableStyles.Clear();
			HideTabs();
			Grid.TableStyles.Add(TableStyle);
			SetButtonsEnabled();
		}

		/// <summary>
		/// Card-client defaults use the same max-plus-one rule for ID and Number and name new rows
		/// "*Client N"; the other columns get fixed starting values, such as ParentID -1 and Factor
		/// 1.
		/// </summary>
		private void SetCardClientDefaults()
		{
			int newID=1;
			int newNumber=1;
			foreach (DataRow dr in _cardClientsTable.Rows)
			{
				if ((int)dr["ID"]>=newID)
					newID=(int)dr["ID"]+1;
				if ((int)dr["Number"]>=newNumber)
					newNumber=(int)dr["Number"]+1;
			}

			_cardClientsTable.Columns["ID"].DefaultValue=newID;
			_cardClientsTable.Columns["Number"].DefaultValue=newNumber;
			_cardClientsTable.Columns["Name"].DefaultValue="*Client "+newNumber.ToString();
			_cardClientsTable.Columns["Tag"].DefaultValue="";
			_cardClientsTable.Columns["PriceLevel"].DefaultValue=1;
			_cardClientsTable.Columns["Plate"].DefaultValue="";
			_cardClientsTable.Columns["ShortName"].DefaultValue="";
			_cardClientsTable.Columns["Password"].DefaultValue="";
			_cardClientsTable.Columns["IDNumber"].DefaultValue="";
			_cardClientsTable.Columns["Enabled"].DefaultValue=1;
			_cardClientsTable.Columns["GradeType"].DefaultValue=0;
			_cardClientsTable.Columns["CardType"].DefaultValue=1;
			_cardClientsTable.Columns["LimitType"].DefaultValue=1;
			_cardClientsTable.Columns["Limit"].DefaultValue=0;
			_cardClientsTable.Columns["EntryType"].DefaultValue=1;
			_cardClientsTable.Columns["ExpirationDate"].DefaultValue=new DateTime(2099,12,31);
			_cardClientsTable.Columns["ParentID"].DefaultValue=-1;
			_cardClientsTable.Columns["EZOdo"].DefaultValue="0000/00";
			_cardClientsTable.Columns["Odometer"].DefaultValue=0;
			_cardClientsTable.Columns["Factor"].DefaultValue=1;

		}

		/// <summary>
		/// Delete and Add handling mirrors the sensor and product tables, here through
		/// DeleteCardClient and SaveCardClient.
		/// </summary>
		private void CardClient_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
		{
			if (_populatingTables) return;
			switch (e.Action)
			{
				case DataRowAction.Delete:
					GoodResult(EZClient.DeleteCardClient((int)e.Row["ID"]));
					SetCardClientDefaults();
					break;
				case DataRowAction.Add:
					SaveCardClient(e.Row);
					break;
			}
		}

		/// <summary>
		/// Every accepted card-client column change is saved at once.
		/// </summary>
		private void CardClient_ColumnChanged(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			if (_populatingTables) return;
			SaveCardClient(e.Row);
		}

		#region Form Implementation
		#endregion //Form Implementation
	}
	#endregion //Form1:Form
}
