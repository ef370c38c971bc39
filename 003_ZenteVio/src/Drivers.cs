/*
 * Answers requests in three byte-oriented protocols on behalf of the PumpForm objects held by
 * MainForm. Each driver is fed one byte at a time through RxByte and assembles a frame in the
 * shared receive buffer. It then checks the framing and checksum, applies the command to the
 * addressed pump and builds a reply. Every reply follows the same order: an initialise step writes
 * the header and resets the running checksum, Append and AppendByte add fields while updating it,
 * and FinishTxMsg seals the frame and passes a trimmed copy to the base Tx. Tx sends and logs the
 * copy only while the owner is Responding. The transmit buffer, length and checksum are shared
 * base fields, so a reply must be finished before the next one starts.
 */
namespace ZenteVio
{
    /// <summary>
    /// Holds the receive and transmit state that the per-protocol parsers and reply builders share.
    /// </summary>
    abstract class Driver
    {
        /// <summary>
        /// The reply being built, 256 bytes, with _txLength as the next free index; the append
        /// helpers do not check this bound.
        /// </summary>
        protected byte[] _txBuff;
        /// <summary>
        /// Running checksum of the reply. Each driver's AppendByte decides whether bytes are summed
        /// or XORed, and the receive paths of BennetDriver and TatsunoDriver reuse it for incoming
        /// checks.
        /// </summary>
        protected byte _xsum;
        protected int _txLength;
        /// <summary>
        /// The frame being assembled; _rxLength counts the stored bytes, and 0 means the parser is
        /// waiting for a start byte.
        /// </summary>
        protected byte[] _rxBuff;
        protected int _rxLength;
        /// <summary>
        /// Supplies the pump array, the decimal settings, logging and the actual transmit.
        /// </summary>
        protected MainForm _owner;

        /// <summary>
        /// Called once per received byte. TatsunoDriver replies only when LastByte is true; the
        /// other drivers ignore it.
        /// </summary>
        public abstract void RxByte(byte b, bool LastByte);

        protected Driver(MainForm mf)
        {
            _owner = mf;
            _rxLength = 0;
            _txLength = 0;
            _txBuff = new byte[256];
            _rxBuff = new byte[256];
        }

        /// <summary>
        /// Drops any partly received frame so the next byte must be a start byte again; the
        /// transmit state is left untouched.
        /// </summary>
        public void Flush()
        {
            _rxLength = 0;
        }

        /// <summary>
        /// Address is used only for the log prefix, so with the format " [&lt;-0] " an address of 3
        /// logs as " [&lt;-3] ". While Responding is false nothing is sent or logged, yet callers
        /// carry on as if the reply went out.
        /// </summary>
        protected void Tx(byte[] msg, int Address)
        {
            if (_owner.Responding)
            {
                _owner.Tx(msg);
                _owner.Log(Address.ToString(" [<-0] "), msg, msg.Length);
            }
        }
    }


    // Wayne/Ceibo

    class CeiboDriver : Driver
    {
        public CeiboDriver(MainForm mf)
            : base(mf)
        {
        }

        /// <summary>
        /// Maps a nibble to an uppercase ASCII hex digit: 9 gives 0x39 ('9'), 10 gives 0x41 ('A')
        /// and 15 gives 0x46 ('F'). Values above 15 are not masked.
        /// </summary>
        private int Bin2Hex(int b)
        {
            return b < 10 ? b + 0x30 : b + 0x37;
        }

