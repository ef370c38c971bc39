/*
 * Event handlers for the port settings form: the operating-type radio buttons enable the matching
 * COM option group, and the stop-bits combo updates its validator text.
 */
using System;
using System.Data;
using System.Text;
using System.Timers;
using System.Resources;
using System.Windows.Forms;

using System.ComponentModel;

namespace EZConfig
{
	/// <summary>
	/// Summary description for PropertiesForm.
	/// </summary>
	public partial class ProtocolForm : System.Windows.Forms.Form
	{
		#region Designer's things
		private EZTech.EZClient EZClient;
		#endregion

		#region Vars for Ports
		private	string _EZConfigStr;
		/// <summary>
		/// Static, so every ProtocolForm instance shares this section name.
		/// </summary>
		private static string _initConfigSection="EZConfig.Ports";
		private string _validate;
		#endregion

        #region Vars for TCP/IP screen

        private BooleanValidator bvNonSequential = new BooleanValidator();
        private NonSequentialVariant nonSequential;

        #endregion


		#region Ports Communication event handlers
		private void OperatingTypeRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			COM1OptionsGroupBox.Enabled=this.EZConfigCOM1RadioButton.Checked;
			COM2OptionsGroupBox.Enabled=this.EZConfigCOM2RadioButton.Checked;
			// Choosing COM1 forces the speed combo to index 2 and locks it; other choices
			// re-enable it but leave the selection as it was.
			if (this.EZConfigCOM1RadioButton.Checked)
			{
				this.ForceSpeedComboBox.SelectedIndex=2;
				this.ForceSpeedComboBox.Enabled=false;
			}
			else
			{
				this.ForceSpeedComboBox.Enabled=true;
			}

		}
		private void NumberStopBitsComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Index 1 shows the one-stop-bit text; every other index shows the two-stop-bit text.
			this.NumberStopBitsComboValidator.SetText(this.GetString(this.NumberStopBitsComboBox.SelectedIndex==1?StrID.Stop1_STR:StrID.Stop2s_STR));
		}
		#endregion

	}
}
