using System.Timers;
using System.Resources;
using System.Windows.Forms;

namespace EZConfig
{
	/// <summary>
	/// Summary description for Populate.
	/// </summary>
	public class Populate
	{
	}
}
