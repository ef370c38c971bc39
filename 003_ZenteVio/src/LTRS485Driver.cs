/*
 * Acts as a pump on a framed serial link. Frames open with 0xF5, carry the pump address in byte 1
 * and a length in the low nibble of byte 2, put the command just before the last byte, and end
 * with a 7-bit XOR checksum. A valid command for a known pump is answered with a frame built the
 * same way. AppendByte keeps _txBuff and the running _xsum in step, and FinishTxMsg seals and
 * sends the frame. Only the first hose is read or changed.
 */
namespace ZenteVio
{
	class LTRS485Driver : Driver
	{
		public LTRS485Driver(MainForm mf)
			: base(mf)
		{
		}
		public override void RxByte(byte b, bool LastByte)
		{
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

				// A frame is whole at Count + 3 bytes, e.g. a length byte 0xA2 means five bytes:
				// F5, address, A2, command, checksum.
				int Count = _rxBuff[2] & 0x0F;
				if (Count + 3 > _rxLength)
					return;
				int XSum = 0;
				for (int i=0; i<Count+2; i++)
				{
					XSum ^= _rxBuff[i];
				}
				// A bad checksum drops the frame with no reply.
				if (_rxBuff[_rxLength - 1] != (XSum & 0x7F))
				{
					_rxLength = 0;
					return;
				}
				int PumpNum = _rxBuff[1]; // Pump Address is pump number
				_owner.Log(PumpNum.ToString("\r\n[0->] "), _rxBuff, _rxLength);
				// Unknown addresses still reset the buffer below but get no reply.
				if (PumpNum >=1 && PumpNum <= _owner._pumps.Length)
				{
					PumpForm pf = _owner._pumps[PumpNum - 1];
					_txLength = 0;
					_xsum = 0;
					AppendByte(0xF5);
					switch (_rxBuff[_rxLength - 2])
					{
						case 0xD5: 
							InitialiseTxMsg(3); AppendStatus(pf); AppendByte(0xD5);
							break;
						case 0xD9: 
							InitialiseTxMsg(8); 
							Append(pf.CurValue, 6, 2); 
							Append(pf.CurVolume, 6, 2);
							AppendByte(0xD9);
							break;
						case 0xB6: 
							InitialiseTxMsg(4); Append(pf._hoses[0].GetPrice(1), 4, 2); AppendByte(0xB6);
							break;
						case 0xC7: 
							InitialiseTxMsg(12); Append(pf._hoses[0].VolumeETot, 10, 2); Append(pf._hoses[0].GetValueETot(1), 10, 2); AppendByte(0xC7);
							break;
						case 0xB2: 
							InitialiseTxMsg(3);
							// Two BCD bytes from offset 3 become the level-1 price, e.g. 0x12 0x34
							// gives 12.34.
							pf._hoses[0].SetPrice(GetCurrency(3, 2, 2), 1);
							AppendByte(0x59); // 'Response' check byte, as per ACC
							AppendByte(0xB2); 
							break;
						case 0xB9: 
							InitialiseTxMsg(2); pf.VolumePreset = GetCurrency(3, 3, 2); AppendByte(0xB9);
							break;
						case 0xB5: 
							InitialiseTxMsg(2); pf.ValuePreset = GetCurrency(3, 3, 2); AppendByte(0xB5);
							break;
						case 0xC3: 
							InitialiseTxMsg(3);
							
							pf.Authorise();
							
							AppendByte(0x59); // 'Response' check byte, as per ACC
							AppendByte(0xC3); 
							break;
						case 0xCA: 
							InitialiseTxMsg(2); 
							
							pf.CancelAuth();
							
							AppendByte(0xCA); 
							break;
						case 0xBA: 
							InitialiseTxMsg(2); pf.TempStop(); AppendByte(0xBA);
							break;
						case 0xB3: 
							InitialiseTxMsg(2); 
							
							pf.ReAuthorise(); 

							AppendByte(0xB3); 
							break;
						// Unknown commands are dropped without a reply.
						default: 
							_rxLength = 0;
							return;
					}
					FinishTxMsg(PumpNum);
				}

				_rxLength = 0;
			}
		}
		private void AppendByte(byte b)
		{
			_txBuff[_txLength++] = b;
			_xsum ^= b;
		}
		/// <summary>
		/// The low nibble carries the reply length, e.g. InitialiseTxMsg(3) sends 0xA3.
		/// </summary>
		private void InitialiseTxMsg(int Len)
		{
			AppendByte(_rxBuff[1]);
			AppendByte((byte)(0xA0 | Len));
		}
		/// <summary>
		/// Scales to an integer, rounds half up and splits it into Width BCD digits, least
		/// significant pair first into bbTemp, then sends most significant first: 12.34 at Width 4
		/// with 2 decimals sends 0x12 0x34. Digits above Width are lost.
		/// </summary>
		private void Append(double d, int Width, int Decimals)
		{
			for (int i = 0; i < Decimals; i++)
				d *= 10;
			byte[] bbTemp = new byte[20];
			byte b;
			long l = (long)(d + 0.5);
			for (int i = 0; i < Width / 2; i++)
			{
				b = (byte)(l % 10);
				l /= 10;
				b |= (byte)((l % 10) << 4);
				l /= 10;
				bbTemp[i] = b;
			}
			for (int i = Width / 2 - 1; i >= 0; i--)
			{
				AppendByte(bbTemp[i]);
			}
		}
		/// <summary>
		/// Reading status has a side effect: a finished or failed delivery is reported with the
		/// idle code 0x98 and ClearDelivery is called at once.
		/// </summary>
		private void AppendStatus(PumpForm pf)
		{
			switch(pf.State)
			{
				case PumpForm.TPumpState.IDLE: 
					AppendByte(0x98); 
					break;
				case PumpForm.TPumpState.AUTHED: 
					AppendByte(0xB8); 
					break;
				case PumpForm.TPumpState.CALLING: 
				case PumpForm.TPumpState.TEMP_STOPPED: 
					AppendByte(0x18); 
					break;
				case PumpForm.TPumpState.DELIVERY_STARTING: 
				case PumpForm.TPumpState.DELIVERING: 
				case PumpForm.TPumpState.DELIVERY_FINISHING: 
					AppendByte(0x38); 
					break;
				case PumpForm.TPumpState.DELIVERY_FINISHED: 
				case PumpForm.TPumpState.ERROR: 
					AppendByte(0x98); 
					pf.ClearDelivery(); 
					break;
			}
		}
		private double GetCurrency(int Offset, int Width, int Decimals)
		{
			long l = 0;
			for (int i=Offset; i<Offset+Width; i++)
			{
				l *= 10;
				l += _rxBuff[i]>>4;
				l *= 10;
				l += _rxBuff[i]&0x0F;
			}
			double d = l;
			for (int i=0; i<Decimals; i++)
				d /= 10;
			return d;
		}
		private void FinishTxMsg(int PumpIndex)
		{
			// The checksum covers every byte already appended, the 0xF5 start included, and keeps
			// 7 bits.
			AppendByte((byte)(0x7F & _xsum));
			byte[] bb = new byte[_txLength];
			for (int i=0; i<_txLength; i++)
				bb[i] = _txBuff[i];
			Tx(bb, PumpIndex);
		}
	}
}
