/*
 * Drives the configuration form's network, setup, grade, grade-price and tank views. Each
 * Select…Grid method loads its table, marks one toolbar button, binds a DataView with add and
 * delete turned off to the shared Grid, and installs a table style of columns. Grid edits reach
 * the server through DataTable events: ColumnChanging handlers validate and pass an error text to
 * ProcessError, while ColumnChanged and RowChanged handlers write the row with EZClient calls. The
 * shared _populatingTables flag mutes those handlers while code inserts rows itself. Set…Defaults
 * methods keep column DefaultValues pointing at the next free ID, number or price level, so NewRow
 * starts from them.
 */
#region Using

using System;
using System.Collections;					// ArrayList
using System.Data;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using ZenteVio;

#endregion Using

namespace EZConfig
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Returns true when strIP splits on chrSeparators into at least four fields, each with at
        /// most three characters and parsing as an Int32. Only field length and the integer parse
        /// decide the result. Example: an empty string gives a single empty field and returns false
        /// at the count check.
        /// </summary>
        private bool ValidIPAddress(string strIP)
        {
            bool retVal = true;
            string packedIp = "";

            // Split with a count of 4 returns at most four pieces, the last holding the unsplit
            // remainder, so any extra fields end up inside the fourth piece and are tested
            // together with it.
            string[] strArray = strIP.Split(chrSeparators, 4);
            if (strArray.Length < 4)
                return false;

            short maxLen = 255;
            foreach (string strFld in strArray)
            {
                if (strFld.Length > 3)
                {
                    retVal = false;
                    break;
                }

                int fldVal;
                if (Int32.TryParse(strFld, out fldVal) == false)
                {
                    retVal = false;
                    break;
                }

                if (fldVal > maxLen && packedIp.Length != 0)
                    packedIp = packedIp + ".";

                packedIp = packedIp + fldVal.ToString();
            }
            return retVal;
        }

        /// <summary>
        /// Reads the server's TCP/IP settings only while _loggedOn, and a return of 0 from
        /// GetTCPIPConfig counts as success. The nine server-side controls are enabled together
        /// only on success. Their values are either filled from the reply or cleared, so the
        /// disabled panel is left empty rather than showing earlier settings.
        /// </summary>
        private void LoadEZForecourtIPConfig()
        {
            string ipAddr = "";
            string subnet = "";
            string gateway = "";
            string dns = "";
            short enableDHCP = 0;
            string deviceName = "";

            bool communicating = false;

            if (_loggedOn)
            {
                if (EZClient.GetTCPIPConfig(ref ipAddr, ref subnet, ref gateway, ref dns, ref enableDHCP, ref deviceName) == 0)
                    communicating = true;
            }

            EZServerDeviceNameTB.Enabled = communicating;
            EZServerDHCPCB.Enabled = communicating;
            EZServerIPAddress.Enabled = communicating;
            EZServerSubnetMaskTB.Enabled = communicating;
            EZServerGatewayTB.Enabled = communicating;
            EZServerDNSTB.Enabled = communicating;
            EZServerReloadBN.Enabled = communicating;
            EZServerSaveBN.Enabled = communicating;
            EZServerResetBN.Enabled = communicating;

            if (communicating)
            {
                EZServerDeviceNameTB.Text = deviceName;
                // The server reports DHCP as a short flag; any nonzero value checks the box.
                EZServerDHCPCB.Checked = (enableDHCP != 0);
                EZServerIPAddress.Text = UnPackIPAddress(ipAddr);
                EZServerSubnetMaskTB.Text = UnPackIPAddress(subnet);
                EZServerGatewayTB.Text = UnPackIPAddress(gateway);
                EZServerDNSTB.Text = UnPackIPAddress(dns);
            }
            else
            {
                EZServerDeviceNameTB.Text = "";
                EZServerDHCPCB.Checked = false;
                EZServerIPAddress.Text = "";
                EZServerSubnetMaskTB.Text = "";
                EZServerGatewayTB.Text = "";
                EZServerDNSTB.Text = "";
            }
        }

        /// <summary>
        /// Fills the client and server TCP/IP tab and the license-key group with localized
        /// captions. It then reads the saved server name from the client INI file's Server section
        /// and picks one of three address modes from it.
        /// </summary>
        private void SetupIPAddressTab()
        {
            EZClientConfigGB.Text = GetString(StrID.EZFClient_TCPIP_STR);
            EZServerConfigGB.Text = GetString(StrID.EZFServer_TCPIP_STR);

            this.IPLocalRB.Text = GetString(StrID.LocalIPAddress_STR);
            this.IPByNameRB.Text = GetString(StrID.IPByName_STR);
            this.IPFixedRB.Text = GetString(StrID.FixedIPAddress_STR);
            this.EZForecourtPlusDefBN.Text = GetString(StrID.EZFPlusDef_STR);
            this.VisionDefBN.Text = GetString(StrID.VisionDef_STR);
            this.EZClientReloadBN.Text = GetString(StrID.Reload_STR);
            this.EZClientSaveBN.Text = GetString(StrID.Save_STR);
            this.EZClientConnectBN.Text = GetString(StrID.Connect_STR);

            this.DeviceNameLB.Text = GetString(StrID.DeviceName_STR);
            this.EZServerDHCPCB.Text = GetString(StrID.DHCP_STR);
            this.IPAddressLB.Text = GetString(StrID.IPAddress_STR);
            this.SubNetMaskLB.Text = GetString(StrID.SubNetMask_STR);
            this.GatewayLB.Text = GetString(StrID.Gateway_STR);
            this.DNSServerLB.Text = GetString(StrID.DNS_STR);

            this.EZServerReloadBN.Text = GetString(StrID.Reload_STR);
            this.EZServerSaveBN.Text = GetString(StrID.Save_STR);
            this.EZServerResetBN.Text = GetString(StrID.Reset_STR);

            this.LicenseKeyGB.Text = GetString(StrID.LicenseKeyConfig_STR);
            this.LicenseKeyLB.Text = GetString(StrID.licenseKey_STR);
            this.ExpiryDateLB.Text = GetString(StrID.ExpiryDate_STR);
            this.SerialNoLB.Text = GetString(StrID.SerialNo_STR);
            this.LicenseSerialNoLB.Text = GetString(StrID.LicenseSerialNo_STR);
            this.KeyStateLB.Text = GetString(StrID.LicenseState_STR);
            this.LicensedForLB.Text = GetString(StrID.LicensedFor_STR);
            this.ReloadKeyBN.Text = GetString(StrID.Reload_STR);
            this.SaveKeyBN.Text = GetString(StrID.Save_STR);
            this.VerifyKeyBN.Text = GetString(StrID.Verify_STR);

            // ValidatingType makes each masked box try to parse its text as a System.Net.IPAddress
            // when it is validated.
            EZClientIPAddressTB.ValidatingType = typeof(System.Net.IPAddress);
            EZServerIPAddress.ValidatingType = typeof(System.Net.IPAddress);
            EZServerSubnetMaskTB.ValidatingType = typeof(System.Net.IPAddress);
            EZServerDNSTB.ValidatingType = typeof(System.Net.IPAddress);
            EZServerGatewayTB.ValidatingType = typeof(System.Net.IPAddress);

            CINIFile EZClientIni = new CINIFile(EZClientININame);
            EZClientIni.GoToSection("Server");

            // The value is upper-cased and trimmed before comparison, so "<local>" and "<LOCAL>"
            // take the same branch, and a device name is shown upper-cased below.
            this.ServerName = EZClientIni.GetValue("name").ToUpper().Trim();

            // Loopback or the <LOCAL> marker selects local mode; a value passing ValidIPAddress
            // selects fixed-address mode; anything else is treated as a device name. Only the text
            // box that matches the chosen mode stays enabled. Example: an empty name fails
            // ValidIPAddress, so the by-name branch runs and shows an empty device name.
            if (ServerName == "<LOCAL>" || ServerName == "127.0.0.1")
            {
                IPLocalRB.Checked = true;
                EZClientIPAddressTB.Text = "";
                EZClientIPAddressTB.Enabled = false;
                EZClientDeviceNameTB.Text = "";
                EZClientDeviceNameTB.Enabled = false;
            }
            else if (ValidIPAddress(ServerName) == true)
            {
                IPFixedRB.Checked = true;
                EZClientIPAddressTB.Text = UnPackIPAddress(ServerName);
                EZClientIPAddressTB.Enabled = true;
                EZClientDeviceNameTB.Text = "";
                EZClientDeviceNameTB.Enabled = false;
            }
            else
            {
                IPByNameRB.Checked = true;
                EZClientIPAddressTB.Text = "";
                EZClientIPAddressTB.Enabled = false;
                EZClientDeviceNameTB.Text = ServerName;
                EZClientDeviceNameTB.Enabled = true;
            }

            // Saving the client settings is allowed only when logged on, and in that state the
            // connect button's caption switches to the reconnect text.
            EZClientSaveBN.Enabled = this._loggedOn;
            EZClientConnectBN.Text = this._loggedOn ? GetString(StrID.ReConnect_STR) : GetString(StrID.Connect_STR);
        }

        /// <summary>
        /// Refreshes the IP tab, the server TCP/IP panel and the key description first, so these
        /// update even when LoadSetup then fails and the method returns with the grid unchanged. On
        /// success it binds _setupTable and ends with ShowTabs, whereas the grade views call
        /// HideTabs.
        /// </summary>
        private void SelectSetupGrid()
        {
            SetupIPAddressTab();
            LoadEZForecourtIPConfig();
            LoadKeyDescription(1);

            if (!LoadSetup())
            {
                return;
            }

            // Exactly one toolbar button is left pushed, marking which table the shared Grid now
            // shows.
            PortsButton.Pushed = false;
            GradesButton.Pushed = false;
            TanksButton.Pushed = false;
            PumpsButton.Pushed = false;
            AttendantsButton.Pushed = false;
            CardClientsButton.Pushed = false;
            ZigBeeButton.Pushed = false;
            SensorsButton.Pushed = false;
            ProductsButton.Pushed = false;
            SetupButton.Pushed = true;

            DataGridTextBoxColumn textBoxColumn;

            //
            // Setup Data Grid.
            //
            DataView view = new DataView(_setupTable);
            // Rows cannot be added or deleted through this view; only cells in columns that are
            // not read-only can change.
            view.AllowDelete = false;
            view.AllowNew = false;
            Grid.DataSource = view;
            Grid.CaptionText = GetString(StrID.Setup_STR);

            DataGridTableStyle tableStyle = new DataGridTableStyle();
            // The DataGrid applies this style only if its MappingName matches the name of the
            // bound DataTable; otherwise it shows default columns.
            tableStyle.MappingName = "Setup";
            tableStyle.AlternatingBackColor = Color.LightGray;
            tableStyle.PreferredRowHeight = _preferredRowHeight;

            //
            // Number
            //
            textBoxColumn = new DataGridTextBoxColumn();
            textBoxColumn.MappingName = "Number";
            textBoxColumn.HeaderText = GetString(StrID.Number_STR);
            // Width 0 keeps the Number column in the style but hides it from view.
            textBoxColumn.Width = 0;
            textBoxColumn.ReadOnly = true;
            textBoxColumn.Alignment = HorizontalAlignment.Center;
            tableStyle.GridColumnStyles.Add(textBoxColumn);

            //
            // Section
            //
            textBoxColumn = new DataGridTextBoxColumn();
            textBoxColumn.MappingName = "Section";
            textBoxColumn.HeaderText = GetString(StrID.Section_STR);
            textBoxColumn.Width = 80;
            textBoxColumn.ReadOnly = true;
            textBoxColumn.Alignment = HorizontalAlignment.Left;
            tableStyle.GridColumnStyles.Add(textBoxColumn);

            //
            // Name
            //
            textBoxColumn = new DataGridTextBoxColumn();
            textBoxColumn.MappingName = "Name";
            textBoxColumn.HeaderText = GetString(StrID.Name_STR);
            textBoxColumn.Width = 160;
            textBoxColumn.ReadOnly = true;
            textBoxColumn.Alignment = HorizontalAlignment.Left;
            tableStyle.GridColumnStyles.Add(textBoxColumn);

            //
            // Options
            //
            _iniValuesLB = new DataGridComboBoxColumn(_iniItems, Grid);
            _iniValuesLB.MappingName = "Options";
            _iniValuesLB.HeaderText = GetString(StrID.Options_STR);
            _iniValuesLB.Width = 200;
            _iniValuesLB.ReadOnly = false;
            tableStyle.GridColumnStyles.Add(_iniValuesLB);

            //
            // Default
            //
            DataGridComboBoxColumn col1 = new DataGridComboBoxColumn(_iniItems, Grid);
            col1.MappingName = "Default";
            col1.HeaderText = GetString(StrID.Default_STR);
            col1.Width = 170;
            col1.ReadOnly = true;
            tableStyle.GridColumnStyles.Add(col1);


            //
            // Hint
            //
            textBoxColumn = new DataGridTextBoxColumn();
            textBoxColumn.MappingName = "Hint";
            textBoxColumn.HeaderText = GetString(StrID.Hint_STR);
            textBoxColumn.Width = 395;
            textBoxColumn.ReadOnly = true;
            textBoxColumn.Alignment = HorizontalAlignment.Left;
            tableStyle.GridColumnStyles.Add(textBoxColumn);

            //
            // Add Style
            //
            tableStyle.AllowSorting = false;
            // Clearing first leaves only the new style, since the same Grid hosts every table
            // view.
            Grid.TableStyles.Clear();
            Grid.TableStyles.Add(tableStyle);

            ShowTabs();
            SetButtonsEnabled();
        }


        /// <summary>
        /// Ignored while _populatingTables is set, so rows inserted by code are not written back. A
        /// deleted price row only refreshes the column defaults for its grade, while an added row
        /// is sent to the server through SaveGradePrice.
        /// </summary>
        private void GradePrices_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (_populatingTables)
                return;

            switch (e.Action)
            {
                case DataRowAction.Delete:
                    int gradeID = (int)e.Row["ID"];
                    SetGradePriceDefaults(gradeID);
                    break;
                case DataRowAction.Add:
                    SaveGradePrice(e.Row);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Any committed cell change in a price row is saved to the server at once, with no
        /// batching.
        /// </summary>
        private void GradePrices_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (_populatingTables)
                return;

            SaveGradePrice(e.Row);
        }

        /// <summary>
        /// Runs before a value is stored and checks only Price; the resulting message, empty when
        /// valid, goes to ProcessError.
        /// </summary>
        private void GradePrices_ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            if (_populatingTables)
                return;

            string Error = "";

            switch (e.Column.ColumnName)
            {
                case "Price":
                    double val = -1;
                    try
                    {
                        val = Convert.ToDouble(e.ProposedValue);
                    }
                    catch (System.Exception)
                    {
                    }

                    if (val <= 0.0 || val>= 10000000.0)
                        Error = GetString(StrID.PriceRange_ERR);
                    break;
            }

            ProcessError(Error);
        }

        /// <summary>
        /// Removes the one price row holding the grade's highest level and returns true only when a
        /// row was removed. The first pass finds that level, starting from 1, and the second
        /// removes the matching row. Example: with levels 1, 2 and 3, level 3 is removed; later
        /// calls remove 2, then 1, and the next returns false. With no rows for the grade, nothing
        /// matches and it returns false.
        /// </summary>
        private bool DeleteGradePrice(int GradeID, bool Confirm)
        {
            short MaxLevel = 1;
            foreach (DataRow rw in _gradePricesTable.Rows)
            {
                if ((int)rw["ID"] != GradeID)
                    continue;

                if ((short)rw["Level"] > MaxLevel)
                    MaxLevel = (short)rw["Level"];
            }

            foreach (DataRow rw in _gradePricesTable.Rows)
            {
                if ((int)rw["ID"] != GradeID)
                    continue;

                if ((short)rw["Level"] != MaxLevel)
                    continue;

                // With Confirm, the user must agree and the server must accept a price of 0 for
                // that level before the local row is removed; refusing either leaves the row and
                // returns false. Without Confirm, as DeleteGrade uses it, only the local row is
                // removed and the server is not called.
                if (Confirm)
                {
                    if (MessageBox.Show(this, GetString(StrID.DeletePrice_STR) +
                        MaxLevel.ToString() + " ?", _EZConfigStr, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        break;
                    }
                }
				if (Confirm)
				{
					if (!GoodResult(EZClient.SetGradePrice((int)rw["ID"], (short)rw["Level"], 0)))
						break;
				}
				LeaveLastRow();
				// Delete followed by AcceptChanges removes the row from the table at once.
				// Returning right after keeps the loop from enumerating the altered Rows
				// collection.
				rw.Delete();
				_gradePricesTable.AcceptChanges();
				SetButtonsEnabled();
				return true;
			}
			return false;
		}

		/// <summary>
		/// IDs below 1 are ignored. _populatingTables is set around the insert so that table events
		/// raised while the row is added return early instead of saving it again. NewRow takes the
		/// ID, Level and Price defaults from SetGradePriceDefaults, and the row is added only if
		/// the server accepts it.
		/// </summary>
		private void AddGradePrice(int GradeID)
		{
			if (GradeID < 1)
				return;

			_populatingTables = true;
			DataRow rw = _gradePricesTable.NewRow();
			// SaveGradePrice recomputes the defaults before the new row is in the table, so it
			// does not change this row's values.
			if (SaveGradePrice(rw))
			{
				AddRow(_gradePricesTable, rw);
				SetButtonsEnabled();
				// _maxPriceLevel only grows here, tracking the highest level added.
				if ((short)rw["Level"] > _maxPriceLevel)
					_maxPriceLevel = (short)rw["Level"];
			}
			_populatingTables = false;
		}

        /// <summary>
        /// Sets the column defaults for a grade's next price row: Level becomes one above the
        /// grade's highest level, and Price copies that level's price. With no rows, the defaults
        /// are level 1 at 0.1. Example: rows at level 1 priced 1.50 and level 2 priced 1.60 give
        /// Level 3 and Price 1.60, whatever their order in the table.
        /// </summary>
        private void SetGradePriceDefaults(int GradeID)
        {
			short Level = 1;
			double Price = 0.1;
            foreach (DataRow rw in _gradePricesTable.Rows)
            {
                if ((int)rw["ID"] == GradeID && (short)rw["Level"] >= Level)
                {
					// Raising Level past the current row means only a later row with a higher
					// level can replace these values, so the loop ends on the maximum.
					Level = (short)((short)rw["Level"] + 1);
					Price = (double)rw["Price"];
                }
            }

            _gradePricesTable.Columns["ID"].DefaultValue = GradeID;
            _gradePricesTable.Columns["Level"].DefaultValue = Level;
            _gradePricesTable.Columns["Price"].DefaultValue = Price;
         }

		/// <summary>
		/// Refreshes the grade's defaults, sets HasSaved, and writes ID, Level and Price with
		/// SetGradePrice; it returns what GoodResult makes of the reply.
		/// </summary>
		private bool SaveGradePrice(DataRow rw)
		{
			SetGradePriceDefaults((int)rw["ID"]);
			HasSaved = true;
			return GoodResult(EZClient.SetGradePrice((int)rw["ID"], (short)rw["Level"], (double)rw["Price"]));
		}

		/// <summary>
		/// Shows only the prices of GradeID through a RowFilter and records the grade in _parentID.
		/// Level is fixed, while Price is editable unless PricesReadOnly is set and is shown with
		/// _priceFormat.
		/// </summary>
		private void SelectGradePricesGrid(int GradeID)
		{
			//
			//	Setup Data Grid
			//
			DataView view = new DataView(_gradePricesTable);
			view.AllowDelete = false;
			view.AllowNew = false;
			// The filter is an expression on the ID column; for example, GradeID 4 gives "ID = 4".
			view.RowFilter = "ID = " + GradeID.ToString();
			Grid.DataSource = view;

			// The caption uses the grade's name; if no grade has this ID, the caption keeps its
			// previous text.
			foreach (DataRow rw in _gradesTable.Rows)
			{
				if ((int)rw["ID"] == GradeID)
				{
					Grid.CaptionText = GetString(StrID.PricesFor_STR) + (string)rw["Name"] + "'";
					break;
				}
			}

			DataGridTableStyle tableStyle = new DataGridTableStyle();
			tableStyle.MappingName = "Prices";
			tableStyle.AlternatingBackColor = Color.LightGray;
			tableStyle.PreferredRowHeight = _preferredRowHeight;

			DataGridTextBoxColumn textBoxColumn;

			// ID
			textBoxColumn = new DataGridTextBoxColumn();
			textBoxColumn.MappingName = "ID";
			textBoxColumn.HeaderText = "ID";
			textBoxColumn.ReadOnly = true;
			textBoxColumn.Width = 0;
			tableStyle.GridColumnStyles.Add(textBoxColumn);

			// Level
			textBoxColumn = new DataGridTextBoxColumn();
			textBoxColumn.MappingName = "Level";
			textBoxColumn.HeaderText = GetString(StrID.Level_STR);
			textBoxColumn.ReadOnly = true;
			textBoxColumn.Width = 80;
			textBoxColumn.Alignment = HorizontalAlignment.Center;
			tableStyle.GridColumnStyles.Add(textBoxColumn);

			// Price
			textBoxColumn = new DataGridTextBoxColumn();
			textBoxColumn.MappingName = "Price";
			textBoxColumn.HeaderText = GetString(StrID.Price_STR);
			textBoxColumn.ReadOnly = PricesReadOnly;
			textBoxColumn.Width = 80;
			textBoxColumn.Format = _priceFormat;
			textBoxColumn.Alignment = HorizontalAlignment.Right;
			tableStyle.GridColumnStyles.Add(textBoxColumn);

			// Add Style
			Grid.TableStyles.Clear();
			HideTabs();
			Grid.TableStyles.Add(tableStyle);

			_parentID = GradeID;
			SetButtonsEnabled();
		}

        #region Grades

        /// <summary>
        /// Follows the price handler's pattern: it is ignored while populating, a deleted row is
        /// removed on the server with DeleteGrade and the grade defaults are recomputed, and an
        /// added row is saved.
        /// </summary>
        private void Grades_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (_populatingTables)
                return;

            switch (e.Action)
            {
                case DataRowAction.Delete:
                    GoodResult(EZClient.DeleteGrade((int)e.Row["ID"]));
                    SetGradeDefaults();
                    break;
                case DataRowAction.Add:
                    SaveGrade(e.Row);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Any committed cell change saves the whole grade row at once.
        /// </summary>
        private void Grades_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (_populatingTables)
                return;

            SaveGrade(e.Row);
        }

        /// <summary>
        /// Validates Number, Name and GradeShortName before they are stored; a GradeCode value
        /// raises no error here.
        /// </summary>
        private void Grades_ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            if (_populatingTables)
                return;

            String Error = "";

            switch (e.Column.ColumnName)
            {
                case "Number":
                    {
                        // Starting at -1 makes unparseable input fail the same check as zero or a
                        // negative number.
                        int Number = -1;
                        try
                        {
                            Number = Convert.ToInt32(e.ProposedValue);
                        }
                        catch (System.Exception)
                        {
                        }

                        if (Number <= 0)
                            Error = GetString(StrID.GradeNumber_ERR);
                        else
                        {
                            // A number must be unique among grades, and the row's own ID is
                            // skipped so re-entering its current number passes. Example: with
                            // grades ID 1 and ID 2 numbered 1 and 2, setting grade 2's number to 1
                            // is rejected, while setting it to 2 is accepted.
                            int ID = (int)e.Row["ID"];
                            foreach (DataRow rw in _gradesTable.Rows)
                            {
                                if (ID != (int)rw["ID"] && Number == (int)rw["Number"])
                                {
                                    Error = GetString(StrID.GradeNumberUnique_ERR);
                                    break;
                                }
                            }
                        }

                        break;
                    }
                case "Name":
                    {
                        string name = "";
                        try
                        {
                            // Trimming means text made only of spaces counts as empty.
                            name = Convert.ToString(e.ProposedValue).Trim();
                        }
                        catch (System.Exception)
                        {
                        }

                        if (name.Length == 0)
                            Error = GetString(StrID.NoGradeName_ERR);
                        break;
                    }
                case "GradeShortName":
                    {
                        string name = "";
                        try
                        {
                            name = Convert.ToString(e.ProposedValue).Trim();
                        }
                        catch (System.Exception)
                        {
                        }

                        // The short name must be 1 to 10 characters after trimming, matching the
                        // column's MaxLength of 10.
                        if (name.Length == 0)
                            Error = GetString(StrID.NoShortGradeName_ERR);
                        else if (name.Length > 10)
                            Error = GetString(StrID.ShortGradeNameLen_ERR);
                        break;
                    }
                case "GradeCode":
                    {
                        string name = "";
                        try
                        {
                            name = Convert.ToString(e.ProposedValue).Trim();
                        }
                        catch (System.Exception)
                        {
                        }

                        break;
                    }
            }
            ProcessError(Error);
        }

        /// <summary>
        /// Computes one above the highest ID and, separately, one above the highest Number, so gaps
        /// are not reused. Example: IDs 1, 2, 5 with numbers 1, 2, 3 give ID 6 and Number 4, and
        /// both default names become the default grade-name text followed by 4. An empty table
        /// gives ID 1 and Number 1.
        /// </summary>
        private void SetGradeDefaults()
        {
            //
            // Get next available ID and grade number
            //
            int ID = 1;
            int GradeNumber = 1;

            foreach (DataRow rw in _gradesTable.Rows)
            {
                if ((int)rw["ID"] >= ID)
                    ID = (int)rw["ID"] + 1;
                if ((int)rw["Number"] >= GradeNumber)
                    GradeNumber = (int)rw["Number"] + 1;
            }

            //
            // Set new item defaults
            //
            _gradesTable.Columns["ID"].DefaultValue = ID;
            _gradesTable.Columns["Number"].DefaultValue = GradeNumber;
            _gradesTable.Columns["Name"].DefaultValue = GetString(StrID.DefGradeName_STR) + GradeNumber.ToString();
            _gradesTable.Columns["GradeShortName"].DefaultValue = GetString(StrID.DefGradeName_STR) + GradeNumber.ToString();
            _gradesTable.Columns["GradeCode"].DefaultValue = "";
            _gradesTable.Columns["GradeType"].DefaultValue = 0;
        }

        /// <summary>
        /// Calls SetButtonsEnabled and sets HasSaved before writing, whether or not the write
        /// succeeds. Each string is trimmed, and the casts unbox, so the columns must hold exactly
        /// int, string and short values; a DBNull in any of them throws InvalidCastException.
        /// </summary>
        private bool SaveGrade(DataRow rw)
        {
            SetButtonsEnabled();
            HasSaved = true;
            return GoodResult(EZClient.SetGradePropertiesEx((int)rw["ID"], (int)rw["Number"],
                ((string)rw["Name"]).Trim(), ((string)rw["GradeShortName"]).Trim(),
                ((string)rw["GradeCode"]).Trim(), (short)rw["GradeType"]));
        }

        /// <summary>
        /// Creates a grade from the current defaults and, once the server accepts it, adds it along
        /// with one price row per price level. The ID is read from the new row before saving
        /// because it comes from the ID column's default. Example: with _priceLevels 2, the grade
        /// gets level 1 at 0.1 and level 2 copying that 0.1.
        /// </summary>
        private void AddGrade()
        {
            _populatingTables = true;
            DataRow rw = _gradesTable.NewRow();
            int GradeID = (int)rw["ID"];
            if (SaveGrade(rw))
            {
                AddRow(_gradesTable, rw);
                //
                // Add a price for each price level
                //
                for (short i = 1; i <= _priceLevels; ++i)
                {
                    // Each pass recomputes the defaults, so the next AddGradePrice creates the
                    // level after the last one added.
                    SetGradePriceDefaults(GradeID);
                    AddGradePrice(GradeID);
                }
                SetCurrentRow(GradeID);
                SetButtonsEnabled();
            }
            _populatingTables = false;
        }

        private void DeleteGrade()
        {
            // The row count check guards the CurrentRowIndex lookup against an empty table.
            if (_gradesTable.Rows.Count <= 0)
                return;

            // Column 0 of the grid is the hidden ID column, so this reads the selected grade's ID.
            int id = Convert.ToInt32(Grid[Grid.CurrentRowIndex, 0]);

            //
            // Check in tanks table before deleting
            //
            foreach (DataRow rw in _tanksTable.Rows)
            {
                // A grade used by any tank cannot be deleted; the user is told and nothing
                // changes.
                if ((int)rw["TankGradeID"] == id)
                {
                    MessageBox.Show(this, GetString(StrID.DeleteTank_ERR),
                        _EZConfigStr, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            foreach (DataRow rw in _gradesTable.Rows)
            {
                if ((int)rw["ID"] == id)
                {
                    if (MessageBox.Show(this, GetString(StrID.DeleteConfirm_STR) +
                        rw["Name"].ToString() + "\" ?", _EZConfigStr, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        break;
                    }

                    // _parentID is set to this grade before its prices are removed, as
                    // SelectGradePricesGrid also does for the grade it shows.
                    _parentID = id;

                    // Removes the grade's price rows one level at a time, highest first, until
                    // DeleteGradePrice reports none left; with Confirm false, these rows are
                    // removed only locally. The grade is then deleted on the server, and its local
                    // row is removed only if that call succeeds.
                    while (DeleteGradePrice(id, false))
                    {
                    }

                    if (!GoodResult(EZClient.DeleteGrade(id)))
                        break;

                    LeaveLastRow();
                    rw.Delete();
                    _gradesTable.AcceptChanges();
                    SetButtonsEnabled();
                    break;
                }
            }
        }

		/// <summary>
		/// Loads grades, binds them to the Grid and builds the column styles, with editing of every
		/// visible column following GradesReadOnly. It ends by selecting the row for GradeID.
		/// </summary>
		private void SelectGradesGrid(int GradeID)
		{
			if (!LoadGrades())
				return;

			PortsButton.Pushed = false;
			GradesButton.Pushed = true;
			TanksButton.Pushed = false;
			PumpsButton.Pushed = false;
			AttendantsButton.Pushed = false;
			CardClientsButton.Pushed = false;
			ZigBeeButton.Pushed = false;
			SensorsButton.Pushed = false;
			ProductsButton.Pushed = false;
			SetupButton.Pushed = false;

			DataGridTextBoxColumn textBoxColumn;

			// Setup Data Grid
			DataView view = new DataView(_gradesTable);
			view.AllowDelete = false;
			view.AllowNew = false;
			Grid.DataSource = view;
			Grid.CaptionText = GetString(StrID.Grades_STR);
			DataGridTableStyle tableStyle = new DataGridTableStyle();
			tableStyle.MappingName = "Grades";
			tableStyle.AlternatingBackColor = Color.LightGray;
			tableStyle.PreferredRowHeight = _preferredRowHeight;

			// ID
			textBoxColumn = new DataGridTextBoxColumn();
			textBoxColumn.MappingName = "ID";
			textBoxColumn.HeaderText = "ID";
			textBoxColumn.ReadOnly = true;
			textBoxColumn.Width = 0;
			tableStyle.GridColumnStyles.Add(textBoxColumn);

			// Number
			textBoxColumn = new DataGridTextBoxColumn();
			textBoxColumn.MappingName = "Number";
			textBoxColumn.HeaderText = GetString(StrID.Number_STR);
			textBoxColumn.ReadOnly = GradesReadOnly;
			textBoxColumn.Width = 70;
			// MaxLength 3 with format "D" limits the Number cell to three typed characters shown
			// as a plain integer.
			textBoxColumn.TextBox.MaxLength = 3;
			textBoxColumn.Format = "D";
			textBoxColumn.Alignment = HorizontalAlignment.Center;
			tableStyle.GridColumnStyles.Add(textBoxColumn);

			// Name
			textBoxColumn = new DataGridTextBoxColumn();
			textBoxColumn.MappingName = "Name";
			textBoxColumn.HeaderText = GetString(StrID.Name_STR);
			textBoxColumn.ReadOnly = GradesReadOnly;
			textBoxColumn.Width = 150;
			textBoxColumn.TextBox.MaxLength = 20;
			tableStyle.GridColumnStyles.Add(textBoxColumn);

			// ShortName
			textBoxColumn = new DataGridTextBoxColumn();
			textBoxColumn.MappingName = "GradeShortName";
			textBoxColumn.HeaderText = GetString(StrID.ShortName_STR);
			textBoxColumn.ReadOnly = GradesReadOnly;
			textBoxColumn.Width = 150;
			textBoxColumn.TextBox.MaxLength = 10;
			tableStyle.GridColumnStyles.Add(textBoxColumn);
			 
			// SalesCode
			textBoxColumn = new DataGridTextBoxColumn();
			textBoxColumn.MappingName = "GradeCode";
			textBoxColumn.HeaderText =  GetString(StrID.Code_STR);
			textBoxColumn.ReadOnly = GradesReadOnly;
			textBoxColumn.Width = 150;
			textBoxColumn.TextBox.MaxLength = 20;
			tableStyle.GridColumnStyles.Add(textBoxColumn);

			// GradeType
			DataGridComboBoxColumn cbColumn = new DataGridComboBoxColumn();
			//
			// Build sorted list of grade types
			//
			int count = 0;
			// Grade types come from the GradeType sections of the ini file, GradeType00 to
			// GradeType127.
			string[] Names = new string[128];
			int[] Values = new int[128];
			// Insertion sort: each named section is placed into Names in case-insensitive order,
			// shifting greater names one slot right, while Values keeps the section index beside
			// its name. Equal names stay in section order because the shift stops at the first
			// name that is not greater. Example: GradeType00 "Unleaded" and GradeType03 "Diesel"
			// give Diesel with value 3, then Unleaded with 0. Sections with no Name are skipped.
			for (int i = 0; i < 128; ++i)
			{
				// The "00" format pads to two digits, giving GradeType00 to GradeType99 and then
				// GradeType100 to GradeType127.
				string Type = "GradeType" + i.ToString("00");
				ATGIni.GoToSection(Type);
				string Name = ATGIni.GetValue("Name");
				if (Name.Length == 0)
					continue;
				int ins;
				for (ins = count; ins > 0; --ins)
				{
					if (String.Compare(Names[ins-1],  Name, StringComparison.OrdinalIgnoreCase) <= 0)
						break;
					Names[ins] = Names[ins-1];
					Values[ins] = Values[ins-1];
				}
				Values[ins] = i;
				Names[ins] = Name;
				++count;
				
			}
			// The combo shows the names in sorted order while storing the section index as the
			// grade type value.
			for (int i = 0; i < count; ++i)
				cbColumn.AddItem(Values[i], Names[i]);
			cbColumn.MappingName = "GradeType";
			cbColumn.HeaderText = GetString(StrID.GradeType_STR);
			cbColumn.ReadOnly = GradesReadOnly;
            cbColumn.Width = 170;
            tableStyle.GridColumnStyles.Add(cbColumn);

			Grid.TableStyles.Clear();
			HideTabs();
			Grid.TableStyles.Add(tableStyle);

			SetCurrentRow(GradeID);
			SetButtonsEnabled();
		}

		#endregion Grades

		#region Tanks

		/// <summary>
		/// Follows the same pattern for tanks: it is ignored while populating, a deleted tank is
		/// removed on the server with DeleteTank and the defaults are recomputed, and an added row
		/// is saved.
		/// </summary>
		private void Tanks_RowChanged(object sender, DataRowChangeEventArgs e)
		{
			if (_populatingTables)
				return;

			switch (e.Action)
			{
				case DataRowAction.Delete:
					GoodResult(EZClient.DeleteTank((int)e.Row["ID"]));
					SetTankDefaults();
					break;
				case DataRowAction.Add:
					SaveTank(e.Row);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Saves the tank after any committed change and reloads the virtual tank list. A change of
		/// TankPortID also resets the probe fields and sets which probe columns are editable,
		/// according to three port ranges.
		/// </summary>
		private void Tanks_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (_populatingTables)
                return;
            // Each assignment to e.Row below raises ColumnChanged again for that column; that call
            // skips this block and saves the tank with the values set so far.
            if (e.Column.ColumnName == "TankPortID")
            {

                int PortNumber = Convert.ToInt32(e.ProposedValue);
                // A port below 1 means no port: probe number and serial become 0, the probe is
                // direct, the slot is -1, and every probe column is locked regardless of
                // TanksReadOnly.
                if (PortNumber < 1)
                {
                    e.Row["ProbeNo"] = 0;
                    e.Row["ProbeType"] = (int)EZClientLib.ProbeType.DIRECT_PROBE;
                    e.Row["ProbeSerialNo"] = 0;
                    e.Row["SlotZBID"] = -1;
                    _tanksTypeLB.ReadOnly = true;
                    _tanksProbeNoCol.ReadOnly = true;
                    _tanksSlotLB.ReadOnly = true;
                    _tanksProbeTypeLB.ReadOnly = true;
                    _tanksProbeSerialNoCol.ReadOnly = true;
                }

                else if (PortNumber <= 4)
                {
                    // For ports 1 to 4, the probe number follows the tank number and stays locked,
                    // and the probe type depends on HasMVC. _tanksTypeLB, _tanksSlotLB,
                    // _tanksProbeTypeLB and _tanksProbeSerialNoCol follow TanksReadOnly.
                    e.Row["ProbeNo"] = e.Row["Number"];
                    e.Row["ProbeType"] = (int)(HasMVC ? EZClientLib.ProbeType.MAGNETOSTRICTIVE : EZClientLib.ProbeType.GENERIC);
                    e.Row["ProbeSerialNo"] = 0;
                    int ZigBeeCount = 0;
                    int PumpCount = 0;
                    int ProbeSensorCount = 0;

                    int Slot;
                    // The slot chosen is the first one, from 1 to 4, where SlotCount reports no
                    // ZigBee device and no pump. If none qualifies, the loop leaves Slot at 5.
                    for (Slot = 1; Slot <= 4; ++Slot)
                    {
                        SlotCount(PortNumber, Slot, ref ZigBeeCount, ref PumpCount, ref ProbeSensorCount);
                        if (ZigBeeCount == 0 && PumpCount == 0)
                            break;
                    }
                    e.Row["SlotZBID"] = Slot;
                    _tanksTypeLB.ReadOnly = TanksReadOnly;
                    _tanksProbeNoCol.ReadOnly = true;
                    _tanksSlotLB.ReadOnly = TanksReadOnly;
                    _tanksProbeTypeLB.ReadOnly = TanksReadOnly;
                    _tanksProbeSerialNoCol.ReadOnly = TanksReadOnly;

                }
                else
                {
                    // For ports above 4, the probe is direct with no slot. _tanksTypeLB and
                    // _tanksProbeNoCol follow TanksReadOnly, while _tanksSlotLB, _tanksProbeTypeLB
                    // and _tanksProbeSerialNoCol are locked.
                    e.Row["ProbeNo"] = e.Row["Number"];
                    e.Row["ProbeType"] = (int)EZClientLib.ProbeType.DIRECT_PROBE;
                    e.Row["ProbeSerialNo"] = 0;
                    e.Row["SlotZBID"] = -1;
                    _tanksTypeLB.ReadOnly = TanksReadOnly;
                    _tanksProbeNoCol.ReadOnly = TanksReadOnly;
                    _tanksSlotLB.ReadOnly = true;
                    _tanksProbeTypeLB.ReadOnly = true;
                    _tanksProbeSerialNoCol.ReadOnly = true;
                }
            }
            SaveTank(e.Row);
            LoadVirtualTankList(-1);
        }

		/// <summary>
		/// Computes the next ID and tank number as SetGradeDefaults does, plus fixed starting
		/// values for a new tank. These are the first grade row's ID as its grade (or -1 when there
		/// are no grades), TankPortID -1 so it starts with no port, zeroed gauge readings, capacity
		/// 15500 and diameter 2.54.
		/// </summary>
		private void SetTankDefaults()
		{
			//
			//	Get next available ID and tank number
			//
			int ID = 1;
			int TankNumber = 1;
			foreach (DataRow rw in _tanksTable.Rows)
			{
				if ((int)rw["ID"] >= ID)
					ID = (int)rw["ID"] + 1;
				if ((int)rw["Number"] >= TankNumber)
					TankNumber = (int)rw["Number"] + 1;
			}
			//
			// Set new item defaults
			//
			_tanksTable.Columns["ID"].DefaultValue = ID;
			_tanksTable.Columns["Number"].DefaultValue = TankNumber;
			_tanksTable.Columns["Name"].DefaultValue = GetString(StrID.DefTankName_STR) + TankNumber.ToString();
			// Rows[0] is the table's first row in storage order, not necessarily the one with the
			// lowest ID or number.
			_tanksTable.Columns["TankGradeID"].DefaultValue = (_gradesTable.Rows.Count > 0
								?(int)_gradesTable.Rows[0]["ID"]:-1);
			_tanksTable.Columns["TankType"].DefaultValue = (short)EZClientLib.TankType.UNKNOWN;
			_tanksTable.Columns["Capacity"].DefaultValue = 15500.0;
			_tanksTable.Columns["Diameter"].DefaultValue = 2.54;

			_tanksTable.Columns["TheoVolume"].DefaultValue = 0.0;
			_tanksTable.Columns["GaugeVolume"].DefaultValue = 0.0;
			_tanksTable.Columns["GaugeTCVolume"].DefaultValue = 0.0;
			_tanksTable.Columns["GaugeUllage"].DefaultValue = 0.0;
			_tanksTable.Columns["GaugeTemperature"].DefaultValue = 0.0;
			_tanksTable.Columns["GaugeLevel"].DefaultValue = 0.0;
			_tanksTable.Columns["GaugeWaterVolume"].DefaultValue = 0.0;
			_tanksTable.Columns["GaugeWaterLevel"].DefaultValue = 0.0;
			
			_tanksTable.Columns["TankPortID"].DefaultValue = -1;
			_tanksTable.Columns["ProbeNo"].DefaultValue = (short)0;
            _tanksTable.Columns["GaugeAlarmsMask"].DefaultValue = (short)EZClientLib.ProbeAlarm.NONE;
            _tanksTable.Columns["SlotZBID"].DefaultValue = -1;
			_tanksTable.Columns["ProbeType"].DefaultValue = (short)EZClientLib.ProbeType.GENERIC;
			_tanksTable.Columns["ProbeSerialNo"].DefaultValue = 0;
			_tanksTable.Columns["TankManifoldID"].DefaultValue = -1;
		}

		/// <summary>
		/// Writes every tank column with SetTankPropertiesEx3 after SetButtonsEnabled and HasSaved.
		/// The casts unbox, so each column must hold exactly the listed type (int, short, double or
		/// string) and none may be DBNull, or an InvalidCastException is thrown.
		/// </summary>
		private bool SaveTank(DataRow rw)
		{
			SetButtonsEnabled();
			HasSaved = true;

            return GoodResult(EZClient.SetTankPropertiesEx3((int)rw["ID"],(int)rw["Number"],
                ((string)rw["Name"]).Trim(), (int)rw["TankGradeID"],(short)rw["TankType"],(double)rw["Capacity"],
                (double)rw["Diameter"],(double)rw["TheoVolume"],(double)rw["GaugeVolume"],(double)rw["GaugeTCVolume"],
                (double)rw["GaugeUllage"],(double)rw["GaugeTemperature"],(double)rw["GaugeLevel"],(double)rw["GaugeWaterVolume"],
                (double)rw["GaugeWaterLevel"],(int)rw["TankPortID"],(short)rw["ProbeNo"],(int)rw["GaugeAlarmsMask"],(int)rw["SlotZBID"],
                (short)rw["ProbeType"],(int)rw["ProbeSerialNo"],(int)rw["TankManifoldID"]));
		}

		#endregion Tanks
    } //public class MainForm : Form
} // namespace EZConfig
