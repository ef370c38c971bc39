using System.Windows.Forms;

namespace EZConfig
{
	/// <summary>
	/// Summary description for XaircomConfiguration.
	/// </summary>
	public class XaircomConfiguration : System.Windows.Forms.Form
	{
		#region Vars for Ports
		private	string _EZConfigStr;
		#endregion

		public XaircomConfiguration()
		{
		}
	}
}
