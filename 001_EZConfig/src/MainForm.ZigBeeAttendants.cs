/*
 * Manages two grids on the main form, ZigBee devices and attendants, and sets the defaults for new
 * sensor rows. Each grid is bound to an in-memory DataTable: the ColumnChanging handlers check a
 * proposed cell value and pass any message to ProcessError, and the Save methods push a whole row
 * to the EZClient store through GoodResult. Add and Delete methods change the store first and
 * touch the DataTable only when GoodResult accepts the call. The shared _populatingTables flag is
 * raised while rows are built in code, so the cell handlers skip their checks and saves. The
 * Select methods load a table, bind a read-only-structure DataView to Grid, press one toolbar
 * button and rebuild the grid's single table style.
 */
#region Using Directives

using System;
using System.Data;

using System.Drawing;
using System.Windows.Forms;

using EZConfig;
using EZTech;

#endregion Using Directives

namespace EZConfig {
  #region MainForm Class

  public partial class MainForm : System.Windows.Forms.Form
  {
    //--- Cell change handlers ---
    #region ZigBee_ColumnChanging
    private void ZigBee_ColumnChanging(object sender, System.Data.DataColumnChangeEventArgs e)
    {
      // AddZigBee and AddAttendant raise this flag around building and inserting a row, so those
      // programmatic edits are neither checked nor reported here.
      if (_populatingTables)
        return;

      string  Msg = "";
      int     ID, Number;
      string  Name, SerialNum;
      int     I;
      Char    c;

      if (e.Column.ColumnName == "Number")
      {
        // -1 is out of range, so a value that cannot be converted falls into the range error
        // below. For example, "abc" throws in Convert, Number stays -1 and the range message is
        // chosen.
        Number = -1;
        try
        {
          Number = Convert.ToInt32( e.ProposedValue );
        }
        catch( Exception )
        {
        }
        // The 1 to 999 range agrees with the three-character MaxLength given to the Number column
        // in SelectZigBeeGrid.
        if (Number < 1 || Number > 999)
          Msg = GetString(StrID.ZigBeeNumberRange_ERR);          // "ZigBee Numbers must be from 1 to 999.\n"
        else
        {
          // Every other row is scanned, and the edited row is skipped by its ID. While
          // ColumnChanging runs, that row still holds its old Number, so entering a device's own
          // number again is accepted.
          ID = int.Parse(e.Row["ID"].ToString());
          foreach (DataRow dr in _ZigBeeTable.Rows)
          {
            if (ID != int.Parse(dr["ID"].ToString()) && Number == int.Parse(dr["Number"].ToString()))
            {
              Msg = GetString(StrID.ZigBeeNumberUnique_ERR);       // "ZigBee Numbers must be unique.\n"
              break;
            }
          }
        }
      }
      else if (e.Column.ColumnName == "Name")
      {   // validate it as a non-empty string
        // If the conversion throws, Name stays empty, so a failed conversion is reported the same
        // way as a blank name.
        Name = "";
        try
        {
          Name = Convert.ToString( e.ProposedValue ).Trim();
        }
        catch( Exception )
        {
        }
        if (Name.Length == 0)
          Msg = GetString(StrID.NoZigBeeName_ERR);               // "ZigBee Name cannot be empty.\n"
      }
      else if (e.Column.ColumnName == "SerialNumber")
      {   // validate it as seven characters: 1234 + '/' + 12
				// This branch has no try/catch around the conversion, unlike the Number and Name
				// branches, so any exception from the cast or Trim leaves the handler.
				SerialNum = (string)e.ProposedValue;
				SerialNum = SerialNum.Trim().ToUpper();
        SerialNum.ToUpper();
        SerialNum.Trim();
        // Examples: "1234/12" passes. "1234-12" fails at index 4. "123/456" fails at index 3,
        // because '/' is not a digit there. Input longer or shorter than 7 characters after
        // trimming fails before the loop runs.
        if (SerialNum.Length != 7)
        {
            Msg = GetString(StrID.InvalidSerialNo_ERR);
        }
        else for (I = 0; I < SerialNum.Length; I++)
        {
          c = SerialNum[I];
          // chars 0 to 3 are digits, char 4 is '/', the last 2 are digits
          if ((I != 4 && (c < '0' || c > '9')) || (I == 4 && c != '/'))
          {
              Msg = GetString(StrID.InvalidSerialNo_ERR);
              break;
          }
        }

        // The trimmed, upper-cased text is written back whether or not the check failed, so the
        // cell receives the normalized form.
        e.ProposedValue = SerialNum;
      }
			else if (e.Column.ColumnName == "DeviceType")
      {
        // A type change first checks whether the target slot is already used on the row's port. It
        // then replaces the row's Name with a family prefix plus the device's current Number.
        short DeviceType = Convert.ToInt16(e.ProposedValue);

        int   ZBNumber  = Convert.ToInt32(e.Row["Number"]);

        // a safeguard against resetting it to None, if it is already in use
        int Slot = DeviceType2Slot(DeviceType);
        // SlotCount fills these counters by reference for the row's PortID and the slot derived
        // from the proposed type, so they must start at zero.
        int ZigBeeCount = 0, PumpCount = 0, ProbeSensorCount = 0;
        int PortID = Convert.ToInt32(e.Row["PortID"]);

        SlotCount( PortID, Slot, ref ZigBeeCount, ref PumpCount, ref ProbeSensorCount );
        // Only pump, probe and sensor uses block the change; on block the handler returns before
        // ProcessError, so any earlier message is not shown.
        if (PumpCount > 0 || ProbeSensorCount > 0 )
        {
          ProcessError( GetString(StrID.SlotInUse_ERR) );
          return;
        }

        // Writing e.Row["Name"] raises this handler again for the Name column. The generated name
        // is never empty, so it passes that check. Example: EZPS_SLOT2_ZBDEVICE with Number 12
        // gives "EZPS 12".
        switch ( (EZBDeviceType)DeviceType )
        {
          case EZBDeviceType.EZREMOTE_WIRELESS_ZBDEVICE:
          case EZBDeviceType.EZREMOTE_SLOT1_ZBDEVICE:
          case EZBDeviceType.EZREMOTE_SLOT2_ZBDEVICE:
          case EZBDeviceType.EZREMOTE_SLOT3_ZBDEVICE:
          case EZBDeviceType.EZREMOTE_SLOT4_ZBDEVICE:
            e.Row["Name"] = "EZR " + ZBNumber;
            break;

          case EZBDeviceType.EZPS_WIRELESS_ZBDEVICE:
          case EZBDeviceType.EZPS_SLOT1_ZBDEVICE:
          case EZBDeviceType.EZPS_SLOT2_ZBDEVICE:
          case EZBDeviceType.EZPS_SLOT3_ZBDEVICE:
          case EZBDeviceType.EZPS_SLOT4_ZBDEVICE:
            e.Row["Name"] = "EZPS " + ZBNumber;
            break;

          case EZBDeviceType.EZIBR_WIRELESS_ZBDEVICE:
          case EZBDeviceType.EZIBR_SLOT1_ZBDEVICE:
          case EZBDeviceType.EZIBR_SLOT2_ZBDEVICE:
          case EZBDeviceType.EZIBR_SLOT3_ZBDEVICE:
          case EZBDeviceType.EZIBR_SLOT4_ZBDEVICE:
            e.Row["Name"] = "EZIBr " + ZBNumber;
            break;

          case EZBDeviceType.EZEMB_WIRELESS_ZBDEVICE:
          case EZBDeviceType.EZEMB_SLOT1_ZBDEVICE:
          case EZBDeviceType.EZEMB_SLOT2_ZBDEVICE:
          case EZBDeviceType.EZEMB_SLOT3_ZBDEVICE:
          case EZBDeviceType.EZEMB_SLOT4_ZBDEVICE:
            e.Row["Name"] = "EZEmb " + ZBNumber;
            break;

          // Any type not listed above, DEVICE_OTHER included, gets the "??? " prefix.
          default:
            e.Row["Name"] = "??? " + ZBNumber;
            break;
        }
      }
			// A valid Number change also renames the row. It uses the proposed value, because the
			// row still holds the old Number at this point. Example: an EZRemote device changed
			// from 5 to 7 becomes "EZR 7", and any name typed earlier is replaced.
			if (e.Column.ColumnName == "Number" && Msg.Length == 0)
      {
				int   ZBNumber  = Convert.ToInt32(e.ProposedValue);

        // Unboxing with (short) needs the DeviceType column to hold Int16 values.
        switch (  (EZBDeviceType)((short)(e.Row["DeviceType"]))  )
        {
          case EZBDeviceType.EZREMOTE_WIRELESS_ZBDEVICE:
          case EZBDeviceType.EZREMOTE_SLOT1_ZBDEVICE:
          case EZBDeviceType.EZREMOTE_SLOT2_ZBDEVICE:
          case EZBDeviceType.EZREMOTE_SLOT3_ZBDEVICE:
          case EZBDeviceType.EZREMOTE_SLOT4_ZBDEVICE:
            e.Row["Name"] = "EZR " + ZBNumber;
            break;

          case EZBDeviceType.EZPS_WIRELESS_ZBDEVICE:
          case EZBDeviceType.EZPS_SLOT1_ZBDEVICE:
          case EZBDeviceType.EZPS_SLOT2_ZBDEVICE:
          case EZBDeviceType.EZPS_SLOT3_ZBDEVICE:
          case EZBDeviceType.EZPS_SLOT4_ZBDEVICE:
            e.Row["Name"] = "EZPS " + ZBNumber;
            break;

          case EZBDeviceType.EZIBR_WIRELESS_ZBDEVICE:
          case EZBDeviceType.EZIBR_SLOT1_ZBDEVICE:
          case EZBDeviceType.EZIBR_SLOT2_ZBDEVICE:
          case EZBDeviceType.EZIBR_SLOT3_ZBDEVICE:
          case EZBDeviceType.EZIBR_SLOT4_ZBDEVICE:
            e.Row["Name"] = "EZIBr " + ZBNumber;
            break;

          case EZBDeviceType.EZEMB_WIRELESS_ZBDEVICE:
          case EZBDeviceType.EZEMB_SLOT1_ZBDEVICE:
          case EZBDeviceType.EZEMB_SLOT2_ZBDEVICE:
          case EZBDeviceType.EZEMB_SLOT3_ZBDEVICE:
          case EZBDeviceType.EZEMB_SLOT4_ZBDEVICE:
            e.Row["Name"] = "EZEmb " + ZBNumber;
            break;

					default:
            e.Row["Name"] = "??? " + ZBNumber;
            break;
				}
			}


      // Every branch reaches this call except a blocked DeviceType change, including edits that
      // produced no message, where Msg is empty.
      ProcessError( Msg );
    }
    #endregion ZigBee_ColumnChanging
    