        /// <summary>
        /// A frame is ':', two ASCII decimal pump digits, a command letter, optional fields, two
        /// hex checksum characters and CR LF. The method runs on every byte and tries to complete
        /// the frame each time, returning with the frame still open until CR LF arrives.
        /// </summary>
        public override void RxByte(byte b, bool LastByte)
        {
            // Parse command
            if (_rxLength == 0)
            {
                // Bytes before a colon are dropped, so the parser resynchronises on the next frame
                // start.
                if (b == 0x3A)
                {
                    _rxLength = 1;
                    _rxBuff[0] = 0x3A;
                }
            }
            else
            {
                // Input that grows past the 256-byte buffer without a valid end is discarded
                // rather than overrunning the buffer.
                if (_rxLength >= _rxBuff.Length)
                {
                    _rxLength = 0;
                    return;
                }
                _rxBuff[_rxLength++] = b;
                // Eight bytes is the shortest complete frame: ':', two digits, a command, two
                // checksum characters and CR LF.
                if (_rxLength < 8)
                    return;
                // The pump digits are checked early, so noise that follows a colon is dropped
                // without waiting for CR LF.
                if (_rxBuff[1] < 0x30 || _rxBuff[1] > 0x39 || _rxBuff[2] < 0x30 || _rxBuff[2] > 0x39)
                {
                    _rxLength = 0;
                    return;
                }

                // Check checksum
                byte xsum = 0;
                // Sums the bytes from index 1 until the pair at k+2 and k+3 is CR LF, which leaves
                // k on the first checksum character; the colon is excluded. The k+4 bound keeps
                // index k+3 inside the received bytes.
                int k = 1;
                while (k + 4 <= _rxLength && (_rxBuff[k + 2] != 0x0D || _rxBuff[k + 3] != 0x0A))
                    xsum += _rxBuff[k++];
                // No CR LF has arrived yet, so the frame is kept and the method waits for more
                // bytes.
                if (k + 4 > _rxLength)
                    return;

                // Takes the two's complement of the byte sum, so sum plus checksum is zero modulo
                // 256. Example ':01S4C' CR LF: 0x30+0x31+0x53 = 0xB4, which negates to 0x4C and is
                // sent as '4' and 'C'.
                xsum = (byte)((~(xsum & 0xFF) + 1) & 0xFF);
                // The comparison uses uppercase hex only, so a checksum written in lowercase
                // letters fails.
                if (_rxBuff[k] != Bin2Hex(xsum >> 4) || _rxBuff[k + 1] != Bin2Hex(xsum & 0x0F))
                {
                    _rxLength = 0;
                    return;
                }

                // Handle message
                int PumpIndex = (_rxBuff[1] - 0x30) * 10 + (_rxBuff[2] - 0x30);
                // The digits '0' and '3' give PumpIndex 3. The frame is logged before the range
                // check, so rejected pump numbers still appear in the log.
                _owner.Log(PumpIndex.ToString("\r\n[0->] "), _rxBuff, _rxLength);
                // Pump numbers are 1-based: 0 and anything above the pump count are dropped, and
                // valid numbers map to _pumps[PumpIndex - 1].
                if (PumpIndex < 1 || PumpIndex > _owner._pumps.Length)
                {
                    _rxLength = 0;
                    return;
                }

                PumpForm p = _owner._pumps[PumpIndex - 1];
                // The reply is built inline. The colon is appended before _xsum is cleared, so, as
                // on receive, it stays out of the checksum.
                _txLength = 0;
                AppendByte(0x3A);
                _xsum = 0;
                AppendByte(_rxBuff[1]);
                AppendByte(_rxBuff[2]);
                // Echoes the command letter plus 0x20, which makes an uppercase ASCII letter
                // lowercase, so 'S' becomes 's'.
                AppendByte((byte)(_rxBuff[3] + 0x20));
                // Unlisted commands, and the listed ones with empty cases, still get a reply that
                // holds just the header, checksum and CR LF.
                switch ((char)_rxBuff[3])
                {
                    case 'S':
                        AppendStatus(p);
                        break;
                    case 'A':
                        AppendStatus(p);
                        // Value and volume are each written as six ASCII digits, scaled by the
                        // owner's decimal settings.
                        Append(p.CurValue, 6, _owner.ValueDecimals);
                        Append(p.CurVolume, 6, _owner.VolumeDecimals);
                        break;
                    case 'T':
                        AppendStatus(p);
                        // Reports only hose 0's volume total, as 12 digits with two decimals.
                        Append(p._hoses[0].VolumeETot, 12, 2);
                        break;
                    case 'C':
                        {
                            // Byte 8 is an ASCII digit giving the number of decimals for the four
                            // digits at bytes 4 to 7, so '1','2','3','4' with '3' gives 1.234. The
                            // result is stored as the level 1 price of hose 0.
                            double v = GetCurrency(4, 4, _rxBuff[8] - 0x30);
                            p._hoses[0].SetPrice(v, 1);
                            // The reply reads the price back from the hose rather than echoing the
                            // request, then repeats the decimals digit.
                            Append(p._hoses[0].GetPrice(1), 4, _rxBuff[8] - 0x30);
                            AppendByte(_rxBuff[8]);
                        }
                        break;
                    case 'P':
                        // Sends the level 1 price of hose 0 with three decimals, followed by the
                        // digit '3' stating that count.
                        Append(p._hoses[0].GetPrice(1), 4, 3);
                        AppendByte(0x33);
                        break;
                    case 'D':
                        p.TempStop();
                        // After the stop, the reply is a fixed value written as four digits with
                        // three decimals.
                        Append(1.148, 4, 3);
                        break;
                    case 'H':
                        // The preset volume is six digits from byte 4, read with VolumeDecimals.
                        // Authorise and ReAuthorise then run in that order before the status is
                        // reported.
                        p.VolumePreset = GetCurrency(4, 6, _owner.VolumeDecimals);
                        p.Authorise();
                        p.ReAuthorise();
                        AppendStatus(p);
                        break;
                    case 'B':
                        // Stops the delivery, cancels the authorisation, then reports the
                        // resulting status.
                        p.TempStop();
                        p.CancelAuth();
                        AppendStatus(p);
                        break;
                    case 'E':
                        break;
                    case 'F':
                        break;
                    case 'G':
                        break;
                    case 'Q':
                        break;
                    case 'R':
                        break;
                }
                // Once the reply is sent the frame is consumed, and the parser waits for the next
                // colon.
                FinishTxMsg(PumpIndex);
                _rxLength = 0;
            }
        }

        /// <summary>
        /// Adds the byte to the running checksum as a plain sum that wraps modulo 256.
        /// </summary>
        private void AppendByte(byte b)
        {
            _txBuff[_txLength++] = b;
            _xsum += b;
        }

        /// <summary>
        /// Writes a three-byte header that stays out of the checksum, then the pump number as
        /// PumpIndex + 0x30, which is a single digit only for 0 to 9.
        /// </summary>
        private void InitialiseTxMsg(byte MsgType, int PumpIndex)
        {
			_txLength = 0;
            AppendByte(0x7F);
            AppendByte(0x2A);
            AppendByte(0x46);
            _xsum = 0;
            AppendByte((byte)(PumpIndex + 0x30));
        }

        /// <summary>
        /// Scales by 10^Decimals, rounds half up by adding 0.5 before truncating, and writes Width
        /// ASCII digits from the right, so higher digits are lost. Example: 0.125 with width 4 and
        /// 2 decimals becomes 12.5, then 13, written as '0013'. It writes _txBuff directly and adds
        /// each digit to _xsum, as AppendByte does.
        /// </summary>
        private void Append(double d, int Width, int Decimals)
        {
            for (int w = 0; w < Decimals; w++)
                d *= 10.0;
            long n = (long)(d + 0.5);
            for (int w = Width - 1; w >= 0; w--)
            {
                byte b = (byte)(n % 10 + 0x30);
                _txBuff[_txLength + w] = b;
                _xsum += b;
                n /= 10;
            }
            _txLength += Width;
        }

        /// <summary>
        /// Adds two status characters. The first groups the state into '1' to '4'. The second is
        /// '3' while the pump is authorised or delivering and '1' otherwise. For a finished or
        /// errored pump, ClearDelivery runs between the two switches, so the second switch reads
        /// whatever State that call leaves.
        /// </summary>
        private void AppendStatus(PumpForm pf)
        {
            switch (pf.State)
            {
                case PumpForm.TPumpState.IDLE:
                case PumpForm.TPumpState.AUTHED:
                    AppendByte(0x31);
                    break;
                case PumpForm.TPumpState.CALLING:
                    AppendByte(0x32);
                    break;
                case PumpForm.TPumpState.DELIVERY_STARTING:
                case PumpForm.TPumpState.DELIVERING:
                case PumpForm.TPumpState.DELIVERY_FINISHING:
                case PumpForm.TPumpState.TEMP_STOPPED:
                    AppendByte(0x33);
                    break;
                case PumpForm.TPumpState.DELIVERY_FINISHED:
                case PumpForm.TPumpState.ERROR:
                    AppendByte(0x34);
                    pf.ClearDelivery();
                    break;
            }
            switch (pf.State)
            {
                case PumpForm.TPumpState.IDLE:
                case PumpForm.TPumpState.CALLING:
                case PumpForm.TPumpState.DELIVERY_FINISHED:
                case PumpForm.TPumpState.TEMP_STOPPED:
                case PumpForm.TPumpState.ERROR:
                    AppendByte(0x31);
                    break;
                case PumpForm.TPumpState.AUTHED:
                case PumpForm.TPumpState.DELIVERY_STARTING:
                case PumpForm.TPumpState.DELIVERING:
                case PumpForm.TPumpState.DELIVERY_FINISHING:
                    AppendByte(0x33);
                    break;
            }
        }

