using System;
using System.Windows.Forms;
using System.Net.Sockets;

namespace ZenteVio
{
	/// <summary>
	/// Emulates the ASPRO dispenser protocol: each unit number addresses a pair of pumps, unit n
	/// mapping to pumps (n-1)*2 and (n-1)*2+1.
	/// </summary>
	class AsproDriver:Driver
	{
		// one byte answer messages:
		// <19> <ACK> <NAK> <EOT> <DC3> <sub>
		// general message format:
		// 	[Command] [Message Number] [Data Bytes] [Checksum Byte] 	
		//      all command-bytes are sent in ASCII-decimal-format, not binary!
		//      in brackets [] you see the number of digits for each number or string                    	
		// unit number is given as 00-99 decimal (not allowed are 101 and 103)       
		
		// a command to the unit has always an answer, in the most cases this answer 
		// contains the checksum calculated from the unit number, plus the command-bytes, 
		// plus data
		// if the checksum is OK this is acknowledged by an <ACK>
		// negative acknowledgement : <NAK>
// after switching on power : <19>   (byte 13 hex)
// after sending "ready to receive" to CRIND : <DC3>  in case of protocol type 2
// -> all status-messages are received and only answered by <ACK> 
// -> checksum is not calculated at all

// Host computer
// to check(NOT implemented in ZenteVio-2000):
// - answer is correctly formatted
// - all data is within reasonable ranges 
// sends back:
// a) an <ACK> if everything is ok

// send command
//												answer
// remote control of nozzle / key state 12	ACK/NAK
// preselection								ACK/NAK
// read delivery 15							delivery data 

// Host computer selects type and format 
// of price code (set price on pumps)		ACK/NAK
// read unit totalizer 22 					unit totaliser data 
// error printout 24 						ACK/NAK


		private int _expectedLen;
		/// <summary>
		/// Running additive checksum of the received frame; only its low byte is compared with the
		/// trailing checksum byte.
		/// </summary>
		private int _XSum;
		/// <summary>
		/// Decimal places used for price, with value using one fewer; set by command 0x12 and 3
		/// until then.
		/// </summary>
		private int _decimals;
		
		public AsproDriver( MainForm mf ) : base( mf )
		{
			_expectedLen = 0;
			_XSum = 0;
			_decimals = 3;
		}
		
