/*
 * Answers register reads and writes in the eight-byte Safe framing on behalf of the simulated
 * pumps. RxByte collects bytes from an '@' into the shared receive buffer, checks the whole frame
 * at its eighth byte and logs it. It then turns the register byte into a reply built from the
 * matching PumpForm's state, delivery figures, price or totals. Writes to the authorisation
 * register set a per-unit flag in _enabled, which later error and status replies depend on. Writes
 * to the price registers change hose 0's price, and TxMsg builds every reply frame with its XOR
 * checksum and passes it to Tx.
 */
using System;

namespace ZenteVio
{
    //Protocol Safe mode description
    //
    //1 - Packet start code  '@' (0x40)
    //2 - Operation byte  0x01='Read'  0x02='Write'
    //3 - Address byte  always 0x00
    //4 - Data register  e.g. 0x2C(44)='Error'
    //5 - Data byte
    //6 - Unit byte  pump number 1..16
    //7 - XOR Checksum  XOR each of the first 6 bytes together.
    //8 - Packet Termination Byte
    //    0x2a(42)='*' Indicates end of packet

    
    internal class SafeDriver : Driver
    {    
        /// <summary>
        /// Indexed by unit minus one. A unit counts as enabled only after an AUTH_REG write with
        /// data 1, and a write with any other data turns it off. Only the first 16 entries can be
        /// reached, since frames with a unit above 16 are rejected.
        /// </summary>
        public bool[] _enabled = new bool[64];
        
        public SafeDriver(MainForm mf) : base(mf) { }
        
        /// <summary>
        /// Status codes listed for the protocol, which the status register's replies send.
        /// </summary>
        private enum EStates : int
        {
            /// <summary>
            /// The later states take the values 2 to 6 in order, and a status reply sends the
            /// chosen value as its data byte.
            /// </summary>
            ERROR_STATE=0x01,
            READY_STATE,
            FILLING_STATE,
            NOZZLE_OUT_STATE,
            END_FILL_STATE,
            PAID_STATE	
        }

