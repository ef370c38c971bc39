/*
 * Answers NP protocol frames on behalf of the simulated pumps. RxByte builds each frame in the
 * shared receive buffer and decodes the pump index and message type from the second byte. It then
 * acts on the matching PumpForm and writes a reply into the transmit buffer. InitialiseTxMsg
 * starts each reply with the received destination byte, AppendByte and Append add the payload, and
 * FinishTxMsg passes the bytes to Tx with the one-based pump number. Numbers travel as packed BCD,
 * and each outgoing data byte is followed by its one's complement. GetCurrency decodes incoming
 * BCD, which carries no complements.
 */
namespace ZenteVio
{
    //Protocol NP description
    //Message holds the specified unit(PumpNo) and Command + Status + Data + Checksumm
    //Destination [control message] = (('PumpNo' << 3) | 001)
    //Destination [all messages]    = (('PumpNo' << 3) | 010)
    class NPDriver : Driver
    {
        public NPDriver(MainForm mf)
            : base(mf) 
        { 
        }

        /// <summary>
        /// A frame starts at a 0x00 byte, and bytes before it are ignored. Each message type
        /// replies as soon as it has the bytes it needs and then resets _rxLength, so the frame
        /// length is set by the type and, for type 4, by its sub-code. Unknown types or sub-codes
        /// drop the frame without a reply.
        /// </summary>
        public override void RxByte(byte b,bool LastByte )
        {
            byte Stat;

            if (_rxLength == 0)
            {
                if (b == 0x00)
                {
                    _rxLength = 1;
                    _rxBuff[0] = 0x00;
                }
            }
            else
            {
                _rxBuff[_rxLength++] = b;

                // The destination byte carries the pump number above bit 3, so 0x0A gives index 0
                // (pump 1) and type 2. An index outside _pumps discards the frame.
                int i = (_rxBuff[1] >> 3) - 1;
                if (i < 0 || i >= _owner._pumps.Length)
                {
                    _rxLength = 0;
                    return;
                }
                PumpForm p = _owner._pumps[i];
         
                // Types 1, 3 and 6 are answered as soon as the destination byte arrives, while
                // types 2, 4 and 5 wait for at least the sub-code byte.
                switch (_rxBuff[1] & 7)
                {
                    case 1:
                    case 3:
                        // Only type 1 clears the delivery before reporting. Both types then send a
                        // status byte followed by its complement: 0x08 means a hose is selected,
                        // and 0x02 means a delivery is starting, running or finishing.
                        if ((_rxBuff[1] & 7) == 1)
                            p.ClearDelivery();
                        _owner.Log((i + 1).ToString("\r\n[0->] "), _rxBuff, _rxLength);
                        InitialiseTxMsg(_rxBuff[1]);
                        if (p.CurHose >= 0)
                            Stat = 0x08;
                        else
                            Stat = 0x00;
                        if (p.State == PumpForm.TPumpState.DELIVERY_STARTING
                            || p.State == PumpForm.TPumpState.DELIVERING
                            || p.State == PumpForm.TPumpState.DELIVERY_FINISHING)
                            Stat |= 0x02;
                        AppendByte(Stat);
                        AppendByte((byte)~Stat);
                        break;
                    case 2:
                        if (_rxLength < 3)
                            return;
                        _owner.Log((i + 1).ToString("\r\n[0->] "), _rxBuff, _rxLength);
                        InitialiseTxMsg(_rxBuff[1]);
                        // The reply echoes the sub-code ahead of the requested data.
                        AppendByte(_rxBuff[2]);
                        switch (_rxBuff[2])
                        {
                            //total serve value (1 hose-2100 litres)
                            case 0x78:
                                Append(p._hoses[0].GetValueETot(1), 12, _owner.ValueDecimals);
                                break;
                                //total serve volume (1 hose-2100 litres)
                            case 0x87:
                                Append(p._hoses[0].VolumeETot, 12, _owner.VolumeDecimals);
                                break;
                                //total serve value (6 hose-2100 litres)
                            case 0x1E:
                                // Always sends six 12-digit totals, filling in zeros for hoses the
                                // pump lacks so the reply length stays fixed.
                                for (int j = 0; j < 6; j++)
                                    if (j < p._hoses.Length)
                                        Append(p._hoses[j].GetValueETot(1), 12, _owner.ValueDecimals);
                                    else
                                        Append(0, 12, _owner.ValueDecimals);
                                break;
                                //total serve volume (6 hose-2100 litres)
                            case 0x2D:
                                for (int j = 0; j < 6; j++)
                                    if (j < p._hoses.Length)
                                        Append(p._hoses[j].VolumeETot, 12, _owner.VolumeDecimals);
                                    else
                                        Append(0, 12, _owner.VolumeDecimals);
                                break;
                                //price
                            case 0xC3:
                                Append(p._hoses[0].GetPrice(1), 4, _owner.PriceDecimals);
                                break;
                                //all hose price
                            case 0xA5:
                                // Sends five 4-digit prices, padded with zeros in the same way as
                                // the totals.
                                for (int j = 0; j < 5; j++)
                                    if (j < p._hoses.Length)
                                        Append(p._hoses[j].GetPrice(1), 4, _owner.PriceDecimals);
                                    else
                                        Append(0, 4, _owner.PriceDecimals);
                                break;

                            case 0xB4:
                                // Sends the larger of the live and the delivered figures, then the
                                // same status pair as types 1 and 3.
                                Append((p.CurValue >= p.DelValue ? p.CurValue : p.DelValue), 6, _owner.ValueDecimals);
                                Append((p.CurVolume >= p.DelVolume ? p.CurVolume : p.DelVolume), 6, _owner.VolumeDecimals);
                                if (p.CurHose >= 0)
                                    Stat = 0x08;
                                else
                                    Stat = 0x00;
                                if (p.State == PumpForm.TPumpState.DELIVERY_STARTING
                                    || p.State == PumpForm.TPumpState.DELIVERING
                                    || p.State == PumpForm.TPumpState.DELIVERY_FINISHING)
                                    Stat |= 0x02;
                                AppendByte(Stat);
                                AppendByte((byte)~Stat);
                                break;
                            default:
                                _rxLength = 0;
                                return;
                        }
                        break;
                    case 4:
                        if (_rxLength < 3)
                            return;
                        switch (_rxBuff[2])
                        {
                            //single price update
                            case 0x69:
                                // Each branch returns without replying until enough bytes are in.
                                // That is 5 for one 2-byte price at offset 3, 13 for five prices
                                // at offsets 3, 5, 7, 9 and 11, and 6 for a 3-byte preset.
                                if (_rxLength < 5)
                                    return;
                                _owner.Log((i + 1).ToString("\r\n[0->] "), _rxBuff, _rxLength);
                                p._hoses[0].SetPrice(GetCurrency(3, 4, _owner.PriceDecimals), 1);
                                break;
                                //all price update
                            case 0x4B:
                                if (_rxLength < 13)
                                    return;
                                _owner.Log((i + 1).ToString("\r\n[0->] "), _rxBuff, _rxLength);
                                for (int j = 0; j < 5; j++)
                                    if (j < p._hoses.Length)
                                        p._hoses[j].SetPrice(GetCurrency(3 + (j * 2), 4, _owner.PriceDecimals), 1);
                                break;
                                //auth
                            case 0xE1:
                                _owner.Log((i + 1).ToString("\r\n[0->] "), _rxBuff, _rxLength);
                                p.Authorise();
                                break;
                                //value-limit
                            case 0x78:
                                if (_rxLength < 6)
                                    return;
                                _owner.Log((i + 1).ToString("\r\n[0->] "), _rxBuff, _rxLength);
                                p.ValuePreset = GetCurrency(3, 6, _owner.ValueDecimals);
                                break;
                                //volume limit
                            case 0x0F:
                                if (_rxLength < 6)
                                    return;
                                _owner.Log((i + 1).ToString("\r\n[0->] "), _rxBuff, _rxLength);
                                p.VolumePreset = GetCurrency(3, 6, _owner.VolumeDecimals);
                                break;
                                //temp. stop
                            case 0x2D:
                                _owner.Log((i + 1).ToString("\r\n[0->] "), _rxBuff, _rxLength);
                                p.TempStop();
                                break;
                                //temp. stop ends
                            case 0x1E:
                                _owner.Log((i + 1).ToString("\r\n[0->] "), _rxBuff, _rxLength);
                                p.ReAuthorise();
                                break;
                            default:
                                _rxLength = 0;
                                return;
                        }
                        // After the command is applied, the reply repeats every received byte
                        // after the destination byte, so the sender gets its own command echoed.
                        InitialiseTxMsg(_rxBuff[1]);
                        for (int j = 2; j < _rxLength; j++)
                            AppendByte(_rxBuff[j]);
                        break;
                    case 5:
                        if (_rxLength < 3)
                            return;
                        _owner.Log((i + 1).ToString("\r\n[0->] "), _rxBuff, _rxLength);
                        // Type 5 is acknowledged with the destination byte alone.
                        InitialiseTxMsg(_rxBuff[1]);
                        break;
                    case 6:
                        _owner.Log((i + 1).ToString("\r\n[0->] "), _rxBuff, _rxLength);
                        InitialiseTxMsg(_rxBuff[1]);
                        // Builds two byte pairs, one for hoses 0-1 and one for hoses 2-3. In each
                        // pair, 0x20 marks the first hose and 0x02 the second as the current one.
                        // With CurHose 3 the bytes are 0x00, 0xFF, 0x02, 0xFD.
                        for (int j = 0; j < 4; j += 2)
                        {
                            byte Reserved = 0;
                            if (j == p.CurHose)
                                Reserved |= 0x20;
                            if (j + 1 == p.CurHose)
                                Reserved |= 0x02;
                            AppendByte(Reserved);
                            AppendByte((byte)~Reserved);
                        }
                        break;
                    default:
                        _rxLength = 0;
                        return;
                }
                FinishTxMsg((byte)(i + 1));
                _rxLength = 0;
            }
        }