        /// <summary>
        /// Reads Width ASCII digits from _rxBuff at Offset, most significant first, then divides by
        /// ten Decimals times, so '001250' with 2 decimals gives 12.5. The bytes are not checked to
        /// be digits.
        /// </summary>
        private double GetCurrency(int Offset, int Width, int Decimals)
        {
            double d = 0.0;
            long n = 0;
            for (int w = 0; w < Width; w++)
                n = n * 10 + _rxBuff[Offset + w] - '0';
            d = n;
            for (int w = 0; w < Decimals; w++)
                d /= 10.0;
            return d;
        }

        /// <summary>
        /// Negates the running sum into the checksum, appends it as two hex characters and CR LF,
        /// then copies the used bytes so the array given to Tx holds exactly the reply. These last
        /// bytes also pass through AppendByte, but the next reply clears _xsum before it is read
        /// again.
        /// </summary>
        private void FinishTxMsg(int PumpIndex)
        {
            byte xsum = (byte)((~(_xsum & 0xFF) + 1) & 0xFF);
            AppendByte((byte)Bin2Hex(xsum >> 4));
            AppendByte((byte)Bin2Hex(xsum & 0x0F));

            AppendByte(13); // CR
            AppendByte(10); // LF

            byte[] msg = new byte[_txLength];
            for (int k = 0; k < _txLength; k++)
                msg[k] = _txBuff[k];
            Tx(msg, PumpIndex);
        }
    }


    // Bennet
    class BennetDriver : Driver
    {
        public BennetDriver(MainForm mf)
            : base(mf)
        {
        }

