/*
 * Numeric identifiers for protocols, devices, sensor types and TCP/IP and RS485 connection modes,
 * grouped as enums nested in Constants.
 */
namespace EZConfig
{
	/// <summary>
	/// Summary description for Constants.
	/// </summary>
	public class Constants
	{
		public Constants()
		{
		}
		public enum ProtocolID
		{
			/// <summary>
			/// EZCAT is fixed at 1 and each later member counts up by one, so PARTECH is 2;
			/// inserting or reordering members shifts every number after it.
			/// </summary>
			EZCAT=1,
			PARTECH,
			OCTAN,
			RALVATO,
			AEI,
			GILBARCO,
			EMULATION,
			BENNETT,
			WAYNE,
			WAYNE_PLUS,
			MICROSENSOR,
			SERIES6,
			TOKHEIM_E,
			STIC,
			PETROMARK,
			TCP_IP,
			TOKHEIM,
			DART,
			STIC_DART,
			Q400,
			MODEM,
			OPTOMARK,
			SATELITTE,
			PRT,
			DART_SK,
			DART_II,
			OPTOMARK_II,
			MDLC,
			MICRO_DART,
			KPP,
			PRT_1,	
			Q400_PLUS,
			PCS,
			OPT2
		};
		public enum DeviceID
		{
			/// <summary>
			/// Unknown is 0 and every later device counts up by one from there.
			/// </summary>
			Unknown = 0,
			Interface,
			Electronic,
			Emulator,
			EZCAT,
			EZNet,
			GTemp,
			Wayne,
			PRT,
			DART,
			TCP_IP,
			MODEM,
			PHONELINE,
			P00,
			P01,
			P02,
			P03,
			P04,
			P05,
			P06,
			P07,
			P08,
			P09,
			PSTAR,
			P50,
			P60,
			P61,
			TankG,
			TankP,
			MASTERENG,
			SLAVEENG,
			ECONOOMY,
			GILBARCO,
			GasBoy2000,
			OCTANE,
			TokheIM,
			TokheIM_E,
			MicroMaster,
			Series6,
			MagnetekEagle,
			PARTECH,
			Scientific3600,
			OCTANE_PLUS,
			MicroMaster_Plus,
			OCTANE_PLUS_II,
			ZigBee,
			ZigBee2,
			VRCS,
			DATACON
		};
		/// <summary>
		/// Values are explicit and not contiguous (2, 5, 7, 10); the sensors grid combo in MainForm
		/// lists exactly these five.
		/// </summary>
		public enum SensorType
		{
			Unknown = 0,
			XPTec = 2,
			RalvaTo = 5,
			OEM = 7,
			RalvaTo9600 = 10
		};
		public enum TCP_IP_ConnectionType
		{
			Disable = 0,
			TCP_IP_ClientOnly,
			TCP_IP_ServerOnly,
			TCP_IP_ClientOR_Server,
			TCP_IP_ClientAND_Server,
			TCP_IP_ClientAND_Server_NONSEQ
		}
		/// <summary>
		/// No explicit values, so RS485_ClientOnly is 0.
		/// </summary>
		public enum RS485_ConnectionType
		{
			RS485_ClientOnly,
			RS485_ClientOR_Server,
			RS485_ClientAND_Server
		}
	}

}