    //--- ZigBee Database Management ---
    #region SaveZigBee
    private bool SaveZigBee( DataRow dr )
    {
        // HasSaved is set before the store call, so it is true even when GoodResult rejects the
        // result. ID and Number are parsed from their text form, Name and SerialNumber are
        // trimmed, and PortID is unboxed as Int32.
        SetButtonsEnabled();
        HasSaved = true;

        return GoodResult( EZClient.SetZigBeeProperties( int.Parse(dr["ID"].ToString()), int.Parse(dr["Number"].ToString()), dr["Name"].ToString().Trim(), 
                                                  Convert.ToInt16(dr["DeviceType"]), dr["SerialNumber"].ToString().Trim(), "", (int)dr["PortID"]) );
    }
    #endregion
    #region AddZigBee
    /// <summary>
    /// Builds a row from the column defaults, writes it to the store, and inserts it into the table
    /// and selects it only if the store accepted it.
    /// </summary>
    private void AddZigBee()
    {
      int   ID;

      // Returns silently when no grades are loaded, so no ZigBee row can be created until one
      // exists.
      if (_gradesTable.Rows.Count == 0)
        return;

      // Raised before NewRow and AddRow so the cell handlers neither check nor save the half-built
      // row. It is cleared on both the success and failure paths.
      _populatingTables = true;

      DataRow  dr = _ZigBeeTable.NewRow();
      // NewRow fills columns from their DefaultValue, so this ID is whatever default was last set
      // on the ID column.
      ID = int.Parse(dr["ID"].ToString());

      if (SaveZigBee(dr))
      {
        AddRow(_ZigBeeTable, dr);
        SetCurrentRow(ID);
        SetButtonsEnabled();
      }

      _populatingTables = false;
    }  
    #endregion
    #region DeleteZigBee

