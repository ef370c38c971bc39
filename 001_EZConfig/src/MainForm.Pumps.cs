/*
 * Checks edits to pump rows, picks default values for the next new pump, and adds, saves and
 * deletes pumps through EZClient. Pumps_ColumnChanging tests each proposed value against the other
 * rows of _pumpsTable and the ZigBee device table, and passes any message to ProcessError.
 * SetPumpDefaults writes the DefaultValue of every pump column, which NewRow in AddPump then
 * copies. AddPump sets _populatingTables around its insert, so the column checks do not run on the
 * new row. DeletePump removes a pump's hoses before the pump, and removes the local row only after
 * the server accepts the delete.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using EZTech;

namespace EZConfig
{
		public partial class MainForm : System.Windows.Forms.Form{

			private void Pumps_ColumnChanging(object sender, System.Data.DataColumnChangeEventArgs e) {
				// Returns before any check while _populatingTables is set; AddPump sets it for its
				// own insert.
				if (_populatingTables) return;
				string sError = "";
				if(e.Column.ColumnName == "Number") {
					int iNumber = -1;
					// A value that fails to convert leaves -1, which fails the range test, so
					// non-numeric input is reported as out of range.
					try {iNumber = Convert.ToInt32(e.ProposedValue);} catch (System.Exception) {}
					if(iNumber < 1 || iNumber > 999) {
						sError = GetString(StrID.PumpNumberRange_ERR);
					}
					else {
						// Each uniqueness scan skips the row being edited by comparing IDs, so
						// setting a row to its own current value passes.
						int iID = (int)e.Row["ID"];
						foreach(DataRow dr in _pumpsTable.Rows) {
							if(iID != (int)dr["ID"] && iNumber == (int)dr["Number"]) {
								sError = GetString(StrID.PumpNumberUnique_ERR);
								break;
							}
						}
					}
				}
				else if(e.Column.ColumnName == "Name") {
					string sName = "";
					try {sName = Convert.ToString(e.ProposedValue).Trim();} catch (System.Exception) {}
					if(sName.Length == 0) {
						sError = GetString(StrID.NoPumpName_ERR);
					}
				}
				else if(e.Column.ColumnName == "PhysicalNumber") {
					short iPhysicalNumber = -1;
					try {iPhysicalNumber = Convert.ToInt16(e.ProposedValue);} catch (System.Exception) {}
					if(iPhysicalNumber < 1 || iPhysicalNumber > 999) {
						sError = GetString(StrID.PhysicalPumpNumberRange_ERR);
					}
					else {
						// Physical numbers are unique per side: 3/side 1 and 3/side 2 may coexist,
						// but a second 3/side 1 is refused.
						int iID = (int)e.Row["ID"];
						short iSide = (short)e.Row["Side"];
						foreach(DataRow dr in _pumpsTable.Rows) {
							if(iID != (int)dr["ID"] && iPhysicalNumber == (short)dr["PhysicalNumber"] && iSide == (short)dr["Side"]) {
								sError = GetString(StrID.PhysicalPumpNumberUnique_ERR);
								break;
							}
						}
					}
				}
				else if(e.Column.ColumnName == "Side") {
					// A side that fails to convert falls back to 1. It then goes through the same
					// physical-number and side pair check, using the row's stored physical number.
					short iSide = 1;
					try {iSide = Convert.ToInt16(e.ProposedValue);} catch (System.Exception) {}
					int iID = (int)e.Row["ID"];
					short iPhysicalNumber = (short)e.Row["PhysicalNumber"];
					foreach(DataRow dr in _pumpsTable.Rows) {
						if(iID != (int)dr["ID"] && iPhysicalNumber == (short)dr["PhysicalNumber"] && iSide == (short)dr["Side"]) {
							sError = GetString(StrID.PhysicalPumpNumberUnique_ERR);
							break;
						}
					}
				}
				else if(e.Column.ColumnName == "Address") {
					short iAddress = -1;
					try {iAddress = Convert.ToInt16(e.ProposedValue);} catch (System.Exception) {}
					if(iAddress < 1 || iAddress > 16) {
						sError = GetString(StrID.AddressRange_ERR);
					}
					else {
						// An address only clashes within the same slot and pump port. Address 5 on
						// slot 2, port 1 conflicts only with another row that has slot 2, port 1
						// and address 5.
						int iID = Convert.ToInt32(e.Row["ID"]);
						int iPumpPortID = Convert.ToInt32(e.Row["PumpPortID"]);
						int iSlotID = Convert.ToInt32(e.Row["SlotZBID"]);
						foreach(DataRow dr in _pumpsTable.Rows) {
							if(iID != (int)dr["ID"] &&
							   iAddress == (short)dr["Address"] &&
							   iSlotID == (int)dr["SlotZBID"] &&
							   iPumpPortID == (int)dr["PumpPortID"]) {
								sError = GetString(StrID.AddressUnique_ERR);
								break;
							}
						}
					}
				}
				else if(e.Column.ColumnName == "SlotZBID") {
					int iSlotID = Convert.ToInt32(e.ProposedValue);
					int iID = Convert.ToInt32(e.Row["ID"]);
					int iPumpPortID = Convert.ToInt32(e.Row["PumpPortID"]);
					short iAddress = Convert.ToInt16(e.Row["Address"]);
					// A slot from 1 to 4 is taken if a ZigBee device of one of four pump-slot type
					// groups occupies it. Each type maps to a slot by its offset in its group plus
					// one, so Indoor_Pump_3 gives 3. Other device types keep -1 and never match.
					foreach(DataRow dr in _ZigBeeTable.Rows) {
						int iSlot = -1;
						EZBDeviceType eType = (EZBDeviceType)(short)dr["DeviceType"];
						if(eType >= EZBDeviceType.LEDSign_Pump_1 && eType <= EZBDeviceType.LEDSign_Pump_4) {
							iSlot = (int)eType - (int)EZBDeviceType.LEDSign_Pump_1 + 1;
						}
						else if(eType >= EZBDeviceType.Indoor_Pump_1 && eType <= EZBDeviceType.Indoor_Pump_4) {
							iSlot = (int)eType - (int)EZBDeviceType.Indoor_Pump_1 + 1;
						}
						else if(eType >= EZBDeviceType.Pump_Status_1 && eType <= EZBDeviceType.Pump_Status_4) {
							iSlot = (int)eType - (int)EZBDeviceType.Pump_Status_1 + 1;
						}
						else if(eType >= EZBDeviceType.POS_Pump_1 && eType <= EZBDeviceType.POS_Pump_4) {
							iSlot = (int)eType - (int)EZBDeviceType.POS_Pump_1 + 1;
						}
						if(iSlot == iSlotID) {
							sError = GetString(StrID.SlotInUse_ERR);
							break;
						}
					}
					// A clash found here replaces a SlotInUse message, since only the last sError
					// is kept.
					foreach(DataRow dr in _pumpsTable.Rows) {
						if(iID != (int)dr["ID"] &&
						   iSlotID == (int)dr["SlotZBID"] &&
						   iAddress == (short)dr["Address"] &&
						   iPumpPortID == (int)dr["PumpPortID"]) {
							sError = GetString(StrID.AddressUnique_ERR);
							break;
						}
					}
					// When a mux slot is set (1 or more), it follows the new slot. A slot above 4
					// is copied into MuxSlotZBID. A slot from 1 to 4 clears the mux slot to -1 if
					// it equals the new slot or was above 4. For example, mux 2 with new slot 6
					// gives mux 6, mux 6 with new slot 3 gives -1, and mux 2 with new slot 3 stays
					// 2.
					int iMuxSlotZBID = (int)e.Row["MuxSlotZBID"];
					if(iMuxSlotZBID >= 1) {
						if(iSlotID > 4) {
							e.Row["MuxSlotZBID"] = iSlotID;
						}
						else if(iMuxSlotZBID == iSlotID || iMuxSlotZBID > 4) {
							e.Row["MuxSlotZBID"] = -1;
						}
					}
				}
				else if(e.Column.ColumnName == "MuxSlotZBID") {
					// Values below 1 mean no mux slot and pass. With a slot from 1 to 4, the mux
					// slot must also be 1 to 4 and differ from the slot. With a slot above 4, it
					// must equal the slot. So slot 2 with mux 3 passes, slot 2 with mux 2 is
					// refused, and slot 5 with mux 5 passes.
					int iMuxSlotZBID = Convert.ToInt32(e.ProposedValue);
					if(iMuxSlotZBID >= 1) {
						int iSlotZBID = (int)e.Row["SlotZBID"];
						if((iSlotZBID <= 4 && (iMuxSlotZBID > 4 || iMuxSlotZBID == iSlotZBID)) ||
						   (iSlotZBID > 4 && iMuxSlotZBID != iSlotZBID)) {
							sError = GetString(StrID.InvalidMuxSlot_ERR);
						}
					}
				}
				else if(e.Column.ColumnName == "PumpPortID") {
					int iPumpPortID = Convert.ToInt32(e.ProposedValue);
					int iID = Convert.ToInt32(e.Row["ID"]);
					short iAddress = Convert.ToInt16(e.Row["Address"]);
					int iSlotID = Convert.ToInt32(e.Row["SlotZBID"]);
					foreach(DataRow dr in _pumpsTable.Rows) {
						if(iID != (int)dr["ID"] &&
						   iAddress == (short)dr["Address"] &&
						   iSlotID == (int)dr["SlotZBID"] &&
						   iPumpPortID == (int)dr["PumpPortID"]) {
							sError = GetString(StrID.AddressUnique_ERR);
							break;
						}
					}
				}
				// A value refused above may not convert below, so its message is shown first.
				ProcessError(sError);
				{
					// Takes the proposed value for the column being changed and the stored value
					// for the others, so the protocol rules see the row as it would be after the
					// edit.
					int iID = Convert.ToInt32(e.Row["ID"]);
					int iPumpPortID = e.Column.ColumnName == "PumpPortID" ? Convert.ToInt32(e.ProposedValue) : Convert.ToInt32(e.Row["PumpPortID"]);
					int iSlotZBID = e.Column.ColumnName == "SlotZBID" ? Convert.ToInt32(e.ProposedValue) : Convert.ToInt32(e.Row["SlotZBID"]);
					short iAddress = e.Column.ColumnName == "Address" ? Convert.ToInt16(e.ProposedValue) : Convert.ToInt16(e.Row["Address"]);
					short iPumpType = e.Column.ColumnName == "PumpType" ? Convert.ToInt16(e.ProposedValue) : Convert.ToInt16(e.Row["PumpType"]);
					// Protocol 12 must use address 1, protocol 16 address 1 or 2, and both need a
					// slot above 4.
					short iProtocolType = _pumpType2ProtocolType[iPumpType];
					bool bIBMPump = iProtocolType == 12;
					bool bIBEPump = iProtocolType == 16;
					if(bIBMPump && iAddress != 1) {
						sError = GetString(StrID.IBMAddr_ERR);
					}
					else if(bIBEPump && iAddress != 1 && iAddress != 2) {
						sError = GetString(StrID.IBEAddr_ERR);
					}
					else if((bIBMPump || bIBEPump) && iSlotZBID <= 4) {
						sError = GetString(StrID.IBMonIRB_ERR);
					}
					else {
						// Counts the pumps sharing this slot and port, including this row, which
						// is why iRBCount starts at 1.
						int iIBMCount = bIBMPump ? 1 : 0;
						int iIBECount = bIBEPump ? 1 : 0;
						int iRBCount = 1;
						foreach(DataRow dr in _pumpsTable.Rows) {
							short iProtType;
							if(iID != (int)dr["ID"] && iSlotZBID == (int)dr["SlotZBID"] && iPumpPortID == (int)dr["PumpPortID"]) {
								iRBCount++;
								iProtType = _pumpType2ProtocolType[(short)dr["PumpType"]];
								if(iProtType == 12) {
									iIBMCount++;
								}
								if(iProtType == 16) {
									iIBECount++;
								}
							}
						}
						// A protocol-12 pump must be alone on its slot and port. With one other
						// pump, iRBCount is 2 and iIBMCount is 1, which is refused.
						if(iIBMCount > 1 || (iRBCount > 1 && iIBMCount == 1)) {
							sError = GetString(StrID.IBMUniqueIRB_ERR);
						}
						// Protocol-16 pumps allow at most two per slot and port, and no pumps of
						// other types. For example, two protocol-16 pumps plus one other gives
						// iRBCount 3, which is more than iIBECount 2, so it is refused. This
						// message replaces the protocol-12 message when both rules fail.
						if(iIBECount > 2 || (iIBECount > 0 && iRBCount > iIBECount)) {
							sError = GetString(StrID.IBEUniqueIRB_ERR);
						}
					}
					// sError is not cleared after the first ProcessError call. If that call
					// returns, an earlier message reaches ProcessError again unless a protocol
					// rule replaced it.
					ProcessError(sError);
				}
			}

			/// <summary>
			/// Sends every field of the row, keyed by ID and with the name trimmed, to
			/// EZClient.SetPumpPropertiesEx and returns GoodResult of its code. HasSaved and the
			/// buttons are updated before the call, whatever its outcome. Each column is cast
			/// directly, so a DBNull or a mismatched type throws InvalidCastException.
			/// </summary>
			private bool SavePump(DataRow dw) {
				SetButtonsEnabled();
				HasSaved = true;
				int iRet = EZClient.SetPumpPropertiesEx((int)dw["ID"], (int)dw["Number"], ((string)dw["Name"]).Trim(),
					(short)dw["PhysicalNumber"], (short)dw["Side"], (short)dw["Address"], (short)dw["PriceLevel1"], (short)dw["PriceLevel2"],
					(short)dw["PriceDisplayFormat"], (short)dw["VolumeDisplayFormat"], (short)dw["ValueDisplayFormat"],
					(short)dw["PumpType"], (int)dw["PumpPortID"], (int)dw["AttendantID"],
					(short)dw["AuthMode"], (short)dw["StackMode"], (short)dw["PrepayAllowed"], (short)dw["PreauthAllowed"],
					(int)dw["SlotZBID"], (int)dw["MuxSlotZBID"], (short)dw["PriceControl"], (short)dw["HasPreset"]);
				return GoodResult(iRet);
			}

			private void SetPumpDefaults() {
				// These starting values stand when _pumpsTable is empty.
				int ID = 1, Number = 1, SlotZBID = 1, iPumpPortID = 1;
				short iNextPhysicalNum = 1, iNextSide = 1, Address = 1, priceLevel1 = 1, priceLevel2 = 2, priceDispFormat = 2, volDispFormat = 10, valDispFormat = 10;
				short pumpType = _defaultPump, stackMode = 3, authMode = 3, prepayAllowed = 0, preauthAllowed = 0, priceControl = 1, hasPreset = 1;
				// For slots 1 to 4, holds the highest address in use and whether a ZigBee pump
				// device occupies the slot.
				short[] slotAddMax = new short[4];
				bool[] bSlotConfig = new bool[4];
				for(int ii = 0;ii < 4;ii++) {
					slotAddMax[ii] = 0;
					bSlotConfig[ii] = false;
				}
				foreach(DataRow dr in _ZigBeeTable.Rows) {
					EZBDeviceType eType = (EZBDeviceType)(short)dr["DeviceType"];
					if(eType >= EZBDeviceType.LEDSign_Pump_1 && eType <= EZBDeviceType.LEDSign_Pump_4) {
						bSlotConfig[(int)eType - (int)EZBDeviceType.LEDSign_Pump_1] = true;
					}
					else if(eType >= EZBDeviceType.Indoor_Pump_1 && eType <= EZBDeviceType.Indoor_Pump_4) {
						bSlotConfig[(int)eType - (int)EZBDeviceType.Indoor_Pump_1] = true;
					}
					else if(eType >= EZBDeviceType.Pump_Status_1 && eType <= EZBDeviceType.Pump_Status_4) {
						bSlotConfig[(int)eType - (int)EZBDeviceType.Pump_Status_1] = true;
					}
					else if(eType >= EZBDeviceType.POS_Pump_1 && eType <= EZBDeviceType.POS_Pump_4) {
						bSlotConfig[(int)eType - (int)EZBDeviceType.POS_Pump_1] = true;
					}
				}
				// ID and Number become one past the highest present, so numbers 1, 2 and 7 give 8.
				// The remaining settings, including slot, address, port and type, come from the
				// last row enumerated, so a new pump inherits them from that pump.
				foreach(DataRow dr in _pumpsTable.Rows) {
					if(ID <= (int)dr["ID"]) {
						ID = (int)dr["ID"] + 1;
					}
					if(Number <= (int)dr["Number"]) {
						Number = (int)dr["Number"] + 1;
					}
					SlotZBID = (int)dr["SlotZBID"];
					Address = (short)dr["Address"];
					// Only slots 1 to 4 are tracked. A higher slot would index past the
					// four-element array.
					if(SlotZBID <= 4 && slotAddMax[SlotZBID - 1] < Address) {
						slotAddMax[SlotZBID - 1] = Address;
					}
					// Picks the side after the highest physical number and side pair. Highest
					// 3/side 1 gives 3/side 2, and 3/side 2 gives 4/side 1.
					if(iNextPhysicalNum < (short)dr["PhysicalNumber"] ||
					   (iNextPhysicalNum == (short)dr["PhysicalNumber"] && iNextSide <= (short)dr["Side"])) {
						iNextPhysicalNum = (short)dr["PhysicalNumber"];
						if((short)dr["Side"] == 1) {
							iNextSide = 2;
						}
						else {
							iNextPhysicalNum++;
							iNextSide = 1;
						}
					}
					priceDispFormat = (short)dr["PriceDisplayFormat"];
					volDispFormat = (short)dr["VolumeDisplayFormat"];
					valDispFormat = (short)dr["ValueDisplayFormat"];
					pumpType = (short)dr["PumpType"];
					iPumpPortID = (int)dr["PumpPortID"];
					priceLevel1 = (short)dr["PriceLevel1"];
					priceLevel2 = (short)dr["PriceLevel2"];
					authMode = (short)dr["AuthMode"];
					stackMode = (short)dr["StackMode"];
					prepayAllowed = (short)dr["PrepayAllowed"];
					preauthAllowed = (short)dr["PreauthAllowed"];
					priceControl = (short)dr["PriceControl"];
					hasPreset = (short)dr["HasPreset"];
				}
				string sSection = "PumpType" + pumpType.ToString("000");
				DriverIni.GoToSection(sSection);
				DriverIni.GetValue("Name");
				try{
					Convert.ToInt16(DriverIni.GetValue("ProtocolType"));
				} catch {}
				{
					// If the last pump sits on a slot above 4, the new pump stays there with the
					// next address while that slot holds fewer than two pumps and its highest
					// address is below 16. For example, one pump at address 1 on slot 6 gives slot
					// 6, address 2. Otherwise the default falls back to the search from slot 1.
					if(SlotZBID > 4) {
						int iSlotCount = 0;
						short sMaxAddress = 0;
						foreach(DataRow dr in _pumpsTable.Rows) {
							if((int)dr["SlotZBID"] == SlotZBID) {
								iSlotCount++;
								if(sMaxAddress < (short)dr["Address"]) {
									sMaxAddress = (short)dr["Address"];
								}
							}
						}
						if(iSlotCount >= 2 || sMaxAddress >= 16) {
							SlotZBID = 1;
						}
						else {
							Address = (short)(sMaxAddress + 1);
						}
					}
					// Starting at SlotZBID, takes the first slot whose next address is at most 16
					// and that has no ZigBee pump device, wrapping from 4 to 1. If the search
					// returns to its start slot, that slot is used anyway. For example, if slot 2
					// is full at 16 and slot 3 is empty, the result is slot 3, address 1. The loop
					// is skipped when the slot is above 4.
					int iSlot = SlotZBID;
					while(SlotZBID <= 4) {
						Address = (short)(slotAddMax[iSlot - 1] + 1);
						if(Address <= 16 && !bSlotConfig[iSlot - 1]) {
							break;
						}
						iSlot++;
						if(iSlot > 4) {
							iSlot = 1;
						}
						if(iSlot == SlotZBID) {
							Address = (short)(slotAddMax[iSlot - 1] + 1);
							break;
						}
					}
					SlotZBID = iSlot;
					_pumpsTable.Columns["ID"].DefaultValue = ID;
					_pumpsTable.Columns["Number"].DefaultValue = Number;
					_pumpsTable.Columns["Name"].DefaultValue = GetString(StrID.DefPump_STR) + Number.ToString();
					_pumpsTable.Columns["PhysicalNumber"].DefaultValue = iNextPhysicalNum;
					_pumpsTable.Columns["Side"].DefaultValue = iNextSide;
					_pumpsTable.Columns["SlotZBID"].DefaultValue = SlotZBID;
					_pumpsTable.Columns["Address"].DefaultValue = Address;
					_pumpsTable.Columns["PriceLevel1"].DefaultValue = priceLevel1;
					_pumpsTable.Columns["PriceLevel2"].DefaultValue = priceLevel2;
					_pumpsTable.Columns["PriceDisplayFormat"].DefaultValue = priceDispFormat;
					_pumpsTable.Columns["VolumeDisplayFormat"].DefaultValue = volDispFormat;
					_pumpsTable.Columns["ValueDisplayFormat"].DefaultValue = valDispFormat;
					_pumpsTable.Columns["PumpType"].DefaultValue = pumpType;
					_pumpsTable.Columns["PumpPortID"].DefaultValue = iPumpPortID;
					_pumpsTable.Columns["AttendantID"].DefaultValue = -1;
					_pumpsTable.Columns["AuthMode"].DefaultValue = authMode;
					_pumpsTable.Columns["StackMode"].DefaultValue = stackMode;
					_pumpsTable.Columns["PrepayAllowed"].DefaultValue = prepayAllowed;
					_pumpsTable.Columns["PreauthAllowed"].DefaultValue = preauthAllowed;
					_pumpsTable.Columns["MuxSlotZBID"].DefaultValue = -1;
					_pumpsTable.Columns["PriceControl"].DefaultValue = priceControl;
					_pumpsTable.Columns["HasPreset"].DefaultValue = hasPreset;
				}
			}

			private void AddPump() {
				// Without any tanks, no pump is added.
				if(_tanksTable.Rows.Count == 0) {
					return;
				}
				_populatingTables = true;
				DataRow dw = _pumpsTable.NewRow();
				// The ID is read from the defaulted row before saving, because the hose setup and
				// row selection use it.
				int iID = (int)dw["ID"];
				// The pump is saved to the server first. The local row and its first hose are only
				// created if that save succeeds.
				if(SavePump(dw)) {
					AddRow(_pumpsTable, dw);
					SetHoseDefaults(iID);
					AddHose(iID);
					SetCurrentRow(iID);
					SetButtonsEnabled();
				}
				_populatingTables = false;
			}

			private void DeletePump() {
				if(_pumpsTable.Rows.Count <= 0) {
					return;
				}
				// Takes the pump ID from the first column of the grid's current row.
				int iPumpID = Convert.ToInt32(Grid[Grid.CurrentRowIndex, 0]);
				{
					short iNozzleCount = 0, iAuthorized = 0;
					int iPresetType = -1, iPresetValue = -1, iGradeID = -1;
					short iIdleGradeID = 0;
					string sPumpDesc = "", sIdleGradePrices = "";
					short iStatus = 0, iReserved = 0;
					double iRunningVolume = 0, iRunningValue = 0, iRunningPrice = 0;
					if(!GoodResult(EZClient.GetPumpStatus(iPumpID, ref iNozzleCount, ref iAuthorized, ref iPresetType, ref iPresetValue,
															ref iIdleGradeID, ref iGradeID, ref sPumpDesc, ref sIdleGradePrices,
															ref iStatus, ref iRunningVolume, ref iRunningValue, ref iRunningPrice, ref iReserved))) {
						return;
					}
					// A positive reserved count from the status query blocks the delete with an
					// error message. A failed query also aborts without deleting.
					if(iReserved > 0) {
						System.Windows.Forms.MessageBox.Show(this, GetString(StrID.PumpHasDeliveries_ERR), _EZConfigStr, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
				}
				foreach(DataRow dw in _pumpsTable.Rows) {
					if((int)dw["ID"] == iPumpID) {
						if(System.Windows.Forms.MessageBox.Show(this, GetString(StrID.DeleteConfirm_STR) + dw["Name"].ToString() + GetString(StrID.AndHoses_STR), _EZConfigStr, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes) {
							// Deletes the pump's hoses one by one until DeleteHose returns false,
							// then deletes the pump on the server.
							_parentID = iPumpID;
							while(DeleteHose(iPumpID, false)){};
							if(GoodResult(EZClient.DeletePump(iPumpID))) {
								LeaveLastRow();
								dw.Delete();
								// AcceptChanges removes the row marked Deleted from the table
								// instead of leaving it pending.
								_pumpsTable.AcceptChanges();
								SetButtonsEnabled();
							}
						}
						// Stops at the matching row whether or not the user confirmed.
						break;
					}
				}
			}
		}
}
