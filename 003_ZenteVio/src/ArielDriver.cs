/*
 * Acts as the pump side of a binary framed protocol. RxByte collects bytes into a frame and checks
 * its XOR checksum, then maps the address and a side bit to one of the owner's pumps, acts on the
 * command and builds a reply. InitialiseTxMsg, AppendByte, Append and FinishTxMsg must run in that
 * order, because they share _txBuff, _txLength and the running _xsum.
 */
using System.Windows.Forms;
using System.Net.Sockets;

namespace ZenteVio
{
	class ArielDriver:Driver
	{
		public ArielDriver( MainForm mf ) : base( mf )
		{
		}
		
		public override void RxByte( byte b, bool LastByte )
		{
			// _rxLength also serves as parser state. The first three bytes are checked as they
			// arrive, and any bad byte drops the partial frame so parsing starts again at the next
			// 0xAA.
			switch ( _rxLength )
			{
				case 0: // expect AA
					if ( b == 0xAA )
						_rxBuff[ _rxLength++ ] = b;
					else
						_rxLength = 0;
				break;
				
				case 1: // expect 1-15
					if ( b >= 1 && b <= 15 )
						_rxBuff[ _rxLength++ ] = b;
					else
						_rxLength = 0;
				break;
				
				case 2: // expect 2-20
					if ( b >= 2 && b <= 20 )
						_rxBuff[ _rxLength++ ] = b;
					else
						_rxLength = 0;
				break;
				
				default:
					_rxBuff[ _rxLength++ ] = b;
					// A frame is byte 2's value plus 3 bytes long, checksum included; for example,
					// a length byte of 2 means a 5-byte frame.
					if ( _rxLength >= _rxBuff[ 2 ] + 3 )
					{
						byte xsum = 0;
						// XORing every byte, including the trailing checksum, gives zero for a
						// good frame. A bad frame is dropped without any reply.
						for ( int i = 0; i < _rxBuff[ 2 ] + 3; ++i )
							xsum ^= _rxBuff[ i ];
						if ( xsum == 0 )
						{
							// Each address serves two pumps: address 3 gives index 4, or index 5
							// when bit 0x40 of byte 3 is set. The log shows the index plus one.
							int iUnit = ( _rxBuff[ 1 ] - 1 ) * 2;
							if ( ( _rxBuff[ 3 ] & 0x40 ) != 0 )
								++iUnit;
							_owner.Log( ( iUnit + 1 ).ToString("\r\n[0->] "), _rxBuff, _rxBuff[ 2 ] + 3 );
							// An index beyond the pump array gets no reply, but the frame is still
							// reset below.
							if ( iUnit < _owner._pumps.Length )
							{
								PumpForm p = _owner._pumps[ iUnit ];
								InitialiseTxMsg( 0, (byte)iUnit );
								// The low six bits of byte 3 are the command; bit 0x80 chooses
								// between writing and reading the price in command 4.
								switch ( _rxBuff[ 3 ] & 0x3F )
								{
									case 1: // set card no / delivery cmd
										AppendByte( 0x60 );
										switch ( _rxBuff[ 4 ] )
										{
											case 0:
												p.TempStop();
											break;
											case 1:
												p.Authorise();
												p.ReAuthorise();
											break;
											case 2:
												p.ClearDelivery();
											break;
										}
									break;
							
									case 2: // request status
										switch ( p.State )
											{
												case PumpForm.TPumpState.CALLING:
													AppendByte( 0x08 );
												break;
												
												// An authorised pump has its authorisation cancelled
												// and is then reported with the same code as an idle
												// one.
												case PumpForm.TPumpState.AUTHED:
													p.CancelAuth();
													AppendByte( 0x02 );
												break;
												
												case PumpForm.TPumpState.IDLE:
													AppendByte( 0x02 );
												break;
												
												case PumpForm.TPumpState.ERROR:
													AppendByte( 0x06 );
												break;
												
												case PumpForm.TPumpState.DELIVERY_STARTING:
												case PumpForm.TPumpState.DELIVERING:
												case PumpForm.TPumpState.DELIVERY_FINISHING:
													AppendByte( 0x03 );
												break;
												
												case PumpForm.TPumpState.TEMP_STOPPED:
													AppendByte( 0x09 );
												break;
												
												case PumpForm.TPumpState.DELIVERY_FINISHED:
													AppendByte( 0x04 );
												break;
											}
									break;
									
									case 3: // request delivery
										// A zero final figure falls back to the running figure, so
										// this request also answers during a delivery.
										Append( p.DelVolume == 0 ? p.CurVolume : p.DelVolume, 4, _owner.VolumeDecimals );
										Append( p.DelValue == 0 ? p.CurValue : p.DelValue, 4, _owner.ValueDecimals );
									break;
									
									case 4: // set price
										if ( ( _rxBuff[ 3 ] & 0x80 ) == 0 )
										{
											AppendByte( 0x60 );
											p._hoses[0].SetPrice( GetCurrency( 4, 2, _owner.PriceDecimals ), 1 );
											// The price is also set on the other pump that shares
											// this address, found by flipping the low bit of the
											// index.
											if ( ( iUnit ^ 1 ) < _owner._pumps.Length )
												_owner._pumps[ iUnit ^ 1 ]._hoses[0].SetPrice( GetCurrency( 4, 2, _owner.PriceDecimals ), 1 );
										}
										else
											Append( p._hoses[0].GetPrice( 1 ), 2, _owner.PriceDecimals );
									break;
									
									case 5:
										Append( p.CurVolume, 4, _owner.VolumeDecimals );
									break;
									
									case 6:
										Append( p.CurValue, 4, _owner.ValueDecimals );
									break;
									
									case 7: // read totalizers
										Append( p._hoses[ 0 ].VolumeETot, 4, _owner.VolumeDecimals );
										Append( p._hoses[ 0 ].GetValueETot( 1 ), 4, _owner.ValueDecimals );
									break;
									
									case 8: // read final
										Append( p.DelVolume, 4, _owner.VolumeDecimals );
									break;
									
									case 9: // read final
										Append( p.DelValue, 4, _owner.ValueDecimals );
									break;
									
									case 10: // set multiple hose
										AppendByte( 0x60 );
									break;
								}
								
								FinishTxMsg( (byte)(iUnit + 1) );
							}
						}
						_rxLength = 0;
					}
				break;
			}
		}
		
