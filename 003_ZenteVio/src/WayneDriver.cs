/*
 * Emulates pumps on a line protocol in which every byte after a two-zero preamble is followed by
 * its bitwise complement. RxByte checks the preamble and each complement as bytes arrive. A frame
 * is complete when 0xFF lands at index 4 for a poll (block 1) or at index 12 for the other blocks.
 * The header byte carries the pump address in its upper five bits and the block type in its low
 * three. The switch on the block type updates the pump and answers either through MakeResp, which
 * builds a fresh framed reply, or through EchoResp, which sends the request back. The per-pump
 * arrays _lastTicks and _endDelPolls carry state from one poll to the next.
 */
using System;
using System.Linq;

namespace ZenteVio
{
    class WayneDriver : Driver
    {
        /// <summary>
        /// Selects how extended queries decode the selector byte: when set, its low nibble is the
        /// hose; otherwise, the hose is the selector modulo 3.
        /// </summary>
        private bool _4HoseProtocol = true;
        /// <summary>
        /// When set, the total and delivery queries of block 7 get no reply.
        /// </summary>
        private bool _minnow = false;
        // One count per pump address (five bits).
        private long[] _lastTicks = new long[32];
        /// <summary>
        /// Counts consecutive polls seen in DELIVERY_FINISHED for each pump; the third one clears
        /// the delivery.
        /// </summary>
        private long[] _endDelPolls = new long[32];

        public WayneDriver(MainForm mf) : base(mf) { }