		/// <summary>
		/// Frames are assembled one byte per call; _rxLength is both the write index and the parser
		/// state, and resetting it to 0 drops the frame in progress.
		/// </summary>
		public override void RxByte( byte b, bool LastByte )
		{
			switch ( _rxLength )
			{
				case 0: // expect first command byte
					_rxBuff[ 0 ] = b;
					_rxLength = 1;
					_XSum = b;
					// Each command byte fixes the total frame length including the checksum; an
					// unknown command is dropped at once so the next byte is tried as a new
					// command.
					switch ( b )
					{
						case 0x00: // send unit totaliser // 5 incl checksum
						case 0x01: // send unit delivery
						case 0x02: // status request
						case 0x03: // preselection
						case 0x04: // read sale
						case 0x0E: // display  // 5 incl checksum
						case 0x11: // set volume / value PSP compatib with 6 digits -- not supported yet
							_expectedLen = 5;
								break;
						case 0x07: // remote control terminal authorise 9 incl checksum
						case 0x08: // set price
							_expectedLen = 9;
						break;
						case 0x0A: // read stored parameters 7 incl checksum -- not supported yet
							_expectedLen = 7;
						break;
						case 0x09: // register settings 8 incl checksum
						case 0x0B: // write nozzle price // 8 incl checksum
							_expectedLen = 8;
						break;
						case 0x0C: // remote control of nozzle // 6 incl checksum
						case 0x0F: // read delivery data of the last sales
						case 0x12: // set decimal-places of amount and price
						case 0x15: // read unit-totalization of linear-counter
						case 0x16: // read unit-totalization of volume-counter
							_expectedLen = 6;
						break;
						case 0x0D: // value preset
							_expectedLen = 11;
						break;
						case 0x14: // transparent protocol 
							_expectedLen = 36;
						break;
						case 0x18: // test message
							_expectedLen = 7;
						break;
						default:
							_rxLength = 0;
						break;
					} 
				break;
				
				case 1: // expect msg no byte
					if ( b == 0x30 )
					{
						_rxBuff[ _rxLength++ ] = b;
						_XSum += b;
					}
					else if ( b == 0x00 ) // treat as combined cmd and msgno
					{
						_rxBuff[ 0 ] = 0;
						_rxLength = 1;
						_XSum = b;
						_expectedLen = 5;
					}
					else
						_rxLength = 0;
				break;
				
				case 2: // expect first unit no digit
				case 3: // expect second unit no digit
					if ( b >= '0' && b <= '9' )
					{
						_rxBuff[ _rxLength++ ] = b;
						_XSum += b;
					}
					else
						_rxLength = 0;
				break;
				
				default: // remaining bytes
					// Bytes before the last are summed; the last byte must equal the low byte of
					// the sum, otherwise the whole frame is discarded with no answer.
					if ( _rxLength + 1 < _expectedLen )
					{
						_rxBuff[ _rxLength++ ] = b;
						_XSum += b;
					}
					else if ( _rxLength + 1 == _expectedLen && (byte)_XSum == b )
					{
						_rxBuff[ _rxLength++ ] = b;
						
						// Two ASCII digits give the unit, e.g. "12" gives 12, pumps 22 and 23.
						// Unit 00 makes (unit-1) negative, so both index checks fail and nothing
						// is answered.
						byte unit = (byte)( ( _rxBuff[2] - '0' ) * 10 + ( _rxBuff[3] - '0' ) );
						
						_owner.Log( unit.ToString("\r\n[0->] "), _rxBuff, _rxLength );
						
						PumpForm p1 = null, p2 = null;
						if ( ( unit - 1 ) * 2 < _owner._pumps.Length )
							p1 = _owner._pumps[ ( unit - 1 ) * 2 ];
						if ( ( unit - 1 ) * 2 + 1 < _owner._pumps.Length )
							p2 = _owner._pumps[ ( unit - 1 ) * 2 + 1 ];
						// A unit with no pumps behind it gets no reply at all.
						if ( p1 == null && p2 == null )
						{
							_rxLength = 0;
							break;
						}
						
						// The reply echoes the command byte and unit, so each case only appends
						// its payload.
						InitialiseTxMsg( _rxBuff[ 0 ], unit );
						
						switch ( _rxBuff[0] )
						{
							case 0x00: // unit totaliser, volume and value  -- decimal places supported
								Append( p1 == null ? 0.0 : p1._hoses[ 0 ].GetValueETot( 1 ), 6, 0 );
								Append( p1 == null ? 0.0 : p1._hoses[ 0 ].VolumeETot, 6, 0 );
								Append( p2 == null ? 0.0 : p2._hoses[ 0 ].GetValueETot( 1 ), 6, 0 );
								Append( p2 == null ? 0.0 : p2._hoses[ 0 ].VolumeETot, 6, 0 );
								// The same two pump totaliser pairs are sent twice, filling the
								// second hose slots of the reply.
								Append( p1 == null ? 0.0 : p1._hoses[ 0 ].GetValueETot( 1 ), 6, 0 );
								Append( p1 == null ? 0.0 : p1._hoses[ 0 ].VolumeETot, 6, 0 );
								Append( p2 == null ? 0.0 : p2._hoses[ 0 ].GetValueETot( 1 ), 6, 0 );
								Append( p2 == null ? 0.0 : p2._hoses[ 0 ].VolumeETot, 6, 0 );
								Append( 0.0, 4, 2 ); // price 1
								Append( p1 == null ? 0.0 : p1._hoses[ 0 ].GetPrice( 1 ), 4, _decimals );
								AppendByte( 0 ); // hose no
								AppendByte( 0 ); // group no
								AppendByte( 0 ); // attendant no
								AppendByte( 0 ); // block no
								AppendByte( 0 );
								
								// Encodes the current decimal setting, e.g. _decimals 3 gives
								// series type 1.
								AppendByte( (byte)( 4 - _decimals ) ); // series type
								
								// Unless both pumps are idle or authorised, the last two bytes, 0
								// and the series type, are dropped and taken out of the sum.
								if ( p1 == null || p2 == null || 
									( p1.State != PumpForm.TPumpState.IDLE && p1.State != PumpForm.TPumpState.AUTHED ) ||
									( p2.State != PumpForm.TPumpState.IDLE && p2.State != PumpForm.TPumpState.AUTHED ) 
									)
								{
									_xsum -= (byte)( 4 - _decimals );
									_txLength -= 2;
								}
							break;
							
							case 0x01: // unit delivery: value and volume -- decimals unknown!!!
								Append( p1 == null ? 0.0 : p1.CurValue, 6, _decimals - 1 );
								Append( p1 == null ? 0.0 : p1.CurVolume, 5, 2 ); 
								Append( p2 == null ? 0.0 : p2.CurValue, 6, _decimals - 1 );
								Append( p2 == null ? 0.0 : p2.CurVolume, 5, 2 ); 
							break;
							
							case 0x02: // status request
								// 0 flags a pump held in TEMP_STOPPED; 0xF is sent for every other
								// state and for an absent pump.
								AppendByte( (byte)( p1 == null || p1.State != PumpForm.TPumpState.TEMP_STOPPED ? 0xF : 0 ) );
								AppendByte( (byte)( p2 == null || p2.State != PumpForm.TPumpState.TEMP_STOPPED ? 0xF : 0 ) );
								byte busy = 0;
								if ( p1 == null )
									AppendByte( 0x80 );
								else
									switch ( p1.State )
									{
										// A calling nozzle is authorised automatically on poll, so
										// the host never has to send an authorise.
										case PumpForm.TPumpState.CALLING:
											p1.Authorise();
											AppendByte( 0x10 );
											break;
										
										case PumpForm.TPumpState.IDLE:
										case PumpForm.TPumpState.AUTHED:
										case PumpForm.TPumpState.ERROR:
											AppendByte( 0x80 );
											break;
										
										case PumpForm.TPumpState.DELIVERY_STARTING:
											AppendByte( 0x10 );
											break;
										
										case PumpForm.TPumpState.DELIVERING:
										case PumpForm.TPumpState.TEMP_STOPPED:
											if ( p1.FastFlow )
												AppendByte( 0x20 );
											else if ( p1.SlowFlow )
												AppendByte( 0x40 );
											else
											{
												// A delivery with neither fast nor slow flow is
												// finished here, so the next poll reports it as
												// finished.
												p1.FinishDelivery();
												AppendByte( 0x80 );
											}
											busy |= 0x4;
											break;
										
										case PumpForm.TPumpState.DELIVERY_FINISHING:
											AppendByte( 0x40 );
											busy |= 0x4;
											break;
										
										case PumpForm.TPumpState.DELIVERY_FINISHED:
											AppendByte( 0x80 );
											// A finished sale is cleared only once the nozzle is
											// hung up (CurHose < 0).
											if ( p1.CurHose < 0 )
												p1.ClearDelivery();
											break;
									}
								if ( p2 == null )
									AppendByte( 0x80 );
								else
									switch ( p2.State )
									{
										case PumpForm.TPumpState.CALLING:
											p2.Authorise();
											AppendByte( 0x10 );
											break;
										
										case PumpForm.TPumpState.IDLE:
										case PumpForm.TPumpState.AUTHED:
										case PumpForm.TPumpState.ERROR:
											AppendByte( 0x80 );
											break;
										
										case PumpForm.TPumpState.DELIVERY_STARTING:
											AppendByte( 0x10 );
											break;
										
										case PumpForm.TPumpState.DELIVERING:
										case PumpForm.TPumpState.TEMP_STOPPED:
											if ( p2.FastFlow )
												AppendByte( 0x20 );
											else if ( p2.SlowFlow )
												AppendByte( 0x40 );
											else
											{
												p2.FinishDelivery();
												AppendByte( 0x80 );
											}
											busy |= 0x8;
											break;
										
										case PumpForm.TPumpState.DELIVERY_FINISHING:
											AppendByte( 0x40 );
											busy |= 0x8;
											break;
										
										case PumpForm.TPumpState.DELIVERY_FINISHED:
											AppendByte( 0x80 );
											if ( p2.CurHose < 0 )
												p2.ClearDelivery();
											break;
									}
								
								// Bits 0x4 and 0x8 mark pump 1 and pump 2 delivering; 0x1, 0x10
								// and 0x20 are always set; 0x2 marks pump 2 with a nozzle lifted.
								busy |= 0x1;
								if ( p2 != null && p2.CurHose != -1 )
									busy |= 0x2;
								busy |= 0x10;
								busy |= 0x20;
								AppendByte( busy );
							break;
							
							case 0x08: // set price
								// Price is four ASCII digits starting at offset 4; both pumps of
								// the unit get the same price.
								double newprice = GetCurrency( 4, 4, _decimals );
								if ( p1 != null )
									p1._hoses[ 0 ].SetPrice( newprice, 1 );
								if ( p2 != null )
									p2._hoses[ 0 ].SetPrice( newprice, 1 );
								AppendByte( 0x06 );
							break;
							
							case 0x0C: // remote control of nozzle
								// Data byte selects pump and action: 0x00/0x10 stop pump 1/2,
								// 0x0F/0x1F authorise pump 1/2; other values only get an ACK.
								switch ( _rxBuff[ 4 ] )
								{
									case 0x00:
										if ( p1 != null )
										{
											p1.TempStop();
											p1.CancelAuth();
										}
									break;
									case 0x0F:
										if ( p1 != null )
										{
											p1.Authorise();
											p1.ReAuthorise();
										}
									break;
									case 0x10:
										if ( p2 != null )
										{
											p2.TempStop();
											p2.CancelAuth();
										}
									break;
									case 0x1F:
										if ( p2 != null )
										{
											p2.Authorise();
											p2.ReAuthorise();
										}
									break;
								}
								AppendByte( 0x06 );
							break;
							
							case 0x0D: // value preset
								// Five digits at offset 5 with one fewer decimal than price; a
								// value preset clears any volume preset. Data byte 0, 1 or 2
								// selects pump 1, pump 2 or both.
								double preset = GetCurrency( 5, 5, _decimals - 1 );
								if ( p1 != null && ( _rxBuff[ 4 ] == 0 || _rxBuff[ 4 ] == 2 ) )
								{
									p1.ValuePreset = preset;
									p1.VolumePreset = 0.0;
								}
								if ( p2 != null && ( _rxBuff[ 4 ] == 1 || _rxBuff[ 4 ] == 2 ) )
								{
									p2.ValuePreset = preset;
									p2.VolumePreset = 0.0;
								}
								AppendByte( 0x06 );
							break;
							
							case 0x0F: // read sale
								// Any data byte other than 0 selects pump 2.
								PumpForm p = _rxBuff[ 4 ] == 0 ? p1 : p2;
								AppendByte( _rxBuff[4] );
								Append( p == null ? 0.0 : p.DelValue, 6, _decimals - 1 );
								Append( p == null ? 0.0 : p.DelVolume, 5, 2 );
								Append( p == null ? 0.0 : p.DelPrice, 4, _decimals );
								AppendByte( 0 ); // hose no
								AppendByte( 0 ); // group no
								AppendByte( 0 ); // attendant no
								// Reading the sale clears it, so a second read returns zeros.
								if ( p != null )
									p.ClearDelivery();
							break;
							
							case 0x12: // set decimal-places of amount and price
								// The ACK is queued before the setting changes; values other than
								// 1-3 leave _decimals unchanged.
								AppendByte( 0x06 );
								switch ( _rxBuff[4] )
								{
									case 1:
										_decimals = 3;
									break;
									case 2:
										_decimals = 2;
									break;
									case 3:
										_decimals = 1;
									break;
								}
							break;
							
							case 0x16: // read unit-totalization of volume-counter
								p = _rxBuff[ 4 ] == 0 ? p1 : p2;
								AppendByte( _rxBuff[ 4 ] );
								Append( p == null ? 0.0 : p._hoses[ 0 ].GetValueETot( 1 ), 8, 2 );
								Append( p == null ? 0.0 : p._hoses[ 0 ].VolumeETot, 8, 2 );
							break;
							
							case 0x18: // 0x18 - test
								AppendByte( 0x06 );
							break;
							
							default:
								AppendByte( 0x06 );
							break;
						}
						
						FinishTxMsg( unit );
						
						_rxLength = 0;
					}
					else
						_rxLength = 0;
				break;
				
			}
		}
		
