/*
 * Answers a pump-controller serial protocol for the pumps held by the owning form. RxByte gathers
 * bytes into _rxBuff until a frame is complete, checks its XOR checksum and picks the pump from
 * the header. It then builds a reply in _txBuff through AppendByte, which keeps _xsum as a running
 * XOR. InitialiseTxMsg must come first, then the payload and command echo, and FinishTxMsg last to
 * add the checksum and send. Numbers travel both ways as packed two-digit BCD bytes, handled by
 * Append and GetCurrency.
 */
namespace ZenteVio
{
    class LTDriver : Driver
    {
        public LTDriver(MainForm mf)
            : base(mf)
        {
        }
        override public void RxByte(byte b, bool LastByte)
        {
            // A zero length means no frame is open, so every byte other than 0xF5 is dropped until
            // a start byte arrives.
            if (_rxLength == 0)
            {
                if (b == 0xF5)
                {
                    _rxLength = 1;
                    _rxBuff[0] = 0xF5;
                }
            }
            else
            {
                _rxBuff[_rxLength++] = b;
                // The header's low nibble is the index of the last byte before the checksum, so a
                // frame is MsgLen + 2 bytes long: header 0xA3 gives F5 A3 x y checksum.
                int MsgLen = _rxBuff[1] & 0x0F;

                if (MsgLen + 2 > _rxLength) return;

                int XSum = 0;

                // The XOR runs over bytes 0..MsgLen, start byte included, and only its low 7 bits
                // are compared; a mismatch drops the frame.
                for (int i = 0; i < MsgLen + 1; i++)
                {
                    XSum ^= _rxBuff[i];
                }

                if (_rxBuff[MsgLen + 1] != (XSum & 0x7F))
                {
                    _rxLength = 0;
                    return;
                }

                // The high nibble minus 9 gives a 1-based pump: 0xA3 is pump 1. Frames for pumps
                // outside the array are logged but get no reply.
                int PumpIndex = (_rxBuff[1] >> 4) - 9;

                // In the format string only 0 is a digit placeholder, so pump 1 is logged as a new
                // line followed by [1->].
                _owner.Log(PumpIndex.ToString("\r\n[0->] "), _rxBuff, _rxLength);

                if (PumpIndex >= 1 && PumpIndex <= _owner._pumps.Length)
                {
                    PumpForm pf = _owner._pumps[PumpIndex - 1];

                    // _xsum is reset before 0xF5 is added, so the reply checksum covers the start
                    // byte, as the receive check does.
                    _txLength = 0; _xsum = 0;
                    AppendByte(0xF5);

                    // The command is the last byte before the checksum.
                    switch (_rxBuff[_rxLength - 2])
                    {
                        case 0xD5: // read pump state
                            // The length counts the header through the echoed command byte:
                            // header, status and D5 make 3.
                            InitialiseTxMsg(3);
                            AppendStatus(pf);
                            AppendByte(0xD5);
                            break;

                        case 0xD9: // read pump volume and amount
                            InitialiseTxMsg(8);
                            Append(pf.CurValue, 6, 2);
                            Append(pf.CurVolume, 6, 2);
                            AppendByte(0xD9);
                            break;

                        case 0xB6: // read fuel grade price
                            InitialiseTxMsg(4);
                            Append(pf._hoses[0].GetPrice(1), 4, 2);
                            AppendByte(0xB6);
                            break;

                        case 0xC7: // read ETotal
                            InitialiseTxMsg(12);
                            Append(pf._hoses[0].VolumeETot, 10, 2);
                            Append(pf._hoses[0].GetValueETot(1), 10, 2);
                            AppendByte(0xC7);
                            break;

                        case 0xB2: // set fuel grade price
                            InitialiseTxMsg(3);
                            pf._hoses[0].SetPrice(GetCurrency(2, 2, 2), 1);
                            AppendByte(0x59);
                            AppendByte(0xB2);
                            break;

                        case 0xA6: // read date & time
                            InitialiseTxMsg(4);
                            double Time = 1.148;
                            // 1.148 scaled by 1000 rounds to 1148, which goes out as 11 48.
                            Append(Time, 4, 3);
                            AppendByte(0xA6);
                            break;

                        case 0xB9: // set preset volume
                            InitialiseTxMsg(2);
                            // Offset 2 skips the start and header bytes. Three BCD bytes with two
                            // decimals turn 00 12 34 into 12.34.
                            pf.VolumePreset = GetCurrency(2, 3, 2);
                            AppendByte(0xB9);
                            break;

                        case 0xB5: // set preset value
                            InitialiseTxMsg(2);
                            pf.ValuePreset = GetCurrency(2, 3, 2);
                            AppendByte(0xB5);
                            break;

                        case 0xC3: // authorise
                            InitialiseTxMsg(3);
                            pf.Authorise();
                            pf.ReAuthorise();
                            AppendByte(0x59);
                            AppendByte(0xC3);
                            break;

                        case 0xCA: // deauthorise
                            InitialiseTxMsg(2);
                            pf.TempStop();
                            pf.CancelAuth();
                            AppendByte(0xCA);
                            break;

                        default:
                            // Unknown commands get no reply. The 0xF5 already in _txBuff is
                            // harmless because _txLength is reset before the next reply.
                            _rxLength = 0;
                            return;
                    }
                    FinishTxMsg(PumpIndex);
                }
                _rxLength = 0;
            }
        }

