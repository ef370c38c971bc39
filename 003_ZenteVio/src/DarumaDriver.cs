/*
 * Answers a controller's polls as if it were the pumps. RxByte assembles a frame byte by byte and
 * checks its XOR checksum. It applies any price, preset, authorise or stop command to the
 * addressed PumpForm and hose, then builds a reply with that pump's status and requested figures.
 * InitialiseTxMsg, then AppendByte or Append, then FinishTxMsg must run in that order, since they
 * share the transmit buffer, its length and the running checksum. PumpHoseAuthed keeps
 * authorisation per hose across polls so that an idle hose can be reported as ready.
 */
using System.Windows.Forms;

namespace ZenteVio
{
	class DarumaDriver : Driver
	{
	    /// <summary>
	    /// One pair of flags per pump, indexed [pump][hose] with hose 0 or 1. A 'B' command sets a
	    /// flag; 'H', or a status reply that reports delivering or finished, clears it. It is read
	    /// only to choose ')' over '!' for an idle hose.
	    /// </summary>
	    private bool[][] PumpHoseAuthed = new bool[64][];
	    
		public DarumaDriver(MainForm mf) : base(mf)
		{
			for (int i=0; i<64; i++) 
			{
			    PumpHoseAuthed[i] = new bool[2];
			    PumpHoseAuthed[i][0] = false;
			    PumpHoseAuthed[i][1] = false;
			}
		}

		/// <summary>
		/// _rxLength doubles as the parser state. Any byte that breaks the expected header drops
		/// the parser back to waiting for STX (0x02). LastByte is not used.
		/// </summary>
		override public void RxByte(byte b, bool LastByte)
		{
			switch (_rxLength)
			{
				case  0:
				    if (b == 2)
				    {
						_rxBuff[_rxLength++] = b;
					}
					else
						_rxLength = 0;
					break;
					
				case  1:
					// The unit byte encodes pump and hose: 0x21..0x3f gives 31 codes, so pumps 0
					// to 15 with hose 0 or 1.
					if (b >= 0x21 && b <= 0x3f)
				    { 
						_rxBuff[_rxLength++] = b;
					}
					else
						_rxLength = 0;
					break;
					
				case  2:
					if (b == 0xF0)
				 	{ 
						_rxBuff[_rxLength++] = b;
					}
					else
						_rxLength = 0;
					break;
					
				default:
					// A frame that fills the buffer without an end marker is discarded instead of
					// being written past the buffer.
					if (_rxLength >= _rxBuff.Length)
					{
						_rxLength = 0;
						break;
					}
					_rxBuff[_rxLength++] = b;
					// A frame ends one byte after ETX (0x03), and that last byte is the checksum.
					if (_rxBuff[_rxLength-2] == 3)
					{
					    // Check checksum
					    
					    byte Sum     = 0;
					   
					    // The XOR covers every byte after STX, the checksum included, so a valid
					    // frame sums to zero.
					    for (int i=1; i<_rxLength; i++) Sum ^= _rxBuff[i];
					    
					    if (Sum != 0)
					    {
				    		_rxLength = 0;
				    		break;
				    	}
				    	
						// Example: unit byte 0x24 gives 3, which is pump index 1 (pump 2 in the
						// log and reply) and hose 1.
						int PumpIndex = (_rxBuff[1] - 0x21) / 0x02;
						int HoseIndex = (_rxBuff[1] - 0x21) % 0x02;
						
						_owner.Log((PumpIndex + 1).ToString("\r\n[0->] "), _rxBuff, _rxLength);

						if (PumpIndex >= _owner._pumps.Length)
						{
							_rxLength = 0;
							break;
						}
						
						PumpForm pf = _owner._pumps[PumpIndex];
						
						// The reply starts here by echoing the message type and the unit byte, so
						// every command case below shares the same header.
						InitialiseTxMsg(_rxBuff[3], _rxBuff[1]);
						
						switch (_rxBuff[4])
						{
						    case (byte)'@':
						        if (_rxBuff[5] == '1')
						        {
						            if (HoseIndex == pf.DelHose) pf.ClearDelivery();
						        }
						        break;

   						    case (byte)'A':
                                // Byte 10 carries the price decimals as an offset from space, so
                                // 0x22 means 2. With digits "1234" at bytes 6 to 9, the price
                                // becomes 12.34.
                                int Decimals = _rxBuff[10] - ' ';
						        double Rate = GetCurrency(6, 4, Decimals);
						        pf._hoses[HoseIndex].SetPrice(Rate, 1);
						        break;

						    case (byte)'B':
						            // Any earlier preset is cleared first. Byte 5 selects a
						            // 6-digit volume preset ('1') or an 8-digit value preset
						            // ('2'); any other value authorises without a preset.
						            pf.VolumePreset = 0;
						            pf.ValuePreset  = 0;
						            if (_rxBuff[5] == '1') pf.VolumePreset = GetCurrency(6, 6, _owner.VolumeDecimals);
						            else if (_rxBuff[5] == '2') pf.ValuePreset = GetCurrency(6, 8, _owner.ValueDecimals);
						        PumpHoseAuthed[PumpIndex][HoseIndex] = true;
						        pf.Authorise();
                                pf.ReAuthorise();
						        break;
						        
						    case (byte)'H':
                                pf.CancelAuth();
                                pf.TempStop();
						        PumpHoseAuthed[PumpIndex][HoseIndex] = false;
						        break;
						}
						
						// Return pump status
						
						if (HoseIndex == pf.CurHose ||
						    pf.CurHose == -1 && HoseIndex == pf.DelHose)
							 switch (pf.State)
							 {
								// Only the hose in use, or the delivery hose when no hose is in
								// use (CurHose -1), gets a real status; other hoses report '!'.
								case PumpForm.TPumpState.IDLE         : if (PumpHoseAuthed[PumpIndex][HoseIndex]) AppendByte((byte)')'); else AppendByte((byte)'!'); break;
								case PumpForm.TPumpState.TEMP_STOPPED : AppendByte((byte)' '); break;
								case PumpForm.TPumpState.CALLING      : AppendByte((byte)'('); break;
								case PumpForm.TPumpState.AUTHED       :
								case PumpForm.TPumpState.DELIVERY_STARTING   : AppendByte((byte)')'); break;
								case PumpForm.TPumpState.DELIVERING   :
								// Reporting a delivery clears the flag, so once the pump is IDLE
								// again it reads '!' until the next 'B'.
								case PumpForm.TPumpState.DELIVERY_FINISHING  : AppendByte((byte)'$'); PumpHoseAuthed[PumpIndex][HoseIndex] = false; break;
								case PumpForm.TPumpState.DELIVERY_FINISHED  : AppendByte((byte)'"'); PumpHoseAuthed[PumpIndex][HoseIndex] = false; break;
								case PumpForm.TPumpState.ERROR               : AppendByte(0xFF); break;
							 }
						else
						    AppendByte((byte)'!');
						 
						// Compulsory 1 byte, it could be a status if EPTS
						AppendByte((byte)'!');
						 
						// The data fields depend on the command byte; other commands get only the
						// two status bytes.
						switch (_rxBuff[4])
						{
						    case (byte)' ':
						        // The totals reply sends the volume total twice, at widths 10 and
						        // 8, then the value total at width 14.
						        Append(pf._hoses[HoseIndex].VolumeETot,            10, _owner.VolumeDecimals);
						        Append(pf._hoses[HoseIndex].VolumeETot,             8, _owner.VolumeDecimals);
						        Append(pf._hoses[HoseIndex].GetValueETot(1), 14, _owner.ValueDecimals);	
						        AppendByte((byte)'5');
						        break;
						        
						    case (byte)'!':
                                // A zero current figure falls back to the last delivery's figure,
                                // so a finished sale is still shown.
                                Append(pf.CurVolume == 0 ? pf.DelVolume : pf.CurVolume, 6, _owner.VolumeDecimals);
                                Append(pf.CurValue  == 0 ? pf.DelValue  : pf.CurValue,  8, _owner.ValueDecimals);
                                Append(pf.CurPrice  == 0 ? pf.DelPrice  : pf.CurPrice,  4, _owner.PriceDecimals);
                                // The price decimals go out as an offset from space, the same
                                // coding that the 'A' command reads.
                                AppendByte((byte)(' ' + _owner.PriceDecimals));
                                AppendByte((byte)'5');
						        break;
						        
						    case (byte)'"':
                                Append(pf.DelVolume, 6, _owner.VolumeDecimals);
                                Append(pf.DelValue,  8, _owner.ValueDecimals);
                                Append(pf.DelPrice,  4, _owner.PriceDecimals);
                                AppendByte((byte)(' ' + _owner.PriceDecimals));
                                AppendByte((byte)'5');
						        break;
						}
						
						FinishTxMsg((byte)(PumpIndex+1));
						    
						_rxLength = 0;
					}
					break;
			}
		}
		