        /// <summary>
        /// A frame is 0xAA, a command byte whose top two bits give the unit, a data length L, L
        /// data bytes and a checksum: L + 4 bytes in all. _xsum sums every byte after the 0xAA, and
        /// the frame is accepted once it is long enough and that sum is zero.
        /// </summary>
        public override void RxByte(byte b, bool LastByte)
        {
            // A 0xAA restarts the frame when idle, at the length position or anywhere in the data.
            // It is kept as a normal byte only at index 1, the command byte, or at index L + 3,
            // where the checksum sits. Past that point a 0xAA resynchronises the parser.
            if (b == 0xAA && (_rxLength == 0 || _rxLength == 2 || (_rxLength >= 3 && _rxLength != _rxBuff[2] + 3)))
            {
                _rxLength = 1;
                _rxBuff[0] = b;
                _xsum = 0;
            }
            else
            {
                // Bytes that arrive with no frame open are ignored, and an overfull buffer
                // abandons the frame.
                if (_rxLength == 0 || _rxLength >= _rxBuff.Length)
                {
                    _rxLength = 0;
                    return;
                }
                _rxBuff[_rxLength++] = b;
                _xsum += b;
                // A frame whose sum is not zero at its expected length is not dropped. It stays
                // open and keeps collecting bytes until a 0xAA restarts it or the buffer fills.
                if (_rxLength < 4 || _rxLength < _rxBuff[2] + 4 || _xsum != 0)
                    return;

                // Example: the command byte 0x85 gives unit 2, logged as 3, and command 5. Two
                // bits limit the unit to 0 to 3.
                int unit = _rxBuff[1] >> 6;
                _owner.Log((unit + 1).ToString("\r\n[0->] "), _rxBuff, _rxLength);
                // Units beyond the configured pump count are dropped after logging.
                if (unit >= _owner._pumps.Length)
                {
                    _rxLength = 0;
                    return;
                }

                PumpForm p = _owner._pumps[unit];
                // The reply echoes the request's command byte, unit bits included. Each case then
                // appends a length byte equal to the number of data bytes that follow, such as 15
                // for status, which is 6 + 6 + 3.
                InitialiseTxMsg(_rxBuff[1]);

                switch (_rxBuff[1] & 63)
                {
                    case 1:
                        // A finished delivery is cleared before reporting, so this reply carries
                        // the values read after ClearDelivery.
                        if (p.State == PumpForm.TPumpState.DELIVERY_FINISHED)
                            p.ClearDelivery();
                        AppendByte(15);
                        // Each 12-digit packed BCD field with seven decimals takes six bytes.
                        Append(p.CurValue, 12, 7);
                        Append(p.CurVolume, 12, 7);
                        // Status flags: bit 0 means no hose, bits 1, 2 and 7 mean hose 0, 1 and 2,
                        // bit 3 means authorised or delivering, bit 4 means delivering or
                        // temp-stopped, and bit 6 is always set. Example: hose 1 while DELIVERING
                        // gives 4 + 8 + 16 + 64 = 0x5C.
                        AppendByte((byte)(((p.CurHose >= 0) ? 0 : 1) |
                                    ((p.CurHose == 0) ? 2 : 0) |
                                    ((p.CurHose == 1) ? 4 : 0) |
                                    (((p.State == PumpForm.TPumpState.AUTHED ||
                                        p.State == PumpForm.TPumpState.DELIVERY_STARTING ||
                                        p.State == PumpForm.TPumpState.DELIVERING ||
                                        p.State == PumpForm.TPumpState.DELIVERY_FINISHING) ? 8 : 0)) |
                                    (((p.State == PumpForm.TPumpState.TEMP_STOPPED ||
                                        p.State == PumpForm.TPumpState.DELIVERING ||
                                        p.State == PumpForm.TPumpState.DELIVERY_FINISHING) ? 16 : 0)) |
                                    ((64)) |
                                    ((p.CurHose == 2) ? 128 : 0)));
                        // The second flag byte repeats only the hose bits, plus bit 6.
                        AppendByte((byte)(((p.CurHose >= 0) ? 0 : 1) |
                                    ((p.CurHose == 0) ? 2 : 0) |
                                    ((p.CurHose == 1) ? 4 : 0) |
                                    ((64)) |
                                    ((p.CurHose == 2) ? 128 : 0)));
                        // Bit 5 is set while the pump is on price level 2.
                        AppendByte((byte)(((p.CurLevel == 2) ? 32 : 0) | (64)));
                        break;
                    case 2:
                        // A temp-stopped pump resumes, an idle or calling pump is authorised, and
                        // any other state is left alone; the reply is an empty acknowledgement in
                        // every case.
                        if (p.State == PumpForm.TPumpState.TEMP_STOPPED)
                            p.ReAuthorise();
                        else if (p.State == PumpForm.TPumpState.IDLE || p.State == PumpForm.TPumpState.CALLING)
                            p.Authorise();
                        AppendByte(0);
                        break;
                    case 3:
                        // An authorised pump loses its authorisation, a delivering pump is
                        // temp-stopped, and other states are unchanged.
                        if (p.State == PumpForm.TPumpState.AUTHED)
                            p.CancelAuth();
                        else if (p.State == PumpForm.TPumpState.DELIVERY_STARTING ||
                                 p.State == PumpForm.TPumpState.DELIVERING ||
                                 p.State == PumpForm.TPumpState.DELIVERY_FINISHING)
                            p.TempStop();
                        AppendByte(0);
                        break;
                    case 4:
                        // Sends the level 1 prices of hoses 0 to 3 as four BCD digits with three
                        // decimals, two bytes per price. These cases index four hoses.
                        AppendByte(8);
                        Append(p._hoses[0].GetPrice(1), 4, 3);
                        Append(p._hoses[1].GetPrice(1), 4, 3);
                        Append(p._hoses[2].GetPrice(1), 4, 3);
                        Append(p._hoses[3].GetPrice(1), 4, 3);
                        break;
                    case 5:
                        AppendByte(0);
                        // The value preset is six BCD digits in the three data bytes from index 3,
                        // least significant byte first, with two decimals.
                        p.ValuePreset = GetCurrency(3, 6, 2);
                        break;
                    case 6:
                        AppendByte(0);
                        // The volume preset is four BCD digits in two bytes, read as whole units.
                        p.VolumePreset = GetCurrency(3, 4, 0);
                        break;
                    case 7:
                        AppendByte(8);
                        Append(p._hoses[0].GetPrice(2), 4, 3);
                        Append(p._hoses[1].GetPrice(2), 4, 3);
                        Append(p._hoses[2].GetPrice(2), 4, 3);
                        Append(p._hoses[3].GetPrice(2), 4, 3);
                        break;
                    case 27:
                        AppendByte(0);
                        // Commands 27 to 30 set the level 1 price of hoses 0 to 3, and 31 to 34
                        // the level 2 price. Each price is read from two BCD bytes at index 3 with
                        // three decimals.
                        p._hoses[0].SetPrice(GetCurrency(3, 4, 3), 1);
                        break;
                    case 28:
                        AppendByte(0);
                        p._hoses[1].SetPrice(GetCurrency(3, 4, 3), 1);
                        break;
                    case 29:
                        AppendByte(0);
                        p._hoses[2].SetPrice(GetCurrency(3, 4, 3), 1);
                        break;
                    case 30:
                        AppendByte(0);
                        p._hoses[3].SetPrice(GetCurrency(3, 4, 3), 1);
                        break;
                    case 31:
                        AppendByte(0);
                        p._hoses[0].SetPrice(GetCurrency(3, 4, 3), 2);
                        break;
                    case 32:
                        AppendByte(0);
                        p._hoses[1].SetPrice(GetCurrency(3, 4, 3), 2);
                        break;
                    case 33:
                        AppendByte(0);
                        p._hoses[2].SetPrice(GetCurrency(3, 4, 3), 2);
                        break;
                    case 34:
                        AppendByte(0);
                        p._hoses[3].SetPrice(GetCurrency(3, 4, 3), 2);
                        break;
                    case 13:
                        AppendByte(7);
                        // Commands 13 and 20 to 22 report a hose's volume total as 14 BCD digits
                        // with seven decimals.
                        Append(p._hoses[0].VolumeETot, 14, 7);
                        break;
                    case 20:
                        AppendByte(7);
                        Append(p._hoses[1].VolumeETot, 14, 7);
                        break;
                    case 21:
                        AppendByte(7);
                        Append(p._hoses[2].VolumeETot, 14, 7);
                        break;
                    case 22:
                        AppendByte(7);
                        Append(p._hoses[3].VolumeETot, 14, 7);
                        break;
                    case 8:
                        AppendByte(4);
                        // Commands 8 and 17 to 19 report a hose's value total summed over both
                        // price levels, as 8 digits with three decimals. Commands 42 to 45 send
                        // the same sum as 12 digits with five decimals.
                        Append(p._hoses[0].GetValueETot(1) + p._hoses[0].GetValueETot(2), 8, 3);
                        break;
                    case 17:
                        AppendByte(4);
                        Append(p._hoses[1].GetValueETot(1) + p._hoses[1].GetValueETot(2), 8, 3);
                        break;
                    case 18:
                        AppendByte(4);
                        Append(p._hoses[2].GetValueETot(1) + p._hoses[2].GetValueETot(2), 8, 3);
                        break;
                    case 19:
                        AppendByte(4);
                        Append(p._hoses[3].GetValueETot(1) + p._hoses[3].GetValueETot(2), 8, 3);
                        break;
                    case 42:
                        AppendByte(6);
                        Append(p._hoses[0].GetValueETot(1) + p._hoses[0].GetValueETot(2), 12, 5);
                        break;
                    case 43:
                        AppendByte(6);
                        Append(p._hoses[1].GetValueETot(1) + p._hoses[1].GetValueETot(2), 12, 5);
                        break;
                    case 44:
                        AppendByte(6);
                        Append(p._hoses[2].GetValueETot(1) + p._hoses[2].GetValueETot(2), 12, 5);
                        break;
                    case 45:
                        AppendByte(6);
                        Append(p._hoses[3].GetValueETot(1) + p._hoses[3].GetValueETot(2), 12, 5);
                        break;
                    case 36:
                        AppendByte(0);
                        // Commands 36 and 37 select price level 1 or 2.
                        p.CurLevel = 1;
                        break;
                    case 37:
                        AppendByte(0);
                        p.CurLevel = 2;
                        break;
                    default:
                        // Unrecognised commands still get an empty acknowledgement.
                        AppendByte(0);
                        break;
                }
                // The reply is logged with the 1-based unit, matching the receive log.
                FinishTxMsg((byte)(unit + 1));
                _rxLength = 0;
            }
        }

