/*
 * Acts as a pump on a link where each data byte is followed by its bitwise complement, both on
 * receive and on reply. A frame starts with a byte whose high nibble is 0xF, 0xD or 0xC and whose
 * low nibble is the 0-based pump index. Next comes a command byte that must suit that frame type,
 * and the command sets _expectedLen. When the last complement arrives, the command reads or
 * changes the PumpForm, and the reply is built with the Append overloads and sent by FinishTx.
 */
using System;
using System.Windows.Forms;

namespace ZenteVio
{
	class TkhDriver : Driver
	{
		/// <summary>
		/// Counts raw bytes, complements included; 4 covers the address and command pairs.
		/// </summary>
		private int _expectedLen;

		private int _totalLen;
		private int _totalHoses;
		private int _totalLevels;

		public TkhDriver(MainForm mf)
			: base(mf)
		{
			// Fixed layout of 10-digit totals, 8 hose slots and 2 price levels, which shapes the
			// 0xA9 reply and the 0xA3 frame length.
			_totalLen = 10;
			_totalHoses = 8;
			_totalLevels = 2;
		}

		public override void RxByte(byte b, bool LastByte)
		{
			int PumpIndex;
			PumpForm pf;

			if (_rxLength == 0)
			{
				if ((b & 0xF0) == 0xF0 ||
					(b & 0xF0) == 0xD0 ||
					(b & 0xF0) == 0xC0)
				{
					_expectedLen = 4;
					_rxBuff[_rxLength++] = b;
				}
			}
			else if (0 != (_rxLength % 2))
			{
				// Odd positions must hold the complement of the byte before, e.g. 0x31 then 0xCE;
				// anything else restarts the search for a frame start.
				if (b == (byte)~_rxBuff[_rxLength - 1])
				{
					_rxBuff[_rxLength++] = b;
					if (_rxLength >= _expectedLen)
					{
						PumpIndex = _rxBuff[0] & 0xF;
						_owner.Log((PumpIndex + 1).ToString("\r\n[0->] "), _rxBuff, _rxLength);
						// A pump index beyond the configured pumps discards the frame with no
						// reply.
						if (PumpIndex < _owner._pumps.Length)
							pf = _owner._pumps[PumpIndex];
						else
						{
							_rxLength = 0;
							return;
						}

						InitTx();
						if ((_rxBuff[0] & 0xF0) == 0xF0)
						{
							switch (_rxBuff[2])
							{ 
								case 0xA0: 
									Append((byte)(0x90 + PumpIndex)); 
									break;
								case 0xA1: 
									Append(pf.CurPrice, 4, _owner.PriceDecimals);
									Append(pf.CurValue, 6, _owner.ValueDecimals);
									Append(pf.CurVolume, 6, _owner.VolumeDecimals);
									AppendState(pf);
									break;
								case 0xA2: 
									AppendState(pf);
									break;
								case 0xA3: 
									pf.TempStop(); 
									AppendState(pf);
									break;
								case 0xA4: 
                                    pf.ReAuthorise(); 
									AppendState(pf);
									break;
								case 0xA5:
									// Presets and authorisation are taken only when a current hose
									// is selected; either way the state is returned.
									if (pf.CurHose >= 0 &&
										pf.CurHose < pf._hoses.Length)
									{
										// Data bytes sit at even offsets: price at 6-8, value at
										// 10-14, volume at 16-20, matching the 22-byte length set
										// for 0xA5.
										double d = Math.Round(GetNumber(6, 4, _owner.PriceDecimals, false), _owner.PriceDecimals);
										pf.ValuePreset  = GetNumber(10, 6, _owner.ValueDecimals, false);
										pf.VolumePreset = GetNumber(16, 6, _owner.VolumeDecimals, false);

										// The requested price selects the level, both rounded to the
										// price decimals. No match leaves the pump unauthorised.
										if (d == Math.Round(pf._hoses[pf.CurHose].GetPrice(1), _owner.PriceDecimals))
										{
											pf.CurLevel = 1;
											pf.Authorise();
										}
										else if (d == Math.Round(pf._hoses[pf.CurHose].GetPrice(2), _owner.PriceDecimals))
										{
											pf.CurLevel = 2;
											pf.Authorise();
										}
									}
									AppendState(pf);
									break;
								case 0xA6: 
									// Price, value and volume come from offsets 4, 8 and 14 of the
									// 20-byte 0xA6 frame.
									pf.CurPrice	 = GetNumber(4, 4, _owner.PriceDecimals, false);
									pf.CurValue	 = GetNumber(8, 6, _owner.ValueDecimals, false);
									pf.CurVolume = GetNumber(14, 6, _owner.VolumeDecimals, false);
									AppendState(pf);
									break;
								case 0xA7: 
									AppendState(pf);
									break;
								case 0xA8: 
									AppendState(pf);
									break;
								case 0xA9:
									// Byte 4 selects the totals: with bit 0x40 clear every hose
									// slot is sent, otherwise one hose; bit 0x10 asks for level 2,
									// whose volume is sent as zero.
									if (_totalLevels == 1 || (_rxBuff[4] & 0x40) == 0)
									{
										// Every _totalHoses slot is sent, and absent hoses are
										// padded with zeros, so the reply size is fixed: 8 slots
										// of two 5-byte totals plus the state.
										for (int j=0; j<_totalHoses; j++)
                                            if (j < pf._hoses.Length)
											{
												if (_totalLevels == 1 || (_rxBuff[4] & 0x10) == 0)
												{
													Append(pf._hoses[j].VolumeETot, _totalLen, _owner.VolumeDecimals);
													Append(pf._hoses[j].GetValueETot(1), _totalLen, _owner.ValueDecimals);
												}
												else
												{
													Append(0, _totalLen, _owner.VolumeDecimals);
													Append(pf._hoses[j].GetValueETot(2), _totalLen, _owner.ValueDecimals);
												}
											}
											else
											{
												Append(0, _totalLen, _owner.VolumeDecimals);
												Append(0, _totalLen, _owner.ValueDecimals);
											}
									}
									else
									{
										// Bits 1-3 give the hose, e.g. 0x45 selects index 2.
										int HoseIndex = (_rxBuff[4] & 0x0F) >> 1;
										if (HoseIndex < pf._hoses.Length)
										{
											if ((_rxBuff[4] & 0x10) == 0)
											{
												Append(pf._hoses[HoseIndex].VolumeETot, _totalLen, _owner.VolumeDecimals);
												Append(pf._hoses[HoseIndex].GetValueETot(1), _totalLen, _owner.ValueDecimals);
											}
											else
											{
												Append(0, _totalLen, _owner.VolumeDecimals);
												Append(pf._hoses[HoseIndex].GetValueETot(2), _totalLen, _owner.ValueDecimals);
											}
										}
										else
										{
											Append(0, _totalLen, _owner.VolumeDecimals);
											Append(0, _totalLen, _owner.ValueDecimals);
										}
									}
									AppendState(pf);
									break;
								case 0xAA: 
									AppendState(pf);
									break;
								default: 
									break;
							}
						}
						else
						{
							switch (_rxBuff[2])
							{
								case 0xA1: 
									// Reports the current hose 1-based, or 0 when none is
									// selected.
									if (pf.CurHose >= 0)
										Append((byte)(pf.CurHose + 1));
									else 
										Append(0);
									break;
								case 0xA2: 
									pf.ClearDelivery();
									pf.CancelAuth();
									Append(0xB0); 
									break;
								case 0xA3: 
									// Prices for at most four hoses are read, 8 raw bytes per
									// hose: level 1 at 4+j*8 and level 2 four bytes later, each
									// with the first data byte most significant.
									for (int j=0; j<4 && j<pf._hoses.Length; j++)
									{
										pf._hoses[j].SetPrice(GetNumber(4 + j*8, 4, _owner.PriceDecimals, true), 1);
										pf._hoses[j].SetPrice(GetNumber(8 + j*8, 4, _owner.PriceDecimals, true), 2);
									}
									Append(0xB0); 
									break;
								default: 
									break;
							}
						}
						// Pump number is passed 1-based.
						FinishTx(PumpIndex + 1);
						_rxLength = 0;
					}
				} 
				else
					_rxLength = 0;
			}
			else if (_rxLength == 2)
			{
				// Frames of type 0xF accept commands 0xA0-0xAA; types 0xC and 0xD accept only
				// 0xA1-0xA3.
				if ((((_rxBuff[0] & 0xF0) == 0xF0) &&
						(b == 0xA0 || 
						b == 0xA1 || 
						b == 0xA2 || 
						b == 0xA3 || 
						b == 0xA4 || 
						b == 0xA5 || 
						b == 0xA6 || 
						b == 0xA7 || 
						b == 0xA8 || 
						b == 0xA9 || 
						b == 0xAA)
					) ||
					(((((_rxBuff[0] & 0xF0) == 0xC0) ||
						((_rxBuff[0] & 0xF0) == 0xD0)) &&
						(b == 0xA1 || 
						b == 0xA2 || 
						b == 0xA3)
					)))
				{
					_rxBuff[_rxLength++] = b; 
					if ((_rxBuff[0] & 0xF0) == 0xF0)
					{
						switch (b)
						{
							case 0xA5:
								_expectedLen = 22;
								break;
							case 0xA6:
								_expectedLen = 20;
								break;
							case 0xA9:
							case 0xAA:
								// With more than two hoses, 0xA9 and 0xAA carry an extra selector
								// pair.
								if (_totalHoses > 2)
									_expectedLen = 6;
								else
									_expectedLen = 4;
								break;
							default:
								break;
						}
					}
					else if (b == 0xA3)
					{
						// With 8 hoses this gives 8*8+4+16 = 84 raw bytes.
						_expectedLen = _totalHoses*8 + 4;
						if (_totalHoses == 8)
							_expectedLen += 16;
					}
				}
				else
					_rxLength = 0;
			}
			else if (_rxLength < _expectedLen)
			{
                // Data bytes at even positions are stored unchecked; the odd-position branch above
                // verifies the complement that follows.
                _rxBuff[_rxLength++] = b;
			}
			else
				_rxLength = 0;
		}

