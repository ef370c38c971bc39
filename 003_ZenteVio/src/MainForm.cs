using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ZenteVio
{
	/// <summary>
	/// The simulator's main window: the protocol, the serial port and the pumps, kept in the ini
	/// file; every byte read from the port goes to the chosen driver, and its replies go back out.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// One entry per driver class, named as the class without "Driver".
		/// </summary>
		private static readonly string[] Protocols = { "Ceibo", "Bennet", "Tatsuno", "ABL", "Ariel", "Aspro", "Daruma", "G180", "LT", "LTRS485", "NP", "NZP", "Safe", "Tkh", "Wayne" };
		private const string Section = "Settings";

		public CINIFile _iniFile;
		/// <summary>
		/// Numbers in the ini file, and ABL's numbers on the wire, use '.' whatever the user's culture.
		/// </summary>
		public CultureInfo _ci = CultureInfo.InvariantCulture;
		public PumpForm[] _pumps;

		private Driver _driver;
		private Stream _link;
		private LogForm _logForm;
		private Panel SettingsPanel;
		private ComboBox ProtocolCB;
		private ComboBox PortCB;
		private ComboBox BaudCB;
		private ComboBox ParityCB;
		private ComboBox DataBitsCB;
		private ComboBox StopBitsCB;
		private Button OpenBN;
		private NumericUpDown PumpsUD;
		private NumericUpDown PriceDecimalsUD;
		private NumericUpDown ValueDecimalsUD;
		private NumericUpDown VolumeDecimalsUD;
		private CheckBox RespondingCB;
		private Button LogBN;
		private int _x;

		public MainForm()
			: this(Path.Combine(Application.StartupPath, "ZenteVio.ini"))
		{
		}

		public MainForm(string IniFile)
		{
			_iniFile = new CINIFile(IniFile);
			InitializeComponent();
			_iniFile.GoToSection(Section);
			ProtocolCB.SelectedIndex = Math.Max(0, Array.IndexOf(Protocols, _iniFile.GetValue("Protocol")));
			PortCB.Text = GetSetting("Port", "/dev/ttyS0");
			BaudCB.Text = GetSetting("BaudRate", "9600");
			ParityCB.Text = GetSetting("Parity", "None");
			DataBitsCB.Text = GetSetting("DataBits", "8");
			StopBitsCB.Text = GetSetting("StopBits", "One");
			PumpsUD.Value = int.Parse(GetSetting("Pumps", "2"), _ci);
			PriceDecimalsUD.Value = int.Parse(GetSetting("PriceDecimals", "3"), _ci);
			ValueDecimalsUD.Value = int.Parse(GetSetting("ValueDecimals", "2"), _ci);
			VolumeDecimalsUD.Value = int.Parse(GetSetting("VolumeDecimals", "2"), _ci);
			SetProtocol(null, null);
			SetPumps(null, null);
			ProtocolCB.SelectedIndexChanged += new EventHandler(SetProtocol);
			PumpsUD.ValueChanged += new EventHandler(SetPumps);
			PriceDecimalsUD.ValueChanged += new EventHandler(SaveSettings);
			ValueDecimalsUD.ValueChanged += new EventHandler(SaveSettings);
			VolumeDecimalsUD.ValueChanged += new EventHandler(SaveSettings);
			OpenLog(null, null);
		}

		public int PriceDecimals
		{
			get { return (int)PriceDecimalsUD.Value; }
		}

		public int ValueDecimals
		{
			get { return (int)ValueDecimalsUD.Value; }
		}

		public int VolumeDecimals
		{
			get { return (int)VolumeDecimalsUD.Value; }
		}

		/// <summary>
		/// Cleared, the unit stays silent: the drivers neither send nor log replies.
		/// </summary>
		public bool Responding
		{
			get { return RespondingCB.Checked; }
		}

		private string GetSetting(string Key, string Default)
		{
			string s = _iniFile.GetValue(Key);
			return s.Length > 0 ? s : Default;
		}

		private void SaveSettings(object sender, EventArgs e)
		{
			_iniFile.GoToSection(Section);
			_iniFile.PutValue("Protocol", Protocols[ProtocolCB.SelectedIndex]);
			_iniFile.PutValue("Port", PortCB.Text);
			_iniFile.PutValue("BaudRate", BaudCB.Text);
			_iniFile.PutValue("Parity", ParityCB.Text);
			_iniFile.PutValue("DataBits", DataBitsCB.Text);
			_iniFile.PutValue("StopBits", StopBitsCB.Text);
			_iniFile.PutValue("Pumps", PumpsUD.Value.ToString(_ci));
			_iniFile.PutValue("PriceDecimals", PriceDecimalsUD.Value.ToString(_ci));
			_iniFile.PutValue("ValueDecimals", ValueDecimalsUD.Value.ToString(_ci));
			_iniFile.PutValue("VolumeDecimals", VolumeDecimalsUD.Value.ToString(_ci));
		}

		private void SetProtocol(object sender, EventArgs e)
		{
			_driver = (Driver)Activator.CreateInstance(Type.GetType("ZenteVio." + Protocols[ProtocolCB.SelectedIndex] + "Driver"), this);
			if (sender != null)
				SaveSettings(sender, e);
		}

		/// <summary>
		/// Keeps the pumps already open and adds or drops pumps at the end to match the count.
		/// </summary>
		private void SetPumps(object sender, EventArgs e)
		{
			PumpForm[] pumps = new PumpForm[(int)PumpsUD.Value];
			for (int k = 0; k < pumps.Length; k++)
			{
				if (_pumps != null && k < _pumps.Length)
					pumps[k] = _pumps[k];
				else
				{
					pumps[k] = new PumpForm(this, k + 1);
					pumps[k].Show();
				}
			}
			for (int k = pumps.Length; _pumps != null && k < _pumps.Length; k++)
				_pumps[k].Dispose();
			_pumps = pumps;
			if (sender != null)
				SaveSettings(sender, e);
		}

		private void OpenBN_Click(object sender, EventArgs e)
		{
			if (_link != null)
			{
				Stream link = _link;
				_link = null;
				link.Close();
				OpenBN.Text = "Open";
				return;
			}
			SaveSettings(sender, e);
			try
			{
				SerialPort port = new SerialPort(PortCB.Text, int.Parse(BaudCB.Text, _ci),
					(Parity)Enum.Parse(typeof(Parity), ParityCB.Text), int.Parse(DataBitsCB.Text, _ci),
					(StopBits)Enum.Parse(typeof(StopBits), StopBitsCB.Text));
				port.ReadTimeout = 200;
				try
				{
					port.Open();
					_link = port.BaseStream;
				}
				catch (IOException)
				{
					// Mono's SerialPort cannot set the modem lines of a pseudo terminal (a socat
					// pty), so such a port is read and written as a plain file.
					_link = new FileStream(PortCB.Text, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text);
				return;
			}
			OpenBN.Text = "Close";
			Thread reader = new Thread(new ParameterizedThreadStart(ReadLink));
			reader.IsBackground = true;
			reader.Start(_link);
		}

		/// <summary>
		/// Runs on its own thread and hands each chunk read to the UI thread, where the driver and
		/// the pumps live. It ends when the link is closed.
		/// </summary>
		private void ReadLink(object Link)
		{
			Stream link = (Stream)Link;
			byte[] buff = new byte[256];
			try
			{
				while (link == _link)
				{
					int n;
					try
					{
						n = link.Read(buff, 0, buff.Length);
					}
					catch (TimeoutException)
					{
						continue;
					}
					if (n <= 0)
						break;
					byte[] chunk = new byte[n];
					Array.Copy(buff, chunk, n);
					if (link == _link)
						BeginInvoke(new Action<byte[]>(Rx), new object[] { chunk });
				}
			}
			catch (Exception)
			{
				// The link or the form was closed under the read.
			}
		}

		/// <summary>
		/// Hands a chunk of received bytes to the driver; the last byte of the chunk is marked so.
		/// </summary>
		public void Rx(byte[] Data)
		{
			for (int k = 0; k < Data.Length; k++)
				_driver.RxByte(Data[k], k == Data.Length - 1);
		}

		public virtual void Tx(byte[] Msg)
		{
			if (_link == null)
				return;
			_link.Write(Msg, 0, Msg.Length);
			_link.Flush();
		}

		public void Log(string Prefix, byte[] Data, int Length)
		{
			if (_logForm == null)
				return;
			StringBuilder s = new StringBuilder(Prefix);
			for (int k = 0; k < Length; k++)
				s.Append(Data[k].ToString("X2")).Append(' ');
			_logForm.Log(s.ToString());
		}

		public void LogClosed()
		{
			_logForm = null;
		}

		private void OpenLog(object sender, EventArgs e)
		{
			if (_logForm == null)
			{
				_logForm = new LogForm(this);
				_logForm.StartPosition = FormStartPosition.Manual;
				_logForm.Shown += new EventHandler(PlaceLog);
			}
			_logForm.Show();
			_logForm.Activate();
		}

		/// <summary>
		/// Puts the log under the pumps once shown, as showing scales the form to its font.
		/// </summary>
		private void PlaceLog(object sender, EventArgs e)
		{
			_logForm.SetBounds(0, 2 * PumpForm.Tile.Height, 2 * PumpForm.Tile.Width, 220);
		}

		private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (_link != null)
				OpenBN_Click(sender, e);
		}

		/// <summary>
		/// Puts a caption and its control on the settings panel, left to right in two rows.
		/// </summary>
		private void AddSetting(string Caption, Control c, int Width, int Row)
		{
			if (Caption != null)
			{
				Label l = new Label();
				l.Text = Caption;
				l.AutoSize = true;
				l.Location = new Point(_x, Row * 30 + 11);
				SettingsPanel.Controls.Add(l);
				_x += l.PreferredWidth + 2;
			}
			c.Location = new Point(_x, Row * 30 + 7);
			c.Width = Width;
			SettingsPanel.Controls.Add(c);
			_x += Width + 14;
		}

		private ComboBox NewCombo(string Name, bool ListOnly, params object[] Items)
		{
			ComboBox cb = new ComboBox();
			cb.Name = Name;
			cb.DropDownStyle = ListOnly ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
			cb.Items.AddRange(Items);
			return cb;
		}

		private NumericUpDown NewUpDown(string Name, int Maximum)
		{
			NumericUpDown ud = new NumericUpDown();
			ud.Name = Name;
			ud.Minimum = Name == "PumpsUD" ? 1 : 0;
			ud.Maximum = Maximum;
			return ud;
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			SettingsPanel = new Panel();
			SettingsPanel.Dock = DockStyle.Top;
			SettingsPanel.Height = 66;
			ProtocolCB = NewCombo("ProtocolCB", true, Protocols);
			PortCB = NewCombo("PortCB", false, SerialPort.GetPortNames());
			BaudCB = NewCombo("BaudCB", false, "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200");
			ParityCB = NewCombo("ParityCB", true, Enum.GetNames(typeof(Parity)));
			DataBitsCB = NewCombo("DataBitsCB", true, "5", "6", "7", "8");
			StopBitsCB = NewCombo("StopBitsCB", true, "One", "OnePointFive", "Two");
			OpenBN = new Button();
			OpenBN.Name = "OpenBN";
			OpenBN.Text = "Open";
			OpenBN.Click += new EventHandler(OpenBN_Click);
			PumpsUD = NewUpDown("PumpsUD", 16);
			PriceDecimalsUD = NewUpDown("PriceDecimalsUD", 4);
			ValueDecimalsUD = NewUpDown("ValueDecimalsUD", 4);
			VolumeDecimalsUD = NewUpDown("VolumeDecimalsUD", 4);
			RespondingCB = new CheckBox();
			RespondingCB.Name = "RespondingCB";
			RespondingCB.Text = "Responding";
			RespondingCB.Checked = true;
			LogBN = new Button();
			LogBN.Name = "LogBN";
			LogBN.Text = "Log";
			LogBN.Click += new EventHandler(OpenLog);
			_x = 8;
			AddSetting("Protocol", ProtocolCB, 90, 0);
			AddSetting("Port", PortCB, 150, 0);
			AddSetting("Baud", BaudCB, 80, 0);
			AddSetting("Parity", ParityCB, 70, 0);
			AddSetting("Data bits", DataBitsCB, 40, 0);
			AddSetting("Stop bits", StopBitsCB, 100, 0);
			AddSetting(null, OpenBN, 70, 0);
			_x = 8;
			AddSetting("Pumps", PumpsUD, 50, 1);
			AddSetting("Price decimals", PriceDecimalsUD, 40, 1);
			AddSetting("Value decimals", ValueDecimalsUD, 40, 1);
			AddSetting("Volume decimals", VolumeDecimalsUD, 40, 1);
			AddSetting(null, RespondingCB, 100, 1);
			AddSetting(null, LogBN, 70, 1);
			Controls.Add(SettingsPanel);
			IsMdiContainer = true;
			ClientSize = new Size(2 * PumpForm.Tile.Width + 24, SettingsPanel.Height + 2 * PumpForm.Tile.Height + 250);
			Name = "MainForm";
			Text = "ZenteVio";
			FormClosed += new FormClosedEventHandler(MainForm_FormClosed);
			ResumeLayout(false);
		}
	}
}