        /// <summary>
        /// Sums bytes modulo 256, the same arithmetic the receive check uses.
        /// </summary>
        private void AppendByte(byte b)
        {
            _txBuff[_txLength++] = b;
            _xsum += b;
        }

        /// <summary>
        /// Clearing _xsum after the 0xAA keeps the header out of the checksum, as on receive, so
        /// the command byte is the first one counted.
        /// </summary>
        private void InitialiseTxMsg(byte Msg)
        {
            _txLength = 0;
            AppendByte(0xAA);
            _xsum = 0;
            AppendByte(Msg);
        }

        /// <summary>
        /// Packs the digits as BCD, two per byte, least significant pair first, with the lower
        /// digit in the low nibble. Example: 12.34 with width 4 and 2 decimals becomes 1234, sent
        /// as 0x34 then 0x12. An odd Width loses its top digit, and digits above Width are dropped.
        /// </summary>
        private void Append(double d, int Width, int Decimals)
        {
            for (int w = 0; w < Decimals; w++)
                d *= 10.0;
            byte b;
            long n = (long)(d + 0.5);
            for (int w = 0; w < Width / 2; w++)
            {
                b = (byte)(n % 10);
                n /= 10;
                b |= (byte)((n % 10) << 4);
                n /= 10;
                AppendByte(b);
            }
        }

        /// <summary>
        /// Reverses Append by walking the Width / 2 bytes from the highest index down, taking the
        /// high nibble and then the low nibble as the next digits. The bytes 0x34, 0x12 at Offset
        /// give 1234, which is 12.34 with 2 decimals.
        /// </summary>
        private double GetCurrency(int Offset, int Width, int Decimals)
        {
            long n = 0;
            for (int k = Offset + Width / 2 - 1; k >= Offset; --k)
            {
                n *= 10;
                n += _rxBuff[k] >> 4;
                n *= 10;
                n += _rxBuff[k] & 0xF;
            }
            double d = n;
            for (int k = 0; k < Decimals; ++k)
                d /= 10.0;
            return d;
        }

        /// <summary>
        /// Appends the negated sum so every byte after the 0xAA adds up to zero modulo 256.
        /// Example: command 0x05 with length 0 sums to 0x05, so the checksum byte is 0xFB.
        /// </summary>
        private void FinishTxMsg(byte Unit)
        {
            AppendByte((byte)(-_xsum));

            byte[] msg = new byte[_txLength];
            for (int k = 0; k < _txLength; k++)
                msg[k] = _txBuff[k];
            Tx(msg, Unit);
        }
    }


    // Tatsuno
    class TatsunoDriver : Driver
    {
        /// <summary>
        /// ACK is always followed by one of these bytes. Selection is answered with ACK ACK0,
        /// accepted text with ACK ACK1, and an incoming ACK ACK1 confirms the last text message.
        /// </summary>
        private const byte ACK0 = 0x30;
        private const byte ACK1 = 0x31;
        private const byte ACK = 0x10;
        private const byte NAK = 0x15;
        private const byte ENQ = 0x05;
        private const byte EOT = 0x04;
        private const byte ETX = 0x03;
        private const byte STX = 0x02;
        /// <summary>
        /// Unit addresses travel as 0x40 + index, so address 0x40 means _pumps[0].
        /// </summary>
        private const byte ADDRESS_OFFSET = 0x40;
        /// <summary>
        /// Mode characters carried in byte 2 of EOT and STX frames.
        /// </summary>
        private const byte SELECTING = (byte)'A';
        private const byte POLLING = (byte)'Q';
        private const int MaxPumps = 16;
        /// <summary>
        /// The 1-based unit of the last valid frame. ACK handling relies on it because ACK frames
        /// carry no address.
        /// </summary>
        private int _lastUnit = 1;
        /// <summary>
        /// Stays -1 until a reply of at least seven bytes has been stored, and NAK resends only
        /// after that.
        /// </summary>
        private int _lastSentUnit = -1;
        private byte[] _lastSentPacket;
        /// <summary>
        /// Pending outgoing messages per unit. A poll sends the first flag that is set, in the
        /// order version, power-on, totals, status, and ACK1 clears flags in that same order.
        /// </summary>
        private bool[] _statusRequested = new bool[MaxPumps];
        private bool[] _totalsRequested = new bool[MaxPumps];
        private bool[] _crcRequested = new bool[MaxPumps];
        private bool[] _powerOnRequested = new bool[MaxPumps];
        /// <summary>
        /// The last reported state and hose per unit; a difference from the pump's current values
        /// arms a status message.
        /// </summary>
        private PumpForm.TPumpState[] _lastState = new PumpForm.TPumpState[MaxPumps];
        private int[] _lastHose = new int[MaxPumps];
        /// <summary>
        /// Start value and reflected polynomial used by CRC16_checksum.
        /// </summary>
        private const ushort CRC_INICIAL = 0x0000;     //Valor de CRC inicial
        private const ushort CRC_POLY = 0x8408;        //Polinomio CRC  
        /// <summary>
        /// Carries state between calls to CRC16_checksum, so it must be reset to CRC_INICIAL before
        /// a new block.
        /// </summary>
        private ushort _crc = CRC_INICIAL;            //CRC

        /// <summary>
        /// Reflected CRC-16 update for one byte: XOR the byte into the low bits, then shift right
        /// eight times, XORing 0x8408 whenever the bit shifted out is 1.
        /// </summary>
        private ushort CRC16_checksum(byte b)
        {
            _crc ^= b;

            for (int bit = 0; bit < 8; bit++)
            {
                if ((_crc & 0x0001) == 0x0001)
                    _crc = (ushort)((_crc >> 1) ^ CRC_POLY);
                else
                    _crc >>= 1;
            }

            return _crc;
        }
        /// <summary>
        /// Every unit starts with the version and power-on requests pending, a remembered hose of
        /// -1 and a remembered state of ERROR. The first poll therefore arms a status message
        /// unless the pump is already in ERROR with no hose.
        /// </summary>
        public TatsunoDriver(MainForm mf)
            : base(mf)
        {
            for (int k = 0; k < MaxPumps; k++)
            {
                _statusRequested[k] = false;
                _totalsRequested[k] = false;
                _crcRequested[k] = true;
                _powerOnRequested[k] = true;
                _lastHose[k] = -1;
                _lastState[k] = PumpForm.TPumpState.ERROR;
            }
        }