        /// <summary>
        /// Register numbers carried in the fourth frame byte. RxByte dispatches on them, and a
        /// frame naming any other register gets no reply.
        /// </summary>
        private enum ERegisters : int
        {
            ERROR_REG = 0x2C,
            AUTH_REG = 0x32,
            STATUS_REG = 0x33,
            VOLUME_LSB_REG = 0x36,
            VOLUME_MSB_REG = 0x37,
            PRICE_LSB_REG = 0x38,
            PRICE_MSB_REG = 0x39,
            VALUE_LSB_REG = 0x3C,
            VALUE_MSB1_REG = 0x3D,
            VALUE_MSB2_REG = 0x3E,
            VALUE_MSB3_REG = 0x3F,
            DENSITY_REG_REG = 0x40,
            VALUE_ETOT_LSB_REG = 0x44,
            VALUE_ETOT_MSB1_REG = 0x45,
            VALUE_ETOT_MSB2_REG = 0x46,
            VALUE_ETOT_MSB3_REG = 0x47,
            VOLUME_ETOT_LSB_REG = 0x48,
            VOLUME_ETOT_MSB1_REG = 0x49,
            VOLUME_ETOT_MSB2_REG = 0x4A,
            VOLUME_ETOT_MSB3_REG = 0x4B
        }
        
        
        public override void RxByte(byte b, bool LastByte)
        {
            // Until an '@' arrives every byte is discarded, which also resynchronises the stream
            // after a dropped frame.
            if (_rxLength == 0)
            {
                if (b == 0x40) //'@'
                {
                    _rxBuff[0] = b;
                    _rxLength = 1;
                }
            }
            else if (_rxLength < 8)
            {

                // A frame that fails any check is dropped at its eighth byte, so the next '@'
                // starts a frame.
                _rxBuff[_rxLength++] = b;
                // Accepts only a read or write with address 0, unit 1 to 16, a '*' terminator and
                // a checksum equal to the XOR of bytes 0-5. Example: a status read for unit 1 is
                // 40 01 00 33 00 01 73 2A, since 0x40^0x01^0x33^0x01 = 0x73.
                if ( _rxLength==8
                     && _rxBuff[0] == 0x40              //'@'
                     && (_rxBuff[1] == 1 || _rxBuff[1] == 2)
                     && (_rxBuff[2] == 0 && _rxBuff[5] >= 1 && _rxBuff[5] <= 16
                     && _rxBuff[7] == 0x2A)             //'*'
                     &&
                     ( _rxBuff[0] ^ _rxBuff[1] ^ _rxBuff[2] ^ _rxBuff[3]
                     ^ _rxBuff[4] ^ _rxBuff[5] ) == _rxBuff[6]
                   )
                {
                    int Unit = _rxBuff[5];
                    
                    // Every valid frame is logged, even when the unit has no pump and so gets no
                    // reply.
                    _owner.Log(Unit.ToString("\r\n[0->] "), _rxBuff, _rxLength);
                    
                    //check "_rxBuff[5]" is valid
                    if (Unit >= 1 && Unit <= _owner._pumps.Length)
                    {
                        PumpForm p = _owner._pumps[Unit - 1];
                        
                        switch ((ERegisters)_rxBuff[3])
                        {                        
                        case ERegisters.ERROR_REG:

                            // An enabled unit reports error code 0. A disabled one reports 99 when
                            // the pump is idle, authorised, in error or finished, and 98 in any
                            // other state.
                            if (_enabled[Unit - 1])
                                TxMsg(1, _rxBuff[3],            //_rxBuff[3]='Error'=0x2C
                                	  0, Unit);                 //Error Code=0x00(No error)
                            else if (p.State == PumpForm.TPumpState.IDLE
                             || p.State == PumpForm.TPumpState.AUTHED
                             || p.State == PumpForm.TPumpState.ERROR
                             || p.State == PumpForm.TPumpState.DELIVERY_FINISHED )
                                TxMsg(1, _rxBuff[3],            //FD(Fuel Dispenser)
                                	  99, Unit);                //Error Code=0x63
                            else
                                TxMsg(1, _rxBuff[3],            //FD Busy
                                	  98, Unit);                //Error Code=0x62
                            break;


                            //          AUTH_REG=0x32
                            //  Operation byte  0x01='Read' 
                            //                  0x02='Write'
                            //      Data lo byte        
                            //        When the Operation byte is 'Read' ='0x00'
                            //        When the Operation byte is 'Write' ='0x01' or '0x02'
                        case ERegisters.AUTH_REG:

                            // Only a write changes the flag: data 1 enables and anything else
                            // disables. Enabling a unit whose pump has a finished delivery also
                            // clears that delivery.
                            if (_rxBuff[1] == 2) // Write request
                            {
                            	//This means enabling FD(Fuel dispenser).
                                _enabled[Unit - 1] = (_rxBuff[4] == 1);
                                if (_enabled[Unit - 1] &&
                                    p.State == PumpForm.TPumpState.DELIVERY_FINISHED)
                                    p.ClearDelivery();
                            }
                            // _rxBuff : [0]=0x40 (@), 
                            //           [1]=Operation byte, [2]=0x00, 
                            //           [3]=0x32,   
                            //           [4]=Data lo byte,
                            //           [5]=Unit(which pump # in ZENTEVIO),[6]=Xsum
                            //           [7]=0x2A(*)   
                            //  _rxBuff[3]='AUTH_REG'=0x32
                            TxMsg(_rxBuff[1], _rxBuff[3], _rxBuff[4], Unit);
                            break;

                            
                            // STATUS_REG = 0x33,
                        case ERegisters.STATUS_REG:
                            
                            // A disabled unit always reports ERROR_STATE. For an enabled one the
                            // pump state maps onto the protocol states, and a state not listed
                            // below sends no reply at all.
                            if (_enabled[Unit - 1])
                            {
                            	// the dispenser has been enabled by the controller
                                switch (p.State)
                                {
                                    case PumpForm.TPumpState.IDLE:
                                    case PumpForm.TPumpState.AUTHED:
                                    	TxMsg(1, _rxBuff[3],
                                              (byte)EStates.READY_STATE
                                              , Unit);
                                        break;
                                    case PumpForm.TPumpState.CALLING:
                                        TxMsg(1, _rxBuff[3],
                                              (byte)EStates.NOZZLE_OUT_STATE                   //Calling
                                              , Unit);
                                        // Polling the status of a calling pump on an enabled unit
                                        // also authorises it, so no separate authorisation command
                                        // is needed.
                                        p.Authorise();
                                        break;
                                    case PumpForm.TPumpState.DELIVERY_STARTING:
                                    case PumpForm.TPumpState.DELIVERING:
                                    case PumpForm.TPumpState.DELIVERY_FINISHING:
                                    case PumpForm.TPumpState.TEMP_STOPPED:
                                        TxMsg(1, _rxBuff[3],
                                              (byte)EStates.FILLING_STATE    //Fueling (0x03)
                                              , Unit);
                                        break;
                                    case PumpForm.TPumpState.DELIVERY_FINISHED:
                                        TxMsg(1, _rxBuff[3],
                                              (byte)EStates.END_FILL_STATE    //Stacking (Paid)
                                              , Unit);
                                        break;
                                    case PumpForm.TPumpState.ERROR:
                                        TxMsg(1, _rxBuff[3],
                                              (byte)EStates.ERROR_STATE       //EZ5xx Error
                                              , Unit);
                                        break;
                                }
                            }
                            else
                                TxMsg(1, _rxBuff[3],
                                      (byte)EStates.ERROR_STATE             //EZ5xx Error
                                      , Unit);
                            break;

                        case ERegisters.VOLUME_LSB_REG:
                            // Volume goes out in hundredths, truncated: the live volume while a
                            // hose is selected, otherwise the delivered one. Example: 12.345 gives
                            // 1234 = 0x04D2, so the LSB register answers 0xD2 and the MSB register
                            // 0x04. Only the low 16 bits are reachable through these two
                            // registers.
                            int Volume = (int)((p.CurHose >= 0 ? p.CurVolume : p.DelVolume) * 100.0);
                            TxMsg(1, _rxBuff[3], (byte)Volume, Unit);
                            break;
                        case ERegisters.VOLUME_MSB_REG:
                            Volume = (int)((p.CurHose >= 0 ? p.CurVolume : p.DelVolume) * 100.0);
                            TxMsg(1, _rxBuff[3], (byte)(Volume >> 8), Unit);
                            break;
                        case ERegisters.PRICE_LSB_REG:
                            // Price is held in thousandths within 16 bits. A write replaces only
                            // the low byte and keeps the high one, stores the result on hose 0 at
                            // once and echoes the written byte with operation 2. Example: 1.234 is
                            // 0x04D2, and writing 0x10 here gives 0x0410 = 1040, stored as 1.04.
                            int Price = (int)(p._hoses[0].GetPrice(1) * 1000.0);
                            if (_rxBuff[1] == 2)
                            {
                                Price &= 0xFF00;
                                Price |= _rxBuff[4];
                                p._hoses[0].SetPrice(Price / 1000.0, 1);
                                TxMsg(2, _rxBuff[3], _rxBuff[4], Unit);
                            }
                            else
                            {
                                TxMsg(1, _rxBuff[3], (byte)Price, Unit);
                            }
                            break;
                        case ERegisters.PRICE_MSB_REG:
                            // This register works like the LSB register but for the high byte.
                            // Each register write is applied immediately, so a two-byte price
                            // change passes through a mixed price between the two frames.
                            Price = (int)(p._hoses[0].GetPrice(1) * 1000.0);
                            if (_rxBuff[1] == 2)
                            {
                                Price &= 0x00FF;
                                Price |= (_rxBuff[4] << 8);
                                p._hoses[0].SetPrice(Price / 1000.0, 1);
                                TxMsg(2, _rxBuff[3], _rxBuff[4], Unit);
                            }
                            else
                            {
                                TxMsg(1, _rxBuff[3], (byte)(Price >> 8), Unit);
                            }
                            break;
                        case ERegisters.VALUE_LSB_REG:
                            // Value is sent in hundredths across four registers, LSB first. Unlike
                            // volume, the choice follows DelHose: the delivered value when a
                            // delivered hose is recorded, otherwise the live value. Example:
                            // 1234.56 gives 123456 = 0x0001E240, so the registers answer 0x40,
                            // 0xE2, 0x01 and 0x00.
                            int Value = (int)(p.DelHose >= 0 ? p.DelValue * 100.0 : p.CurValue * 100.0);
                            TxMsg(1, _rxBuff[3], (byte)Value, Unit);
                            break;
                        case ERegisters.VALUE_MSB1_REG:
                            Value = (int)(p.DelHose >= 0 ? p.DelValue * 100.0 : p.CurValue * 100.0);
                            TxMsg(1, _rxBuff[3], (byte)(Value >> 8), Unit);
                            break;
                        case ERegisters.VALUE_MSB2_REG:
                            Value = (int)(p.DelHose >= 0 ? p.DelValue * 100.0 : p.CurValue * 100.0);
                            TxMsg(1, _rxBuff[3], (byte)(Value >> 16), Unit);
                            break;
                        case ERegisters.VALUE_MSB3_REG:
                            Value = (int)(p.DelHose >= 0 ? p.DelValue * 100.0 : p.CurValue * 100.0);
                            TxMsg(1, _rxBuff[3], (byte)(Value >> 24), Unit);
                            break;
                        case ERegisters.DENSITY_REG_REG:
                            // Density is a fixed 1, whatever the pump or hose.
                            TxMsg(1, _rxBuff[3], 1, Unit);
                            break;
                        case ERegisters.VALUE_ETOT_LSB_REG:
                            // ETot value totals come only from hose 0, scaled to hundredths and
                            // split into four bytes like the live value.
                            Value = (int)(p._hoses[0].GetValueETot(1) * 100.0);
                            TxMsg(1, _rxBuff[3], (byte)Value, Unit);
                            break;
                        case ERegisters.VALUE_ETOT_MSB1_REG:
                            Value = (int)(p._hoses[0].GetValueETot(1) * 100.0);
                            TxMsg(1, _rxBuff[3], (byte)(Value >> 8), Unit);
                            break;
                        case ERegisters.VALUE_ETOT_MSB2_REG:
                            Value = (int)(p._hoses[0].GetValueETot(1) * 100.0);
                            TxMsg(1, _rxBuff[3], (byte)(Value >> 16), Unit);
                            break;
                        case ERegisters.VALUE_ETOT_MSB3_REG:
                            Value = (int)(p._hoses[0].GetValueETot(1) * 100.0);
                            TxMsg(1, _rxBuff[3], (byte)(Value >> 24), Unit);
                            break;
                        case ERegisters.VOLUME_ETOT_LSB_REG:
                            // Volume totals likewise come only from hose 0, in hundredths, over
                            // four bytes.
                            Volume = (int)(p._hoses[0].VolumeETot * 100.0);
                            TxMsg(1, _rxBuff[3], (byte)Volume, Unit);
                            break;
                        case ERegisters.VOLUME_ETOT_MSB1_REG:
                            Volume = (int)(p._hoses[0].VolumeETot * 100.0);
                            TxMsg(1, _rxBuff[3], (byte)(Volume >> 8), Unit);
                            break;
                        case ERegisters.VOLUME_ETOT_MSB2_REG:
                            Volume = (int)(p._hoses[0].VolumeETot * 100.0);
                            TxMsg(1, _rxBuff[3], (byte)(Volume >> 16), Unit);
                            break;
                        case ERegisters.VOLUME_ETOT_MSB3_REG:
                            Volume = (int)(p._hoses[0].VolumeETot * 100.0);
                            TxMsg(1, _rxBuff[3], (byte)(Volume >> 24), Unit);
                            break;


                        }

                    }//if pump#  valid

                    // The frame is consumed here whether or not the unit or register produced a
                    // reply.
                    _rxLength = 0;

                }//if all correct
                else if (_rxLength == 8)
                    _rxLength = 0;
            }
            else
                _rxLength = 0;
        }

