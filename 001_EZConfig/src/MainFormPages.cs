/*
 * Toolbar click handlers for the card-client, sensor and product buttons; each clears HasSaved and
 * sets its own button back to unpushed rather than opening a grid, and the card-client one also
 * writes display metrics into the form title.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace EZConfig
{	
	public partial class MainForm
	{

		#region CardClient Page Vars
		#endregion
		private void CardClientsButton_Click(object sender, System.EventArgs e)
		{	
			HasSaved=false;
			Graphics g = this.CreateGraphics();
            //Experiment was to see if we can know the scaling and adjust the height when the 4 "ip_loop" timers were removed
            this.Text = "A:" + Convert.ToString( g.DpiX ) 
                      + ";" + Convert.ToString( SystemInformation.CaptionHeight)
                      + ";" + Convert.ToString( SystemInformation.MenuHeight)
                      + ";" + Convert.ToString( SystemInformation.ToolWindowCaptionHeight);
            
            // The Graphics object is only needed to read DpiX and is disposed once the title is
            // set.
            g.Dispose();

			CardClientsButton.Pushed=false;
		}

		#region Sensors Page Vars
		#endregion
		private void SensorsButton_Click(object sender, System.EventArgs e)
		{
			HasSaved=false;
			SensorsButton.Pushed=false;
		}

		#region Products Page Vars
		#endregion
        private void ProductsButton_Click(object sender, System.EventArgs e)
		{
			HasSaved=false;
            ProductsButton.Pushed = false;
		}

	}
}