    private void DeleteZigBee()
    {
      if (_ZigBeeTable.Rows.Count <= 0)
        return;

      // Column 0 is the zero-width ID column set up in SelectZigBeeGrid, so the hidden ID of the
      // selected row is read here.
      int   ID = Convert.ToInt32(Grid[Grid.CurrentRowIndex,0]);

      // make sure it is not in use by a pump
      foreach ( DataRow dr in _pumpsTable.Rows )
      {
        // The delete is refused while any pump row's SlotZBID points at this device. The (int)
        // unbox needs SlotZBID stored as Int32.
        if ((int)dr["SlotZBID"] == ID)
        {
          MessageBox.Show(this, GetString(StrID.DeletePumps_ERR), _EZConfigStr, MessageBoxButtons.OK, MessageBoxIcon.Error);
          return;
        }
      }

      foreach ( DataRow dr in _ZigBeeTable.Rows )
      {
        if ((int)dr["ID"] == ID)
        {
          // The prompt joins the confirm text, the row's Name, and a closing quote and question
          // mark. Any answer other than Yes leaves the loop with nothing changed.
          if (DialogResult.Yes != MessageBox.Show(this, GetString(StrID.DeleteConfirm_STR)
                                                + dr["Name"].ToString() + "\" ?", _EZConfigStr, 
                                                MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            break;

          // The store is updated first, so a rejected store call leaves the row visible in the
          // grid.
          if (GoodResult( EZClient.DeleteZigBee( ID ) ))
          {
            LeaveLastRow();
            dr.Delete();
            // AcceptChanges commits the deletion, so the row leaves the Rows collection instead of
            // staying in the Deleted state.
            _ZigBeeTable.AcceptChanges();
            SetButtonsEnabled();
          }
          break;
        }
      }
    }
    #endregion
    
		//--- Grid Initializers ---
    #region SelectZigBeeGrid

		private void SelectZigBeeGrid()
		{
			// If loading fails, the method stops before the toolbar or the grid is changed, and
			// the previous view stays in place.
			if (!LoadZigBee())
				// couldn't access database
				return;

			// 1.42 unpush the toolbar button if there was an error before
			PortsButton.Pushed = false;
			// Only the ZigBee button ends up pressed. The others are cleared in case an earlier
			// selection left one pressed.
			GradesButton.Pushed = false;
			TanksButton.Pushed = false;
			PumpsButton.Pushed = false;
			AttendantsButton.Pushed = false;
			CardClientsButton.Pushed = false;
			ZigBeeButton.Pushed = true;
			SensorsButton.Pushed = false;
			ProductsButton.Pushed = false;
			SetupButton.Pushed = false;

			DataGridTextBoxColumn	   ts;
			DataGridComboBoxColumn     ComboCol;

			// Create a grid with columns as given below
			// attach a view so we do not allow deletions or insertions
			DataView dv = new DataView( _ZigBeeTable );
			dv.AllowDelete = false;		// can't delete rows from grid
			dv.AllowNew = false;		// can't add rows
			Grid.DataSource = dv;
			// The caption is the product prefix string followed by the localized title.
			Grid.CaptionText = _EZRemoteStr + GetString(StrID.EZRemoteTitle_STR);
		
			DataGridTableStyle ts1 = new DataGridTableStyle();
			// The style applies only if this name matches the TableName of the bound _ZigBeeTable.
			ts1.MappingName = "ZigBee";
			ts1.AlternatingBackColor = Color.LightGray;

			ts1.PreferredRowHeight = _preferredRowHeight;

			ts = new DataGridTextBoxColumn();
			ts.MappingName = "ID";
			ts.HeaderText = "ID";
			ts.ReadOnly = true;
			// Width 0 hides the ID while keeping it as column 0, which DeleteZigBee reads from
			// Grid.
			ts.Width = 0;
			ts1.GridColumnStyles.Add(ts);

			ts = new DataGridTextBoxColumn();
			ts.MappingName = "Number";
			ts.HeaderText = GetString(StrID.Number_STR);
			ts.ReadOnly = ZigBeeReadOnly;
			ts.Width = 70;
			// Three characters match the 1 to 999 range checked in ZigBee_ColumnChanging.
			ts.TextBox.MaxLength = 3;
			ts.Format = "D";		// decimal number
			ts.Alignment = HorizontalAlignment.Center;
			ts1.GridColumnStyles.Add(ts);

			ts = new DataGridTextBoxColumn();
			ts.MappingName = "Name";
			ts.HeaderText = GetString(StrID.Name_STR);
			ts.ReadOnly = ZigBeeReadOnly;
			ts.Width = 80;
			ts.TextBox.MaxLength = 20;
			ts.Alignment = HorizontalAlignment.Left;
			ts1.GridColumnStyles.Add(ts);

			// The device combo lists 21 entries: four families, each with wireless and slots 1 to
			// 4, plus Other. Each entry stores the enum as an int and shows a family prefix with a
			// localized suffix.
			ComboCol = new DataGridComboBoxColumn();
			ComboCol.AddItem((int)EZBDeviceType.EZREMOTE_WIRELESS_ZBDEVICE,  _EZRemoteStr + GetString(StrID.EZRemote_Wireless_STR));
			ComboCol.AddItem((int)EZBDeviceType.EZREMOTE_SLOT1_ZBDEVICE,     _EZRemoteStr + GetString(StrID.EZRemote_Slot1_STR));
			ComboCol.AddItem((int)EZBDeviceType.EZREMOTE_SLOT2_ZBDEVICE,     _EZRemoteStr + GetString(StrID.EZRemote_Slot2_STR));
			ComboCol.AddItem((int)EZBDeviceType.EZREMOTE_SLOT3_ZBDEVICE,     _EZRemoteStr + GetString(StrID.EZRemote_Slot3_STR));
			ComboCol.AddItem((int)EZBDeviceType.EZREMOTE_SLOT4_ZBDEVICE,     _EZRemoteStr + GetString(StrID.EZRemote_Slot4_STR));

			ComboCol.AddItem((int)EZBDeviceType.EZPS_WIRELESS_ZBDEVICE,      _EZPriceSignStr + GetString(StrID.EZRemote_Wireless_STR));
			ComboCol.AddItem((int)EZBDeviceType.EZPS_SLOT1_ZBDEVICE,         _EZPriceSignStr + GetString(StrID.EZRemote_Slot1_STR));
			ComboCol.AddItem((int)EZBDeviceType.EZPS_SLOT2_ZBDEVICE,         _EZPriceSignStr + GetString(StrID.EZRemote_Slot2_STR));
			ComboCol.AddItem((int)EZBDeviceType.EZPS_SLOT3_ZBDEVICE,         _EZPriceSignStr + GetString(StrID.EZRemote_Slot3_STR));
			ComboCol.AddItem((int)EZBDeviceType.EZPS_SLOT4_ZBDEVICE,         _EZPriceSignStr + GetString(StrID.EZRemote_Slot4_STR));

			ComboCol.AddItem((int)EZBDeviceType.EZIBR_WIRELESS_ZBDEVICE,     _EZIBRStr + GetString(StrID.EZRemote_Wireless_STR));
			ComboCol.AddItem((int)EZBDeviceType.EZIBR_SLOT1_ZBDEVICE,        _EZIBRStr + GetString(StrID.EZRemote_Slot1_STR));
			ComboCol.AddItem((int)EZBDeviceType.EZIBR_SLOT2_ZBDEVICE,        _EZIBRStr + GetString(StrID.EZRemote_Slot2_STR));
			ComboCol.AddItem((int)EZBDeviceType.EZIBR_SLOT3_ZBDEVICE,        _EZIBRStr + GetString(StrID.EZRemote_Slot3_STR));
			ComboCol.AddItem((int)EZBDeviceType.EZIBR_SLOT4_ZBDEVICE,        _EZIBRStr + GetString(StrID.EZRemote_Slot4_STR));

			ComboCol.AddItem((int)EZBDeviceType.EZEMB_WIRELESS_ZBDEVICE,     _EZEmbStr + GetString(StrID.EZRemote_Wireless_STR));
			ComboCol.AddItem((int)EZBDeviceType.EZEMB_SLOT1_ZBDEVICE,        _EZEmbStr + GetString(StrID.EZRemote_Slot1_STR));
			ComboCol.AddItem((int)EZBDeviceType.EZEMB_SLOT2_ZBDEVICE,        _EZEmbStr + GetString(StrID.EZRemote_Slot2_STR));
			ComboCol.AddItem((int)EZBDeviceType.EZEMB_SLOT3_ZBDEVICE,        _EZEmbStr + GetString(StrID.EZRemote_Slot3_STR));
			ComboCol.AddItem((int)EZBDeviceType.EZEMB_SLOT4_ZBDEVICE,        _EZEmbStr + GetString(StrID.EZRemote_Slot4_STR));

			// A row set to this value is renamed with the "??? " prefix by the default branch of
			// ZigBee_ColumnChanging.
			ComboCol.AddItem((int)EZBDeviceType.DEVICE_OTHER,                GetString(StrID.Other_STR));

			ComboCol.MappingName = "DeviceType";
			ComboCol.HeaderText = GetString(StrID.DeviceType_STR);
			ComboCol.ReadOnly = ZigBeeReadOnly;
			ComboCol.Width = 120;
			ts1.GridColumnStyles.Add(ComboCol);

			ts = new DataGridTextBoxColumn();
			ts.MappingName = "SerialNumber";
			ts.HeaderText = GetString(StrID.Serial_STR);
			ts.ReadOnly = ZigBeeReadOnly;
			// Seven characters match the serial format checked in ZigBee_ColumnChanging.
			ts.TextBox.MaxLength = 7;
			ts.Width = 120;
			ts.Alignment = HorizontalAlignment.Left;
			ts1.GridColumnStyles.Add(ts);

			ComboCol = new DataGridComboBoxColumn();
			// populate the combobox with the USB ports only
			foreach ( DataRow dr in _portsTable.Rows )
			{
				// Only ports whose name starts with "USB" and whose protocol ranks above
				// PROTOCOL_AC_DEVICE are offered.
				if ((dr["Name"].ToString().ToUpper().StartsWith("USB")) && (int)dr["ProtocolID"] > (int)EZConfigLib.XProtocol.PROTOCOL_AC_DEVICE )
				{
					// Only qualifying ports become choices. A row whose PortID is not among them
					// has no matching combo entry.
					ComboCol.AddItem( (int)dr["ID"], (string)dr["Name"] );
				}
			}
			ComboCol.MappingName = "PortID";
			ComboCol.HeaderText = GetString(StrID.Port_STR);
			ComboCol.ReadOnly = ZigBeeReadOnly;
			ComboCol.Width = 80;
			ts1.GridColumnStyles.Add(ComboCol);

			// Clearing first leaves exactly one table style on Grid.
			Grid.TableStyles.Clear();
			Grid.TableStyles.Add(ts1);

			HideTabs();
			SetButtonsEnabled();
		}
		#endregion SelectZigBeeGrid

    //--- Attendant Management ---
    #region SetAttendantDefaults
    private void SetAttendantDefaults()
    {
      // Both counters start at 1 and become one more than the largest value found. Example: IDs 1,
      // 2 and 5 give ID 6, and an empty table gives 1. Only the time of day in the shift defaults
      // matters, because SaveAttendant keeps just hours and minutes.
      int     ID = 1, Number = 1;

      // find the next unused ID and Number, it may not just be Rows.Count +1, due to deletions
      foreach (DataRow dr in _attendantsTable.Rows)
      {
        if ((int)dr["ID"] >= ID)
          ID = (int)dr["ID"] + 1;
        if ((int)dr["Number"] >= Number)
          Number = (int)dr["Number"] + 1;
      }

      _attendantsTable.Columns["ID"].DefaultValue          = ID;
      _attendantsTable.Columns["Number"].DefaultValue      = Number;
      // The names follow the computed Number. For example, Number 6 gives "*Att 6" and "*AT6".
      _attendantsTable.Columns["Name"].DefaultValue        = "*Att " + Number;
      _attendantsTable.Columns["ShortName"].DefaultValue   = "*AT" + Number;
      _attendantsTable.Columns["Password"].DefaultValue    = "";
      _attendantsTable.Columns["Tag"].DefaultValue         = "";
      _attendantsTable.Columns["IDNumber"].DefaultValue    = "";
      // Shift A runs from 00:00 to 23:59, which SaveAttendant sends as 0 and 1439 minutes. Shift B
      // starts and ends at 00:00, so it is sent as 0 and 0.
      _attendantsTable.Columns["ShiftAStart"].DefaultValue = new DateTime(2012, 1, 1, 0, 0, 0);
      _attendantsTable.Columns["ShiftAEnd"].DefaultValue   = new DateTime(2012, 1, 1, 23, 59, 0);
      _attendantsTable.Columns["ShiftBStart"].DefaultValue = new DateTime(2012, 1, 1, 0, 0, 0);
      _attendantsTable.Columns["ShiftBEnd"].DefaultValue   = new DateTime(2012, 1, 1, 0, 0, 0);
      _attendantsTable.Columns["Type"].DefaultValue        = (int)EZClient.DBAttendantType.ATTTYPE_ATTENDANT;
    }
    #endregion SetAttendantDefaults
    
    //--- Cell change handlers ---
    #region Attendant_RowChanging
    private void Attendant_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
    {
      // Reacts to whole-row events only: deletes are mirrored to the store and adds are saved.
      // Changed rows are handled by Attendant_ColumnChanged.
      if (_populatingTables)
        return;

      switch (e.Action)
      {

        case DataRowAction.Delete:
          // delete it from the store
          GoodResult( EZClient.DeleteAttendant( (int)e.Row["ID"] ) );
          // Recomputes the next ID and Number so the following new row does not reuse a value.
          SetAttendantDefaults();
          break;

        case DataRowAction.Add:
          // first add it to the store
          // SetAttendantProperties is called with defaults from AddAttendant(), when row is added
          SaveAttendant(e.Row);
          break;
      }
    }
    #endregion Attendant_RowChanging
    #region Attendant_ColumnChanged
    /// <summary>
    /// Runs after Attendant_ColumnChanging has checked the value and the cell has changed, and
    /// writes the whole row to the store on every cell edit.
    /// </summary>
    private void Attendant_ColumnChanged(object sender, System.Data.DataColumnChangeEventArgs e)
    {
      if (_populatingTables)
        return;

      SaveAttendant(e.Row);
    }
    #endregion Attendant_ColumnChanged
    #region Attendant_ColumnChanging
    /// <summary>
    /// Follows the same pattern as ZigBee_ColumnChanging, with a wider Number range and a
    /// hexadecimal check for Tag.
    /// </summary>
    private void Attendant_ColumnChanging(object sender, System.Data.DataColumnChangeEventArgs e)
    {
      if (_populatingTables)
        return;

      string  Msg = "";
      int     ID, Number;

      if (e.Column.ColumnName == "Number")
      {
        Number = -1;
        try
        {
          Number = Convert.ToInt32( e.ProposedValue );
        }
        catch( Exception )
        {
        }
        // The 1 to 9999 range agrees with the four-character MaxLength of the attendant Number
        // column.
        if (Number < 1 || Number > 9999)
          Msg = GetString(StrID.AttNumRange_ERR);       // "Attendant Numbers must be from 1 to 9999.\n"
        else
        {
          ID = int.Parse(e.Row["ID"].ToString());
          foreach (DataRow dr in _attendantsTable.Rows)
          {
            // The edited row is skipped by ID, so re-entering its current number is accepted.
            if (ID != int.Parse(dr["ID"].ToString()) && Number == int.Parse(dr["Number"].ToString()))
            {
              Msg = GetString(StrID.AttNumUnique_ERR);                  // "Attendant Numbers must be unique.\n"
              break;
            }
          }
        }
      }
      else if (e.Column.ColumnName == "Name")
      {   // validate it as a non-empty string
        string Name = "";
        try
        {
          Name = Convert.ToString( e.ProposedValue ).Trim();
        }
        catch( Exception )
        {
        }
        if (Name.Length == 0)
          Msg = GetString(StrID.NoAttName_ERR);         // "Attendant Name cannot be empty.\n"
      }
      else if (e.Column.ColumnName == "Tag")
      {   // validate it as a hexadecimal string
        // If the conversion throws, Tag stays empty and passes, because the loop below does not
        // run. An empty Tag is therefore always accepted.
        string Tag = "";
        int   I;

        try
        {
          Tag = Convert.ToString( e.ProposedValue ).Trim().ToUpper();
        }
        catch( Exception )
        {
        }
        // Checks the upper-cased copy, so "0a1F" passes as "0A1F", while "12G4" fails at index 2.
        // The cell itself keeps the text as typed, because nothing is written back to
        // ProposedValue.
        for (I = 0; I < Tag.Length; I++)
          if ((Tag[I] < '0' || Tag[I] > '9') && (Tag[I] < 'A' || Tag[I] > 'F'))
          {
            Msg = GetString(StrID.Tag_ERR);             // "Tag must only contain 0-9 and A-F characters.\n"
            break;
          }
      }

      ProcessError( Msg );
    }
    #endregion Attendant_ColumnChanging
    //--- Attendant_Table Management ---
    #region SaveAttendant
    private bool SaveAttendant( DataRow dr )
    {
        // HasSaved is set before the store call, as in SaveZigBee. Each shift time becomes minutes
        // since midnight, hour * 60 + minute, so 23:59 becomes 1439 and the date part is dropped.
        // Type is unboxed as Int16.
        SetButtonsEnabled();
        HasSaved = true;

        return GoodResult( EZClient.SetAttendantPropertiesEx2( int.Parse(dr["ID"].ToString()), 
                                                         int.Parse(dr["Number"].ToString()), dr["Name"].ToString().Trim(), 
                                                         dr["ShortName"].ToString().Trim(), dr["Password"].ToString().Trim(),
                                                         dr["Tag"].ToString().Trim(), dr["IDNumber"].ToString().Trim(), (short)(((DateTime)dr["ShiftAStart"]).Hour * 60 +
                                                         ((DateTime)dr["ShiftAStart"]).Minute), (short)(((DateTime)dr["ShiftAEnd"]).Hour * 60 + ((DateTime)dr["ShiftAEnd"]).Minute),
                                                         (short)(((DateTime)dr["ShiftBStart"]).Hour * 60 + ((DateTime)dr["ShiftBStart"]).Minute), 
                                                         (short)(((DateTime)dr["ShiftBEnd"]).Hour * 60 + ((DateTime)dr["ShiftBEnd"]).Minute), 
                                                         (short)dr["Type"]) );
    }
    #endregion
    #region AddAttendant
    /// <summary>
    /// The store assigns the new ID and Number through ref. The row is then filled and saved a
    /// second time with its full contents, and it joins the table only if that save succeeds.
    /// </summary>
    private void AddAttendant()
    {
      _populatingTables = true;

      DataRow   dr = _attendantsTable.NewRow();
      int       ID = 0, Number = 0;

      // Creates the store record with placeholder names, empty password, tag and ID number, both
      // shifts spanning 0 to 1439 minutes, and the plain attendant type.
      if (GoodResult( EZClient.AddAttendant( ref ID, ref Number, "*Att", "*AT", 
                                       "", "", "", 0, 1439, 0, 1439, (short)EZClient.DBAttendantType.ATTTYPE_ATTENDANT ) ))
      { 
        dr["ID"]     = ID;
        dr["Number"] = Number;
        // The names are built from the Number the store issued. For example, 7 gives "*Att 7" and
        // "*AT7".
        dr["Name"]   = "*Att " + Number;
        dr["ShortName"] = "*AT" + Number;

        // Columns not set above still hold the NewRow defaults from SetAttendantDefaults, and
        // those values are what this save sends.
        if (SaveAttendant( dr ))
        { 
          AddRow(_attendantsTable, dr);
          SetCurrentRow(ID);
          SetButtonsEnabled();
        }
      }

      _populatingTables = false;
    }  

		#endregion AddAttendant
    #region DeleteAttendant

    private void DeleteAttendant()
    {
      if (_attendantsTable.Rows.Count <= 0)
        return;

      // Reads the hidden ID from column 0 of the selected grid row, as DeleteZigBee does.
      int   ID = Convert.ToInt32(Grid[Grid.CurrentRowIndex,0]);

      foreach ( DataRow dr in _attendantsTable.Rows )
      {
        if ((int)dr["ID"] == ID)
        {
          // Unlike DeleteZigBee, there is no check for other records that use this attendant
          // before the confirmation.
          if (DialogResult.Yes != MessageBox.Show(this, GetString(StrID.DeleteConfirm_STR) 
                                                + dr["Name"].ToString() + "\" ?", _EZConfigStr, 
                                                MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            break;

          // The store is changed first. If it rejects the delete, the table and grid are left
          // unchanged.
          if (GoodResult( EZClient.DeleteAttendant( ID ) ))
          {
            LeaveLastRow();
            dr.Delete();
            _attendantsTable.AcceptChanges();
            SetButtonsEnabled();
          }
          break;
        }
      }
    }
    #endregion
		//--- Grid Initializers ---
    #region SelectAttendantGrid

		private void SelectAttendantGrid()
		{
			// If loading fails, the method stops before the toolbar or the grid is changed.
			if (!LoadAttendants())
				// couldn't access database
				return;

			// 1.42 unpush the toolbar button if there was an error before
			PortsButton.Pushed = false;
			GradesButton.Pushed = false;
			TanksButton.Pushed = false;
			PumpsButton.Pushed = false;
			// Only the Attendants button ends up pressed.
			AttendantsButton.Pushed = true;
			CardClientsButton.Pushed = false;
			ZigBeeButton.Pushed = false;
			SensorsButton.Pushed = false;
			ProductsButton.Pushed = false;
			SetupButton.Pushed = false;

			DataGridTextBoxColumn	   ts;
			DataGridComboBoxColumn     ComboCol;
			DataGridTimePickerColumn   TimeCol;

			// Create a grid with columns as given below
			// attach a view so we do not allow deletions or insertions
			DataView dv = new DataView( _attendantsTable );
			dv.AllowDelete = false;		// can't delete rows from grid
			dv.AllowNew = false;		// can't add rows
			Grid.DataSource = dv;
			Grid.CaptionText = GetString(StrID.Attendants_STR);
		
			DataGridTableStyle ts1 = new DataGridTableStyle();
			ts1.MappingName = "Attendants";
			ts1.AlternatingBackColor = Color.LightGray;

			ts1.PreferredRowHeight = _preferredRowHeight;

			ts = new DataGridTextBoxColumn();
			ts.MappingName = "ID";
			ts.HeaderText = "ID";
			ts.ReadOnly = true;
			ts.Width = 0;
			ts1.GridColumnStyles.Add(ts);

			ts = new DataGridTextBoxColumn();
			ts.MappingName = "Number";
			ts.HeaderText = GetString(StrID.Number_STR);
			ts.ReadOnly = AttendantsReadOnly;
			ts.Width = 70;
			// Four characters fit the 1 to 9999 range checked in Attendant_ColumnChanging.
			ts.TextBox.MaxLength = 4;
			ts.Format = "D";		// decimal number
			ts.Alignment = HorizontalAlignment.Center;
			ts1.GridColumnStyles.Add(ts);

			ts = new DataGridTextBoxColumn();
			ts.MappingName = "Name";
			ts.HeaderText = GetString(StrID.Name_STR);
			ts.ReadOnly = AttendantsReadOnly;
			ts.Width = 80;
			ts.TextBox.MaxLength = 20;
			ts.Alignment = HorizontalAlignment.Left;
			ts1.GridColumnStyles.Add(ts);

			ts = new DataGridTextBoxColumn();
			ts.MappingName = "IDNumber";
			ts.HeaderText = GetString(StrID.IDNumber_STR);
			ts.ReadOnly = AttendantsReadOnly;
			ts.Width = 120;
			ts.TextBox.MaxLength = 20;
			ts.Alignment = HorizontalAlignment.Left;
			ts1.GridColumnStyles.Add(ts);

			ts = new DataGridTextBoxColumn();
			ts.MappingName = "ShortName";
			ts.HeaderText = GetString(StrID.ShortName_STR);
			ts.ReadOnly = AttendantsReadOnly;
			ts.TextBox.MaxLength = 10;
			ts.Width = 80;
			ts.ReadOnly = AttendantsReadOnly;
			ts.Alignment = HorizontalAlignment.Left;
			ts1.GridColumnStyles.Add(ts);

			ts = new DataGridTextBoxColumn();
			ts.MappingName = "Password";
			ts.HeaderText = GetString(StrID.Password_STR);
			ts.ReadOnly = AttendantsReadOnly;
			ts.TextBox.MaxLength = 10;
			ts.Width = 80;
			ts.ReadOnly = AttendantsReadOnly;
			ts.Alignment = HorizontalAlignment.Left;
			ts1.GridColumnStyles.Add(ts);

			ts = new DataGridTextBoxColumn();
			ts.MappingName = "Tag";
			ts.HeaderText = GetString(StrID.TagNo_STR);
			// Tag has its own TagsReadOnly flag, so it can be locked separately from the other
			// attendant columns.
			ts.ReadOnly = TagsReadOnly;
			ts.Width = 80;
			ts.TextBox.MaxLength = 10;
			ts.Alignment = HorizontalAlignment.Left;
			ts1.GridColumnStyles.Add(ts);

			ComboCol = new DataGridComboBoxColumn();
			ComboCol.AddItem( (int)EZClient.DBAttendantType.ATTTYPE_DISABLED,       GetString(StrID.Disabled_STR));
			ComboCol.AddItem( (int)EZClient.DBAttendantType.ATTTYPE_ATTENDANT,      GetString(StrID.Attendant_STR));
			ComboCol.AddItem( (int)EZClient.DBAttendantType.ATTTYPE_LOGONOFFONLY,   GetString(StrID.LogOnOff_STR));
			ComboCol.AddItem( (int)EZClient.DBAttendantType.ATTTYPE_USER,           GetString(StrID.User_STR));
			ComboCol.AddItem( (int)EZClient.DBAttendantType.ATTTYPE_MANAGER,        GetString(StrID.Manager_STR));
			ComboCol.AddItem( (int)EZClient.DBAttendantType.ATTTYPE_ADMIN,          GetString(StrID.Admin_STR));
			ComboCol.AddItem( (int)EZClient.DBAttendantType.ATTTYPE_TESTDELIVERY,   GetString(StrID.TestDelivery_STR));
			ComboCol.AddItem( (int)EZClient.DBAttendantType.ATTTYPE_PRICE1ATC,      GetString(StrID.CardPrice1_STR));
			// The card price types are offered only up to _priceLevels. For example, with 3
			// levels, PRICE2ATC and PRICE3ATC are added and PRICE4ATC is not.
			if (_priceLevels >= 2)
				ComboCol.AddItem( (int)EZClient.DBAttendantType.ATTTYPE_PRICE2ATC,  GetString(StrID.CardPrice2_STR));
			if (_priceLevels >= 3)
				ComboCol.AddItem( (int)EZClient.DBAttendantType.ATTTYPE_PRICE3ATC,  GetString(StrID.CardPrice3_STR));
			if (_priceLevels >= 4)
				ComboCol.AddItem( (int)EZClient.DBAttendantType.ATTTYPE_PRICE4ATC,  GetString(StrID.CardPrice4_STR));
			ComboCol.MappingName = "Type";
			ComboCol.HeaderText = GetString(StrID.AttendantType_STR);
			ComboCol.ReadOnly = AttendantsReadOnly;
			ComboCol.Width = 100;
			ts1.GridColumnStyles.Add(ComboCol);

			TimeCol = new DataGridTimePickerColumn( true,false );
			TimeCol.MappingName = "ShiftAStart";
			TimeCol.HeaderText = GetString(StrID.ShiftAStart_STR);
			TimeCol.ReadOnly = AttendantsReadOnly;
			TimeCol.Width = 90;
			TimeCol.Alignment = HorizontalAlignment.Left;
			ts1.GridColumnStyles.Add(TimeCol);

			TimeCol = new DataGridTimePickerColumn( true,false );
			TimeCol.MappingName = "ShiftAEnd";
			TimeCol.HeaderText = GetString(StrID.ShiftAEnd_STR);
			TimeCol.ReadOnly = AttendantsReadOnly;
			TimeCol.Width = 90;
			TimeCol.Alignment = HorizontalAlignment.Left;
			ts1.GridColumnStyles.Add(TimeCol);

			TimeCol = new DataGridTimePickerColumn( true,false );
			TimeCol.MappingName = "ShiftBStart";
			TimeCol.HeaderText = GetString(StrID.ShiftBStart_STR);
			TimeCol.ReadOnly = AttendantsReadOnly;
			TimeCol.Width = 90;
			TimeCol.Alignment = HorizontalAlignment.Left;
			ts1.GridColumnStyles.Add(TimeCol);

			TimeCol = new DataGridTimePickerColumn( true,false );
			TimeCol.MappingName = "ShiftBEnd";
			TimeCol.HeaderText = GetString(StrID.ShiftBEnd_STR);
			TimeCol.ReadOnly = AttendantsReadOnly;
			TimeCol.Width = 90;
			TimeCol.Alignment = HorizontalAlignment.Left;
			ts1.GridColumnStyles.Add(TimeCol);

			// The order differs from SelectZigBeeGrid: here HideTabs runs between clearing and
			// adding the style.
			Grid.TableStyles.Clear();
			HideTabs();

			Grid.TableStyles.Add(ts1);
			SetButtonsEnabled();
		}
		#endregion SelectAttendantGrid
    
    //--- Sensor . Management ---
    #region SetSensorDefaults 
    private void SetSensorDefaults()
    {
      // ID and Number become one past the largest existing value. SensorPortID takes the largest
      // existing port, with -1 for an empty table. Address and SensorNo step to the position after
      // the highest sensor number found, with 16 sensor numbers per address. An empty table yields
      // ID 1, Number 1, Address 1 and SensorNo 1.
      int     ID = 1, Number = 1;
      short   Address=1,SensorNo=1;
      int     SensorPortID = -1;

      // find the next unused ID and Number, it may not just be Rows.Count +1, due to deletions
      foreach (DataRow dr in _sensorsTable.Rows)
      {
        if ((int)dr["ID"] >= ID)
          ID = (int)dr["ID"] + 1;
        if ((int)dr["Number"] >= Number)
          Number = (int)dr["Number"] + 1;

        // This takes the largest value as it is, without adding one, so a new sensor defaults to
        // the highest-numbered port already in use.
        if ((int)dr["SensorPortID"] >= SensorPortID)
          SensorPortID = (int)dr["SensorPortID"];
        if ((short)dr["Address"] >= Address)
          Address = (short)dr["Address"];
        if ((short)dr["SensorNo"] >= SensorNo)
        {
          SensorNo = (short)dr["SensorNo"];
          // Example: a single row with Address 2 and SensorNo 16 wraps to SensorNo 1 at Address 3.
          // A row with Address 1 and SensorNo 3 gives SensorNo 4 at Address 1.
          if (SensorNo >= 16)
          {
            SensorNo = 1;
            Address++;
          }
          else
            SensorNo++;
        }
      }

      _sensorsTable.Columns["ID"].DefaultValue     = ID;
      _sensorsTable.Columns["Number"].DefaultValue = Number;
      _sensorsTable.Columns["Name"].DefaultValue   = "*Sensor " + Number;
      _sensorsTable.Columns["SensorPortID"].DefaultValue   = SensorPortID;
      _sensorsTable.Columns["SensorType"].DefaultValue     = (short)EZClient.DBSensorDevice.SENSOR_MAGNETOSTRICTIVE;
      _sensorsTable.Columns["Address"].DefaultValue        = Address;
      _sensorsTable.Columns["SensorNo"].DefaultValue       = SensorNo;
      // A new sensor starts with no ZigBee slot (-1) and a zero serial number.
      _sensorsTable.Columns["SlotZBID"].DefaultValue       = -1;
      _sensorsTable.Columns["SensorSerialNo"].DefaultValue = 0;    
    }  
    #endregion
  }// class MainForm : System.Windows.Forms.Form

  #endregion MainForm Class
}  // namespace EZConfig