        private void AppendByte(byte b)
        {
            _txBuff[_txLength++] = b;
        }

        /// <summary>
        /// Resets the transmit buffer and puts the destination byte first, so every reply starts
        /// with the address it answers.
        /// </summary>
        private void InitialiseTxMsg(byte Msg)
        {
            _txLength = 0;
            AppendByte(Msg);
        }

        /// <summary>
        /// Scales d by 10^Decimals, rounds half up and packs Width digits into Width/2 BCD bytes,
        /// with the lower digit in the low nibble. Digits beyond Width are dropped. Bytes go out
        /// most significant first, each followed by its complement. Example: 12.34 with Width 4 and
        /// Decimals 2 gives 1234, packed as 0x34 and 0x12 and sent as 0x12 0xED 0x34 0xCB.
        /// </summary>
        private void Append(double d, int Width, int Decimals)
        {
            for (int j = 0; j < Decimals; j++)
                d *= 10.0;
            long l = (long)(d + 0.5);
            byte[] buff = new byte[12];
            // Only the even slots of buff are used, one per digit pair, so a Width of up to 12
            // fits.
            for (int i = 0; i < Width; i += 2)
            {
                buff[i] = (byte)(l % 10L);
                l /= 10L;
                buff[i] |= (byte)((l % 10L) << 4);
                l /= 10L;
            }
            for (int i = Width - 2; i >= 0; i -= 2)
            {
                AppendByte(buff[i]);
                AppendByte((byte)~buff[i]);
            }
        }

        /// <summary>
        /// Reads Width/2 bytes from Offset as big-endian BCD, high nibble first, then divides by
        /// 10^Decimals. Example: bytes 0x01 0x50 at offset 3 with Width 4 and Decimals 2 give 150,
        /// returned as 1.5.
        /// </summary>
        private double GetCurrency(int Offset, int Width, int Decimals)
        {
            long l = 0L;
            for (int j = Offset; j < Offset + Width / 2; j++)
            {
                l *= 10L;
                l += _rxBuff[j] >> 4;
                l *= 10L;
                l += _rxBuff[j] & 15;
            }
            double d = l;
            for (int j = 0; j < Decimals; j++)
                d /= 10.0;
            return d;
        }

        /// <summary>
        /// Copies exactly _txLength bytes, so Tx gets an array sized to the reply.
        /// </summary>
        private void FinishTxMsg(byte Unit)
        {
            byte[] o = new byte[_txLength];
            for (int i = 0; i < _txLength; i++)
                o[i] = _txBuff[i];
            Tx(o, Unit);
        }
    }
}