        public override void RxByte(byte b, bool LastByte)
        {
            if (_rxLength == 0)
            {
                if (b == 0)									//stake forn
                    _rxBuff[_rxLength++] = b;

            }
            else
                if (_rxLength == 1)
        {
            // The second byte must also be 0x00; anything else restarts the search for a frame.
            if (b == 0)
                _rxBuff[_rxLength++] = b;
            else _rxLength = 0;
        }
            else if (_rxLength == 2 && b == 0)
            {	//ignore 3rd byte
                // Further zeros before the header are skipped, so a header of 0x00 (address 0) can
                // never start a frame.
                return;
            }
            else if ((_rxLength == 4 && b == 0xff && (_rxBuff[2] & 0x07) == 0x01) ||
                     (_rxLength == 12 && b == 0xff))
            {
                // 0xFF completes a frame at index 4 when the header's block is 1 (header plus
                // complement), or at index 12 after five byte/complement pairs; a 0xFF in any
                // other even position is stored as data.
                _rxBuff[_rxLength++] = b;

                // The address is header >> 3 and one based. Header 0x11, for example, is address
                // 2, PumpIndex 1, block 1. Addresses with no pump are logged and dropped.
                int PumpIndex = (_rxBuff[2] >> 3) - 1;
                _owner.Log((PumpIndex + 1).ToString("\r\n[0->] "), _rxBuff, _rxLength);

                if (PumpIndex < 0 || PumpIndex >= _owner._pumps.Length)
                { _rxLength = 0; return; }

                PumpForm p = _owner._pumps[PumpIndex];

                // Data bytes sit at the even indices 4, 6, 8 and 10; the odd indices hold their
                // complements.
                switch (_rxBuff[2] & 0x07)
                {
                    // The control block uses bits of bytes 4 and 6 to set the level and to
                    // authorise, cancel, hold, resume or clear the pump; the request is echoed as
                    // the answer.
                    case (0x00):
                        {
                            if ((_rxBuff[6] & 0x80) != 0) p.CurLevel = 2;
                            // 0x20 is tested after 0x80, so level 1 wins when both bits are set.
                            if ((_rxBuff[6] & 0x20) != 0) p.CurLevel = 1;

                            // With 0x80 set in byte 4, a set 0x08 authorises if the low three bits
                            // are 7 or equal CurHose + 1, and a clear 0x08 cancels the
                            // authorisation; the else belongs to the inner if.
                            if ((_rxBuff[4] & 0x80) != 0)
                                if ((_rxBuff[4] & 0x08) != 0)
                                {
                                    int h = (_rxBuff[4] & 0x07);
                                    if ((h == 7) || (h > 0 && p.CurHose + 1 == h))
                                        p.Authorise();
                                }
                                else p.CancelAuth();

                            if ((_rxBuff[4] & 0x20) != 0 ||
                                (_rxBuff[6] & 0x04) != 0) p.TempStop();
                            if ((_rxBuff[4] & 0x10) != 0 ||
                                (_rxBuff[6] & 0x02) != 0) p.ReAuthorise();

                            // Clearing a delivery that has volume also resets _spare, so the 0x80
                            // flag raised at delivery start stops appearing in polls.
                            if ((_rxBuff[6] & 0x10) != 0 ||
                                (_rxBuff[6] & 0x08) != 0)
                            {
                                if (p.DelVolume > 0.0) p._spare = 0;
                                p.ClearDelivery();
                            }
                            EchoResp();
                            break;
                        }

                    case (0x01):
                        {
                            // The count is the larger of CurVolume and DelVolume, scaled, rounded
                            // and increased by 10; 1.0 gives 1071 + 10 = 1081. A count of exactly
                            // 10 is replaced by the pump's last stored count, so the last nonzero
                            // figure keeps being reported.
                            long v = (long)(Math.Max(p.CurVolume, p.DelVolume) * 1000.0 * 8192 / 7646 + 0.5) + 10; if (v == 10) v = _lastTicks[PumpIndex];
                            else _lastTicks[PumpIndex] = v;
                            // The status byte starts as the hose number, or 7 when no hose is
                            // selected.
                            byte h = (byte)(p.CurHose < 0 ? 0x07 : p.CurHose);

                            // States add flags: 0x08 while authorised or delivering, 0x80 once
                            // finished, 0x58 when temporarily stopped. ERROR and any unlisted
                            // state add nothing and leave _endDelPolls unchanged.
                            switch (p.State)
                            {
                                case (PumpForm.TPumpState.IDLE): _endDelPolls[PumpIndex] = 0;
                                    p._spare = 0;
                                    break;
                                case (PumpForm.TPumpState.AUTHED): h = (byte)(h | 0x08); _endDelPolls[PumpIndex] = 0;
                                    break;
                                case (PumpForm.TPumpState.CALLING): _endDelPolls[PumpIndex] = 0;
                                    p._spare = 0;
                                    break;
                                case (PumpForm.TPumpState.DELIVERY_STARTING): p._spare = 0x01;
                                    h = (byte)(h | 0x08);
                                    _endDelPolls[PumpIndex] = 0;
                                    break;
                                case (PumpForm.TPumpState.DELIVERING): h = (byte)(h | 0x08);
                                    _endDelPolls[PumpIndex] = 0;
                                    break;
                                case (PumpForm.TPumpState.DELIVERY_FINISHING): h = (byte)(h | 0x08);
                                    _endDelPolls[PumpIndex] = 0;
                                    break;
                                case (PumpForm.TPumpState.DELIVERY_FINISHED):
                                    h = (byte)(h | 0x80);
                                    // From the third consecutive finished poll on, the delivery is
                                    // cleared and _spare is reset.
                                    _endDelPolls[PumpIndex]++;
                                    if (_endDelPolls[PumpIndex] >= 3)
                                    {
                                        p._spare = 0;
                                        p.ClearDelivery();
                                    }
                                    break;
                                case (PumpForm.TPumpState.TEMP_STOPPED):
                                    h = (byte)(h | 0x08 | 0x10 | 0x40);
                                    _endDelPolls[PumpIndex] = 0;
                                    break;
                                default:
                                    break;
                            }
                            // _spare becomes 0x01 in DELIVERY_STARTING and keeps 0x80 set in every
                            // poll until something resets it.
                            if (p._spare == 0x01) h = (byte)(h | 0x80); //spare

                            // Reply data: the count's low, middle and high bytes, with the high
                            // one ORed with 0x20 for level 1 or 0x80 otherwise, then the status
                            // byte. Bits of v above 24 are lost.
                            MakeResp(0x01, (byte)PumpIndex,
                                      (byte)v, (byte)(v >> 8),
                                      (byte)((byte)(v >> 16) | ((p.CurLevel == 1) ? 0x20 : 0x80)), h);
                            break;
                        }
                    case (0x2):
                        {	//Dealloc hoses
                            // Block 2 decodes a count in the same way as block 3 below and answers
                            // with an echo of the request.
                            long v1 = _rxBuff[4] + (_rxBuff[6] << 8) + (_rxBuff[8] << 16);
                            if (v1 != 0) v1 = 0x1000000 - v1;
                            double vol = v1 * 7646.0 / 8192000.0;
                            EchoResp();
                            break;
                        }
                    case (0x3):
                        {	//Update Preset
                            // Bytes 4, 6 and 8 form a 24-bit count, low byte first, carried as
                            // 0x1000000 minus the count; zero stays zero. The inverse of the poll
                            // scale turns it into a volume, so 0x1000000 − 1071 yields about
                            // 0.9996. The value preset then follows from the current price.
                            long v1 = _rxBuff[4] + (_rxBuff[6] << 8) + (_rxBuff[8] << 16);
                            if (v1 != 0) v1 = 0x1000000 - v1;
                            p.VolumePreset = v1 * 7646.0 / 8192000.0;
                            p.ValuePreset = p.VolumePreset * p.CurPrice;
                            EchoResp();
                            break;
                        }
                    case (0x7):
                        {	//EXTENDED
                            // In the extended block, byte 4 is the function code and byte 6 a
                            // selector naming the hose and the price level or total kind. Function
                            // codes without a case below get no reply.
                            switch (_rxBuff[4])
                            {	//function code
                                case (0x00): //Price Query
                                    {
                                        double price = 0;
                                        // With the low-nibble layout, selectors 0x00–0x03 ask for
                                        // price level 1 and 0x10–0x13 for level 2. A hose outside
                                        // _hoses leaves the price at 0.
                                        long hose = _rxBuff[6] & 0x0f;

                                        if (_4HoseProtocol)
                                        { //normal queries
                                            if (_rxBuff[6] >= 0x0 && _rxBuff[6] <= 0x3 && hose < p._hoses.Length) //volume
                                                price = p._hoses[hose].GetPrice(1);
                                            else if (_rxBuff[6] >= 0x10 && _rxBuff[6] <= 0x13 && hose < p._hoses.Length)
                                                price = p._hoses[hose].GetPrice(2);
                                        }
                                        else
                                        {	//Snapper queries
                                            // In the modulo-3 layout, selectors 0–2 ask for price
                                            // level 1 and 3–5 for level 2.
                                            hose = _rxBuff[6] % 3;
                                            if (_rxBuff[6] >= 0x0 && _rxBuff[6] < 0x3 && hose < p._hoses.Length) //volume
                                                price = p._hoses[hose].GetPrice(1);
                                            else if (_rxBuff[6] >= 0x3 && _rxBuff[6] < 0x6 && hose < p._hoses.Length)
                                                price = p._hoses[hose].GetPrice(2);
                                        }
                                        // The price is sent as a rounded integer with PriceDecimals
                                        // implied decimal places, low byte first. For example,
                                        // 1.299 with 3 decimals becomes 1299.
                                        for (int i = 0; i < _owner.PriceDecimals; i++)
                                            price *= 10.0;

                                        // The reply repeats the function code and selector, then
                                        // gives the scaled price low byte first; bits above 16 are
                                        // dropped.
                                        MakeResp(0x07, (byte)PumpIndex, _rxBuff[4], _rxBuff[6],
                                                     (byte)(long)(price + 0.5), (byte)((long)(price + 0.5) >> 8));
                                        break;
                                    }
                                case (0x01): //Price Load
                                    {
                                        // Bytes 8 and 10 carry the price, low byte first: 0x0513
                                        // (1299) with 3 price decimals loads 1.299. Hose and level
                                        // follow the same selector mapping as the query, and the
                                        // request is echoed.
                                        double price = _rxBuff[8] + (_rxBuff[10] << 8);
                                        for (int i = 0; i < _owner.PriceDecimals; i++)
                                            price /= 10.0;
                                        long hose = _rxBuff[6] & 0x0f;

                                        if (_4HoseProtocol)
                                        { //normal queries
                                            if (_rxBuff[6] >= 0x0 && _rxBuff[6] <= 0x3 && hose < p._hoses.Length) //volume
                                                p._hoses[hose].SetPrice(price, 1);
                                            else if (_rxBuff[6] >= 0x10 && _rxBuff[6] <= 0x13 && hose < p._hoses.Length)
                                                p._hoses[hose].SetPrice(price, 2);
                                        }
                                        else
                                        {	//Snapper queries
                                            hose = _rxBuff[6] % 3;
                                            if (_rxBuff[6] >= 0x0 && _rxBuff[6] < 0x3 && hose < p._hoses.Length) //volume
                                                p._hoses[hose].SetPrice(price, 1);
                                            else if (_rxBuff[6] >= 0x3 && _rxBuff[6] < 0x6 && hose < p._hoses.Length)
                                                p._hoses[hose].SetPrice(price, 2);
                                        }
                                        EchoResp();

                                        break;
                                    }
                                case (0x02):
                                    {
                                        // Returns four digits of a total. Selectors 0x00–0x03 mean
                                        // value at level 1, 0x10–0x13 level 2, 0x20–0x23 both
                                        // levels, and 0x30–0x33 volume (3–5, 6–8, 9–11 and 0–2 in
                                        // the modulo-3 layout). The total is divided by 100 (1000
                                        // for values in the modulo-3 layout) and the last four
                                        // whole digits are kept, so 123456.78 gives 1234.
                                        long v, hose = _rxBuff[6] & 0x0f;

                                        if (_4HoseProtocol)
                                        { //normal queries
                                            if (hose >= p._hoses.Length) v = 0;
                                            else if (_rxBuff[6] >= 0x0 && _rxBuff[6] <= 0x3) v = (long)(p._hoses[hose].GetValueETot(1) / 100.0) % 10000;
                                            else if (_rxBuff[6] >= 0x10 && _rxBuff[6] <= 0x13) v = (long)(p._hoses[hose].GetValueETot(2) / 100.0) % 10000;
                                            else if (_rxBuff[6] >= 0x20 && _rxBuff[6] <= 0x23) v = (long)((p._hoses[hose].GetValueETot(1) + p._hoses[hose].GetValueETot(2)) / 100.0) % 10000;
                                            else if (_rxBuff[6] >= 0x30 && _rxBuff[6] <= 0x33) v = (long)(p._hoses[hose].VolumeETot / 100.0) % 10000;
                                            else v = 0;
                                        }
                                        else
                                        {	//Snapper queries
                                            hose = _rxBuff[6] % 3;
                                            if (hose >= p._hoses.Length) v = 0;
                                            else if (_rxBuff[6] >= 0x3 && _rxBuff[6] < 0x6) v = (long)(p._hoses[hose].GetValueETot(1) / 1000.0) % 10000;
                                            else if (_rxBuff[6] >= 0x6 && _rxBuff[6] < 0x9) v = (long)(p._hoses[hose].GetValueETot(2) / 1000.0) % 10000;
                                            else if (_rxBuff[6] >= 0x9 && _rxBuff[6] < 0xC) v = (long)((p._hoses[hose].GetValueETot(1) + p._hoses[hose].GetValueETot(2)) / 1000.0) % 10000;
                                            else if (_rxBuff[6] >= 0x0 && _rxBuff[6] < 0x3) v = (long)(p._hoses[hose].VolumeETot / 100.0) % 10000;
                                            else v = 0;
                                        }

                                        // The four digits are packed as BCD, lowest pair first:
                                        // 1234 becomes 0x34 followed by 0x12.
                                        byte b0 = (byte)((v % 10) | (v / 10 % 10 << 4));
                                        byte b1 = (byte)(v / 100 % 10 | (v / 1000 % 10 << 4));

                                        if (!_minnow) MakeResp(0x7, (byte)PumpIndex, _rxBuff[4], _rxBuff[6], b0, b1);
                                        break;
                                    }
                                case (0x04):
                                    {
                                        // Uses the same selectors as code 0x02, but multiplies the
                                        // total by 100 (10 for values in the modulo-3 layout)
                                        // before keeping four digits, so 123456.78 gives 5678.
                                        long v, hose = _rxBuff[6] & 0x0f;

                                        if (_4HoseProtocol)
                                        { //normal queries
                                            if (hose >= p._hoses.Length) v = 0;
                                            else if (_rxBuff[6] >= 0x0 && _rxBuff[6] <= 0x3) v = (long)(p._hoses[hose].GetValueETot(1) * 100.0) % 10000;
                                            else if (_rxBuff[6] >= 0x10 && _rxBuff[6] <= 0x13) v = (long)(p._hoses[hose].GetValueETot(2) * 100.0) % 10000;
                                            else if (_rxBuff[6] >= 0x20 && _rxBuff[6] <= 0x23) v = (long)((p._hoses[hose].GetValueETot(1) + p._hoses[hose].GetValueETot(2)) * 100.0) % 10000;
                                            else if (_rxBuff[6] >= 0x30 && _rxBuff[6] <= 0x33) v = (long)(p._hoses[hose].VolumeETot * 100.0) % 10000;
                                            else v = 0;
                                        }
                                        else
                                        {	//Snapper queries
                                            hose = _rxBuff[6] % 3;
                                            if (hose >= p._hoses.Length) v = 0;
                                            else if (_rxBuff[6] >= 0x3 && _rxBuff[6] < 0x6) v = (long)(p._hoses[hose].GetValueETot(1) * 10.0) % 10000;
                                            else if (_rxBuff[6] >= 0x6 && _rxBuff[6] < 0x9) v = (long)(p._hoses[hose].GetValueETot(2) * 10.0) % 10000;
                                            else if (_rxBuff[6] >= 0x9 && _rxBuff[6] < 0xC) v = (long)((p._hoses[hose].GetValueETot(1) + p._hoses[hose].GetValueETot(2)) * 10.0) % 10000;
                                            else if (_rxBuff[6] >= 0x0 && _rxBuff[6] <= 0x3) v = (long)(p._hoses[hose].VolumeETot * 100.0) % 10000;
                                            else v = 0;
                                        }

                                        byte b0 = (byte)((v % 10) | (v / 10 % 10 << 4));
                                        byte b1 = (byte)(v / 100 % 10 | (v / 1000 % 10 << 4));

                                        if (!_minnow) MakeResp(0x7, (byte)PumpIndex, _rxBuff[4], _rxBuff[6], b0, b1);
                                        break;
                                    }

                                case (0x06):
                                    {	//POST
                                        // The POST function is answered with fixed reply bytes.
                                        MakeResp(0x7, (byte)PumpIndex,
                                                     0x06, 0xde,
                                                     0x1d, 0x00);
                                        break;
                                    }
                                case (0x7a): //configuration query
                                    {
                                        // Uses the same selectors again, but divides by 1,000,000
                                        // (10,000,000 for values in the modulo-3 layout), keeping
                                        // the digits from the millions up: 12,345,678,901 gives
                                        // 2345.
                                        long v, hose = _rxBuff[6] & 0x0f;

                                        if (_4HoseProtocol)
                                        { //normal queries
                                            if (hose >= p._hoses.Length) v = 0;
                                            else if (_rxBuff[6] >= 0x0 && _rxBuff[6] <= 0x3) v = (long)(p._hoses[hose].GetValueETot(1) / 1000000.0) % 10000;
                                            else if (_rxBuff[6] >= 0x10 && _rxBuff[6] <= 0x13) v = (long)(p._hoses[hose].GetValueETot(2) / 1000000.0) % 10000;
                                            else if (_rxBuff[6] >= 0x20 && _rxBuff[6] <= 0x23) v = (long)((p._hoses[hose].GetValueETot(1) + p._hoses[hose].GetValueETot(2)) / 1000000.0) % 10000;
                                            else if (_rxBuff[6] >= 0x30 && _rxBuff[6] <= 0x33) v = (long)(p._hoses[hose].VolumeETot / 1000000.0) % 10000;
                                            else v = 0;
                                        }
                                        else
                                        {	//Snapper queries
                                            hose = _rxBuff[6] % 3;
                                            if (hose >= p._hoses.Length) v = 0;
                                            else if (_rxBuff[6] >= 0x3 && _rxBuff[6] < 0x6) v = (long)(p._hoses[hose].GetValueETot(1) / 10000000.0) % 10000;
                                            else if (_rxBuff[6] >= 0x6 && _rxBuff[6] < 0x9) v = (long)(p._hoses[hose].GetValueETot(2) / 10000000.0) % 10000;
                                            else if (_rxBuff[6] >= 0x9 && _rxBuff[6] < 0xC) v = (long)((p._hoses[hose].GetValueETot(1) + p._hoses[hose].GetValueETot(2)) / 10000000.0) % 10000;
                                            else if (_rxBuff[6] >= 0x0 && _rxBuff[6] <= 0x3) v = (long)(p._hoses[hose].VolumeETot / 1000000.0) % 10000;
                                            else v = 0;
                                        }

                                        byte b0 = (byte)((v % 10) | (v / 10 % 10 << 4));
                                        byte b1 = (byte)(v / 100 % 10 | (v / 1000 % 10 << 4));

                                        if (!_minnow) MakeResp(0x7, (byte)PumpIndex,
                                                     _rxBuff[4], _rxBuff[6],
                                                     b0, b1);
                                        break;
                                    }

                                case (0x85):	//volume preset
                                    {	//seems to be no reply
                                        // Codes 0x85 and 0x87 both answer with an echo of the
                                        // request.
                                        EchoResp();
                                        break;
                                    }
                                case (0x87): //error query
                                    {	//do nothing
                                        EchoResp();
                                        break;
                                    }
                                case (0x8A): //delivery volume query
                                    {
                                        // Sends the delivered volume in hundredths as six BCD
                                        // digits, lowest pair first, after a fixed 0x26 byte.
                                        // 12.34 becomes 1234, sent as 0x34, 0x12, 0x00; digits
                                        // beyond six are dropped.
                                        long v = (long)(p.DelVolume * 100.0 + 0.05);
                                        if (!_minnow) MakeResp(0x07, (byte)PumpIndex, 0x26,
                                            (byte)((v % 10) | ((v / 10) % 10 << 4)),
                                            (byte)((v / 100) % 10 | ((v / 1000) % 10 << 4)),
                                            (byte)((v / 10000) % 10 | ((v / 100000) % 10 << 4)));
                                        break;
                                    }
                                case (0x8C): //delivery value query
                                    {
                                        // Sends the delivered value in the same six-digit BCD
                                        // layout, starting in the first data byte and followed by
                                        // 0x00.
                                        long v = (long)(p.DelValue * 100.0 + 0.05);
                                        if (!_minnow) MakeResp(0x07, (byte)PumpIndex,
                                            (byte)((v % 10) | ((v / 10) % 10 << 4)),
                                            (byte)((v / 100) % 10 | ((v / 1000) % 10 << 4)),
                                            (byte)((v / 10000) % 10 | ((v / 100000) % 10 << 4)), 0x00);

                                        break;
                                    }
                                case (0x8E): //delivery preset volume query
                                    {
                                        // Sends DelValue in the 0x8A layout after a fixed 0x2a
                                        // byte.
                                        long v = (long)(p.DelValue * 100.0 + 0.05);
                                        if (!_minnow) MakeResp(0x07, (byte)PumpIndex, 0x2a,
                                            (byte)((v % 10) | ((v / 10) % 10 << 4)),
                                            (byte)((v / 100) % 10 | ((v / 1000) % 10 << 4)),
                                            (byte)((v / 10000) % 10 | ((v / 100000) % 10 << 4)));

                                        break;
                                    }
                                // Codes 0x86, 0x8B, 0x8D and 0x8F are accepted but get no reply.
                                case (0x86): break;//configuration setting - do nothing
                                case (0x8B): break;//unknown query - do nothing
                                case (0x8D): break;//unknown query - do nothing
                                case (0x8F): break;//unknown query - do nothing
                            }
                            break;
                        }
                    default:
                        {
                            // Blocks 4, 5 and 6 are answered with an echo.
                            EchoResp();
                            break;
                        }
                }
                // Every completed frame resets reception, whether or not it was answered.
                _rxLength = 0;
            }
            else if (_rxLength % 2 == 1)	//invert polling
            {
                // At an odd index, the byte must be the complement of the one before it, so 0x11
                // must be followed by 0xEE. A mismatch drops the frame.
                if (b == (byte)~_rxBuff[_rxLength - 1])
                    _rxBuff[_rxLength++] = b;
                else
                    _rxLength = 0;
            }
            else if (_rxLength < 0xD)					//stake up
                _rxBuff[_rxLength++] = b;
            else _rxLength = 0;
        }

