namespace EZConfig
{
    public partial class MainForm
    {
        /// <summary>
        /// Indices into StringEG, StringPT and StringSP, in the tables' order. The UnusedN_STR
        /// entries are texts the code never asks for.
        /// </summary>
        public enum StrID
        {
            /*   0 */ Unused0_STR, Unused1_STR, InvalidSerial_ERR, Ports_STR, Number_STR, Unused5_STR, Name_STR, Protocol_STR,
            /*   8 */ Serial_STR, PriceRange_ERR, DeletePrice_STR, PricesFor_STR, Level_STR, Price_STR, GradeNumber_ERR, GradeNumberUnique_ERR,
            /*  16 */ NoGradeName_ERR, Unused17_STR, NoShortGradeName_ERR, ShortGradeNameLen_ERR, Unused20_STR, DefGradeName_STR, DeleteTank_ERR, DeleteConfirm_STR,
            /*  24 */ Grades_STR, ShortName_STR, Code_STR, DefTankName_STR, TankNumberRange_ERR, TankNumberUnique_ERR, NoTankName_ERR, Unused31_STR,
            /*  32 */ TankCapacity_ERR, TankDiameter_ERR, ProbeNo_ERR, ProbeNoRange_ERR, DeleteHoses_ERR, Tanks_STR, Grade_STR, Capacity_STR,
            /*  40 */ Diameter_STR, Type_STR, ManualDip_STR, Gauged_STR, GaugePort_STR, Probe_STR, NotGauged_STR, PhysicalNumberRange_ERR,
            /*  48 */ PhysicalHoseNumberUnique_ERR, ConfirmHoseDelete_STR, Back_STR, HosesFor_STR, HoseNumber_STR, PhysicalNumber_STR, Tank_STR, PumpNumberRange_ERR,
            /*  56 */ PumpNumberUnique_ERR, NoPumpName_ERR, Unused58_STR, PhysicalPumpNumberRange_ERR, PhysicalPumpNumberUnique_ERR, AddressRange_ERR, AddressUnique_ERR, DefPump_STR,
            /*  64 */ PumpHasDeliveries_ERR, AndHoses_STR, Pumps_STR, Attendants_STR, Unused68_STR, Side_STR, Address_STR, Port_STR,
            /*  72 */ PriceLevel_STR, PriceFormat_STR, VolumeFormat_STR, ValueFormat_STR, PumpType_STR, Never_STR, Manual_STR, Automatic_STR,
            /*  80 */ Monitor_STR, Attendant_STR, MonitorAtt_STR, Authorize_STR, Disabled_STR, Stacking_STR, No_STR, Yes_STR,
            /*  88 */ Prepays_STR, Preauths_STR, ToHoses_STR, ToPrices_STR, New_STR, Delete_STR, Save_STR, Exit_STR,
            /*  96 */ NotInstalled_STR, DeletePumpPort_ERR, DeleteTankPort_ERR, Slot_STR, Unused100_STR, Slot_EZR_STR, Unused102_STR, NotMux_STR,
            /* 104 */ Unused104_STR, Unused105_STR, Unused106_STR, Unused107_STR, Unused108_STR, DeletePumps_ERR, InvalidSerialNo_ERR, InvalidMuxSlot_ERR,
            /* 112 */ Unused112_STR, EZRemoteTitle_STR, DeviceType_STR, Unused115_STR, Unused116_STR, Other_STR, Unused118_STR, EZRemote_Wireless_STR,
            /* 120 */ EZRemote_Slot1_STR, EZRemote_Slot2_STR, EZRemote_Slot3_STR, EZRemote_Slot4_STR, Unused124_STR, ZigBeeNumberRange_ERR, ZigBeeNumberUnique_ERR, NoZigBeeName_ERR,
            /* 128 */ Unused128_STR, Unused129_STR, Unused130_STR, Unused131_STR, Unused132_STR, TagAuth_STR, AttendantTagAuth_STR, DeletePort_ERR,
            /* 136 */ PortDriverMismatch_ERR, Unused137_STR, ValueTotal_STR, VolumeTotal_STR, Unused140_STR, ETotalRange_ERR, ETotalInvalid_ERR, OfflineAuth_STR,
            /* 144 */ Price1_STR, Price2_STR, IBMAddr_ERR, IBEAddr_ERR, IBMonIRB_ERR, IBMUniqueIRB_ERR, IBEUniqueIRB_ERR, SlotInUse_ERR,
            /* 152 */ Unused152_STR, PhysicalPumpNumber_STR, Unused154_STR, Clients_STR, TagNo_STR, ShiftAStart_STR, ShiftAEnd_STR, ShiftBStart_STR,
            /* 160 */ ShiftBEnd_STR, Enabled_STR, AttNumRange_ERR, AttNumUnique_ERR, NoAttName_ERR, ClientNumRange_ERR, ClientNumUnique_ERR, NoClientName_ERR,
            /* 168 */ ClientTagAuth_STR, ClientAndAttendantTagAuth_STR, ClientOrAttendantTagAuth_STR, Password_STR, Key_STR, PasswordInvalid_ERR, OK_STR, Cancel_STR,
            /* 176 */ NumberPlate_STR, ExternalAuth_STR, AddPort_ERR, Calculating_STR, Calibrating_STR, Reconciling_STR, LogOnOff_STR, AttendantType_STR,
            /* 184 */ SensorNo_STR, GradeType_STR, CardLink_ERR, CardType_STR, VehicleCard_STR, DriverCard_STR, SecondVehicleCard_STR, SecondAttendantCard_STR,
            /* 192 */ SecondDriverCard_STR, SecondProductCard_STR, NoLimit_STR, ValueLimit_STR, VolumeLimit_STR, LimitType_STR, Limit_STR, NoEntry_STR,
            /* 200 */ OdoEntry_STR, DriverIDEntry_STR, OdoDriverIDEntry_STR, OtherEntry_STR, OtherOdoEntry_STR, OtherDriverIDEntry_STR, OtherOdoDriverIDEntry_STR, LimitEntry_STR,
            /* 208 */ LimitOdoEntry_STR, LimitDriverIDEntry_STR, LimitOdoDriverIDEntry_STR, LimitOtherEntry_STR, LimitOtherOdoEntry_STR, LimitOtherDriverIDEntry_STR, LimitOtherOdoDriverIDEntry_STR, EntryType_STR,
            /* 216 */ ExpirationDate_STR, ParentCard_STR, User_STR, Manager_STR, Admin_STR, TestDelivery_STR, CardPrice1_STR, CardPrice2_STR,
            /* 224 */ PriceTagAuth_STR, AttendantPriceTagAuth_STR, ClientPriceTagAuth_STR, ClientAndAttendantPriceTagAuth_STR, ClientOrAttendantPriceTagAuth_STR, CalibratingVertical_STR, CalculatingVertical_STR, CalibratingManual_STR,
            /* 232 */ VirtualTank_STR, Unused233_STR, Unused234_STR, Unused235_STR, Unused236_STR, Unused237_STR, Unused238_STR, Unused239_STR,
            /* 240 */ SensorNumRange_ERR, SensorNumUnique_ERR, NoSensorName_ERR, Unused243_STR, SensorNumberUnique_ERR, ProductNumRange_ERR, ProductNumUnique_ERR, NoProductName_ERR,
            /* 248 */ Unused248_STR, Tag_ERR, Barcode_ERR, Unused251_STR, Unused252_STR, Barcode_STR, IDNumber_STR, SerialNoNumberRange_ERR,
            /* 256 */ SerialNumberUnique_ERR, SerialNo_STR, EZOdo_STR, Odometer_STR, Factor_STR, OdoRange_ERR, OdoInvalid_ERR, FactorRange_ERR,
            /* 264 */ FactorInvalid_ERR, Price3_STR, Price4_STR, CardPrice3_STR, CardPrice4_STR, Quickcode_STR, Sensors_STR, Products_STR,
            /* 272 */ CardClients_STR, Setup_STR, Default_STR, Section_STR, Options_STR, Hint_STR, IPAddress_STR, LicenseKey_STR,
            /* 280 */ Configuration_STR, EZFClient_TCPIP_STR, EZFServer_TCPIP_STR, LocalIPAddress_STR, IPByName_STR, FixedIPAddress_STR, EZFPlusDef_STR, VisionDef_STR,
            /* 288 */ Reload_STR, Connect_STR, ReConnect_STR, DeviceName_STR, DHCP_STR, SubNetMask_STR, Gateway_STR, DNS_STR,
            /* 296 */ Reset_STR, LicenseKeyConfig_STR, licenseKey_STR, ExpiryDate_STR, LicenseSerialNo_STR, LicenseState_STR, LicensedFor_STR, Verify_STR,
            /* 304 */ InvalidDeviceName_ERR, InvalidIPAddress_ERR, InvalidSubNetMask_ERR, InvalidLicenseKey_ERR, LicenseKeyInvalid_STR, LicenseKeyExpired_STR, LicenseKeyExpiring_STR, LicenseKeyValid_STR,
            /* 312 */ LicenseKeySerialNoInvalid_STR, Unknown_STR, TankManagement_STR, PumpAutomation_STR, Ambiental_STR, FailedToConnect_ERR, ResetEZForecourt_STR, SaveTCPIPConfigEZForecourt_STR,
            /* 320 */ AlreadyLoggedOn_ERR, LogonType_STR, SiteUser_STR, SiteManager_STR, Installer_STR, MVCInstaller_STR, NewPassword_STR, ConfirmPassword_STR,
            /* 328 */ EZTechSupport_STR
        }
    }
}
