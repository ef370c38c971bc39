/*
 * Unit address handling for the reader form: one method normalises the address text to a byte
 * value and another checks that it lies in the accepted range.
 */
using System;
using System.Timers;
using System.Resources;
using System.Windows.Forms;
using System.ComponentModel;


namespace EZConfig
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public partial class ReaderForm : System.Windows.Forms.Form
	{
		#region Designer's things
		private EZTech.EZClient EZClient;

		#endregion

		#region Vars for Ports
		private	string _EZConfigStr;
		private string _validate;
		#endregion

		#region Ports Communication event handlers
		private void RS232RTS_CheckedChanged()
		{
		}

		private void checkBoxKeypadEnterKey_CheckedChanged()
		{
		}

		private void unitAddr_TextChanged()
		{
			try
			{
				// Byte.Parse drops leading zeros and rejects anything outside 0 to 255, so "007"
				// becomes "7" while "abc" or "300" becomes "0".
				this.unitAddrTB.Text = Byte.Parse(this.unitAddrTB.Text).ToString();
			}
			catch (Exception )
			{
				this.unitAddrTB.Text = "0";
			}
		}
		private void unitAddr_Leave()
		{
			try
			{
				byte temp = Byte.Parse(this.unitAddrTB.Text);
				// Valid addresses are 0 to 31; entering 32 shows the message and resets the text
				// to "0", as does text that does not parse.
				if (temp<0 || temp>31)
				{
					MessageBox.Show(this,GetString(StrID.UnitAddressError_STR),this._EZConfigStr,MessageBoxButtons.OK,MessageBoxIcon.Information);
					this.unitAddrTB.Text = "0";
				}
			}
			catch (Exception )
			{
				MessageBox.Show(this,GetString(StrID.UnitAddressError_STR),this._EZConfigStr,MessageBoxButtons.OK,MessageBoxIcon.Information);
				this.unitAddrTB.Text = "0";
			}
		}

		#endregion
	}

}