        /// <summary>
        /// Three frame types are recognised: EOT opens a four-byte selection or poll, STX opens a
        /// text frame ending in ETX and a BCC, and ACK opens a two-byte reply. A reply goes out
        /// only when LastByte is true; a frame completed on any other byte is dropped unanswered.
        /// </summary>
        public override void RxByte(byte b, bool LastByte)
        {
            if (_rxLength == 0)
            {
                switch (b)
                {
                    case EOT:
                    case STX:
                    case ACK:
                        _rxLength = 1;
                        _rxBuff[0] = b;
                        break;

                    // NAK is handled as a single byte without opening a frame. The last stored
                    // text message is resent to the unit it went to, which may differ from
                    // _lastUnit.
                    case NAK:
                        _owner.Log(_lastUnit.ToString("\r\n[0->] NAK "), _rxBuff, 0);
                        if (LastByte && _lastSentUnit > 0)
                            Tx(_lastSentPacket, _lastSentUnit);
                        break;

                    // ETX and any other unexpected byte are ignored while idle.
                    case ETX:
                        break;
                }
                return;
            }

            switch (_rxBuff[0])
            {
                case EOT:
                    // EOT frames are exactly EOT, address, mode and ENQ, so the frame stays open
                    // until four bytes are in.
                    _rxBuff[_rxLength++] = b;
                    if (_rxLength == 4)
                    {
                        int unit = _rxBuff[1] - ADDRESS_OFFSET;
                        _owner.Log((unit + 1).ToString("\r\n[0->] "), _rxBuff, _rxLength);
                        // A frame without ENQ, or with an unknown address, is logged and dropped
                        // without a reply.
                        if (_rxBuff[3] == ENQ && unit >= 0 && unit < _owner._pumps.Length)
                        {
                            _lastUnit = unit + 1;
                            if (!LastByte)
                                break;
                            // Selection is answered with ACK ACK0 whatever the pump's state.
                            if (_rxBuff[2] == SELECTING)
                            {
                                InitialiseTxMsg(ACK); // ACK
                                AppendByte(ACK0); // Unit is present
                                FinishTxMsg((byte)_lastUnit);
                            }
                            else if (_rxBuff[2] == POLLING)
                            {
                                PumpForm p = _owner._pumps[unit];
                                // A changed hose or state arms a status message, and the current
                                // values become the new baseline.
                                if (_lastHose[unit] != p.CurHose || _lastState[unit] != p.State)
                                {
                                    _lastState[unit] = p.State;
                                    _lastHose[unit] = p.CurHose;
                                    _statusRequested[unit] = true;
                                }

                                // Request version for CRC calculation
                                if (_crcRequested[unit])
                                {
                                    // A text reply is STX, the poll's address and mode, a fixed
                                    // command code, fields, ETX and the BCC. The BCC is the XOR of
                                    // every byte after STX up to and including ETX, because
                                    // InitialiseTxMsg clears _xsum after STX.
                                    InitialiseTxMsg(STX);
                                    AppendByte(_rxBuff[1]);
                                    AppendByte(_rxBuff[2]);
                                    AppendByte(0x30);
                                    AppendByte(0x30);
                                    AppendByte(0x32);
                                    AppendByte(0x30);
                                    AppendByte(0x38);
                                    AppendByte(0x31);
                                    AppendByte(ETX); // ETX, followed by BCC
                                    AppendByte(_xsum);
                                }

                                // Request CRC for power on
                                // Must send this to get pump to start broadcasting
                                else if (_powerOnRequested[unit])
                                {
                                    // This request is built only after the version request has
                                    // been acknowledged and its flag cleared.
                                    InitialiseTxMsg(STX);
                                    AppendByte(_rxBuff[1]);
                                    AppendByte(_rxBuff[2]);
                                    AppendByte(0x36);
                                    AppendByte(0x30);
                                    AppendByte(0x31);
                                    AppendByte(0x30);
                                    AppendByte(ETX); // ETX
                                    AppendByte(_xsum);
                                }

                                // Send totals, if pump state has changed
                                else if (_totalsRequested[unit])
                                {
                                    // After the fixed header, each hose's volume total goes out as
                                    // 10 digits with two decimals, and its value total over both
                                    // price levels as 10 digits with ValueDecimals.
                                    InitialiseTxMsg(STX);
                                    AppendByte(_rxBuff[1]);
                                    AppendByte(_rxBuff[2]);
                                    AppendByte(0x36);
                                    AppendByte(0x35);
                                    AppendByte(0x31);
                                    AppendByte(0x32);
                                    AppendByte(0x33);
                                    AppendByte(0x20);
                                    AppendByte(0x20);
                                    AppendByte(0x20);

                                    for (int k = p._hoses.GetLowerBound(0); k <= p._hoses.GetUpperBound(0); k++)
                                    {
                                        Append(p._hoses[k].VolumeETot, 10, 2);
                                        Append(p._hoses[k].GetValueETot(1) + p._hoses[k].GetValueETot(2), 10, _owner.ValueDecimals);
                                    }
                                    AppendByte(ETX); // ETX, followed by BCC
                                    AppendByte(_xsum);
                                }

                                // Send status
                                else if (_statusRequested[unit])
                                {
                                    // A state code follows the header, then the volume, price and
                                    // value fields and the hose character twice.
                                    InitialiseTxMsg(STX);
                                    AppendByte(_rxBuff[1]);
                                    AppendByte(_rxBuff[2]);
                                    AppendByte(0x36);
                                    AppendByte(0x31);
                                    switch (p.State)
                                    {
                                        case PumpForm.TPumpState.IDLE:
                                        case PumpForm.TPumpState.AUTHED:
                                        case PumpForm.TPumpState.ERROR:
                                            AppendByte(0x30);
                                            break;
                                        case PumpForm.TPumpState.CALLING:
                                            AppendByte(0x31);
                                            break;
                                        case PumpForm.TPumpState.DELIVERY_STARTING:
                                        case PumpForm.TPumpState.DELIVERING:
                                        case PumpForm.TPumpState.TEMP_STOPPED:
                                            AppendByte(0x33);
                                            break;
                                        case PumpForm.TPumpState.DELIVERY_FINISHED:
                                            AppendByte(0x34);
                                            break;
                                        case PumpForm.TPumpState.DELIVERY_FINISHING:
                                            AppendByte(0x35);
                                            break;
                                    }
                                    // A finished delivery is reported from its Del values and then
                                    // cleared, so it appears in one status message; ClearDelivery
                                    // runs before FinishTxMsg sends the reply.
                                    if (p.State == PumpForm.TPumpState.DELIVERY_FINISHED)
                                    {
                                        Append(p.DelVolume, 6, 2);
                                        AppendByte(0x32);
                                        Append(p.DelPrice, 4, _owner.PriceDecimals);
                                        Append(p.DelValue, 6, _owner.ValueDecimals);
                                        AppendByte((byte)(p.DelHose + '1'));
                                        AppendByte((byte)(p.DelHose + '1'));
                                        AppendByte(0x32);
                                        p.ClearDelivery();
                                    }
                                    else
                                    {
                                        Append(p.CurVolume, 6, 2);
                                        // With no hose selected the indicator is '1', followed by
                                        // a zero price and a zero value.
                                        if (p.CurHose >= 0)
                                        {
                                            AppendByte(0x32);
                                            Append(p.CurPrice, 4, _owner.PriceDecimals);
                                            Append(p.CurValue, 6, _owner.ValueDecimals);
                                        }
                                        else
                                        {
                                            AppendByte(0x31);
                                            Append(0.0, 4, _owner.PriceDecimals);
                                            Append(0.0, 6, _owner.ValueDecimals);
                                        }
                                        // The hose character is CurHose + '1', so hose 0 gives '1'
                                        // and no hose (-1) gives '0'.
                                        AppendByte((byte)(p.CurHose + '1'));
                                        AppendByte((byte)(p.CurHose + '1'));
                                        AppendByte(0x32);
                                    }
                                    AppendByte(ETX);
                                    AppendByte(_xsum);
                                }
                                else
                                    InitialiseTxMsg(EOT);
                                // With nothing pending the answer is a bare EOT. Otherwise the
                                // message's flag stays set until an ACK1 arrives, so an
                                // unacknowledged message is rebuilt at the next poll.
                                FinishTxMsg((byte)_lastUnit);
                            }
                        }
                    }
                    else
                        return;
                    break;

                case ACK:
                    // ACK1 confirms the last text message. The reply is EOT, and the first pending
                    // flag is cleared in the same order used for sending, which is the message
                    // just sent. Clearing the version flag rearms the power-on request.
                    if (b == ACK1)
                    {
                        _owner.Log(_lastUnit.ToString("\r\n[0->] ACK1 "), _rxBuff, 0);
                        if (!LastByte)
                            break;
                        InitialiseTxMsg(EOT); // Clear to send
                        FinishTxMsg((byte)_lastUnit);
                        if(_crcRequested[_lastUnit - 1])
                        {
                            _crcRequested[_lastUnit - 1] = false;
                            _powerOnRequested[_lastUnit - 1] = true;
                        }
                        else if (_powerOnRequested[_lastUnit - 1])
                            _powerOnRequested[_lastUnit - 1] = false;
                        else if (_totalsRequested[_lastUnit - 1])
                            _totalsRequested[_lastUnit - 1] = false;
                        else if (_statusRequested[_lastUnit - 1])
                            _statusRequested[_lastUnit - 1] = false;                        
                    }
                    else if (b == ACK0)
                        _owner.Log(_lastUnit.ToString("\r\n[0->] ACK0 "), _rxBuff, 0);
                    // ACK0 is only logged and any other second byte is ignored; either way the
                    // two-byte frame then resets.
                    break;

                case STX:
                    // A full buffer ends the frame without a reply.
                    if (_rxLength >= _rxBuff.Length)
                        break;
                    _rxBuff[_rxLength++] = b;
                    // A text frame is complete once the byte before the newest is ETX, which makes
                    // the newest byte the BCC. Seven bytes is the minimum: STX, address, mode, two
                    // command characters, ETX and BCC.
                    if (_rxLength >= 7 && _rxBuff[_rxLength - 2] == ETX)
                    {
                        int unit = _rxBuff[1] - ADDRESS_OFFSET;
                        _owner.Log((unit + 1).ToString("\r\n[0->] "), _rxBuff, _rxLength);
                        if (unit >= 0 && unit < _owner._pumps.Length)
                            _lastUnit = unit + 1;
                        if (!LastByte)
                            break;
                        if (unit >= 0 && unit < _owner._pumps.Length)
                        {
                            // XOR of bytes 1 through the BCC is zero exactly when the BCC equals
                            // the XOR of the bytes before it.
                            _xsum = 0;

                            // Verify XSUM
                            int k = 1;
                            while (k < _rxLength)
                                _xsum ^= _rxBuff[k++];

                            // A frame that fails the checksum or has the wrong mode is answered
                            // with NAK. A valid frame with an unknown command still gets ACK ACK1.
                            if (_xsum == 0 && (_rxBuff[2] == SELECTING || _rxBuff[2] == POLLING))
                            {
                                PumpForm p = _owner._pumps[unit];
                                if (_rxBuff[3] == 0x30 && _rxBuff[4] == 0x30)
                                {
                                    byte Lev, Sign;
                                    Lev = _rxBuff[5];
                                    Sign = _rxBuff[6];
                                    Lev = (byte)(Lev + Sign);
                                }
                                else if (_rxBuff[3] == 0x31 && _rxBuff[4] == 0x30) // authorise
                                {
                                    // Command '1''0' clears both presets. If byte 5 is above '0',
                                    // byte 6 equal to '1' selects a volume preset and anything
                                    // else a value preset, each six digits from byte 7. Byte 13
                                    // then sets the level, with '3' giving level 2, and authorises
                                    // when it is '1' or higher.
                                    p.VolumePreset = 0.0;
                                    p.ValuePreset = 0.0;
                                    if (_rxBuff[5] > 48)
                                    {
                                        if (_rxBuff[6] == 0x31)
                                            p.VolumePreset = GetCurrency(7, 6, 2);
                                        else
                                            p.ValuePreset = GetCurrency(7, 6, _owner.ValueDecimals);
                                    }
                                    p.CurLevel = 1;
                                    if (_rxBuff[13] == 0x33)
                                        p.CurLevel = 2;
                                    if (_rxBuff[13] >= 0x31)
                                        p.Authorise();

                                }
                                else if (_rxBuff[3] == 0x31 && _rxBuff[4] == 0x31) // Pump authorisation
                                {
                                    // Command '1''1' carries three five-byte hose groups at bytes
                                    // 13, 18 and 23. Each group's first byte sets the level ('2'
                                    // gives level 1, '3' gives level 2), so the last such group
                                    // decides it. Only the group whose index equals CurHose can
                                    // authorise.
                                    p.VolumePreset = 0.0;
                                    p.ValuePreset = 0.0;
                                    if (_rxBuff[5] > '0')
                                    {
                                        if (_rxBuff[6] == '1')
                                            p.VolumePreset = GetCurrency(7, 6, 2);
                                        else
                                            p.ValuePreset = GetCurrency(7, 6, _owner.ValueDecimals);
                                    }
                                    p.CurLevel = 1;
                                    for (int i = 0; i < 3; i++)
                                    {
                                        if (_rxBuff[13 + i * 5] == '2')
                                            p.CurLevel = 1;
                                        else if (_rxBuff[13 + i * 5] == '3')
                                            p.CurLevel = 2;
                                        if (_rxBuff[13 + i * 5] >= '1' && p.CurHose == i)
                                            p.Authorise();
                                    }
                                }
                                else if (_rxBuff[3] == 0x31 && _rxBuff[4] == 0x32)
                                {
                                    // Cancel authorisation
                                    p.CancelAuth();
                                }
                                else if (_rxBuff[3] == 0x31 && _rxBuff[4] == 0x33)
                                {
                                    // Commands '1''2' to '1''4' map directly to cancel, temp stop
                                    // and reauthorise. Commands '1''5' and '2''0' only arm the
                                    // status or totals message for the next poll.
                                    p.TempStop();
                                }
                                else if (_rxBuff[3] == 0x31 && _rxBuff[4] == 0x34)
                                {
                                    p.ReAuthorise();
                                }
                                else if (_rxBuff[3] == 0x31 && _rxBuff[4] == 0x35)
                                    _statusRequested[unit] = true;
                                else if (_rxBuff[3] == 0x32 && _rxBuff[4] == 0x30)
                                    _totalsRequested[unit] = true;
                                else if (_rxBuff[3] == 0x32 && _rxBuff[4] == 0x31)
                                {
                                    // Change price code / prices
                                    int Level = _rxBuff[5] - '0';
                                    // Command '2''1' takes byte 5 as the level digit. For each of
                                    // three groups, a flag of '2' at 6 + 5i means a four-digit
                                    // price at 7 + 5i, and any other flag sets that hose's price
                                    // to 0. Hoses beyond the array and levels below 1 are skipped.
                                    for (int i = 0; i < 3; i++)
                                    {
                                        double d = 0;
                                        if (_rxBuff[6 + i * 5] == '2')
                                            d = GetCurrency(7 + i * 5, 4, _owner.PriceDecimals);
                                        if (i >= 0 && i < p._hoses.Length && Level >= 1)
                                            p._hoses[i].SetPrice(d, Level);
                                    }
                                }

                                // Send ACK
                                InitialiseTxMsg(ACK);
                                AppendByte(ACK1);
                                FinishTxMsg((byte)_lastUnit);
                            }
                            else
                            {
                                // Rejected frames get a bare NAK, which is too short to be stored
                                // for resending.
                                InitialiseTxMsg(NAK);
                                FinishTxMsg((byte)_lastUnit);
                            }
                        }
                    }
                    else
                        return;
                    break;

                case ETX:
                    break;
            }
            // Every path that reaches this line has finished with the frame; paths still waiting
            // for bytes returned earlier.
            _rxLength = 0;
        }

