/*
 * Keeps one hose's prices and money totals per price level, plus a volume total, and mirrors each
 * value into its TextBox when it is set. The constructor sizes the arrays to the owner's
 * NumPrices, sets everything to zero and shows the controls. It then loads values from the INI
 * section PumpNNHoseN, and Save writes back to the same keys. Levels are 1-based: a level outside
 * 1..NumPrices is ignored by the setters and reads back as 0.
 */
using System;
using System.Windows.Forms;

namespace ZenteVio
{
	public class CHose
	{
        /// <summary>
        /// Totals and prices are written back here when the pump is disposed, with the main window
        /// or when the pump count drops, on the UI thread that uses the INI writer.
        /// </summary>
        public void Save()
        {
            // SAVE CONFIGURATION TO INI FILE
            String IniSection = "Pump" + _owner.Number.ToString("00") + "Hose" + _number.ToString("0");
            // PutValue takes only a key, so the section must be selected first; the name matches
            // the one the constructor reads, e.g. pump 3 hose 1 gives Pump03Hose1.
            _owner.mf._iniFile.GoToSection(IniSection);
            // Written with _ci's number format, the same one the constructor parses with, so
            // separators and decimal point round-trip.
            _owner.mf._iniFile.PutValue("VolumeETot", _volumeETot.ToString("#,###,##0.00", _owner.mf._ci.NumberFormat));
            // The arrays hold NumPrices elements, so these guards keep the index in range; with
            // NumPrices 1 only level 1 is saved.
            if (_owner.NumPrices >= 1)
            {
                _owner.mf._iniFile.PutValue("Value1ETot", _valueETots[0].ToString("#,###,##0.00", _owner.mf._ci.NumberFormat));
                _owner.mf._iniFile.PutValue("Price1", _prices[0].ToString("#,##0.000", _owner.mf._ci.NumberFormat));
            }
            if (_owner.NumPrices >= 2)
            {
                _owner.mf._iniFile.PutValue("Value2ETot", _valueETots[1].ToString("#,###,##0.00", _owner.mf._ci.NumberFormat));
                _owner.mf._iniFile.PutValue("Price2", _prices[1].ToString("#,##0.000", _owner.mf._ci.NumberFormat));
            }
        }


        private TextBox _price1;
        private TextBox _price2;
        private TextBox _volumeETotal;
        private TextBox _price1ETotal;
        private TextBox _price2ETotal;
        public CheckBox _hoseCB;
        public GroupBox _hoseGB;

        private double[] _prices;
        private double[] _valueETots;
        private double _volumeETot;

        private PumpForm _owner;
        private int _number;

		public CHose(TextBox Price1, TextBox Price2, TextBox VolumeETotal, TextBox Price1ETotal, TextBox Price2ETotal, CheckBox HoseCB, GroupBox HoseGB, PumpForm Owner, int Number)
		{
			_price1 = Price1;
			_price2 = Price2;
			_volumeETotal = VolumeETotal;
			_price1ETotal = Price1ETotal;
			_price2ETotal = Price2ETotal;
			_hoseCB = HoseCB;
			_hoseGB = HoseGB;
			_owner = Owner;
			_number = Number;

			// The check box carries the hose number in its Tag.
			_hoseCB.Tag = Number;
			_prices = new double[_owner.NumPrices];
			_valueETots = new double[_owner.NumPrices];
			// Zeroing level 1 through SetPrice also disables the check box until a nonzero price
			// is loaded below.
			for (int i = 1; i <= _owner.NumPrices; i++)
			{
				SetPrice(0, i);
				SetValueETot(0, i);
			}
			VolumeETot = 0;
			Show();

			// INITIALISE FROM INI FILE
			String IniSection = "Pump" + _owner.Number.ToString("00") + "Hose" + _number.ToString("0");
			_owner.mf._iniFile.GoToSection(IniSection);
			String Value = _owner.mf._iniFile.GetValue("VolumeETot");
			// An empty value keeps the zero set above, and a value that fails to parse is dropped
			// by the empty catch, so a bad entry also leaves the zero.
			if (Value.Length > 0)
			{
				try
				{
					VolumeETot = double.Parse(Value, _owner.mf._ci.NumberFormat);
				}
				catch {}
			}
			Value = _owner.mf._iniFile.GetValue("Value1ETot");
			if (Value.Length > 0)
			{
				try
				{
					SetValueETot(double.Parse(Value, _owner.mf._ci.NumberFormat), 1);
				}
				catch {}
			}
			Value = _owner.mf._iniFile.GetValue("Value2ETot");
			if (Value.Length > 0)
			{
				try
				{
					// Stored only when NumPrices is at least 2; otherwise SetValueETot ignores it.
					SetValueETot(double.Parse(Value, _owner.mf._ci.NumberFormat), 2);
				}
				catch {}
			}
			Value = _owner.mf._iniFile.GetValue("Price1");
			if (Value.Length > 0)
			{
				try
				{
					SetPrice(double.Parse(Value, _owner.mf._ci.NumberFormat), 1);
				}
				catch {}
			}
			Value = _owner.mf._iniFile.GetValue("Price2");
			if (Value.Length > 0)
			{
				try
				{
					SetPrice(double.Parse(Value, _owner.mf._ci.NumberFormat), 2);
				}
				catch {}
			}
		}