		private void AppendByte(byte b)
		{
			_txBuff[_txLength++] = b;
			_xsum ^= b;
		}
		
		/// <summary>
		/// STX is written before _xsum is reset, so the checksum covers the bytes from 0xF0 onward.
		/// </summary>
		private void InitialiseTxMsg(byte MsgType, byte Unit)
		{
	        _txLength = 0;
	        AppendByte(2);

	        _xsum = 0;
	        
                AppendByte(0xF0);
                AppendByte(Unit);
                AppendByte(MsgType);
		}

		/// <summary>
		/// Writes d as Width ASCII digits, scaled by 10 per decimal and rounded half up; digits
		/// beyond Width are dropped. Example: 12.345 at width 6 with 2 decimals becomes 1234.5,
		/// then 1235, then "001235".
		/// </summary>
		private void Append(double d, int Width, int Decimals)
		{
	        for (int i=0; i<Decimals; i++) d *= 10;
	        
	        long   l = (long)(d + 0.5);
	        
	        for (int i=Width-1; i>=0; i--)
	        {
	            byte  b = (byte)(l % 10 + '0');
	            
	            // Digits fill from the right, so _txLength moves only after the loop.
	            _txBuff[_txLength+i] = b;
	            _xsum ^= b;
		                
	            l /= 10;
		    }

		    _txLength += Width;
		}

		/// <summary>
		/// Reads Width ASCII digits and divides by 10 per decimal, so "001235" with 2 decimals
		/// gives 12.35. The bytes are not checked to be digits.
		/// </summary>
		private double GetCurrency(int Offset, int Width, int Decimals)
		{
			double  d = 0;
			long    l = 0;

		    for (int i=0; i<Width; i++) l = l * 10 + (_rxBuff[Offset+i] - '0');

		    d = l;

		    for (int i=0; i<Decimals; i++) d /= 10;
		    
		    return d;
		}
		
		private void FinishTxMsg(byte Unit)
		{
            // ETX goes into the checksum and the checksum byte follows it, so the frame from 0xF0
            // to its end XORs to zero.
            AppendByte(3);

            AppendByte(_xsum);

            // Copies out exactly _txLength bytes, so Tx gets a frame of the right length.
            byte[] buff = new byte[_txLength];
            
            for (int i=0; i<_txLength; i++)buff[i] = _txBuff[i];
            
            Tx(buff, Unit);
		}
	}
}
