using System.Windows.Forms;

namespace EZConfig
{
	partial class ReaderForm
	{
		private TextBox unitAddrTB;

		public ReaderForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			unitAddrTB = new TextBox();
			Controls.Add(unitAddrTB);
		}

		/// <summary>
		/// This form's own texts, outside MainForm's string tables.
		/// </summary>
		private enum StrID { UnitAddressError_STR }
		private static readonly string[] Strings = { "The unit address must be between 0 and 31." };

		private string GetString(StrID ID)
		{
			return Strings[(int)ID];
		}
	}
}