        private void AppendByte(byte b)
        {
            _txBuff[_txLength++] = b;
            _xsum ^= b;
        }

        private void InitialiseTxMsg(int Len)
        {
            // The reply keeps the request's pump nibble and puts its own length in the low nibble.
            AppendByte((byte)((_rxBuff[1] & 0xF0) | Len));
        }

        /// <summary>
        /// Writes d as Width BCD digits, most significant byte first: 12.34 with width 6 and 2
        /// decimals becomes 1234, then 00 12 34. Digits beyond Width are lost.
        /// </summary>
        private void Append(double d, int Width, int Decimals)
        {
            for (int i = 0; i < Decimals; i++) d = d * 10;
            byte[] RevBuff = new byte[20];
            byte b;

            // Adding 0.5 before truncating rounds non-negative values to the nearest integer.
            long v = (long)(d + 0.5);

            for (int i = 0; i < Width / 2; i++)
            {
                b = (byte)(v % 10);
                v = v / 10;
                b = (byte)(b | ((v % 10) << 4));
                v = v / 10;
                RevBuff[i] = b;
            }
            // RevBuff fills least significant byte first, so it is sent in reverse.
            for (int i = (Width / 2 - 1); i >= 0; i--) AppendByte(RevBuff[i]);
        }

        private void AppendStatus(PumpForm pf)
        {
            switch (pf.State)
            {
                case PumpForm.TPumpState.IDLE:
                    AppendByte(0x98);
                    break;

                case PumpForm.TPumpState.AUTHED:
                    AppendByte(0xB8);
                    break;

                case PumpForm.TPumpState.TEMP_STOPPED:
                case PumpForm.TPumpState.CALLING:
                    AppendByte(0x18);
                    break;

                case PumpForm.TPumpState.DELIVERY_STARTING:
                case PumpForm.TPumpState.DELIVERING:
                case PumpForm.TPumpState.DELIVERY_FINISHING:
                    AppendByte(0x38);
                    break;

                // These states report the same code as idle, and each status read in them also
                // calls ClearDelivery.
                case PumpForm.TPumpState.DELIVERY_FINISHED:
                case PumpForm.TPumpState.ERROR:
                    AppendByte(0x98);
                    pf.ClearDelivery();
                    break;
            }
        }

        /// <summary>
        /// Reads Width packed BCD bytes from Offset, high nibble first, then shifts the decimal
        /// point left by Decimals places.
        /// </summary>
        private double GetCurrency(int Offset, int Width, int Decimals)
        {
            long v = 0;
            for (int i = Offset; i < Offset + Width; i++)
            {
                v *= 10;
                v += _rxBuff[i] >> 4;
                v *= 10;
                v += _rxBuff[i] & 0x0F;
            }

            double d = v;
            for (int i = 0; i < Decimals; i++) d /= 10;
            return d;
        }

        private void FinishTxMsg(int PumpIndex)
        {
            // The masked checksum covers every byte from 0xF5 through the command echo.
            AppendByte((byte)(_xsum & 0x7F));

            // Tx gets an array sized to the reply, not the whole working buffer.
            byte[] b = new byte[_txLength];
            for (int i = 0; i < _txLength; i++) b[i] = _txBuff[i];

            Tx(b, PumpIndex);
        }
    }
}
