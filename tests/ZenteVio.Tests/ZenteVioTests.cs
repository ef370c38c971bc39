using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZenteVio.Tests
{
	/// <summary>
	/// Drives the real MainForm: its ini file names the protocol and the pump count, the controller's
	/// bytes go in as one received chunk, and the override of Tx keeps what the driver sends.
	/// </summary>
	public class ZenteVioTests : IDisposable
	{
		class LinkForm : MainForm
		{
			public List<byte[]> Sent = new List<byte[]>();

			public LinkForm(string IniFile) : base(IniFile) { }

			public override void Tx(byte[] Msg)
			{
				Sent.Add(Msg);
			}
		}

		readonly string _ini = Path.Combine(Path.GetTempPath(), "zentevio-" + Guid.NewGuid().ToString("N") + ".ini");
		LinkForm _form;

		/// <summary>
		/// Disposing the form writes the hoses' totals to the ini file, which is then deleted.
		/// </summary>
		public void Dispose()
		{
			_form.Dispose();
			File.Delete(_ini);
		}

		void Start(string Protocol, int Pumps)
		{
			File.WriteAllText(_ini, "[Settings]\nProtocol=" + Protocol + "\nPumps=" + Pumps + "\n");
			_form = new LinkForm(_ini);
		}

		/// <summary>
		/// Feeds the bytes as one chunk and returns the replies as hex, " | " between replies.
		/// </summary>
		string Rx(string Hex)
		{
			string[] s = Hex.Split(' ');
			byte[] b = new byte[s.Length];
			for (int k = 0; k < s.Length; k++)
				b[k] = byte.Parse(s[k], NumberStyles.HexNumber);
			_form.Sent.Clear();
			_form.Rx(b);
			List<string> replies = new List<string>();
			foreach (byte[] m in _form.Sent)
				replies.Add(BitConverter.ToString(m).Replace('-', ' '));
			return string.Join(" | ", replies);
		}

		PumpForm Pump(int Number)
		{
			return _form._pumps[Number - 1];
		}

		/// <summary>
		/// Lifts hose 1 of pump 1 at a price of 1.25.
		/// </summary>
		PumpForm Lift()
		{
			PumpForm p = Pump(1);
			p._hoses[0].SetPrice(1.25, 1);
			p._hoses[0]._hoseCB.Checked = true;
			return p;
		}

		/// <summary>
		/// Picks the flow button as the user would and runs the flow timer for some ticks.
		/// </summary>
		static void Flow(PumpForm p, string Button, int Ticks)
		{
			((RadioButton)p.Controls.Find(Button, true)[0]).Checked = true;
			for (int k = 0; k < Ticks; k++)
				p.Step();
		}

		// A status request to pump 1 of two idle pumps (Tatsuno: the first poll, answered with
		// its version request; G180 twice, the second with a byte more, so its checksum is '*').
		[Theory]
		[InlineData("Ceibo", "3A 30 31 53 34 43 0D 0A", "3A 30 31 73 31 31 43 41 0D 0A")]
		[InlineData("Bennet", "AA 01 00 FF", "AA 01 0F 00 00 00 00 00 00 00 00 00 00 00 00 41 41 40 2E")]
		[InlineData("Tatsuno", "04 40 51 05", "02 40 51 30 30 32 30 38 31 03 19")]
		[InlineData("ABL", "3A 31 7C 52 7C 25 21 DF 3F", "3A 31 7C 52 7C 30 7C 30 2E 30 30 7C 30 2E 30 30 7C 30 2E 30 30 7C 30 2E 30 30 30 7C 30 7C 30 7C 25 C5 A3 2A")]
		[InlineData("Ariel", "AA 01 02 02 AB", "AA 01 02 02 AB")]
		[InlineData("Aspro", "02 30 30 31 93", "02 30 30 31 0F 0F 80 80 31 E2")]
		[InlineData("Daruma", "02 21 F0 30 21 03 C3", "02 F0 21 30 21 21 30 30 30 30 30 30 30 30 30 30 30 30 30 30 30 30 30 30 23 35 03 F4")]
		[InlineData("G180", "4C 76 30 31 2A 5D", "4D 76 30 31 2D 20 30 30 30 30 30 30 2A 50")]
		[InlineData("G180", "4C 76 30 31 77 2A 2A", "4D 76 30 31 2D 20 30 30 30 30 30 30 2A 50")]
		[InlineData("LT", "F5 A2 D5 02", "F5 A3 98 D5 1B")]
		[InlineData("LTRS485", "F5 01 A2 D5 03", "F5 01 A3 98 D5 1A")]
		[InlineData("NP", "00 0B", "0B 00 FF")]
		[InlineData("NZP", "7F 2A 54 31 30 30 30 6E 0D 0A", "7F 2A 46 31 7A 30 30 30 34 0D 0A")]
		[InlineData("Safe", "40 01 00 33 00 01 73 2A", "40 01 00 33 01 00 73 2A")]
		[InlineData("Tkh", "F0 0F A2 5D", "20 DF")]
		[InlineData("Wayne", "00 00 09 F6 FF", "00 00 09 F6 00 FF 00 FF 20 DF 07 F8 FF")]
		public void EachProtocolAnswersStatus(string Protocol, string Request, string Reply)
		{
			Start(Protocol, 2);
			Assert.Equal(Reply, Rx(Request));
		}

		[Fact]
		public void SaleThroughLT()
		{
			Start("LT", 1);
			PumpForm p = Pump(1);
			Assert.Equal("F5 A3 59 B2 3D", Rx("F5 A4 01 25 B2 47"));
			p._hoses[0]._hoseCB.Checked = true;
			Assert.Equal("F5 A3 18 D5 1B", Rx("F5 A2 D5 02"));
			Assert.Equal("F5 A3 59 C3 4C", Rx("F5 A2 C3 14"));
			Flow(p, "FastRB", 11);
			Assert.Equal("F5 A8 00 02 50 00 02 00 D9 54", Rx("F5 A2 D9 0E"));
			p._hoses[0]._hoseCB.Checked = false;
			p.Step();
			Assert.Equal(PumpForm.TPumpState.DELIVERY_FINISHED, p.State);
			Assert.Equal("F5 A3 98 D5 1B", Rx("F5 A2 D5 02"));
			Assert.Equal(PumpForm.TPumpState.IDLE, p.State);
			Assert.Equal("F5 AC 00 00 00 02 00 00 00 00 02 50 C7 4E", Rx("F5 A2 C7 10"));
		}

		// A frame with a bad checksum gets no answer, and the next good frame is answered.
		[Theory]
		[InlineData("Ceibo", "3A 30 31 53 34 44 0D 0A", "3A 30 31 53 34 43 0D 0A")]
		[InlineData("Bennet", "AA 01 00 FE", "AA 01 00 FF")]
		[InlineData("Daruma", "02 21 F0 30 21 03 C4", "02 21 F0 30 21 03 C3")]
		[InlineData("LT", "F5 A2 D5 03", "F5 A2 D5 02")]
		[InlineData("Aspro", "02 30 30 31 94", "02 30 30 31 93")]
		[InlineData("G180", "4C 76 30 31 2A 5E", "4C 76 30 31 2A 5D")]
		[InlineData("Safe", "40 01 00 33 00 01 74 2A", "40 01 00 33 00 01 73 2A")]
		public void BadChecksumIsDropped(string Protocol, string Bad, string Good)
		{
			Start(Protocol, 2);
			Assert.Equal("", Rx(Bad));
			Assert.NotEqual("", Rx(Good));
		}

		// A frame start followed by bytes that never end it is dropped at the buffer's end, and the
		// next frame is answered.
		[Theory]
		[InlineData("ABL", "3A", "3A 31 7C 52 7C 25 21 DF 3F")]
		[InlineData("NZP", "7F 2A 54 31", "7F 2A 54 31 30 30 30 6E 0D 0A")]
		public void EndlessFrameIsDropped(string Protocol, string Head, string Good)
		{
			Start(Protocol, 2);
			Assert.Equal("", Rx(Head + string.Concat(Enumerable.Repeat(" 30", 300))));
			Assert.NotEqual("", Rx(Good));
		}

		// Tatsuno: after a frame beyond the pumps an ACK1 is answered for the pump last addressed.
		[Fact]
		public void AckAfterAFrameBeyondThePumps()
		{
			Start("Tatsuno", 2);
			Assert.Equal("", Rx("02 50 41 30 30 03 12"));
			Assert.Equal("04", Rx("10 31"));
		}

		// The frame is still logged under the pump (Aspro: unit) it addresses.
		[Theory]
		[InlineData("Ceibo", "3A 30 33 53 34 41 0D 0A", 3)]
		[InlineData("Tatsuno", "04 42 51 05", 3)]
		[InlineData("Aspro", "02 30 30 32 94", 2)]
		[InlineData("Wayne", "00 00 19 E6 FF", 3)]
		public void AddressBeyondThePumpsGetsNoReply(string Protocol, string Request, int Logged)
		{
			Start(Protocol, 2);
			Assert.Equal("", Rx(Request));
			Assert.Contains("[" + Logged + "->] " + Request, _form.Controls.Find("LogTB", true)[0].Text);
		}

		// A lifted hose at a price of three decimals: Wayne's price query sends 1.299 as 1299,
		// Tkh's authorise at 2.345 starts the delivery, and after the controller sets 2 decimals
		// Aspro's totaliser reply, short of its last two bytes, ends in the right checksum.
		[Theory]
		[InlineData("Wayne", 1.299, "00 00 0F F0 00 FF 00 FF 00 FF 00 FF FF", "00 00 0F F0 00 FF 00 FF 13 EC 05 FA FF")]
		[InlineData("Tkh", 2.345, "F0 0F A5 5A 00 FF 45 BA 23 DC 00 FF 00 FF 00 FF 00 FF 00 FF 00 FF", "90 6F")]
		[InlineData("Aspro", 1.299, "12 30 30 31 02 A5 00 30 30 31 91", "3F 31 33 30 00 00 00 00 30")]
		public void PricesOfThreeDecimalsAreSentAndMatched(string Protocol, double Price, string Request, string Reply)
		{
			Start(Protocol, 1);
			Lift()._hoses[0].SetPrice(Price, 1);
			Assert.EndsWith(Reply, Rx(Request));
		}

		// Ariel: a price set through the second pump of unit 1 sets its first pump too, and not
		// the first pump of unit 2.
		[Fact]
		public void PriceSetThroughTheSecondPumpOfAUnit()
		{
			Start("Ariel", 3);
			Assert.Equal("AA 01 02 60 C9", Rx("AA 01 04 44 E2 04 0D"));
			Assert.Equal(1.25, Pump(1)._hoses[0].GetPrice(1));
			Assert.Equal(0, Pump(3)._hoses[0].GetPrice(1));
		}

		// Wayne: idle pump 2, polled between the polls of pump 1's finished sale, reports no
		// volume of its own, and the sale is cleared after three polls of pump 1.
		[Fact]
		public void WaynePumpsCountApart()
		{
			Start("Wayne", 2);
			PumpForm p = Lift();
			p.Authorise();
			Flow(p, "FastRB", 6);
			p._hoses[0]._hoseCB.Checked = false;
			p.Step();
			for (int k = 0; k < 3; k++)
			{
				Assert.Equal(PumpForm.TPumpState.DELIVERY_FINISHED, p.State);
				Rx("00 00 09 F6 FF");
				Assert.Equal("00 00 11 EE 00 FF 00 FF 20 DF 07 F8 FF", Rx("00 00 11 EE FF"));
			}
			Assert.Equal(PumpForm.TPumpState.IDLE, p.State);
		}

		// Closing writes each hose's prices to the ini file.
		[Fact]
		public void ClosingSavesThePrices()
		{
			Start("Ceibo", 1);
			Lift();
			_form.Close();
			Assert.Contains("Price1=1.250", File.ReadAllText(_ini));
		}

		[Fact]
		public void NotRespondingSendsNothing()
		{
			Start("Ceibo", 1);
			((CheckBox)_form.Controls.Find("RespondingCB", true)[0]).Checked = false;
			Assert.Equal("", Rx("3A 30 31 53 34 43 0D 0A"));
		}

		// Daruma: a value preset of 1.10 at 1.25 a litre stops the flow at 0.88 l, as the last
		// sale read back shows.
		[Fact]
		public void PresetStopsDelivery()
		{
			Start("Daruma", 1);
			PumpForm p = Lift();
			Rx("02 21 F0 30 42 32 30 30 30 30 30 31 31 30 03 92");
			Flow(p, "FastRB", 8);
			Assert.Equal(PumpForm.TPumpState.DELIVERY_FINISHED, p.State);
			Assert.Equal("02 F0 21 30 22 21 30 30 30 30 38 38 30 30 30 30 30 31 31 30 31 32 35 30 23 35 03 F1",
				Rx("02 21 F0 30 22 03 C0"));
		}

		// Bennet: a stop during delivery holds the volume, and resuming carries on the same sale.
		[Fact]
		public void TempStopHoldsTheSale()
		{
			Start("Bennet", 1);
			PumpForm p = Lift();
			Rx("AA 02 00 FE");
			Flow(p, "SlowRB", 4);
			Rx("AA 03 00 FD");
			Assert.Equal(PumpForm.TPumpState.TEMP_STOPPED, p.State);
			p.Step();
			Rx("AA 02 00 FE");
			p.Step();
			Assert.Equal(PumpForm.TPumpState.DELIVERING, p.State);
			Assert.Equal("AA 01 0F 00 00 00 01 00 00 00 00 80 00 00 00 5A 42 40 93", Rx("AA 01 00 FF"));
		}
	}
}
