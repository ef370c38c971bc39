/*
 * Emulates pump-side replies on a text-framed line protocol. RxByte assembles a frame that opens
 * with ':' and, after a '%', carries two CRC bytes and one closing byte. It checks the CRC and,
 * for a known pump address, builds and sends a reply. Each reply is built by a fixed sequence of
 * calls: InitialiseTxMsg writes the header and a status field (and may change the pump's state),
 * the command switch appends '|'-separated fields through Append, and FinishTxMsg adds '%', the
 * CRC and '*'. Receive progress lives in _rxLength and _endCount, and the transmit buffer is
 * rebuilt from scratch for each reply.
 */
using System;

namespace ZenteVio
{
    class ABLDriver : Driver
    {
        const ushort CRC_INICIAL = 0xFFFF;   // Valores que se cargan como CRC inicial 
        const ushort CRC_POLY = 0xA001;		// Valores que se cargan como polinomio generador 

        public ABLDriver(MainForm mf) : base(mf) { }

        /// <summary>
        /// Reflected CRC-16 over the first Len bytes. Each byte is XORed into the low end, then the
        /// value is shifted right eight times, XORing in 0xA001 whenever the bit shifted out is 1.
        /// The start value is 0xFFFF and there is no final XOR.
        /// </summary>
        ushort CRC16_checksum(byte[] Buffer, int Len)
        {
            ushort CRC = CRC_INICIAL;

            for (int i = 0; i < Len; i++)
            {
                CRC ^= Buffer[i];
                for (int j = 0; j < 8; j++)
                {
                    if ((CRC & 1) == 1)
                        CRC = (ushort)((CRC >> 1) ^ CRC_POLY);
                    else CRC >>= 1;
                }
            }

            return CRC;
        }

        /// <summary>
        /// Counts the bytes from '%' on. It stays 0 until '%' is stored, then reads 1, 2 and 3 as
        /// '%' and the two CRC bytes go in. At 3 the next byte is treated as the closing byte.
        /// </summary>
        int _endCount = 0;