        /// <summary>
        /// Every byte appended is XORed into _xsum, so TxMsg must zero it before the first byte.
        /// </summary>
        private void AppendByte(byte b)
        {
            _txBuff[_txLength++] = b;
            _xsum ^= b;
        }

        /// <summary>
        /// Builds the reply frame: '@', operation, address 0, register, data and a unit byte of 0,
        /// followed by the XOR of those six bytes and '*'. The unit travels only as the PumpIndex
        /// argument to Tx. Example: a ready reply (data 2) to a read of 0x33 gets the checksum
        /// 0x40^0x01^0x33^0x02 = 0x70.
        /// </summary>
        private void TxMsg(byte OpType, byte MsgType, byte Data, int PumpIndex )
        {
            _xsum = 0;

            _txLength = 0;
            AppendByte(0x40);
            AppendByte(OpType);
            AppendByte(0x00);
            AppendByte(MsgType);
            AppendByte(Data);
            AppendByte(0x00);
            // At this point _xsum holds the XOR of the six bytes above. Appending it changes _xsum
            // only after its value has been stored in the frame.
            AppendByte(_xsum);
            AppendByte(0x2A);
            byte[] o = new byte[8];
            for (int i = 0; i < 8; i++)
                o[i] = _txBuff[i];
            Tx( o, PumpIndex);
            
        }

    }//class SafeDriver
}