		private void AppendByte( byte b )
		{
			_txBuff[ _txLength++ ] = b;
			_xsum ^= b;
		}
		
		private void InitialiseTxMsg( byte MsgType, byte Unit )
		{
			_xsum = 0;
			_txLength = 0;
			AppendByte( 0xAA );
			// Unit is the pump index, so this rebuilds the received address. The zero after it is
			// a length placeholder that FinishTxMsg overwrites.
			AppendByte( (byte)(( Unit >> 1 ) + 1 ) );
			AppendByte( 0 );
		}
		
		private unsafe void Append( double d, int Width, int Decimals )
		{
			for ( int i = 0; i < Decimals; ++i )
				d *= 10;
			// Scales to an integer with rounding, so 12.5 with 2 decimals gives 1250. Its low
			// Width bytes are then sent in host memory order.
			long l = (long)( d + 0.5 );
			for ( int i = 0; i < Width; ++i )
				AppendByte( ( (byte*)&l )[i] );
		}
		
		private unsafe double GetCurrency( int Offset, int Width, int Decimals )
		{
			double v = 0.0;
			long l = 0;
			for ( int i = 0; i < Width; ++i )
				( (byte*)&l)[ i ] = _rxBuff[ Offset + i ];
			v = l;

			for ( int i = 0; i < Decimals; ++i )
				v /= 10;
			return v;
		}
		
		private void FinishTxMsg( byte Unit )
		{
			// The length leaves out the 0xAA and address bytes. The placeholder added nothing to
			// _xsum, so XORing the real length in now keeps the checksum correct.
			_txBuff[ 2 ] = (byte)( _txLength - 2 );
			_xsum ^= (byte)( _txLength - 2 );

			_txBuff[ _txLength++ ] = _xsum;
			byte[] sendBytes = new byte[ _txLength ];
			for ( int i = 0; i < _txLength; ++i )
				sendBytes[ i ] = _txBuff[ i ];
			Tx( sendBytes, Unit );
		}
	}
}