		/// <summary>
		/// Out means the hose check box is ticked; Stow unticks it.
		/// </summary>
		public bool IsOut
		{
			get { return _hoseCB.Checked; }
		}

		public void Stow()
		{
			_hoseCB.Checked = false;
		}

		/// <summary>
		/// Only the price boxes for configured levels are shown, while Hide turns off every control
		/// whatever NumPrices is.
		/// </summary>
		public void Show()
		{
			if (_owner.NumPrices >= 1)
			{
				_price1.Visible = true;
				_price1ETotal.Visible = true;
			}
			if (_owner.NumPrices >= 2)
			{
				_price2.Visible = true;
				_price2ETotal.Visible = true;
			}
			_volumeETotal.Visible = true;
			_hoseCB.Visible = true;
			_hoseGB.Visible = true;
		}

		public void Hide()
		{
			_price1.Visible = false;
			_price2.Visible = false;
			_volumeETotal.Visible = false;
			_price1ETotal.Visible = false;
			_price2ETotal.Visible = false;
			_hoseCB.Visible = false;
			_hoseGB.Visible = false;
		}

		public void SetPrice(double NewPrice, int Level)
		{
			if (Level >= 1 && Level <= _owner.NumPrices)
			{
				_prices[Level - 1] = NewPrice;
				if (Level == 1)
				{
					_price1.Text = NewPrice.ToString(_owner.PriceFormat);
					// A zero level-1 price disables the check box, so the hose cannot be toggled
					// from the UI until it has a price.
					_hoseCB.Enabled = NewPrice != 0;
				}
				else if (Level == 2)
					_price2.Text = NewPrice.ToString(_owner.PriceFormat);
			}
		}

		/// <summary>
		/// Out-of-range levels give 0, which looks the same as an unset price.
		/// </summary>
		public double GetPrice(int Level)
		{
			if (Level >= 1 && Level <= _owner.NumPrices)
				return _prices[Level - 1];
			return 0;
		}

		public void SetValueETot(double NewETot, int Level)
		{
			if (Level >= 1 && Level <= _owner.NumPrices)
			{
				_valueETots[Level - 1] = NewETot;
				if (Level == 1)
					_price1ETotal.Text = NewETot.ToString("#,###,##0.00");
				else if (Level == 2)
					_price2ETotal.Text = NewETot.ToString("#,###,##0.00");
			}
		}

		public double GetValueETot(int Level)
		{
			if (Level >= 1 && Level <= _owner.NumPrices)
				return _valueETots[Level - 1];
			return 0;
		}

		/// <summary>
		/// The setter refreshes the box in the current culture's format, e.g. 1234.5 shows as
		/// 1,234.50 where the comma groups thousands.
		/// </summary>
		public double VolumeETot
		{
			get { return _volumeETot; }
			set
			{ 
				_volumeETot = value;
				_volumeETotal.Text = _volumeETot.ToString("#,###,##0.00");
			}
		}
	}
}