		private void InitTx()
		{
			_txLength = 0;
			_xsum = 0;
		}

		/// <summary>
		/// Each byte goes out with its complement, e.g. 0x20 is sent as 0x20 0xDF.
		/// </summary>
		private void Append(byte b)
		{
			if (_txLength < _txBuff.Length)
			{
				_txBuff[_txLength++] = b;
				_txBuff[_txLength++] = (byte)~b;
			}
		}

		/// <summary>
		/// IDLE and AUTHED both report 0x20. A finished delivery is cleared and its presets zeroed
		/// before 0x20 is reported, and ERROR has no case, so nothing is appended for it.
		/// </summary>
		private void AppendState(PumpForm pf)
		{
			switch (pf.State)
			{
				case PumpForm.TPumpState.IDLE: 
					Append(0x20); 
					break;
				case PumpForm.TPumpState.AUTHED: 
					Append(0x20); 
					break;		
				case PumpForm.TPumpState.CALLING: 
					Append(0xA0); 
					break;
				case PumpForm.TPumpState.DELIVERY_STARTING: 
					Append(0x90); 
					break;
				case PumpForm.TPumpState.DELIVERING: 
					Append(0x91); 
					break;
				case PumpForm.TPumpState.DELIVERY_FINISHING: 
					Append(0x95); 
					break;
				case PumpForm.TPumpState.DELIVERY_FINISHED: 
					pf.ClearDelivery();
					pf.ValuePreset = 0;
					pf.VolumePreset = 0;
					Append(0x20); 
					break;
				case PumpForm.TPumpState.TEMP_STOPPED: 
					Append(0x98); 
					break;
			}
		}
		/// <summary>
		/// BCD pairs go out least significant first, e.g. 12.34 at Width 4 with 2 decimals sends
		/// 0x34 then 0x12, each with its complement.
		/// </summary>
		private void Append(double d, int Width, int Decimals)
		{
			for(int i=0; i<Decimals; i++)
				d *= 10;
			byte b;
			long l = (long)(d + 0.5);
			for(int i=0; i<Width; i+=2)
			{
				b = (byte)(l%10);
				l/=10;
				b|=(byte)((l%10)<<4);
				l/=10;
				Append(b);
			}
		}

