/*
 * Holds the state and start-up logic of the main configuration window. It declares event-sink and
 * license bit masks, the paths of the server and client configuration files, the toolbar, grid,
 * tab and text-box controls, and the data tables and per-table flags that drive the grid.
 * GetString returns a localized string chosen by the current culture. The constructor reads the
 * language from the client ini file and applies it before building the controls, so later
 * GetString calls return strings in that language.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EZTech;
using ZenteVio;

namespace EZConfig {
    public partial class MainForm : Form {
        /// <summary>
        /// Each sink constant is a distinct power of two from 1 to 0x20000, so any set of them can
        /// be OR-ed into one int mask and each tested on its own; for example SINK_DELIVERY_EVENT |
        /// SINK_SERVER_EVENT gives 4 | 8 = 12.
        /// </summary>
        public const int SINK_MINIMAL_PUMP_EVENT = 1;
        public const int SINK_FULL_PUMP_EVENT = 2;
        public const int SINK_DELIVERY_EVENT = 4;
        public const int SINK_SERVER_EVENT = 8;
        public const int SINK_CLIENT_EVENT = 0x10;
        public const int SINK_ZERO_DELIVERY_EVENT = 0x20;
        public const int SINK_CARD_READ_EVENT = 0x40;
        public const int SINK_ZB_STATUS_EVENT = 0x80;
        public const int SINK_LOG_EVENT_EVENT = 0x100;
        public const int SINK_SALE_ITEM_EVENT = 0x200;
        public const int SINK_DB_HOSE_ETOTS_EVENT = 0x400;
        public const int SINK_DB_TANK_STATUS_EVENT = 0x800;
        public const int SINK_DB_LOG_EVENT = 0x1000;
        public const int SINK_DB_LOG_DEL_EVENT = 0x2000;
        public const int SINK_DB_CLEAR_DEL_EVENT = 0x4000;
        public const int SINK_DB_STACK_DEL_EVENT = 0x8000;
        public const int SINK_DB_ATT_LOGON_EVENT = 0x10000;
        public const int SINK_DB_ATT_LOGOFF_EVENT = 0x20000;
        private const short MAXVALUE = 255;
        /// <summary>
        /// The .cfg paths include the drive letter; the client ini files lie in \EZForecourt\, as
        /// the CINIFile paths below.
        /// </summary>
        private const string PlusCFGName = @"C:\EZServerCE\EZServerCE.cfg";
        private const string VisionCFGName = @"C:\Vision\Vision.cfg";
        private const string EZClientININame = @"\EZForecourt\EZClient.ini";
        private const string EZPrintININame = @"\EZForecourt\EZPrint.ini";
        private const string EZMonitorININame = @"\EZForecourt\EZMonitor\EZMonitor.ini";
        private const string EZPassoININame = @"\EZForecourt\Passo\EZPasso.ini";
        private EZClient EZClient;
        private IContainer components;
        private DataGrid Grid;
        private int _preferredRowHeight = 23;
        private ImageList ToolImages;
        private ToolBar ToolBar;
        private ToolBarButton GradesButton;
        private ToolBarButton PumpsButton;
        private ToolBarButton TanksButton;
        private ToolBarButton PortsButton;
        private ToolBarButton AttendantsButton;
        private ToolBarButton CardClientsButton;
        private ToolBarButton ZigBeeButton;
        private ToolBarButton ExpandButton;
        private ToolBarButton NewButton;
        private ToolBarButton SaveButton;
        private ToolBarButton DeleteButton;
        private ToolBarButton ExitButton;
        private ToolBarButton Sep1;
        private ToolBarButton Sep2;
        private ToolBarButton Sep3;
        private ToolBarButton Sep4;
        private ToolBarButton Sep5;
        private ToolBarButton Sep6;
        private ToolBarButton SetupButton;
        private ToolBarButton DefaultButton;
        private ToolBarButton Sep8;
        private ToolBarButton Sep9;
        private ToolBarButton Sep10;
        private StatusBar statusBar1;

        /// <summary>
        /// SetLastError = true lets Marshal.GetLastWin32Error report the Win32 error after a false
        /// return; the caller must size the tokenInformation buffer, and returnLength gives the
        /// size the data needs.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool GetTokenInformation(IntPtr tokenHandle, TokenInformationClass tokenInformationClass, IntPtr tokenInformation, int tokenInformationLength, out int returnLength);
        public static String GetString(StrID ID) {
            // Only the first two letters of the culture name, upper-cased, pick the table: "es-MX"
            // gives "ES" and the Spanish table, "pt-BR" gives "PT", and any other culture uses the
            // English table. Substring(0, 2) throws for a name shorter than two characters, such
            // as the invariant culture's empty name.
            if (Application.CurrentCulture.Name.Substring(0, 2).ToUpper() == "ES") {
                // Spanish or Portuguese IDs outside their own table's bounds fall through to the
                // error text below; they are not looked up in the English table.
                if (((int)ID >= StringSP.GetLowerBound(0)) && ((int)ID <= StringSP.GetUpperBound(0))) {
                    return StringSP[(int)ID];
                }
            }
            else if (Application.CurrentCulture.Name.Substring(0, 2).ToUpper() == "PT") {
                if (((int)ID >= StringPT.GetLowerBound(0)) && ((int)ID <= StringPT.GetUpperBound(0))) {
                    return StringPT[(int)ID];
                }
            }
            else if (((int)ID >= StringEG.GetLowerBound(0)) && ((int)ID <= StringEG.GetUpperBound(0))) {
                return StringEG[(int)ID];
            }
            // Any ID outside the bounds of the chosen table ends here rather than throwing
            // IndexOutOfRangeException.
            return "** bad str";
        }

        /// <summary>
        /// True when the user running the program is an administrator (root under Mono).
        /// </summary>
        private bool IsUserAdministrator() {
            // Under Windows UAC an unelevated process runs with a filtered token, so this returns
            // false for a member of Administrators until the program is run elevated.
            return new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent())
                .IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// The array is fixed at 100 elements and does not grow.
        /// </summary>
        private IniItem[] _iniItems = new IniItem[100];
        /// <summary>
        /// The license masks are powers of two from 1 to 0x2000 and fit in a short; a license value
        /// of 0x0401, for instance, has both EZSERVER_LICENSE_MASK (1) and EZFLEET_LICENSE_MASK
        /// (0x400) set.
        /// </summary>
        private const short EZSERVER_LICENSE_MASK = 1;
        private const short EZHO_LICENSE_MASK = 2;
        private const short ZIGBEE_LICENSE_MASK = 4;
        private const short EZMONITOR_LICENSE_MASK = 8;
        private const short TANK_MANAGEMENT_LICENSE_MASK = 0x10;
        private const short DEVELOPMENT_LICENSE_MASK = 0x20;
        private const short XPERT_LICENSE_MASK = 0x40;
        private const short EZAPIS_LICENSE_MASK = 0x80;
        private const short EZEMBEDDED_LICENSE_MASK = 0x100;
        private const short AMBIENTAL_LICENSE_MASK = 0x200;
        private const short EZFLEET_LICENSE_MASK = 0x400;
        private const short EZTAG_LICENSE_MASK = 0x800;
        private const short PRODUCTS_LICENSE_MASK = 0x1000;
        private const short EZODO_LICENSE_MASK = 0x2000;
        private bool _loggedOn;
        private short _maxPriceLevel;
        private short _priceLevels;
        private DataSet _EZDataSet;
        private DataTable _pumpsTable;
        private DataTable _hosesTable;
        private DataTable _tanksTable;
        private DataTable _gradesTable;
        private DataTable _gradePricesTable;
        private DataTable _portsTable;
        private DataTable _ZigBeeTable;
        private DataTable _attendantsTable;
        public DataTable _cardClientsTable;
        private DataTable _sensorsTable;
        private DataTable _productsTable;
        private DataTable _setupTable;
        private DataGridComboBoxColumn _iniValuesLB;
        /// <summary>
        /// Starts at -1 rather than the default 0.
        /// </summary>
        private int _parentID = -1;
        private int _currentSetupNum;
        private ELogonType _logonType;
        private int _iniItemsCount;
        private bool _populatingTables;
        /// <summary>
        /// Every Has flag starts true except HasProducts and HasMVC, which start false, and every
        /// ReadOnly flag starts false.
        /// </summary>
        private bool HasPorts = true;
        private bool HasGrades = true;
        private bool HasTanks = true;
        private bool HasPumps = true;
        private bool HasHoses = true;
        private bool PortsReadOnly;
        private bool GradesReadOnly;
        private bool TanksReadOnly;
        private bool PumpsReadOnly;
        private bool HosesReadOnly;
        private bool PricesReadOnly;
        private bool HasAttendants = true;
        private bool AttendantsReadOnly;
        private bool HasClients = true;
        private bool ClientsReadOnly;
        private bool HasZigBee = true;
        private bool ZigBeeReadOnly;
        private bool HasSensors = true;
        private bool SensorsReadOnly;
        private bool ProductsReadOnly;
        private bool HasProducts;
        private bool TagsReadOnly;
        private bool HasMVC;
        /// <summary>
        /// The table has 1024 entries, one per pump type value used as an index.
        /// </summary>
        private short[] _pumpType2ProtocolType = new short[1024];
        /// <summary>
        /// Starts as the IPv4 loopback address, the local machine.
        /// </summary>
        private string ServerName = "127.0.0.1";
        /// <summary>
        /// These CINIFile objects are built by field initializers, which run before the constructor
        /// body, so they exist before the language from EZClient.ini is applied.
        /// </summary>
        private CINIFile DriverIni = new CINIFile(@"\EZForecourt\EZDriver.ini");
        private CINIFile ATGIni = new CINIFile(@"\EZForecourt\EZATG.ini");
        private CINIFile EZConfigIni = new CINIFile(@"\EZForecourt\EZConfig.ini");
        private bool IsAdmin;
        /// <summary>
        /// Starts at -1, like the other current-row and current-ID fields below, rather than the
        /// default 0.
        /// </summary>
        private int _currentCardClientID = -1;
        private bool HasSaved;
        private DataGridComboBoxColumn _cardClientParentLB;
        private bool _cardClientParentChanging;
        private DataGridTextBoxColumn _cardClientEZOdo;
        private DataGridTextBoxColumn _cardClientOdometer;
        private DataGridTextBoxColumn _cardClientFactor;
        private DataGridTextBoxColumn _portSerialNoCol;
        private DataGridTextBoxColumn _portPortNameCol;
        private DataGridComboBoxColumn _tanksPortLB;
        private DataGridComboBoxColumn _tanksSlotLB;
        private DataGridComboBoxColumn _tanksTypeLB;
        private DataGridComboBoxColumn _virtualTanksLB;
        private DataGridComboBoxColumn _tanksProbeTypeLB;
        private DataGridTextBoxColumn _tanksProbeNoCol;
        private DataGridTextBoxColumn _tanksProbeSerialNoCol;
        private int _currentTankRow = -1;
        private DataGridComboBoxColumn _sensorsPortLB;
        private DataGridComboBoxColumn _sensorsSlotLB;
        private DataGridComboBoxColumn _sensorsSensorTypeLB;
        private int _currentSensorRow = -1;
        private DataGridTextBoxColumn _sensorsNoCol;
        private DataGridTextBoxColumn _sensorsAddressCol;
        private DataGridTextBoxColumn _sensorsSerialNoCol;
        /// <summary>
        /// "C3" is the standard .NET currency format with three decimals and the culture's currency
        /// symbol; 1.5 formats as "$1.500" under en-US.
        /// </summary>
        private string _priceFormat = "C3";
        private Size _oldSize;
        private TabAppearance _oldAppearance;
        private TabSizeMode _oldSizeMode;
        private ToolBarButton SensorsButton;
        private ToolBarButton ProductsButton;
        public bool _EZFleetLicensed;
        public bool _ProductsLicensed;
        public bool _EZOdoLicensed;
        public bool _EZSensorLicensed;
        public string _EZConfigStr = "EZConfig";
        public string _EZForecourtStr = "EZForecourt";
        public string _EZRemoteStr = "EZRemote";
        public string _EZPriceSignStr = "EZPS";
        public string _EZIBRStr = "EZIBR";
        public string _EZEmbStr = "EZEmb";
        public string _EZiDStr = "EZiD";
        public short _defaultPump = 2;
        /// <summary>
        /// A fixed en-US culture that keeps its own formatting rules whatever culture the
        /// constructor later applies from EZClient.ini.
        /// </summary>
        public System.Globalization.CultureInfo DefCulture = new System.Globalization.CultureInfo("en-US");
        private TabControl MainTab;
        private TabPage tabConfiguration;
        private TabPage tabLicense;
        private TabPage tabIPAddress;
        private ToolBarButton Sep11;
        private RadioButton IPLocalRB;
        private MaskedTextBox EZClientIPAddressTB;
        private RadioButton IPFixedRB;
        private RadioButton IPByNameRB;
        private GroupBox EZClientConfigGB;
        private Button VisionDefBN;
        private Button EZForecourtPlusDefBN;
        private Button EZClientConnectBN;
        private Button EZClientSaveBN;
        private Button EZClientReloadBN;
        private GroupBox EZServerConfigGB;
        private MaskedTextBox EZServerDNSTB;
        private MaskedTextBox EZServerGatewayTB;
        private MaskedTextBox EZServerIPAddress;
        private Label DeviceNameLB;
        private CheckBox EZServerDHCPCB;
        private Label DNSServerLB;
        private Label GatewayLB;
        private Label IPAddressLB;
        private Label SubNetMaskLB;
        private MaskedTextBox EZServerSubnetMaskTB;
        private Button EZServerSaveBN;
        private Button EZServerReloadBN;
        private Button EZServerResetBN;
        private MaskedTextBox LicenseKeyTB;
        private TextBox ExpiryDateTB;
        private Label ExpiryDateLB;
        private Label LicenseKeyLB;
        private ListBox LicensedForList;
        private TextBox SerialNoTB;
        private TextBox LicensedSerialNoTB;
        private Label LicensedForLB;
        private Label LicenseSerialNoLB;
        private Label SerialNoLB;
        private Button SaveKeyBN;
        private Button ReloadKeyBN;
        private TextBox LicenseStateTB;
        private Label KeyStateLB;
        private Button VerifyKeyBN;
        private GroupBox LicenseKeyGB;
        private MaskedTextBox EZClientDeviceNameTB;
        private MaskedTextBox EZServerDeviceNameTB;
        /// <summary>
        /// Four key check results, numbered 0 to 3.
        /// </summary>
        private const short INVALID_KEY_RESULT = 0;
        private const short EXPIRED_KEY_ALARM_RESULT = 1;
        private const short EXPIRED_KEY_WARNING_RESULT = 2;
        private const short GOOD_KEY_RESULT = 3;

        public MainForm() {
            // The ini path has no drive letter, unlike the .cfg paths above.
            CINIFile Ini = new CINIFile(@"\EZForecourt\EZClient.ini");
            Ini.GoToSection("Parameters");
            // The Language value must be a culture name the CultureInfo constructor accepts, such
            // as "es-ES"; an unknown name makes it throw CultureNotFoundException and the form is
            // not built.
            string Language = Ini.GetValue("Language");
            // An empty value leaves Application.CurrentCulture as it was, so GetString keeps
            // following the system culture.
            if (Language != "")
                Application.CurrentCulture = new System.Globalization.CultureInfo(Language);

            // The EZClient control is created and set up before InitializeComponent, so it exists
            // with these values, CurrentPump = -1 and hidden, by the time the designer code builds
            // the rest of the form.
            this.EZClient = new EZClient();
            this.EZClient.CurrentPump = -1;
            this.EZClient.Name = "EZClient";
            this.EZClient.Visible = false;
            // Runs after the culture change above, so culture-dependent text and formatting done
            // while building the controls use the configured language.
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            // components can be null, as the check shows, and is disposed only when disposing is
            // true, meaning Dispose was called directly rather than from a finalizer.
            if (disposing && (this.components != null))
                this.components.Dispose();
            // Called whether or not components was disposed, so the Form base class always
            // releases its own window and resources.
            base.Dispose(disposing);
        }
    }
}