		private void AppendByte( byte b )
		{
			_txBuff[ _txLength++ ] = b;
			_xsum += b;
		}
		
		private void InitialiseTxMsg( byte MsgType, byte Unit )
		{
			_xsum = 0;
			_txLength = 0;
			AppendByte( MsgType );
			AppendByte( 0x30 );
			// Unit is sent as two ASCII digits after the fixed message number 0x30.
			AppendByte( (byte)( 0x30 + Unit / 10 ) );
			AppendByte( (byte)( 0x30 + Unit % 10 ) );
		}
		
		/// <summary>
		/// Writes a right-aligned ASCII decimal field, rounding half up; digits past Width are
		/// lost. Leading zeros become 0x3F, e.g. 1.5 with width 4 and 2 decimals gives "?150".
		/// </summary>
		private unsafe void Append( double d, int Width, int Decimals )
		{
			for ( int i = 0; i < Decimals; ++i )
				d *= 10;
			long l = (long)( d + 0.5 );
			for ( int i = Width - 1; i >= 0; --i )
			{
				byte b = (byte)( l % 10 + 0x30 );
				_txBuff[ _txLength + i ] = b;
				l /= 10;
			}
			for ( int i = 0; i < Width; ++i )
				if ( _txBuff[ _txLength + i ] == 0x30 ) // zero
					_txBuff[ _txLength + i ] = 0x3F;
				else
					break;
			
			for ( int i = 0; i < Width; ++i )
				_xsum += _txBuff[ _txLength + i ];
			
			_txLength += Width;
		}
		
		/// <summary>
		/// Reads Width ASCII digits, non-digits counting as 0, then scales down, e.g. "1234" with 3
		/// decimals gives 1.234.
		/// </summary>
		private unsafe double GetCurrency( int Offset, int Width, int Decimals )
		{
			double v = 0.0;
			for ( int i = 0; i < Width; ++i )
			{
				v *= 10.0;
				if ( _rxBuff[ Offset + i ] >= '0' && _rxBuff[ Offset + i ] <= '9' )
					v += _rxBuff[ Offset + i ] - '0';
			}
			
			for ( int i = 0; i < Decimals; ++i )
				v /= 10;
			return v;
		}
		
		private void FinishTxMsg( byte Unit )
		{
			// The checksum is the low byte of the sum of every byte sent, command included.
			_txBuff[ _txLength++ ] = _xsum;
			byte[] sendBytes = new byte[ _txLength ];
			for ( int i = 0; i < _txLength; ++i )
				sendBytes[ i ] = _txBuff[ i ];
			Tx( sendBytes, Unit );
		}
	}
}
