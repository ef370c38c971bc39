/*
 * Acts as the pumps for frames that start with 'L' and end with '*' and an XOR checksum byte.
 * RxByte collects a frame and checks it, then reads a two-digit pump number and a command letter.
 * The command polls status, reads the hose 0 total, sets the hose 0 price or authorises. Each
 * handled command gets a reply starting with 'M', built by InitialiseTxMsg, AppendByte and Append
 * and closed by FinishTxMsg. _xsum is shared by receiving and sending: RxByte resets it on 'L' and
 * InitialiseTxMsg resets it after 'M', so a reply is built only after a received frame is
 * complete.
 */
using System.Windows.Forms;

namespace ZenteVio
{
    class G180Driver : Driver
    {
        /// <summary>
        /// Set once the '*' end marker is seen, so the next byte is taken as the checksum and
        /// closes the frame.
        /// </summary>
        bool _hasEnd = false;

        public G180Driver(MainForm mf) : base(mf)
        {
        }

        override public void RxByte(byte  b, bool LastByte)
        {
            if (_rxLength == 0)
            {
                // Bytes before an 'L' are ignored, and the 'L' itself stays out of the checksum.
                if (b == 'L')
                {
                    _rxBuff[0] =  b;
                    _rxLength  =  1;
                    _xsum      =  0;
                    _hasEnd    =  false;
                }
            }
            else
            {
                // A frame that fills the buffer without completing is dropped, and the parser
                // waits for a new 'L'.
                if (_rxLength >= _rxBuff.Length)
                {
                    _rxLength = 0;
                    return;
                }

                // The '*' marks the end, so the very next byte is the checksum and completes the
                // frame, even when it is '*' itself.
                if (b == '*' && !_hasEnd)
                {
                    _rxBuff[_rxLength++] = b;
                    _xsum ^= b;
                    _hasEnd = true;
                }
                else
                {
                    _rxBuff[_rxLength++] = b;
                    _xsum ^= b;

                    // The received checksum is also XORed into _xsum, so a good frame leaves it 0.
                    if (_hasEnd)
                    {
                        // Received a complete message
                        int i = (_rxBuff[2] - '0') * 10 + (_rxBuff[3] - '0');

                        // Bytes 2 and 3 hold the pump number as two ASCII digits, so "07" gives 7
                        // and the log line starts on a new line with "[7->] ".
                        _owner.Log(i.ToString("\r\n[0->] "), _rxBuff, _rxLength);
                        
                        // Pump numbers are 1-based on the wire; a bad checksum, 0 or a number
                        // beyond the configured pumps is logged and dropped without a reply.
                        if (_xsum == 0 && i >= 1 && i <= _owner._pumps.Length)
                        {
                            PumpForm pf = _owner._pumps[i-1];

                            // Byte 1 is the command. Unknown letters get no reply, but the frame
                            // is still reset below.
                            switch (_rxBuff[1])
                            {
                                case (byte)'v':
                                    InitialiseTxMsg((byte)'v', i);
						            // The status is '-' when no delivery is under way and '$' from
						            // calling through finishing. A finished delivery is reported
						            // as 'b' and cleared in the same step.
						            switch (pf.State)
						            {
                                        case PumpForm.TPumpState.IDLE         :
                                        case PumpForm.TPumpState.AUTHED       :
                                        case PumpForm.TPumpState.TEMP_STOPPED : AppendByte((byte)'-'); break;
                                        case PumpForm.TPumpState.CALLING      :
                                        case PumpForm.TPumpState.DELIVERY_STARTING:
                                        case PumpForm.TPumpState.DELIVERING:
                                        case PumpForm.TPumpState.DELIVERY_FINISHING : AppendByte((byte)'$'); break;
                                        case PumpForm.TPumpState.DELIVERY_FINISHED  :
                                            AppendByte((byte)'b');
                                            pf.ClearDelivery();
                                            break;
                                        case PumpForm.TPumpState.ERROR             : AppendByte(0xFF); break;
						            }
						            AppendByte((byte)' ');
                                    // Six digits of volume: the current figure or, when that is
                                    // zero, the last delivery's.
                                    Append((pf.CurVolume == 0
                                           ? pf.DelVolume
                                           : pf.CurVolume), 6, _owner.VolumeDecimals);
                                    FinishTxMsg(i);
                                    break;

                                case (byte)'e':
                                    InitialiseTxMsg((byte)'e', i);
                                    // Totals and prices use hose 0 only; this driver never
                                    // addresses another hose.
                                    Append(pf._hoses[0].VolumeETot,            10, _owner.VolumeDecimals);
                                    FinishTxMsg(i);
                                    break;

                                case (byte)'p':
                                    double rate;
                                    // The price is four digits at bytes 4 to 7 with the owner's
                                    // price decimals, so "1234" with 2 decimals gives 12.34. The
                                    // reply is a bare acknowledgement.
                                    rate = GetCurrency(4, 4, _owner.PriceDecimals);
                                    pf._hoses[0].SetPrice(rate, 1);

                                    InitialiseTxMsg((byte)'p', i);
                                    FinishTxMsg(i);
                                    break;

                                case (byte)'d':
                                    // The pump is authorised before the acknowledgement is built.
                                    pf.Authorise();

                                    InitialiseTxMsg((byte)'d', i);
                                    FinishTxMsg(i);
                                    break;
                            }
                        }
                        // Reset after every complete frame, good or bad, so the next frame must
                        // start with a new 'L'.
                        _rxLength = 0;
                    }
                }
            }
        }

