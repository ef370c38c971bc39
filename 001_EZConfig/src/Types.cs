namespace EZConfig
{
	/// <summary>
	/// The logon types in the order of the logon dialog's list (Logon_Load), whose index is cast
	/// to this type; INVALID_USER is outside that list.
	/// </summary>
	public enum ELogonType
	{
		INVALID_USER = -1,
		SITE_USER = 0,
		SITE_MANAGER = 1,
		INSTALLER_MAINTENANCE = 2,
		MVC_TECHNICAL_SUPPORT = 3,
		EZTECH_TECHNICAL_SUPPORT = 4
	}

	/// <summary>
	/// Card client types: 1 keeps the odometer settings, 4 to 7 are the linked types
	/// (Clients_ColumnChanging).
	/// </summary>
	public enum ECardType
	{
		EZODO = 1,
		GARAGE = 4,
		AND = 7
	}

	/// <summary>
	/// Tank types, in the order their names were added to the string tables. A tank of unknown
	/// type (EZClientLib.TankType.UNKNOWN) reads as manual dip.
	/// </summary>
	public enum ETankType
	{
		MANUAL_DIP = 0,
		GAUGED,
		CALCULATING,
		CALIBRATING,
		RECONCILING,
		CALIBRATING_VERTICAL,
		CALCULATING_VERTICAL,
		CALIBRATING_MANUAL,
		VIRTUAL_TANK,
		VIRTUAL = VIRTUAL_TANK
	}

	/// <summary>
	/// Columns of the tanks grid (SelectTanksGrid).
	/// </summary>
	public enum ETankCol
	{
		GRADE = 3,
		TYPE = 6,
		SLOT = 10
	}

	/// <summary>
	/// Columns of the sensors grid (SelectSensorsGrid): TYPE is the gauge port column.
	/// </summary>
	public enum ESensorCol
	{
		TYPE = 3
	}

	/// <summary>
	/// Gauge port ranges of a sensor, as Sensor_ColumnChanged tells them apart: below 1 not
	/// gauged, 1 to 4 local, above 4 remote.
	/// </summary>
	public enum ESensorType
	{
		LOCAL_TILT = 1,
		LOCAL_MANISON = 4
	}

	/// <summary>
	/// Tank probe types, numbered as Constants.SensorType where it has them.
	/// </summary>
	public enum EProbeType
	{
		UNKNOWN = 0,
		XPTEC_MVC = 1,
		XPTEC = 2,
		XMT_SI485 = 3,
		EZTECH = 5,
		OEM = 7,
		EZTECH_9600 = 10
	}

	public enum EEZTransactionType
	{
		CASH = 1
	}

	public enum EEZPriceLevel
	{
		LEVEL1 = 1
	}

	/// <summary>
	/// Win32's TOKEN_INFORMATION_CLASS, the parameter type of GetTokenInformation.
	/// </summary>
	public enum TokenInformationClass
	{
	}

	public class ComboBoxItem
	{
		public long Value;
		public string Text;

		public ComboBoxItem(long Value, string Text)
		{
			this.Value = Value;
			this.Text = Text;
		}

		/// <summary>
		/// The drop-down shows this text.
		/// </summary>
		public override string ToString()
		{
			return Text;
		}
	}

	public class NonSequentialVariant
	{
	}
}

namespace EZConfigLib
{
	/// <summary>
	/// Protocol 1 is the controller's own device; other code tests ProtocolID > 1.
	/// </summary>
	public enum XProtocol
	{
		PROTOCOL_AC_DEVICE = 1
	}
}

namespace EZClientLib
{
	public enum TankType
	{
		UNKNOWN = 0
	}

	/// <summary>
	/// The values a tank's probe type is set to, within EProbeType's list: a gauged probe shows
	/// as XPTec (XPTec MVC with MVC), a direct probe as unknown.
	/// </summary>
	public enum ProbeType
	{
		DIRECT_PROBE = 0,
		MAGNETOSTRICTIVE = 1,
		GENERIC = 2
	}

	public enum ProbeAlarm
	{
		NONE = 0
	}
}
