using System.Windows.Forms;
using RalvaTo;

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