        public override void RxByte(byte b, bool LastByte)
        {
            // A frame starts only on ':' while idle; a ':' inside a frame is stored as ordinary
            // data.
            if (_rxLength == 0 && b == 0x3a)
            {
                _rxBuff[0] = b; _rxLength = 1; _endCount = 0;
            }
            else if (_rxLength > 0)
            {
                // A frame that fills the buffer before it completes is dropped, and reception
                // waits for the next ':'.
                if (_rxLength >= _rxBuff.Length)
                {
                    _rxLength = 0;
                    return;
                }
                if (_endCount < 3)
                {
                    _rxBuff[_rxLength++] = b;
                    if (_endCount > 0) _endCount++;
                    else if (b == 0x25 && _endCount == 0) _endCount = 1;
                }
                else
                {
                    // The CRC covers every stored byte from ':' through '%', i.e. all but the two
                    // CRC bytes at the end.
                    ushort crc = CRC16_checksum(_rxBuff, _rxLength - 2);

                    // The received CRC is low byte first, and a zero byte travels as 0xFF, so the
                    // computed halves get the same substitution before comparing. For example, a
                    // CRC of 0x3C00 must arrive as 0xFF then 0x3C. On a mismatch nothing is sent.
                    if (_rxBuff[_rxLength - 2] ==
                        (((crc & 0xFF) == 0) ? 0xFF : (crc & 0xFF)) &&
                        _rxBuff[_rxLength - 1] ==
                        (((crc >> 8) == 0) ? 0xFF : (crc >> 8)))
                    {
                        _rxBuff[_rxLength++] = b;
                        int pumpAddr = 0;
                        // The second byte addresses the pump: '0'..'9' give 0..9 and 'a'..'k' give
                        // 10..20. Any other character leaves 0, which the range check below
                        // rejects.
                        if (_rxBuff[1] >= 0x30 && _rxBuff[1] <= 0x39)
                            pumpAddr = _rxBuff[1] - 0x30;   //digit 0-9 -> dec 0-9
                        if (_rxBuff[1] >= 0x61 && _rxBuff[1] <= 0x6b)
                            pumpAddr = _rxBuff[1] - 0x61 + 10;  //letter a-k -> dec 10-20

                        // The custom numeric format places the address between literal text, so
                        // address 5 logs as a new line followed by "[5->] ".
                        _owner.Log(pumpAddr.ToString("\r\n[0->] "), _rxBuff, _rxLength);

                        // Addresses with no matching pump are logged but get no reply.
                        if (pumpAddr >= 1 && pumpAddr <= _owner._pumps.Length)
                        {	//only interested in fuel pumps
                            PumpForm p = _owner._pumps[pumpAddr - 1];
                            // FieldOffset(1) is the index just after the first '|', so for
                            // ":5|R|..." this reads 'R'.
                            char msgType = (char)_rxBuff[FieldOffset(1)];

                            // InitialiseTxMsg must run first: it resets _txLength and may
                            // authorise, hold or finish the pump before the fields below read its
                            // values.
                            InitialiseTxMsg((byte)msgType, pumpAddr);

                            // The closing byte picks the table: '?' is a query and '!' an action.
                            // With any other closing byte, only the header and status field are
                            // sent.
                            if (b == 0x3f)
                            {	//polling
                                switch (msgType)
                                {
                                    case ('R'):
                                        {
                                            Append(p._hoses[0].VolumeETot, 2);
                                            Append(p.CurValue, 2);
                                            Append(p.CurVolume, 2);
                                            Append(p.CurPrice, 3);
                                            // The two trailing fields are sent as "0|0|".
                                            Append(0.0, 0);
                                            Append(0.0, 0);
                                            break;
                                        }
                                    case ('P'):
                                        {
                                            Append(p._hoses[0].GetPrice(1), 3);
                                            break;
                                        }
                                    case ('T'):
                                        {
                                            Append(p._hoses[0].VolumeETot, 2);
                                            break;
                                        }
                                    case ('C'):
                                        {
                                            Append(p._hoses[0].VolumeETot, 2);	//hose idx?
                                            break;
                                        }
                                    // An unknown query type is answered with the fields "E" and
                                    // "3".
                                    default:
                                        {
                                            AppendByte((byte)'E');
                                            AppendByte((byte)'|');
                                            AppendByte((byte)'3');
                                            AppendByte((byte)'|');
                                            break;
                                        }
                                }
                            }
                            else if (b == 0x21)
                            {	//action
                                switch (msgType)
                                {
                                    case ('B'):
                                    case ('S'):
                                        {
                                            p.TempStop();
                                            Append(1.148, 3);	//not sure what this does
                                            break;
                                        }
                                    case ('b'):
                                        {
                                            p.ReAuthorise();
                                            Append(1.148, 3);
                                            break;
                                        }
                                    case ('P'):
                                        {
                                            // The new price is read from the second '|'-separated
                                            // field of the received frame.
                                            double price = GetCurrency(2);
                                            p._hoses[0].SetPrice(price, 1);	//hose idx?
                                            Append(p._hoses[0].GetPrice(1), 3);
                                            break;
                                        }
                                    default:
                                        {
                                            AppendByte((byte)'E');
                                            AppendByte((byte)'|');
                                            AppendByte((byte)'3');
                                            AppendByte((byte)'|');
                                            break;
                                        }
                                }
                            }

                            FinishTxMsg(pumpAddr);
                        }
                    }
                    // Whether or not the CRC matched, reception restarts and waits for the next
                    // ':'.
                    _rxLength = 0;
                    _endCount = 0;
                }
            }
            else
            {
                // While idle, bytes other than ':' are ignored.
                _rxLength = 0;
                _endCount = 0;
            }
        }

        private void AppendByte(byte b)
        {
            _txBuff[_txLength++] = b;
        }