		/// <summary>
		/// Width counts raw bytes, so Width 4 reads the data bytes at Offset and Offset+2 as four
		/// digits. Normally the highest offset is most significant, so 0x34 then 0x12 gives 1234,
		/// or 12.34 at 2 decimals. Reverse makes the first byte most significant instead.
		/// </summary>
		private double GetNumber(int Offset, int Width, int Decimals, bool Reverse)
		{
			long l = 0;
			if (Reverse)
			{
				for(int i=Offset; i<Offset+Width; i+=2)
				{
					l*= 10;
					l+=(_rxBuff[i]>>4);
					l*= 10;
					l+=(_rxBuff[i]&0x0F);
				}
			}
			else
			{
				for(int i=Offset+Width-2; i>=Offset; i-=2)
				{
					l*= 10;
					l+=(_rxBuff[i]>>4);
					l*= 10;
					l+=(_rxBuff[i]&0x0F);
				}
			}
			double d = l;
			for(int i=0; i<Decimals; i++)
				d /= 10;
			return d;
		}

		/// <summary>
		/// No checksum is added; Index is the 1-based pump number.
		/// </summary>
		private void FinishTx(int Index)
		{
			byte[] bb = new byte[_txLength];
			for (int i=0; i<_txLength; i++)
				bb[i] = _txBuff[i];
			Tx(bb, Index);
		}
	}
}