        /// <summary>
        /// The block check is an XOR, so the order of bytes does not change it.
        /// </summary>
        private void AppendByte(byte b)
        {
            _txBuff[_txLength++] = b;
            _xsum ^= b;
        }

        /// <summary>
        /// The control byte goes out first and is kept out of the check by clearing _xsum after it.
        /// EOT and NAK replies add nothing more, and ACK replies add one byte.
        /// </summary>
        private void InitialiseTxMsg(byte Msg)
        {
            _txLength = 0;
            AppendByte(Msg);
            _xsum = 0;
        }

        /// <summary>
        /// Writes ASCII digits, most significant first; Width can be at most 12, the size of the
        /// scratch array. Example: 5.5 with width 6 and 2 decimals becomes 550, sent as '000550'.
        /// </summary>
        private void Append(double d, int Width, int Decimals)
        {
            int k;
            byte[] str = new byte[12];
            for (k = 0; k < Decimals; k++)
                d *= 10.0;
            long n = (long)(d + 0.5);
            for (k = 0; k < Width; k++)
            {
                str[k] = (byte)((n % 10) + '0');
                n /= 10;
            }
            k = Width - 1;
            while (k >= 0)
                AppendByte(str[k--]);
        }

        /// <summary>
        /// Takes the low nibble of each character, which equals the digit for ASCII '0' to '9', so
        /// '001250' with 2 decimals gives 12.5.
        /// </summary>
        private double GetCurrency(int Offset, int Width, int Decimals)
        {
            long n = 0;
            for (int k = Offset; k < Offset + Width; k++)
            {
                n *= 10;
                n += _rxBuff[k] & 0x0F;
            }
            double d = n;
            for (int k = 0; k < Decimals; k++)
                d /= 10.0;
            return d;
        }

        /// <summary>
        /// Only messages of seven bytes or more, the text messages, are kept for NAK resend; EOT,
        /// ACK and NAK replies leave the stored packet as it was. The packet is stored even when Tx
        /// sent nothing because Responding was false.
        /// </summary>
        private void FinishTxMsg(byte Unit)
        {
            byte[] msg = new byte[_txLength];
            for (int k = 0; k < _txLength; k++)
                msg[k] = _txBuff[k];
            Tx(msg, Unit);

            // Store the last packet sent, for resending on NAK
            if (_txLength >= 7)
            {
                _lastSentPacket = msg;
                _lastSentUnit = Unit;
            }
        }
    }
}
