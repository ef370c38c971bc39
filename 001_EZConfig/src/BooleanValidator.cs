/*
 * Check box that validates as true unless checked with text, then only if its configuration value
 * equals 1.
 */
using EZTech;

namespace EZConfig
{
	public class BooleanValidator: System.Windows.Forms.CheckBox
	{
		private EZClient EZClient;

		public BooleanValidator()
		{
			EZClient = new EZClient();
		}
		public bool Validate()
		{
			return (this.Checked && this.Text!=""?EZClient.GetConfigurationValue("BooleanValidator."+this.Name,"Yes")==1:true);
		}
	}
}
