/*
 * Answers poll frames of a byte-framed protocol. RxByte collects bytes from a 0x7F start byte and
 * checks the fixed prefix and the address character; once CR LF arrives, it checks the 6-bit
 * checksum. It then replies at once with a status frame for the addressed pump, built inline with
 * AppendByte. AppendByte keeps a running sum in _xsum, which FinishTxMsg turns into the checksum
 * character ahead of CR LF.
 */
namespace ZenteVio
{
    class NZPDriver : Driver
    {
        public NZPDriver(MainForm mf) : base(mf) { }

        public override void RxByte(byte b, bool LastByte)
        {
            if (_rxLength == 0)
            {
                if (b == 0x7f)
                {	//start char
                    _rxLength = 1;
                    _rxBuff[0] = 0x7f;
                }
            }
            else
            {
                if (_rxLength >= _rxBuff.Length)
                {
                    _rxLength = 0;
                    return;
                }
                _rxBuff[_rxLength++] = b;
                // Nothing is validated until ten bytes are in.
                if (_rxLength < 10) return; //min length

                // The prefix must be 0x7F, '*', 'T', then an address character from '1' to '@',
                // which covers pumps 1 to 16.
                if (_rxBuff[1] != '*' || _rxBuff[2] != 'T' ||
                   _rxBuff[3] < '1' || _rxBuff[3] > '@')
                {	//assume that middle character will always be 'T'
                    _rxLength = 0;
                    return;
                }

                //checksum fields
                int sum = 0, i;
                // Sums the bytes from the address on until the byte after i is CR and the one
                // after that is LF; i then indexes the checksum character.
                for (i = 3; i + 3 <= _rxLength && !(_rxBuff[i + 1] == 0x0d && _rxBuff[i + 2] == 0x0a); i++)
                    sum += _rxBuff[i];
                // The frame stays open while more bytes are awaited, up to the buffer's length.
                if (i + 3 > _rxLength) return;	//wait for whole message

                // The checksum is the inverted low six bits of the sum, plus 48. A sum of 0x41
                // gives 62 + 48 = 110, 'n'. A mismatch drops the frame.
                if (_rxBuff[i] != (((~sum & 0x3f) + 48)))
                {
                    _rxLength = 0;
                    return;
                }

                int PumpIndex = _rxBuff[3] - 48;

                _owner.Log(PumpIndex.ToString("\r\n[0->] "), _rxBuff, _rxLength);

                if (PumpIndex < 1 || PumpIndex > _owner._pumps.Length) { _rxLength = 0; return;}
                PumpForm p = _owner._pumps[PumpIndex - 1];

                char cmd = (char)_rxBuff[6];

                _txLength = 0;

                AppendByte(0x7f);
                AppendByte((byte)'*');
                AppendByte((byte)'F');
                // The sum is reset after 'F' so that the reply's checksum, like the received one,
                // starts at the address byte.
                _xsum = 0;
                AppendByte((byte)(PumpIndex + 48));
                byte b1 = 0x00;

                // CurHose 0, 1, 2 or 3 sets 0x18, 0x10, 0x08 or nothing, and any other hose value
                // sets 0x1A. Then 0x20 marks level 1, 0x04 a zero current volume, and 0x01 an
                // idle, authorised or calling pump. For example, no hose (-1), zero volume and
                // idle give 0x1F, sent as 0x1F + 0x3B = 0x5A.
                if (p.CurHose == 0) b1 |= (0x08 | 0x10);
                else if (p.CurHose == 1) b1 |= 0x10;
                else if (p.CurHose == 2) b1 |= 0x08;
                else if (p.CurHose == 3) { /*do nothing*/}
                else b1 |= (byte)(0x02 | 0x08 | 0x10);

                if (p.CurLevel == 1) b1 |= 0x20;
                if (p.CurVolume == 0) b1 |= 0x04;
                if (p.State == PumpForm.TPumpState.IDLE || p.State == PumpForm.TPumpState.AUTHED ||
                    p.State == PumpForm.TPumpState.CALLING) b1 |= 0x01;
                AppendByte((byte)(b1+0x3B));

                // One state character follows; a temporarily stopped pump sends back the received
                // byte at index 4 instead.
                switch (p.State)
                {
                    case (PumpForm.TPumpState.IDLE):
                        AppendByte((byte)'0');
                        break;
                    case (PumpForm.TPumpState.AUTHED):
                        AppendByte((byte)'0');
                        break;
                    case (PumpForm.TPumpState.CALLING):
                        AppendByte((byte)'0');
                        break;
                    case (PumpForm.TPumpState.DELIVERY_STARTING):
                        AppendByte((byte)'1');
                        break;
                    case (PumpForm.TPumpState.DELIVERING):
                        AppendByte((byte)'3');
                        break;
                    case (PumpForm.TPumpState.DELIVERY_FINISHING):
                        AppendByte((byte)'4');
                        break;
                    case (PumpForm.TPumpState.DELIVERY_FINISHED):
                    case (PumpForm.TPumpState.ERROR):
                        AppendByte((byte)':');
                        break;
                    case (PumpForm.TPumpState.TEMP_STOPPED):
                        AppendByte(_rxBuff[4]);
                        break;
                }
                // Received bytes 4 and 5 are echoed ahead of the checksum.
                AppendByte(_rxBuff[4]);
                AppendByte(_rxBuff[5]);
                FinishTxMsg(PumpIndex);
                // After a reply, reception restarts at the next 0x7F.
                _rxLength = 0;
            }
        }

        private void AppendByte(byte b)
        {
            _txBuff[_txLength++] = b;
            _xsum += b;
        }

        /// <summary>
        /// Writes the same reply header that RxByte builds inline, resetting _xsum after 'F'.
        /// </summary>
        private void InitialiseTxMsg(byte MsgType, int PumpIndex)
        {
            _txLength = 0;
            AppendByte(0x7f);
            AppendByte((byte)'*');
            AppendByte((byte)'F');
            _xsum = 0;
            AppendByte((byte)(PumpIndex + 48));
        }

        /// <summary>
        /// Scales d by 10^Decimals, rounds half up and writes Width ASCII digits from right to
        /// left, dropping higher digits. For example, 12.5 with Width 5 and Decimals 2 gives
        /// "01250", and 123456 in Width 4 gives "3456".
        /// </summary>
        private void Append(double d, int Width, int Decimals)
        {
            for (int i = 0; i < Decimals; i++)
                d *= 10.0;

            long value = (long)(d + 0.5);

            for (int i = Width - 1; i >= 0; i--)
            {
                byte nib = (byte)((value % 10) + '0');
                _txBuff[_txLength + i] = nib;
                _xsum ^= nib;
                value /= 10;
            }
            _txLength += Width;
        }

        /// <summary>
        /// Reads the same layout back: Width ASCII digits from Offset, divided by 10^Decimals, so
        /// "01250" with Decimals 2 gives 12.5.
        /// </summary>
        private double GetCurrency(int Offset, int Width, int Decimals)
        {
            double result = 0.0;

            long value = 0;

            for (int i = 0; i < Width; i++) value = value * 10 + (_rxBuff[Offset + i] - '0');

            result = value;
            for (int i = 0; i < Decimals; i++) result /= 10.0;

            return result;
        }

        private void FinishTxMsg(int PumpIndex)
        {
            //checksum
            AppendByte((byte)((~_xsum & 0x3F) + '0'));

            //end
            AppendByte(0x0d);
            AppendByte(0x0a);

            byte[] s = new byte[_txLength];
            for (int i = 0; i < _txLength; i++) s[i] = _txBuff[i];

            Tx(s, PumpIndex);
        }
    }
}