        /// <summary>
        /// Builds a complete reply of 13 bytes: two 0x00 bytes, the header ((Index + 1) &lt;&lt; 3
        /// | block), four data bytes each followed by its complement, and 0xFF. Index is zero based
        /// and is turned back into the address for both the header and Tx.
        /// </summary>
        private void MakeResp(byte BlockID, byte Index, byte Data0, byte Data1, byte Data2, byte Data3)
        {
            _txLength = 0;
            _txBuff[_txLength++] = 0;
            _txBuff[_txLength++] = 0;

            Append((byte)(((Index + 1) << 3) | (BlockID & 0x07)));
            Append(Data0);
            Append(Data1);
            Append(Data2);
            Append(Data3);

            _txBuff[_txLength++] = 0xff;	//for termination

            byte[] s = new byte[_txLength];
            for (int i = 0; i < _txLength; i++) s[i] = _txBuff[i];
            Tx(s, Index + 1);
        }

        private void EchoResp()
        {
            // Sends the received bytes unchanged to the address in the header; the skipped extra
            // zero is not among them.
            byte[] s = new byte[_rxLength];
            for (int i = 0; i < _rxLength; i++) s[i] = _rxBuff[i];
            Tx(s, _rxBuff[2] >> 3);
        }

        /// <summary>
        /// Writes b and its complement as a pair, or nothing if the pair would reach the end of
        /// _txBuff.
        /// </summary>
        private void Append(byte b)
        {
            if (_txLength + 1 < _txBuff.Length)
            {
                _txBuff[_txLength++] = b;
                _txBuff[_txLength++] = (byte)~b;
            }
        }
    }
}
