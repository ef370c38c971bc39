/*
 * Builds and validates the card-client, port and setup grids of the main form, and turns
 * card-client and setup edits into calls on EZClient. Both Select...Grid methods load their table,
 * leave only their own toolbar button pushed, and bind a DataView that forbids adding or deleting
 * rows through the grid. Each then installs a table style of column styles. The column-changing
 * handlers check proposed values and pass any error text to ProcessError. The card-client handler
 * also rewrites dependent fields and locks or unlocks the parent and odometer columns, which are
 * kept in fields. The shared _populatingTables flag switches these handlers off while code fills
 * rows, and _cardClientParentChanging stops SaveCardClient from sending while card-type side
 * effects are written.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using EZTech;
using System.Data;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Security.Cryptography;

namespace EZConfig
{
   public partial class MainForm : Form
   {
      #region Card Clients

      /// <summary>
      /// Validates a proposed card-client value before the DataTable commits it. Each column has
      /// its own rule, and the resulting message always reaches ProcessError at the end; the
      /// message is empty when the value passes. An accepted CardType change also rewrites the
      /// parent and odometer fields of the same row.
      /// </summary>
      private void CardClient_ColumnChanging(object sender, DataColumnChangeEventArgs e)
      {
         // Skips every check while code is filling tables, such as AddCardClient writing a new
         // row's ID and Number.
         if (_populatingTables) return;

         string strError = "";
         if (e.Column.ColumnName == "Number")
         {
            int number = -1;
            try
            {
               // A value that cannot be converted leaves number at -1, so it falls into the range
               // error below instead of escaping as an exception.
               number = Convert.ToInt32(e.ProposedValue);
            }
            catch (Exception)
            {
            }
            // Accepts 1 to 9999, which matches the four-character limit set on the Number column's
            // text box.
            if (number < 1 || number > 9999)
            {
               strError = GetString(StrID.ClientNumRange_ERR);
            }
            else
            {
               int id = (Int32)e.Row["ID"];
               // Uniqueness is checked against every other row, skipping the edited row by its ID,
               // so re-entering a client's own number passes. Example: with rows ID 5/Number 12
               // and ID 7/Number 20, changing ID 7 to 12 fails, while changing ID 5 to 12 passes.
               foreach (DataRow dr in _cardClientsTable.Rows)
               {
                  if ((id != (Int32)dr["ID"]) && (number == (Int32)dr["Number"]))
                  {
                     strError = GetString(StrID.ClientNumUnique_ERR);
                     break;
                  }
               }
            }
         }
         else if (e.Column.ColumnName == "Name")
         {
            string name = "";
            try
            {
               // Leading and trailing spaces don't count, so a name made only of spaces is
               // rejected as missing, as is a value that fails conversion.
               name = Convert.ToString(e.ProposedValue).Trim();
            }
            catch (Exception)
            {
            }
            if (name.Length == 0)
            {
               strError = GetString(StrID.NoClientName_ERR);
            }
         }
         else if (e.Column.ColumnName == "CardType")
         {
            int clientID = (Int32)e.Row["ID"];
            short oldType = (short)e.Row["CardType"];
            short newType = Convert.ToInt16(e.ProposedValue);

            // A client whose current type is 1 or 3 can be the parent of rows of type 4 or 6
            // respectively, linked through ParentID. While any such child row exists, the type
            // change is refused with CardLink_ERR. Example: client ID 9 of type 1 cannot change
            // type while a type-4 row has ParentID 9.
            if (oldType == 1 || oldType == 3)
            {
               foreach (DataRow dr in _cardClientsTable.Rows)
               {
                  if ((oldType == 1 && (short)dr["CardType"] == 4) || (oldType == 3 && (short)dr["CardType"] == 6))
                  {
                     if (clientID == (Int32)dr["ParentID"])
                     {
                        strError = GetString(StrID.CardLink_ERR);
                        break;
                     }
                  }
               }
            }

            // The side effects below run only when the type change was accepted.
            if (strError == "")
            {
               // Set while the dependent fields below are written; SaveCardClient returns true
               // without sending anything while it is set.
               _cardClientParentChanging = true;

               // Types in the ECardType range GARAGE through AND have a parent. For these, the
               // parent combo is refiltered for the new type, the row takes its first matching ID,
               // and the column becomes editable unless clients are read-only. Any other type gets
               // ParentID -1 and a cleared, locked parent column.
               if (newType >= (int)ECardType.GARAGE && newType <= (int)ECardType.AND)
               {
                  _cardClientParentLB.AddTableLinkFilter(newType);
                  e.Row["ParentID"] = _cardClientParentLB.FirstID();
                  _cardClientParentLB.ReadOnly = ClientsReadOnly;
               }
               else
               {
                  _cardClientParentLB.Clear();
                  e.Row["ParentID"] = -1;
                  _cardClientParentLB.ReadOnly = true;
               }

               // Only the EZODO type keeps the EZOdo, Odometer and Factor columns editable. Other
               // types have these fields reset and locked. The reset strings pass this handler's
               // own EZOdo, Odometer and Factor checks, and the DataTable converts them to the
               // types that SaveCardClient later reads back as double and Int32.
               if (newType == (int)ECardType.EZODO)
               {
                  _cardClientEZOdo.ReadOnly = ClientsReadOnly;
                  _cardClientOdometer.ReadOnly = ClientsReadOnly;
                  _cardClientFactor.ReadOnly = ClientsReadOnly;
               }
               else
               {
                  e.Row["EZOdo"] = "0000/00";
                  _cardClientEZOdo.ReadOnly = true;

                  e.Row["Odometer"] = "0.0";
                  _cardClientOdometer.ReadOnly = true;

                  e.Row["Factor"] = "1";
                  _cardClientFactor.ReadOnly = true;
               }

               _cardClientParentChanging = false;
            }
         }
         else if (e.Column.ColumnName == "Tag")
         {
            string tag = "";
            try
            {
               // The tag is upper-cased, so hex digits a-f are accepted in either case, and any
               // other character is rejected. An empty tag passes because the loop never runs.
               // Example: "1a2b" becomes "1A2B" and passes, while "12G4" fails at G.
               tag = Convert.ToString(e.ProposedValue).Trim().ToUpper();
            }
            catch (Exception)
            {
            }

            for (int n = 0; n < tag.Length; n++)
            {
               if ((tag[n] < '0' || tag[n] > '9') && (tag[n] < 'A' || tag[n] > 'F'))
               {
                  strError = GetString(StrID.Tag_ERR);
                  break;
               }
            }
         }
         else if (e.Column.ColumnName == "EZOdo")
         {
            string ezodo = ((string)e.ProposedValue).Trim().ToUpper();

            // An empty serial is allowed. Otherwise, after trimming, it must be exactly four
            // digits, a slash and two digits, e.g. "1234/56". The default "0000/00" written for
            // non-EZODO types fits this pattern.
            if (ezodo != "")
            {
               if (ezodo.Length != 7 || ezodo[0] < '0' || ezodo[0] > '9'
                                     || ezodo[1] < '0' || ezodo[1] > '9'
                                     || ezodo[2] < '0' || ezodo[2] > '9'
                                     || ezodo[3] < '0' || ezodo[3] > '9'
                                     || ezodo[4] != '/'
                                     || ezodo[5] < '0' || ezodo[5] > '9'
                                     || ezodo[6] < '0' || ezodo[6] > '9')
                  strError = GetString(StrID.InvalidSerial_ERR);
            }
         }
         else if (e.Column.ColumnName == "Odometer")
         {
            // Any conversion failure, such as non-numeric text, reports OdoInvalid_ERR, while a
            // parsable negative value reports OdoRange_ERR. Zero is allowed.
            try
            {
               double odometer = Convert.ToDouble(e.ProposedValue);
               if (odometer < 0)
                  strError = GetString(StrID.OdoRange_ERR);
            }
            catch (Exception)
            {
               strError = GetString(StrID.OdoInvalid_ERR);
            }
         }
         else if (e.Column.ColumnName == "Factor")
         {
            int factor = -1;
            try
            {
               // Values that can't be converted to a short, such as text or 40000, land in
               // FactorInvalid_ERR. Converted values outside 1 to 9999 give FactorRange_ERR.
               factor = Convert.ToInt16(e.ProposedValue);
               if (factor < 1 || factor > 9999)
                  strError = GetString(StrID.FactorRange_ERR);
            }
            catch (Exception)
            {
               strError = GetString(StrID.FactorInvalid_ERR);
            }
         }

         // Called for every column, including those without a rule; an empty string means the
         // value passed.
         ProcessError(strError);
      }

      /// <summary>
      /// Sends every field of the row to EZClient.SetCardClientPropertiesEx4 in one call, trimming
      /// the text fields, and returns whether GoodResult accepts the result code. HasSaved is set
      /// before the call, whatever its outcome.
      /// </summary>
      private bool SaveCardClient(DataRow dr)
      {
         if (_cardClientParentChanging) return true;

         SetButtonsEnabled();

         Int32 parentID = (Int32)dr["ParentID"];

         HasSaved = true;
         return GoodResult(EZClient.SetCardClientPropertiesEx4((Int32)dr["ID"],
            (Int32)dr["Number"], ((string)dr["Name"]).Trim(), ((string)dr["Tag"]).Trim(),
            (Int16)dr["Enabled"], (Int16)dr["Pricelevel"],
            ((string)dr["Plate"]).Trim(), ((string)dr["IDNumber"]).Trim(), ((string)dr["ShortName"]).Trim(), ((string)dr["Password"]).Trim(),
            (Int16)dr["GradeType"], (Int16)dr["CardType"], (Int16)dr["LimitType"], (double)dr["Limit"], (Int16)dr["EntryType"],
            (DateTime)dr["ExpirationDate"], parentID, (string)dr["EZOdo"],
            (double)dr["Odometer"], (Int32)dr["Factor"]));
      }

      /// <summary>
      /// Creates the client on the EZClient side first, with default values and a far-future
      /// expiration date. It then fills a local row with the ID and number returned and sends that
      /// row back through SaveCardClient. The row is added to the table and selected only if both
      /// calls succeed. _populatingTables stays set throughout, so the column validators don't run
      /// on the partly filled row.
      /// </summary>
      private void AddCardClient()
      {
         _populatingTables = true;
         DataRow dr = _cardClientsTable.NewRow();

         Int32 newID = 0;
         Int32 newNumber = 0;

         if (GoodResult(EZClient.AddCardClient(ref newID, ref newNumber, "*Client", "", 1, 1, "", "", "", "", 0, 1, 1, 0, 1, new DateTime(2099, 12, 31), -1, "0000/00", 0, 1)))
         {
            dr["ID"] = newID;
            dr["Number"] = newNumber;
            // The local name adds the assigned number to the default, e.g. "*Client 17", and
            // SaveCardClient then sends this longer name.
            dr["Name"] = "*Client " + newNumber;
            if (SaveCardClient(dr))
            {
               AddRow(_cardClientsTable, dr);
               SetCurrentRow(newID);
               SetButtonsEnabled();
            }
         }
         _populatingTables = false;
      }

      private void DeleteCardClient()
      {
         // An empty table has no current grid row to read, so there is nothing to delete.
         if (_cardClientsTable.Rows.Count <= 0) return;

         // Column 0 of the grid is the hidden, zero-width ID column added first in
         // SelectCardClientGrid, so this reads the selected client's ID.
         Int32 id = Convert.ToInt32(Grid[Grid.CurrentRowIndex, 0]);
         foreach (DataRow dr in _cardClientsTable.Rows)
         {
            if ((Int32)dr["ID"] == id)
            {
               // Asks for confirmation showing the client's name. The local row is removed only
               // after the user answers Yes and EZClient.DeleteCardClient succeeds.
               if (MessageBox.Show(this, GetString(StrID.DeleteConfirm_STR) + dr["Name"].ToString() + "\" ?", _EZConfigStr, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
               {
                  if (GoodResult(EZClient.DeleteCardClient(id)))
                  {
                     LeaveLastRow();
                     dr.Delete();
                     // Delete only marks the row as deleted; AcceptChanges removes it from the
                     // table at once.
                     _cardClientsTable.AcceptChanges();
                     SetButtonsEnabled();
                  }
               }
               // Leaves the loop after the matching row, deleted or not, because deleting changes
               // the collection being enumerated.
               break;
            }
         }
      }

      /// <summary>
      /// Switches the shared Grid to the card-client table and builds its column styles. The parent
      /// combo and the three odometer columns are kept in fields, so that CardClient_ColumnChanging
      /// can lock or unlock them later.
      /// </summary>
      private void SelectCardClientGrid()
      {
         // Stops without touching the grid or buttons if the table can't be loaded.
         if (!LoadCardClients())
            return;

         PortsButton.Pushed = false;
         GradesButton.Pushed = false;
         TanksButton.Pushed = false;
         PumpsButton.Pushed = false;
         AttendantsButton.Pushed = false;
         ZigBeeButton.Pushed = false;
         CardClientsButton.Pushed = true;
         SensorsButton.Pushed = false;
         ProductsButton.Pushed = false;
         SetupButton.Pushed = false;

         DataGridTextBoxColumn tbc;
         DataGridComboBoxColumn cbc;
         DataGridTimePickerColumn tpc;
         DataView cardClientsView = new DataView(_cardClientsTable);
         cardClientsView.AllowDelete = false;
         cardClientsView.AllowNew = false;

         Grid.DataSource = cardClientsView;
         Grid.CaptionText = GetString(StrID.CardClients_STR);

         DataGridTableStyle cardClientsTS = new DataGridTableStyle();
         // Must match the DataTable's name for the style to apply to the bound view.
         cardClientsTS.MappingName = "CardClients";
         cardClientsTS.AlternatingBackColor = Color.LightGray;
         cardClientsTS.PreferredRowHeight = _preferredRowHeight;

         tbc = new DataGridTextBoxColumn();
         tbc.MappingName = "ID";
         tbc.HeaderText = "ID";
         tbc.ReadOnly = true;
         // Zero width hides the ID while keeping it as grid column 0, which DeleteCardClient
         // reads.
         tbc.Width = 0;
         cardClientsTS.GridColumnStyles.Add(tbc);

         tbc = new DataGridTextBoxColumn();
         tbc.MappingName = "Number";
         tbc.HeaderText = GetString(StrID.Number_STR);
         tbc.ReadOnly = ClientsReadOnly;
         tbc.Width = 70;
         tbc.TextBox.MaxLength = 4;
         tbc.Format = "D";
         tbc.Alignment = HorizontalAlignment.Center;
         cardClientsTS.GridColumnStyles.Add(tbc);

         tbc = new DataGridTextBoxColumn();
         tbc.MappingName = "Name";
         tbc.HeaderText = GetString(StrID.Name_STR);
         tbc.ReadOnly = ClientsReadOnly;
         tbc.Width = 80;
         tbc.TextBox.MaxLength = 20;
         tbc.Alignment = HorizontalAlignment.Left;
         cardClientsTS.GridColumnStyles.Add(tbc);

         tbc = new DataGridTextBoxColumn();
         tbc.MappingName = "IDNumber";
         tbc.HeaderText = GetString(StrID.IDNumber_STR);
         tbc.ReadOnly = ClientsReadOnly;
         tbc.Width = 120;
         tbc.TextBox.MaxLength = 20;
         tbc.Alignment = HorizontalAlignment.Left;
         cardClientsTS.GridColumnStyles.Add(tbc);

         tbc = new DataGridTextBoxColumn();
         tbc.MappingName = "ShortName";
         tbc.HeaderText = GetString(StrID.ShortName_STR);
         tbc.ReadOnly = ClientsReadOnly;
         tbc.TextBox.MaxLength = 10;
         tbc.Width = 80;
         tbc.ReadOnly = ClientsReadOnly;
         tbc.Alignment = HorizontalAlignment.Left;
         cardClientsTS.GridColumnStyles.Add(tbc);

         tbc = new DataGridTextBoxColumn();
         tbc.MappingName = "Password";
         tbc.HeaderText = GetString(StrID.Password_STR);
         tbc.ReadOnly = ClientsReadOnly;
         tbc.TextBox.MaxLength = 10;
         tbc.Width = 80;
         tbc.ReadOnly = ClientsReadOnly;
         tbc.Alignment = HorizontalAlignment.Left;
         cardClientsTS.GridColumnStyles.Add(tbc);

         tbc = new DataGridTextBoxColumn();
         tbc.MappingName = "Tag";
         tbc.HeaderText = GetString(StrID.TagNo_STR);
         // Tag editability follows TagsReadOnly rather than ClientsReadOnly, so it is set
         // separately from the other client columns.
         tbc.ReadOnly = TagsReadOnly;
         tbc.Width = 80;
         tbc.TextBox.MaxLength = 10;
         tbc.Alignment = HorizontalAlignment.Left;
         cardClientsTS.GridColumnStyles.Add(tbc);

         cbc = new DataGridComboBoxColumn();
         cbc.AddItem(0, GetString(StrID.No_STR));
         cbc.AddItem(1, GetString(StrID.Yes_STR));
         cbc.MappingName = "Enabled";
         cbc.HeaderText = GetString(StrID.Enabled_STR);
         cbc.ReadOnly = ClientsReadOnly;
         cbc.Width = 100;
         cardClientsTS.GridColumnStyles.Add(cbc);

         // Counts the column styles added so far, which is the index the CardType column takes
         // next; this index is passed to the parent combo.
         int firstListItem = cardClientsTS.GridColumnStyles.Count;

         cbc = new DataGridComboBoxColumn();
         cbc.AddItem(1, GetString(StrID.VehicleCard_STR));
         cbc.AddItem(3, GetString(StrID.DriverCard_STR));
         cbc.AddItem(4, GetString(StrID.SecondVehicleCard_STR));
         // Card type 5 is listed only when the attendants table has rows. Type 7 is listed only
         // when HasProducts is set and the products table has rows.
         if (_attendantsTable.Rows.Count > 0)
         {
            cbc.AddItem(5, GetString(StrID.SecondAttendantCard_STR));
         }
         cbc.AddItem(6, GetString(StrID.SecondDriverCard_STR));
         if (HasProducts && _productsTable.Rows.Count > 0)
         {
            cbc.AddItem(7, GetString(StrID.SecondProductCard_STR));
         }
         cbc.MappingName = "CardType";
         cbc.HeaderText = GetString(StrID.CardType_STR);
         cbc.ReadOnly = ClientsReadOnly;
         cbc.Width = 170;
         cardClientsTS.GridColumnStyles.Add(cbc);

         // The parent combo receives the clients, attendants and products tables and the CardType
         // column name. It starts with the filter for type 1, and AddTableLinkFilter refilters it
         // whenever CardType changes.
         _cardClientParentLB = new DataGridComboBoxColumn("none", Grid, _cardClientsTable, _attendantsTable, _productsTable, "CardType", firstListItem);
         _cardClientParentLB.AddTableLinkFilter((short)1);
         _cardClientParentLB.MappingName = "ParentID";
         _cardClientParentLB.HeaderText = GetString(StrID.ParentCard_STR);
         _cardClientParentLB.ReadOnly = ClientsReadOnly;
         _cardClientParentLB.Width = 150;
         cardClientsTS.GridColumnStyles.Add(_cardClientParentLB);

         tpc = new DataGridTimePickerColumn(false, true);
         tpc.MappingName = "ExpirationDate";
         tpc.HeaderText = GetString(StrID.ExpirationDate_STR);
         tpc.ReadOnly = ClientsReadOnly;
         tpc.Width = 100;
         tpc.Alignment = HorizontalAlignment.Center;
         cardClientsTS.GridColumnStyles.Add(tpc);

         // The price column appears only with two or more price levels, and lists levels 1 up to
         // _priceLevels, never beyond 4. Example: three levels give Level 1 to Level 3.
         if (_priceLevels >= 2)
         {
            cbc = new DataGridComboBoxColumn();
            cbc.AddItem(1, GetString(StrID.Level_STR) + " 1");
            cbc.AddItem(2, GetString(StrID.Level_STR) + " 2");
            if (_priceLevels >= 3)
               cbc.AddItem(3, GetString(StrID.Level_STR) + " 3");
            if (_priceLevels >= 4)
               cbc.AddItem(4, GetString(StrID.Level_STR) + " 4");
            cbc.MappingName = "PriceLevel";
            cbc.HeaderText = GetString(StrID.Price_STR);
            cbc.ReadOnly = ClientsReadOnly;
            cbc.Width = 100;
            cardClientsTS.GridColumnStyles.Add(cbc);
         }

         tbc = new DataGridTextBoxColumn();
         tbc.MappingName = "Plate";
         tbc.HeaderText = GetString(StrID.NumberPlate_STR);
         tbc.ReadOnly = ClientsReadOnly;
         tbc.Width = 100;
         tbc.TextBox.MaxLength = 10;
         tbc.Alignment = HorizontalAlignment.Left;
         cardClientsTS.GridColumnStyles.Add(tbc);

         cbc = new DataGridComboBoxColumn();
         int count = 0;
         // over allocate list
         string[] listStrings = new string[128];
         int[] listStringsNumber = new int[128];
         // Reads the Name of sections GradeType00 to GradeType127, skipping empty names, and keeps
         // the names sorted case-insensitively by insertion: each new name shifts larger names one
         // place right. Equal names keep their read order. With one entry at most per section, the
         // 128-slot arrays can't overflow. Example: 00 "Diesel" then 01 "Apple" gives Apple(1),
         // Diesel(0).
         for (int n = 0; n < 128; n++)
         {
            string section = "GradeType" + n.ToString("00");
            ATGIni.GoToSection(section);
            string name = ATGIni.GetValue("Name");
            if (name.Length > 0)
            {
               int m;
               for (m = count; m > 0; m--)
               {
                  if (String.Compare(listStrings[m - 1], name, StringComparison.OrdinalIgnoreCase) <= 0)
                     break;
                  listStrings[m] = listStrings[m - 1];
                  listStringsNumber[m] = listStringsNumber[m - 1];
               }
               listStringsNumber[m] = n;
               listStrings[m] = name;
               count++;
            }
         }
         for (int n = 0; n < count; n++)
         {
            // Combo values are section numbers, so the stored GradeType is a section number, while
            // the display order is alphabetical.
            cbc.AddItem(listStringsNumber[n], listStrings[n]);
         }
         cbc.MappingName = "GradeType";
         cbc.HeaderText = GetString(StrID.GradeType_STR);
         cbc.ReadOnly = ClientsReadOnly;
         cbc.Width = 140;
         cardClientsTS.GridColumnStyles.Add(cbc);

         cbc = new DataGridComboBoxColumn();
         cbc.AddItem(1, GetString(StrID.NoLimit_STR));
         cbc.AddItem(2, GetString(StrID.ValueLimit_STR));
         cbc.AddItem(3, GetString(StrID.VolumeLimit_STR));
         cbc.MappingName = "LimitType";
         cbc.HeaderText = GetString(StrID.LimitType_STR);
         cbc.ReadOnly = ClientsReadOnly;
         cbc.Width = 100;
         cardClientsTS.GridColumnStyles.Add(cbc);

         tbc = new DataGridTextBoxColumn();
         tbc.MappingName = "Limit";
         tbc.HeaderText = GetString(StrID.Limit_STR);
         tbc.ReadOnly = ClientsReadOnly;
         tbc.Width = 80;
         tbc.Format = "N2";
         tbc.Alignment = HorizontalAlignment.Right;
         cardClientsTS.GridColumnStyles.Add(tbc);

         cbc = new DataGridComboBoxColumn();
         cbc.AddItem(1, GetString(StrID.NoEntry_STR));
         cbc.AddItem(2, GetString(StrID.OdoEntry_STR));
         cbc.AddItem(3, GetString(StrID.DriverIDEntry_STR));
         cbc.AddItem(4, GetString(StrID.OdoDriverIDEntry_STR));
         cbc.AddItem(5, GetString(StrID.OtherEntry_STR));
         cbc.AddItem(6, GetString(StrID.OtherOdoEntry_STR));
         cbc.AddItem(7, GetString(StrID.OtherDriverIDEntry_STR));
         cbc.AddItem(8, GetString(StrID.OtherOdoDriverIDEntry_STR));
         cbc.AddItem(9, GetString(StrID.LimitEntry_STR));
         cbc.AddItem(10, GetString(StrID.LimitOdoEntry_STR));
         cbc.AddItem(11, GetString(StrID.LimitDriverIDEntry_STR));
         cbc.AddItem(12, GetString(StrID.LimitOdoDriverIDEntry_STR));
         cbc.AddItem(13, GetString(StrID.LimitOtherEntry_STR));
         cbc.AddItem(14, GetString(StrID.LimitOtherOdoEntry_STR));
         cbc.AddItem(15, GetString(StrID.LimitOtherDriverIDEntry_STR));
         cbc.AddItem(16, GetString(StrID.LimitOtherOdoDriverIDEntry_STR));
         cbc.MappingName = "EntryType";
         cbc.HeaderText = GetString(StrID.EntryType_STR);
         cbc.ReadOnly = ClientsReadOnly;
         cbc.Width = 140;
         cardClientsTS.GridColumnStyles.Add(cbc);

         _cardClientEZOdo = new DataGridTextBoxColumn();
         _cardClientEZOdo.MappingName = "EZOdo";
         _cardClientEZOdo.HeaderText = GetString(StrID.EZOdo_STR);
         _cardClientEZOdo.Width = 100;
         // The EZOdo, Odometer and Factor columns start read-only unless EZOdo is licensed and
         // clients are editable; later CardType changes set their ReadOnly again.
         _cardClientEZOdo.ReadOnly = ClientsReadOnly || !_EZOdoLicensed;
         _cardClientEZOdo.TextBox.MaxLength = 9;
         _cardClientEZOdo.Alignment = HorizontalAlignment.Left;
         cardClientsTS.GridColumnStyles.Add(_cardClientEZOdo);

         _cardClientOdometer = new DataGridTextBoxColumn();
         _cardClientOdometer.MappingName = "Odometer";
         _cardClientOdometer.HeaderText = GetString(StrID.Odometer_STR);
         _cardClientOdometer.ReadOnly = ClientsReadOnly || !_EZOdoLicensed;
         _cardClientOdometer.Width = 80;
         _cardClientOdometer.Format = "N1";
         _cardClientOdometer.Alignment = HorizontalAlignment.Right;
         cardClientsTS.GridColumnStyles.Add(_cardClientOdometer);

         _cardClientFactor = new DataGridTextBoxColumn();
         _cardClientFactor.MappingName = "Factor";
         _cardClientFactor.HeaderText = GetString(StrID.Factor_STR);
         _cardClientFactor.ReadOnly = ClientsReadOnly || !_EZOdoLicensed;
         _cardClientFactor.Width = 80;
         _cardClientFactor.TextBox.MaxLength = 4;
         _cardClientFactor.Format = "D";
         _cardClientFactor.Alignment = HorizontalAlignment.Right;
         cardClientsTS.GridColumnStyles.Add(_cardClientFactor);

         // Old styles are cleared before the new one is added, so the grid holds a single table
         // style.
         Grid.TableStyles.Clear();
         HideTabs();

         Grid.TableStyles.Add(cardClientsTS);

         SetButtonsEnabled();

         _currentCardClientID = -1;
         SelectCardClientRow(0);
      }
      #endregion

      #region Ports

      /// <summary>
      /// Switches the shared Grid to the ports table. Number and Name are always read-only, while
      /// the protocol and serial columns follow PortsReadOnly.
      /// </summary>
      private void SelectPortsGrid()
      {
         if (!LoadPorts())
            return;

         PortsButton.Pushed = true;
         GradesButton.Pushed = false;
         TanksButton.Pushed = false;
         PumpsButton.Pushed = false;
         AttendantsButton.Pushed = false;
         CardClientsButton.Pushed = false;
         ZigBeeButton.Pushed = false;
         SensorsButton.Pushed = false;
         ProductsButton.Pushed = false;
         SetupButton.Pushed = false;

         DataGridTextBoxColumn tbc;
         DataGridComboBoxColumn cbc;
         DataView portsView = new DataView(_portsTable);
         portsView.AllowDelete = false;
         portsView.AllowNew = false;

         Grid.DataSource = portsView;
         Grid.CaptionText = GetString(StrID.Ports_STR);

         DataGridTableStyle portsTS = new DataGridTableStyle();
         portsTS.MappingName = "Ports";
         portsTS.AlternatingBackColor = Color.LightGray;
         portsTS.PreferredRowHeight = _preferredRowHeight;

         tbc = new DataGridTextBoxColumn();
         tbc.MappingName = "ID";
         tbc.HeaderText = "ID";
         tbc.ReadOnly = true;
         tbc.Width = 0;
         portsTS.GridColumnStyles.Add(tbc);

         tbc = new DataGridTextBoxColumn();
         tbc.MappingName = "Number";
         tbc.HeaderText = GetString(StrID.Number_STR);
         tbc.Width = 70;
         tbc.ReadOnly = true;
         tbc.Alignment = HorizontalAlignment.Center;
         portsTS.GridColumnStyles.Add(tbc);

         _portPortNameCol = new DataGridTextBoxColumn();
         _portPortNameCol.MappingName = "Name";
         _portPortNameCol.HeaderText = GetString(StrID.Name_STR);
         _portPortNameCol.Width = 120;
         _portPortNameCol.ReadOnly = true;
         _portPortNameCol.Alignment = HorizontalAlignment.Left;
         portsTS.GridColumnStyles.Add(_portPortNameCol);

         cbc = new DataGridComboBoxColumn();
         // Protocol value 1 is the fixed "not installed" entry, and the named protocols come from
         // sections Protocol002 to Protocol127.
         cbc.AddItem(1, GetString(StrID.NotInstalled_STR));

         int count = 0;
         // over allocate list
         string[] listStrings = new string[128];
         int[] listStringsNumber = new int[128];
         // Uses the same case-insensitive insertion sort as the grade types, with section numbers
         // as combo values.
         for (int n = 2; n < 128; n++)
         {
            string section = "Protocol" + n.ToString("000");
            DriverIni.GoToSection(section);
            string name = DriverIni.GetValue("Name");
            if (name.Length > 0)
            {
               int m;
               for (m = count; m > 0; m--)
               {
                  if (String.Compare(listStrings[m - 1], name, StringComparison.OrdinalIgnoreCase) <= 0)
                     break;
                  listStrings[m] = listStrings[m - 1];
                  listStringsNumber[m] = listStringsNumber[m - 1];
               }
               listStringsNumber[m] = n;
               listStrings[m] = name;
               count++;
            }
            // With HasMVC, the loop stops at the first section that has a name, so only one
            // protocol is listed besides "not installed".
            if (HasMVC && count >= 1)
               break;
         }
         for (int n = 0; n < count; n++)
         {
            cbc.AddItem(listStringsNumber[n], listStrings[n]);
         }
         cbc.MappingName = "ProtocolID";
         cbc.HeaderText = GetString(StrID.Protocol_STR);
         cbc.Width = 200;
         cbc.ReadOnly = PortsReadOnly;
         portsTS.GridColumnStyles.Add(cbc);

         _portSerialNoCol = new DataGridTextBoxColumn();
         _portSerialNoCol.MappingName = "SerialNo";
         _portSerialNoCol.HeaderText = GetString(StrID.Serial_STR);
         _portSerialNoCol.Width = 100;
         _portSerialNoCol.ReadOnly = PortsReadOnly;
         _portSerialNoCol.TextBox.MaxLength = 9;
         _portSerialNoCol.Alignment = HorizontalAlignment.Left;
         portsTS.GridColumnStyles.Add(_portSerialNoCol);

         Grid.TableStyles.Clear();
         Grid.TableStyles.Add(portsTS);

         HideTabs();

         SetButtonsEnabled();
      }
      #endregion

      #region Setup
      /// <summary>
      /// Sets defaults for new setup rows: 0 for Number and empty strings for the four text
      /// columns.
      /// </summary>
      private void SetSetupDefaults()
      {
         _setupTable.Columns["Number"].DefaultValue = 0;
         _setupTable.Columns["Name"].DefaultValue = "";
         _setupTable.Columns["Options"].DefaultValue = "";
         _setupTable.Columns["Default"].DefaultValue = "";
         _setupTable.Columns["Hint"].DefaultValue = "";
      }

      void Setup_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
      {
      }

      /// <summary>
      /// Outside table population, each committed column change is sent at once through SaveSetup.
      /// </summary>
      void Setup_ColumnChanged(object sender, System.Data.DataColumnChangeEventArgs e)
      {
         if (_populatingTables) return;

         SaveSetup(e.Row);
      }

      /// <summary>
      /// Validates only the Options column, using the INI item whose index is the row's Number. The
      /// rule depends on INIKeyType: L needs an integer and D a current-culture number, each within
      /// Minimum to Maximum, and S needs a length of at most MaxLength. O is not checked here. A
      /// failure reports the item's own ErrMsg. Example: L with range 1 to 10 rejects 12.
      /// </summary>
      void Setup_ColumnChanging(object sender, DataColumnChangeEventArgs e)
      {
         if (_populatingTables) return;

         string strError = "";
         if (e.Column.ColumnName == "Options")
         {
            int iniItem = (Int32)e.Row["Number"];
            switch (_iniItems[iniItem].INIKeyType)
            {
               case "O":
               {
                  break;
               }
               case "L":
               {
                  int checkValue = Convert.ToInt32(e.ProposedValue);
                  if (checkValue < _iniItems[iniItem].Minimum || checkValue > _iniItems[iniItem].Maximum)
                  {
                     strError = _iniItems[iniItem].ErrMsg;
                  }
                  break;
               }
               case "D":
               {
                  // Parsed with the current culture, which matches how SaveSetup parses D values.
                  double checkValue = Convert.ToDouble(e.ProposedValue, Application.CurrentCulture);
                  if (checkValue < _iniItems[iniItem].Minimum || checkValue > _iniItems[iniItem].Maximum)
                  {
                     strError = _iniItems[iniItem].ErrMsg;
                  }
                  break;
               }
               case "S":
               {
                  if (e.ProposedValue.ToString().Length > _iniItems[iniItem].MaxLength)
                  {
                     strError = _iniItems[iniItem].ErrMsg;
                  }
                  break;
               }
            }
         }

         ProcessError(strError);
      }

      /// <summary>
      /// Sends one setup row's value to EZClient.SetIniValueEx when it differs from the cached INI
      /// item value. Returns true when there is nothing to process: no item list, an index outside
      /// it, or a null item. Returns false when the value is unchanged, an option index is out of
      /// range, or GoodResult rejects the call.
      /// </summary>
      private bool SaveSetup(DataRow dr)
      {
         SetButtonsEnabled();

         int iniItem = (Int32)dr["Number"];
         string newValue = "";

         if (_iniItems == null)
            return true;

         if (iniItem >= 0 && iniItem < _iniItems.Length)
         {
            if (_iniItems[iniItem] == null)
               return true;

            int checkValue;
            double dCheckValue, dCurrentValue;
            int iCheckValue, iCurrentValue;

            switch (_iniItems[iniItem].INIKeyType)
            {
               case "O":
               {
                  // For O items, Options holds an index into OptionValues, and the chosen text is
                  // compared case-insensitively with the current value. Example: with OptionValues
                  // "No" and "Yes" and Value "no", index 1 sends "Yes", while index 0 changes
                  // nothing.
                  checkValue = Convert.ToInt32(dr["Options"]);
                  if (checkValue < 0 || checkValue >= _iniItems[iniItem].OptionsCount)
                     return false;
                  if (_iniItems[iniItem].Value.ToLower() != _iniItems[iniItem].OptionValues[checkValue].ToLower())
                  {
                     _iniItems[iniItem].Value = _iniItems[iniItem].OptionValues[checkValue];
                     newValue = _iniItems[iniItem].Value;
                  }
                  else
                     return false;
                  break;
               }
               case "S":
               {
                  if (_iniItems[iniItem].Value != dr["Options"].ToString().Trim())
                  {
                     _iniItems[iniItem].Value = dr["Options"].ToString().Trim();
                     newValue = _iniItems[iniItem].Value;
                  }
                  else
                     return false;
                  break;
               }
               case "D":
               {
                  // The cached Value keeps the current-culture text, while the value sent is
                  // formatted with DefCulture, so the two can differ in decimal separator.
                  dCheckValue = Convert.ToDouble(dr["Options"].ToString(), Application.CurrentCulture);
                  dCurrentValue = Convert.ToDouble(_iniItems[iniItem].Value, Application.CurrentCulture);
                  if (dCheckValue != dCurrentValue)
                  {
                     _iniItems[iniItem].Value = dCheckValue.ToString(Application.CurrentCulture);
                     newValue = dCheckValue.ToString(DefCulture);
                  }
                  else
                     return false;
                  break;
               }
               case "L":
               {
                  iCheckValue = Convert.ToInt32(dr["Options"].ToString());
                  iCurrentValue = Convert.ToInt32(_iniItems[iniItem].Value);
                  if (iCheckValue != iCurrentValue)
                  {
                     _iniItems[iniItem].Value = iCheckValue.ToString();
                     newValue = _iniItems[iniItem].Value;
                  }
                  else
                     return false;
                  break;
               }
            }

            // The cached Value was already updated above, so it holds the new value even when this
            // call fails.
            if (!GoodResult(EZClient.SetIniValueEx(_iniItems[iniItem].INIFile, _iniItems[iniItem].INISection, _iniItems[iniItem].INIKey, newValue)))
               return false;
         }
         return true;
      }
      #endregion

      #region Misc

      private string PackIPAddress(string strIP)
      {
         string packIP = "";
         string[] oldIP = strIP.Split(chrSeparators, 4);
         if (oldIP.Length != 4)
            return "0.0.0.0";

         const short MAX_IP_PART = 255;

         foreach (string ipPart in oldIP)
         {
            if (ipPart.Length > 3)
               return "0.0.0.0";

            Int32 ipVal = Int32.Parse(ipPart);
            if (ipVal > MAX_IP_PART)
               return "0.0.0.0";

            if (packIP.Length > 0)
               packIP += ".";
            packIP += ipVal.ToString();
         }

         return packIP;
      }

      private string UnPackIPAddress(string strIP)
      {
         string packIP = "";
         string[] oldIP = strIP.Split(chrSeparators, 4);
         if (oldIP.Length != 4)
            return "000.000.000.000";

         const short MAX_IP_PART = 255;

         foreach (string ipPart in oldIP)
         {
            if (ipPart.Length > 3)
               return "000.000.000.000";

            Int32 ipVal = Int32.Parse(ipPart);
            if (ipVal > MAX_IP_PART)
               return "000.000.000.000";

            if (packIP.Length > 0)
               packIP += ".";
            packIP += ipVal.ToString("00#");
         }

         return packIP;
      }
      #endregion
   }
}
