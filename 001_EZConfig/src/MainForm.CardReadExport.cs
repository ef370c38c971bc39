using System;
using System.Data;
using System.Windows.Forms;

namespace EZConfig
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// A tag read at a reader goes into the Tag cell of the attendant, card client or product
		/// row being edited, unless tags are read-only.
		/// </summary>
		private void EZClient_CardReadEvent(int PumpID, string Tag)
		{
			DataView view = Grid.DataSource as DataView;
			if (TagsReadOnly || view == null || Grid.CurrentRowIndex < 0 || Grid.CurrentRowIndex >= view.Count)
				return;
			string table = view.Table.TableName;
			if (table != "Attendants" && table != "CardClients" && table != "Products")
				return;
			try
			{
				view[Grid.CurrentRowIndex]["Tag"] = Tag;
			}
			catch (Exception)
			{
				// Refused by the row's checks, which showed their message, as an edit in the grid is.
				return;
			}
			Grid.Refresh();
		}

		/// <summary>
		/// Keeps a copy of the configuration as it was loaded and edited here, beside EZConfig's
		/// ini files, naming the server it came from.
		/// </summary>
		private void ExportConfig(string serverName)
		{
			_EZDataSet.ExtendedProperties["Server"] = serverName;
			_EZDataSet.WriteXml(@"\EZForecourt\EZConfig.xml", XmlWriteMode.WriteSchema);
		}
	}
}
