/*
 * Partial Logon form part holding a device ID and a selected row index as plain get/set
 * properties.
 */
namespace EZConfig
{
	/// <summary>
	/// Summary description for Logon.
	/// </summary>
	public partial class Logon: System.Windows.Forms.Form
	{
		private int _devID;
		private int _selectedRowIndex;
		public int DeviceID
		{	
			set
			{_devID=value;}
			get
			{return _devID;}
		}
		public int SelectedRowIndex
		{
			set
			{_selectedRowIndex = value;}
			get
			{return _selectedRowIndex;}
		}	
	}
}
