using System;
using System.Windows.Forms;

namespace ZenteVio
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
			// CHose saves its totals and prices in its finaliser, so the closed forms are
			// collected here, while the ini file can still be written.
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}
	}
}
