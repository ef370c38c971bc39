/*
 * Shows the state of a license key on the main form and lets the user reload, verify or save it
 * through EZClient.EZLicenseOP. The three key buttons call LoadKeyDescription with operation codes
 * 1, 2 and 3. When the form is not logged on, that method clears every key field and disables the
 * buttons. The file also reloads the setup when the configuration tab is chosen, and logs the
 * client off when the form closes.
 */
using System;
using System.Windows.Forms;

namespace EZConfig
{
	public partial class MainForm : System.Windows.Forms.Form
	{	
		private void LoadKeyDescription(short OPType)
		{
			string KeyStr = "";
			short LicensedFor = (short)0;
			short KeyState = (short)0;
			DateTime ExpireDate = System.DateTime.Now;
			string Unused1 = "";
			string Unused2 = "";
			
			if(!_loggedOn)
			{
				LicenseKeyTB.Text = "";
				LicensedSerialNoTB.Text = "";
				SerialNoTB.Text = "";
				ExpiryDateTB.Text = "";
				LicensedForList.Items.Clear();
				LicenseStateTB.Text	= "";
				
				ReloadKeyBN.Enabled = false;
				SaveKeyBN.Enabled = false;
				VerifyKeyBN.Enabled = false;
				return;
			}
			
			ReloadKeyBN.Enabled = true;
			// Save starts disabled on every call, so it stays enabled only after a state 3 result
			// whose two serial numbers match.
			SaveKeyBN.Enabled = false;
			VerifyKeyBN.Enabled = true;
			

			LicensedForList.Items.Clear();
			
			// For codes 2 and 3 the typed key is sent. For code 1 KeyStr stays empty, and the key
			// returned by the call fills the box.
			if(OPType >= 2)
			{
				KeyStr = LicenseKeyTB.Text;
				int i;
				// Checks the first 29 characters against 0-9, A-F and '-'. A key shorter than 29
				// characters, or one with any other character among them, ends the loop early and
				// shows the error. For example, a 28-character key breaks at i = 28. Characters
				// after the 29th are not checked.
				for(i = 0; i < 29; i++)
				{
					if(i >= KeyStr.Length || (KeyStr[i] < '0' || KeyStr[i] > '9') && ((KeyStr[i] < 'A' || KeyStr[i] > 'F') && KeyStr[i] != '-'))
						break;
				}
				if(i < 29)
				{
					MessageBox.Show(this, GetString(StrID.InvalidLicenseKey_ERR), _EZConfigStr, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					LicenseKeyTB.Focus();
					LicensedSerialNoTB.Text = "";
					SerialNoTB.Text = "";
					ExpiryDateTB.Text = "";
					return;
				}
			}
			
			GoodResult(EZClient.EZLicenseOP(OPType, ref KeyStr, ref LicensedFor, ref KeyState, ref ExpireDate, ref Unused1, ref Unused2));
			LicenseKeyTB.Text = KeyStr;
			// A state of 0 clears the serial and expiry boxes. Any other state shows what the call
			// returned.
			if(KeyState != 0)
			{
				LicensedSerialNoTB.Text = Unused1;
				SerialNoTB.Text = Unused2;
				ExpiryDateTB.Text = ExpireDate.ToLongDateString();
			}
			else
			{
				LicensedSerialNoTB.Text = "";
				SerialNoTB.Text = "";
				ExpiryDateTB.Text = "";
			}

			// Every case except state 3 with matching serials returns here, so the product list
			// stays empty.
			switch(KeyState)
			{
				case 0:
					LicenseStateTB.Text = GetString(StrID.LicenseKeyInvalid_STR);
					return;
				case 1:
					LicenseStateTB.Text	= GetString(StrID.LicenseKeyExpired_STR);
					return;
				case 2:
					LicenseStateTB.Text = GetString(StrID.LicenseKeyExpiring_STR);
					return;
				case 3:
					if(Unused2 == Unused1)
					{
						LicenseStateTB.Text	= GetString(StrID.LicenseKeyValid_STR);
						SaveKeyBN.Enabled = true;
					}
					else
					{
						LicenseStateTB.Text = GetString(StrID.LicenseKeySerialNoInvalid_STR);
						return;
					}
					break;
				default:
					LicenseStateTB.Text = GetString(StrID.Unknown_STR);
					return;
			}
			
			// Each bit of LicensedFor adds one product name. Some names are added when their bit
			// is set and others when it is clear.
			if((LicensedFor & 0x1) > 0)
				LicensedForList.Items.Add("EZServer");
			if((LicensedFor & 0x2) > 0)
				LicensedForList.Items.Add("EZHO");
			if((LicensedFor & 0x4) == 0)
				LicensedForList.Items.Add("ZigBee");
			if((LicensedFor & 0x8) == 0)
				LicensedForList.Items.Add("EZMonitor");
			if((LicensedFor & 0x10) > 0)
				LicensedForList.Items.Add(GetString(StrID.TankManagement_STR));
			if((LicensedFor & MainForm.SINK_ZERO_DELIVERY_EVENT) == 0)
				LicensedForList.Items.Add(GetString(StrID.PumpAutomation_STR));
			if((LicensedFor & MainForm.SINK_CARD_READ_EVENT) > 0)
				LicensedForList.Items.Add("XPert");
			if((LicensedFor & MainForm.SINK_ZB_STATUS_EVENT) > 0)
				LicensedForList.Items.Add("EZAPIs");
			if((LicensedFor & MainForm.SINK_LOG_EVENT_EVENT) > 0)
				LicensedForList.Items.Add("EZEmbedded");
			if((LicensedFor & MainForm.SINK_SALE_ITEM_EVENT) == 0)
				LicensedForList.Items.Add(GetString(StrID.Ambiental_STR));
			if((LicensedFor & MainForm.SINK_DB_HOSE_ETOTS_EVENT) == 0)
				LicensedForList.Items.Add("EZFleet");
			if((LicensedFor & MainForm.SINK_DB_TANK_STATUS_EVENT) > 0)
				LicensedForList.Items.Add("EZTag");
			if((LicensedFor & MainForm.SINK_DB_LOG_EVENT) == 0)
				LicensedForList.Items.Add(GetString(StrID.Products_STR));
			if((LicensedFor & MainForm.SINK_DB_LOG_DEL_EVENT) > 0)
				LicensedForList.Items.Add("EZOdo");
		}

		private void ReloadKeyBN_Click(object sender, System.EventArgs e)
		{
			LoadKeyDescription(1);
		}


		private void SaveKeyBN_Click(object sender, System.EventArgs e)
		{
			LoadKeyDescription(3);
		}

		private void VerifyKeyBN_Click(object sender, System.EventArgs e)
		{
			LoadKeyDescription(2);
		}

		private void MainTab_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The setup is reloaded each time the configuration tab is selected, and the default
			// button works only on that tab.
			if(MainTab.SelectedTab == MainTab.TabPages["tabConfiguration"])
			{
				LoadSetup();
				DefaultButton.Enabled = true;
			}
			else
				DefaultButton.Enabled = false;
		}

		private void MainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Logs off first, then exports the configuration to ServerName only when HasSaved is
			// true.
			EZClient.ClientLogoff();
			//--Export the configuration if it has been updated
			if(this.HasSaved == true)
				ExportConfig(ServerName);
		}

		private void LicenseKeyTB_MaskInputRejected(object sender, System.Windows.Forms.MaskInputRejectedEventArgs e)
		{
		}
	}
}
