using System.Windows.Forms;

namespace EZConfig
{
	partial class ProtocolForm
	{
		private RadioButton EZConfigCOM1RadioButton;
		private RadioButton EZConfigCOM2RadioButton;
		private GroupBox COM1OptionsGroupBox;
		private GroupBox COM2OptionsGroupBox;
		private ComboBox ForceSpeedComboBox;
		private ComboBox NumberStopBitsComboBox;
		private ComboValidator NumberStopBitsComboValidator;

		public ProtocolForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			EZConfigCOM1RadioButton = new RadioButton();
			EZConfigCOM2RadioButton = new RadioButton();
			COM1OptionsGroupBox = new GroupBox();
			COM2OptionsGroupBox = new GroupBox();
			ForceSpeedComboBox = new ComboBox();
			NumberStopBitsComboBox = new ComboBox();
			NumberStopBitsComboValidator = new ComboValidator();
			COM1OptionsGroupBox.Controls.Add(ForceSpeedComboBox);
			COM2OptionsGroupBox.Controls.Add(NumberStopBitsComboBox);
			COM2OptionsGroupBox.Controls.Add(NumberStopBitsComboValidator);
			Controls.AddRange(new Control[] { EZConfigCOM1RadioButton, EZConfigCOM2RadioButton, COM1OptionsGroupBox, COM2OptionsGroupBox });
		}

		/// <summary>
		/// This form's own texts, outside MainForm's string tables.
		/// </summary>
		private enum StrID { Stop1_STR, Stop2s_STR }
		private static readonly string[] Strings = { "1 stop bit", "2 stop bits" };

		private string GetString(StrID ID)
		{
			return Strings[(int)ID];
		}
	}

	/// <summary>
	/// Shows the text that goes with a combo box's choice.
	/// </summary>
	public class ComboValidator : Label
	{
		public void SetText(string Text)
		{
			this.Text = Text;
		}
	}
}