        /// <summary>
        /// Writes ':', the address character, '|', the message type, '|', a one-character pump
        /// status and '|'. Addresses below 10 become digits and others letters from 'a' (12 becomes
        /// 'c'), mirroring the decoding in RxByte.
        /// </summary>
        private void InitialiseTxMsg(byte MsgType, int PumpIndex)
        {
            _xsum = 0;
            _txLength = 0;

            AppendByte((byte)':');
            if (PumpIndex < 10)
                AppendByte((byte)(PumpIndex + 0x30));
            else AppendByte((byte)(PumpIndex + 0x61 - 10));
            AppendByte((byte)'|');

            AppendByte(MsgType);

            AppendByte((byte)'|');

            PumpForm p = _owner._pumps[PumpIndex - 1];
            // Reading the status can also drive the pump. A calling pump is authorised and
            // reported as '1', an authorised one is put on hold, and a delivery with neither
            // FastFlow nor SlowFlow set is finished and reported as '4'.
            switch (p.State)
            {
                case (PumpForm.TPumpState.CALLING):
                    p.Authorise();	//force auth
                    AppendByte((byte)'1'); break;
                case (PumpForm.TPumpState.AUTHED):
                    p.TempStop();	//force hold
                    AppendByte((byte)'0'); break;
                case (PumpForm.TPumpState.IDLE):
                case (PumpForm.TPumpState.ERROR):
                    AppendByte((byte)'0'); break;
                case (PumpForm.TPumpState.DELIVERY_STARTING):
                    AppendByte((byte)'2'); break;
                case (PumpForm.TPumpState.DELIVERING):
                    if (p.FastFlow) AppendByte((byte)'3');
                    else if (p.SlowFlow) AppendByte((byte)'s');
                    else
                    {
                        p.FinishDelivery();
                        AppendByte((byte)'4');
                    }
                    break;
                case (PumpForm.TPumpState.TEMP_STOPPED):
                    AppendByte((byte)'s'); break;
                case (PumpForm.TPumpState.DELIVERY_FINISHING):
                    AppendByte((byte)'4'); break;
                case (PumpForm.TPumpState.DELIVERY_FINISHED):
                    // A finished delivery with no hose selected (CurHose below 0) is reported as
                    // '0' and cleared; otherwise it stays '4'.
                    if (p.CurHose < 0) { AppendByte((byte)'0'); p.ClearDelivery(); }
                    else AppendByte((byte)'4'); 
                    break;
            }

            AppendByte((byte)'|');
        }

        /// <summary>
        /// Scans from index 2, counting '|' separators, and returns the index right after the
        /// Field-th one. It returns 0 if '%' or the end of the received bytes comes first.
        /// </summary>
        private int FieldOffset(int Field)
        {
            int f = 0;
            for (int i = 2; i < _rxLength; i++)
            {
                if (_rxBuff[i] == '%') break;
                if (_rxBuff[i] == '|') f++;
                if (f == Field) return i + 1;
            }
            return 0;
        }

        /// <summary>
        /// Formats d with 0, 1, 2 or 3 decimals (any other count uses 3) in the owner's number
        /// format and closes the field with '|'. With a '.' separator, 12.5 and 2 give "12.50|".
        /// </summary>
        private void Append(double d, int Decimals)
        {
            string s;
            switch (Decimals)
            {
                case 0: s = d.ToString("0", _owner._ci.NumberFormat); break;
                case 1: s = d.ToString("0.0", _owner._ci.NumberFormat); break;
                case 2: s = d.ToString("0.00", _owner._ci.NumberFormat); break;
                default: s = d.ToString("0.000", _owner._ci.NumberFormat); break;
            }

            char[] c = s.ToCharArray();
            for (int i = 0; i < c.Length; i++) AppendByte((byte)c[i]);
            AppendByte((byte)'|');
        }

        /// <summary>
        /// Copies the run of digits and '.' that starts at the Field-th field, stopping at the
        /// first other byte (normally the next '|'), and converts it with the owner's number
        /// format.
        /// </summary>
        private double GetCurrency(int Field)
        {
            double result = 0.0;

            int o = FieldOffset(Field);
            string s = "";
            while ((_rxBuff[o] >= 0x30 && _rxBuff[o] <= 0x39) ||	//digit
                   (_rxBuff[o] == 0x2E)) s += (char)_rxBuff[o++];	//not sure about decimal char

            result = Convert.ToDouble(s, _owner._ci.NumberFormat);

            return result;
        }

        /// <summary>
        /// Appends '%', then the CRC of everything from ':' through '%' (low byte first, with zero
        /// bytes sent as 0xFF, as checked in RxByte), then '*'.
        /// </summary>
        private void FinishTxMsg(int PumpIndex)
        {
            AppendByte((byte)'%');

            ushort crc = CRC16_checksum(_txBuff, _txLength);

            AppendByte((byte)(((crc & 0xFF) == 0) ? 0xFF : (crc & 0xFF)));
            AppendByte((byte)((crc >> 8) == 0 ? 0xFF : (crc >> 8)));
            AppendByte((byte)'*');

            // Only the used part of _txBuff is copied and handed to Tx.
            byte[] s = new byte[_txLength];
            for (int i = 0; i < _txLength; i++) s[i] = _txBuff[i];

            Tx(s, PumpIndex);
        }
    }
}
