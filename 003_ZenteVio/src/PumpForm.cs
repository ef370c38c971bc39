using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZenteVio
{
	/// <summary>
	/// One pump: four hoses with two price levels each. A checked hose box is a lifted nozzle; the
	/// drivers read the state and figures and send the commands, and a flow timer delivers.
	/// </summary>
	public class PumpForm : System.Windows.Forms.Form
	{
		public enum TPumpState
		{
			IDLE,
			CALLING,
			AUTHED,
			DELIVERY_STARTING,
			DELIVERING,
			DELIVERY_FINISHING,
			DELIVERY_FINISHED,
			TEMP_STOPPED,
			ERROR
		}

		/// <summary>
		/// The outer size of a pump window; the main form lays the pumps out two to a row.
		/// </summary>
		public static readonly Size Tile = new Size(488, 296);
		private const int NumHoses = 4;
		// Litres delivered per tick of the flow timer (5 ticks a second).
		private const double FastRate = 0.2;
		private const double SlowRate = 0.02;

		public MainForm mf;
		public CHose[] _hoses;
		/// <summary>
		/// Kept for the Wayne driver, which alone sets and reads it.
		/// </summary>
		public int _spare;

		private TPumpState _resumeState;
		private Label StateLB;
		private RadioButton StopRB;
		private RadioButton SlowRB;
		private RadioButton FastRB;
		private CheckBox ErrorCB;
		private Timer FlowTimer;
		private IContainer components;

		public PumpForm(MainForm Owner, int Number)
		{
			mf = Owner;
			this.Number = Number;
			MdiParent = Owner;
			State = TPumpState.IDLE;
			CurHose = -1;
			DelHose = -1;
			CurLevel = 1;
			InitializeComponent();
		}

		/// <summary>
		/// The pump number, from 1.
		/// </summary>
		public int Number { get; private set; }

		public int NumPrices
		{
			get { return 2; }
		}

		public string PriceFormat
		{
			get { return "F" + mf.PriceDecimals; }
		}

		public TPumpState State { get; private set; }
		/// <summary>
		/// The lifted hose from 0, or -1 with every nozzle hung up.
		/// </summary>
		public int CurHose { get; private set; }
		/// <summary>
		/// The price level, 1 or 2, that the next delivery is sold at.
		/// </summary>
		public int CurLevel { get; set; }
		public double CurPrice { get; set; }
		public double CurValue { get; set; }
		public double CurVolume { get; set; }
		/// <summary>
		/// The last finished sale, kept until ClearDelivery; DelHose is -1 with none.
		/// </summary>
		public int DelHose { get; private set; }
		public double DelPrice { get; private set; }
		public double DelValue { get; private set; }
		public double DelVolume { get; private set; }
		/// <summary>
		/// Limits for the next delivery; 0 means no limit.
		/// </summary>
		public double VolumePreset { get; set; }
		public double ValuePreset { get; set; }

		public bool FastFlow
		{
			get { return FastRB.Checked; }
		}

		public bool SlowFlow
		{
			get { return SlowRB.Checked; }
		}

		/// <summary>
		/// A sale has begun and is not yet over, whether or not fuel is flowing.
		/// </summary>
		private bool SaleRunning
		{
			get
			{
				TPumpState s = State == TPumpState.TEMP_STOPPED ? _resumeState : State;
				return s == TPumpState.DELIVERY_STARTING || s == TPumpState.DELIVERING;
			}
		}

		/// <summary>
		/// Pre-authorises an idle pump, or authorises a calling one, which starts delivering at once.
		/// </summary>
		public void Authorise()
		{
			if (State != TPumpState.IDLE && State != TPumpState.CALLING)
				return;
			State = TPumpState.AUTHED;
			if (CurHose >= 0)
				StartDelivery();
		}

		/// <summary>
		/// Resumes a temp-stopped pump where it stopped.
		/// </summary>
		public void ReAuthorise()
		{
			if (State != TPumpState.TEMP_STOPPED)
				return;
			State = _resumeState;
			if (State == TPumpState.AUTHED && CurHose >= 0)
				StartDelivery();
		}

		public void TempStop()
		{
			if (State != TPumpState.AUTHED && State != TPumpState.DELIVERY_STARTING && State != TPumpState.DELIVERING)
				return;
			_resumeState = State;
			State = TPumpState.TEMP_STOPPED;
		}

		/// <summary>
		/// Withdraws an authorisation before any fuel has flowed, temp-stopped or not; the pump
		/// calls again if a nozzle is out.
		/// </summary>
		public void CancelAuth()
		{
			TPumpState s = State == TPumpState.TEMP_STOPPED ? _resumeState : State;
			if (s == TPumpState.AUTHED || s == TPumpState.DELIVERY_STARTING)
				State = CurHose >= 0 ? TPumpState.CALLING : TPumpState.IDLE;
		}

		/// <summary>
		/// Ends a delivery whose flow has stopped, as hanging up would.
		/// </summary>
		public void FinishDelivery()
		{
			if (State == TPumpState.DELIVERING || State == TPumpState.TEMP_STOPPED && _resumeState == TPumpState.DELIVERING)
				EndDelivery();
		}

		/// <summary>
		/// Takes a finished sale, or an error, off the pump, which is then idle.
		/// </summary>
		public void ClearDelivery()
		{
			if (State != TPumpState.DELIVERY_FINISHED && State != TPumpState.ERROR)
				return;
			State = TPumpState.IDLE;
			ErrorCB.Checked = false;
			DelHose = -1;
			DelPrice = 0;
			DelValue = 0;
			DelVolume = 0;
		}

		private void StartDelivery()
		{
			CurVolume = 0;
			CurValue = 0;
			CurPrice = _hoses[CurHose].GetPrice(CurLevel);
			State = TPumpState.DELIVERY_STARTING;
		}

		/// <summary>
		/// Books the sale on the hose totals and keeps it as the last sale; the next tick finishes it.
		/// </summary>
		private void EndDelivery()
		{
			CHose h = _hoses[CurHose];
			h.VolumeETot += CurVolume;
			h.SetValueETot(h.GetValueETot(CurLevel) + CurValue, CurLevel);
			DelHose = CurHose;
			DelPrice = CurPrice;
			DelValue = CurValue;
			DelVolume = CurVolume;
			VolumePreset = 0;
			ValuePreset = 0;
			State = TPumpState.DELIVERY_FINISHING;
		}

		/// <summary>
		/// One tick of the flow timer: flow starts a delivery, fills at the sale's price until a
		/// preset is reached, and a finishing sale is finished.
		/// </summary>
		public void Step()
		{
			if (State == TPumpState.DELIVERY_FINISHING)
				State = TPumpState.DELIVERY_FINISHED;
			else if (State == TPumpState.DELIVERY_STARTING && (FastFlow || SlowFlow))
				State = TPumpState.DELIVERING;
			else if (State == TPumpState.DELIVERING && (FastFlow || SlowFlow))
			{
				bool limit = false;
				CurVolume = Math.Round(CurVolume + (FastFlow ? FastRate : SlowRate), 3);
				if (VolumePreset > 0 && CurVolume >= VolumePreset)
				{
					CurVolume = VolumePreset;
					limit = true;
				}
				CurValue = Math.Round(CurVolume * CurPrice, mf.ValueDecimals);
				if (ValuePreset > 0 && CurValue >= ValuePreset)
				{
					CurValue = ValuePreset;
					CurVolume = Math.Round(ValuePreset / CurPrice, 3);
					limit = true;
				}
				if (limit)
					EndDelivery();
			}
			ShowState();
		}

		private void ShowState()
		{
			StateLB.Text = String.Format("{0}    hose {1}    level {2}\r\n" +
				"sale {3:F2} l  {4:F2}  at {5}\r\npresets {6:F2} l  {7:F2}\r\nlast sale {8:F2} l  {9:F2}",
				State, CurHose < 0 ? "-" : (CurHose + 1).ToString(), CurLevel, CurVolume, CurValue,
				CurPrice.ToString(PriceFormat), VolumePreset, ValuePreset, DelVolume, DelValue);
		}

		/// <summary>
		/// Lifting a nozzle calls, or starts delivering on a pre-authorised pump; hanging it up
		/// ends the sale. Only one nozzle is out at a time.
		/// </summary>
		private void HoseCB_CheckedChanged(object sender, EventArgs e)
		{
			CheckBox cb = (CheckBox)sender;
			int hose = (int)cb.Tag - 1;
			if (cb.Checked)
			{
				if (CurHose >= 0)
				{
					cb.Checked = false;
					return;
				}
				CurHose = hose;
				CurPrice = _hoses[hose].GetPrice(CurLevel);
				if (State == TPumpState.IDLE)
					State = TPumpState.CALLING;
				else if (State == TPumpState.AUTHED)
					StartDelivery();
			}
			else if (hose == CurHose)
			{
				if (State == TPumpState.CALLING)
					State = TPumpState.IDLE;
				else if (SaleRunning)
					EndDelivery();
				CurHose = -1;
			}
			ShowState();
		}

		private void ErrorCB_CheckedChanged(object sender, EventArgs e)
		{
			if (ErrorCB.Checked)
				State = TPumpState.ERROR;
			else if (State == TPumpState.ERROR)
				State = TPumpState.IDLE;
			ShowState();
		}

		/// <summary>
		/// A price typed in takes effect when the box is left; text that is not a number puts the
		/// old price back.
		/// </summary>
		private void PriceTB_Leave(object sender, EventArgs e)
		{
			TextBox tb = (TextBox)sender;
			int hose = (int)tb.Tag / 2, level = (int)tb.Tag % 2 + 1;
			double d;
			if (!double.TryParse(tb.Text, out d))
				d = _hoses[hose].GetPrice(level);
			_hoses[hose].SetPrice(d, level);
		}

		private void PumpForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The drivers address every pump, so a pump window closes only with the main window.
			e.Cancel = e.CloseReason == CloseReason.UserClosing;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			if (disposing)
				foreach (CHose h in _hoses)
					h.Save();
			base.Dispose(disposing);
		}

		private void AddLabel(Control Parent, string Text, int x, int y)
		{
			Label l = new Label();
			l.Text = Text;
			l.AutoSize = true;
			l.Location = new Point(x, y + 3);
			Parent.Controls.Add(l);
		}

		/// <summary>
		/// A price box (Tag = hose * 2 + level - 1) takes typed prices; a total box is read-only.
		/// </summary>
		private TextBox AddBox(Control Parent, int x, int y, int Width, int PriceTag)
		{
			TextBox tb = new TextBox();
			tb.Location = new Point(x, y);
			tb.Width = Width;
			tb.TextAlign = HorizontalAlignment.Right;
			if (PriceTag < 0)
				tb.ReadOnly = true;
			else
			{
				tb.Tag = PriceTag;
				tb.Leave += new EventHandler(PriceTB_Leave);
			}
			Parent.Controls.Add(tb);
			return tb;
		}

		private RadioButton AddFlow(string Text, int y)
		{
			RadioButton rb = new RadioButton();
			rb.Name = Text + "RB";
			rb.Text = Text;
			rb.Location = new Point(340, y);
			rb.Size = new Size(60, 20);
			Controls.Add(rb);
			return rb;
		}

		private void InitializeComponent()
		{
			components = new Container();
			SuspendLayout();
			StateLB = new Label();
			StateLB.Location = new Point(8, 4);
			StateLB.Size = new Size(326, 62);
			Controls.Add(StateLB);
			StopRB = AddFlow("Stop", 2);
			SlowRB = AddFlow("Slow", 23);
			FastRB = AddFlow("Fast", 44);
			StopRB.Checked = true;
			ErrorCB = new CheckBox();
			ErrorCB.Name = "ErrorCB";
			ErrorCB.Text = "Error";
			ErrorCB.Location = new Point(410, 2);
			ErrorCB.Size = new Size(64, 20);
			ErrorCB.CheckedChanged += new EventHandler(ErrorCB_CheckedChanged);
			Controls.Add(ErrorCB);
			_hoses = new CHose[NumHoses];
			for (int k = 0; k < NumHoses; k++)
			{
				GroupBox gb = new GroupBox();
				gb.Text = "Hose " + (k + 1);
				gb.Location = new Point(8 + k % 2 * 236, 68 + k / 2 * 100);
				gb.Size = new Size(230, 96);
				AddLabel(gb, "Price", 6, 16);
				AddLabel(gb, "Value total", 6, 42);
				AddLabel(gb, "Volume total", 6, 68);
				TextBox price1 = AddBox(gb, 84, 16, 68, 2 * k);
				TextBox price2 = AddBox(gb, 156, 16, 68, 2 * k + 1);
				TextBox value1 = AddBox(gb, 84, 42, 68, -1);
				TextBox value2 = AddBox(gb, 156, 42, 68, -1);
				TextBox volume = AddBox(gb, 84, 68, 68, -1);
				CheckBox cb = new CheckBox();
				cb.Text = "Out";
				cb.Location = new Point(160, 68);
				cb.Size = new Size(64, 20);
				gb.Controls.Add(cb);
				Controls.Add(gb);
				_hoses[k] = new CHose(price1, price2, volume, value1, value2, cb, gb, this, k + 1);
				cb.CheckedChanged += new EventHandler(HoseCB_CheckedChanged);
			}
			FlowTimer = new Timer(components);
			FlowTimer.Interval = 200;
			FlowTimer.Tick += new EventHandler(FlowTimer_Tick);
			FlowTimer.Start();
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			Size = Tile;
			StartPosition = FormStartPosition.Manual;
			Location = new Point((Number - 1) % 2 * Tile.Width, (Number - 1) / 2 * Tile.Height);
			Text = "Pump " + Number;
			FormClosing += new FormClosingEventHandler(PumpForm_FormClosing);
			ShowState();
			ResumeLayout(false);
		}

		private void FlowTimer_Tick(object sender, EventArgs e)
		{
			Step();
		}
	}
}
