using System;
using System.Windows.Forms;

namespace EZConfig
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class EZConfig
	{

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args) 
		{
			// Runs the message loop until the main form closes.
			Application.Run(new MainForm());
		}
	}

}