        private void AppendByte(byte b)
        {
            _txBuff[_txLength++] = b;
            _xsum ^= b;
        }

        private void InitialiseTxMsg(byte MsgType, int PumpIndex)
        {
            _txLength = 0;

            // 'M' is written before _xsum is reset, so the reply checksum covers the type, the
            // pump digits and the data, mirroring how 'L' stays out on receive.
            AppendByte((byte)'M');

            _xsum = 0;

            AppendByte(MsgType);
            // The pump number goes out as two digits, so pump 7 is sent as "07".
            AppendByte((byte)(PumpIndex / 10 + '0'));
            AppendByte((byte)(PumpIndex % 10 + '0'));
        }

        /// <summary>
        /// Scales by 10 per decimal, rounds half up and writes Width digits from the right,
        /// dropping higher digits. Example: 3.2 at width 6 with 2 decimals gives "000320".
        /// </summary>
        private void Append(double d, int Width, int Decimals)
        {
            for (int i = 0; i < Decimals; i++) d *= 10;

            long  l = (long)(d + 0.5);

            for (int i = Width-1; i >= 0; i--)
            {
                byte  b = (byte)(l % 10 + '0');

                _txBuff[_txLength+i] = b;
                _xsum ^= b;
                
                l /= 10;
            }

            _txLength += Width;
        }

        /// <summary>
        /// Reads Width ASCII digits without checking them and divides by 10 per decimal.
        /// </summary>
        private double GetCurrency(int Offset, int Width, int Decimals)
        {
            double      d = 0;
            long        l = 0;

            for (int i = 0; i < Width; i++) l = l * 10 + (_rxBuff[Offset+i] - '0');

            d = l;

            for (int i = 0; i < Decimals; i++) d /= 10;

            return d;
        }

        private void FinishTxMsg(int PumpIndex)
        {
            // '*' goes into the checksum before the checksum byte is added, matching the receive
            // check, where everything after 'L' XORs to zero.
            AppendByte((byte)'*');
            AppendByte(_xsum);

            // Copies out exactly _txLength bytes for Tx.
            byte[] buff = new byte[_txLength];
            
            for (int i = 0; i < _txLength; i++) buff[i] = _txBuff[i];
            
            Tx(buff, PumpIndex);
        }
    }
}
