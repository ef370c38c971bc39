using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Net.Sockets;
using System.Net.NetworkInformation;

using EZTech;

namespace EZConfig
{
#region MainForm

public partial class MainForm : System.Windows.Forms.Form
{

    /// <summary>
    /// Designer-built layout; toolbar button order sets display order, separators included.
    /// </summary>
    private void InitializeComponent() 
    {
    this.components = new System.ComponentModel.Container();
    System.ComponentModel.ComponentResourceManager resources = 
        new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
    this.ToolBar = new System.Windows.Forms.ToolBar();
    this.PortsButton = new System.Windows.Forms.ToolBarButton();
    this.GradesButton = new System.Windows.Forms.ToolBarButton();
    this.TanksButton = new System.Windows.Forms.ToolBarButton();
    this.ZigBeeButton = new System.Windows.Forms.ToolBarButton();
    this.PumpsButton = new System.Windows.Forms.ToolBarButton();
    this.AttendantsButton = new System.Windows.Forms.ToolBarButton();
    this.CardClientsButton = new System.Windows.Forms.ToolBarButton();
    this.SensorsButton = new System.Windows.Forms.ToolBarButton();
    this.ProductsButton = new System.Windows.Forms.ToolBarButton();
    this.Sep1 = new System.Windows.Forms.ToolBarButton();
    this.Sep3 = new System.Windows.Forms.ToolBarButton();
    this.Sep2 = new System.Windows.Forms.ToolBarButton();
    this.SetupButton = new System.Windows.Forms.ToolBarButton();
    this.DefaultButton = new System.Windows.Forms.ToolBarButton();
    this.Sep4 = new System.Windows.Forms.ToolBarButton();
    this.Sep5 = new System.Windows.Forms.ToolBarButton();
    this.Sep6 = new System.Windows.Forms.ToolBarButton();
    this.NewButton = new System.Windows.Forms.ToolBarButton();
    this.DeleteButton = new System.Windows.Forms.ToolBarButton();
    this.SaveButton = new System.Windows.Forms.ToolBarButton();
    this.Sep8 = new System.Windows.Forms.ToolBarButton();
    this.Sep9 = new System.Windows.Forms.ToolBarButton();
    this.Sep10 = new System.Windows.Forms.ToolBarButton();
    this.ExitButton = new System.Windows.Forms.ToolBarButton();
    this.Sep11 = new System.Windows.Forms.ToolBarButton();
    this.ExpandButton = new System.Windows.Forms.ToolBarButton();
    this.ToolImages = new System.Windows.Forms.ImageList(this.components);
    this.statusBar1 = new System.Windows.Forms.StatusBar();
    this.MainTab = new System.Windows.Forms.TabControl();
    this.tabIPAddress = new System.Windows.Forms.TabPage();
    this.EZServerConfigGB = new System.Windows.Forms.GroupBox();
    this.EZServerDeviceNameTB = new System.Windows.Forms.MaskedTextBox();
    this.EZServerResetBN = new System.Windows.Forms.Button();
    this.EZServerSaveBN = new System.Windows.Forms.Button();
    this.SubNetMaskLB = new System.Windows.Forms.Label();
    this.EZServerReloadBN = new System.Windows.Forms.Button();
    this.EZServerSubnetMaskTB = new System.Windows.Forms.MaskedTextBox();
    this.DNSServerLB = new System.Windows.Forms.Label();
    this.GatewayLB = new System.Windows.Forms.Label();
    this.IPAddressLB = new System.Windows.Forms.Label();
    this.DeviceNameLB = new System.Windows.Forms.Label();
    this.EZServerDHCPCB = new System.Windows.Forms.CheckBox();
    this.EZServerDNSTB = new System.Windows.Forms.MaskedTextBox();
    this.EZServerGatewayTB = new System.Windows.Forms.MaskedTextBox();
    this.EZServerIPAddress = new System.Windows.Forms.MaskedTextBox();
    this.EZClientConfigGB = new System.Windows.Forms.GroupBox();
    this.EZClientDeviceNameTB = new System.Windows.Forms.MaskedTextBox();
    this.EZClientConnectBN = new System.Windows.Forms.Button();
    this.EZClientSaveBN = new System.Windows.Forms.Button();
    this.EZClientReloadBN = new System.Windows.Forms.Button();
    this.VisionDefBN = new System.Windows.Forms.Button();
    this.EZForecourtPlusDefBN = new System.Windows.Forms.Button();
    this.EZClientIPAddressTB = new System.Windows.Forms.MaskedTextBox();
    this.IPFixedRB = new System.Windows.Forms.RadioButton();
    this.IPByNameRB = new System.Windows.Forms.RadioButton();
    this.IPLocalRB = new System.Windows.Forms.RadioButton();
    this.tabLicense = new System.Windows.Forms.TabPage();
    this.LicenseKeyGB = new System.Windows.Forms.GroupBox();
    this.VerifyKeyBN = new System.Windows.Forms.Button();
    this.KeyStateLB = new System.Windows.Forms.Label();
    this.LicenseStateTB = new System.Windows.Forms.TextBox();
    this.SaveKeyBN = new System.Windows.Forms.Button();
    this.ReloadKeyBN = new System.Windows.Forms.Button();
    this.LicensedForLB = new System.Windows.Forms.Label();
    this.LicenseSerialNoLB = new System.Windows.Forms.Label();
    this.SerialNoLB = new System.Windows.Forms.Label();
    this.ExpiryDateLB = new System.Windows.Forms.Label();
    this.LicenseKeyLB = new System.Windows.Forms.Label();
    this.LicensedForList = new System.Windows.Forms.ListBox();
    this.SerialNoTB = new System.Windows.Forms.TextBox();
    this.LicensedSerialNoTB = new System.Windows.Forms.TextBox();
    this.ExpiryDateTB = new System.Windows.Forms.TextBox();
    this.LicenseKeyTB = new System.Windows.Forms.MaskedTextBox();
    this.tabConfiguration = new System.Windows.Forms.TabPage();
    this.Grid = new System.Windows.Forms.DataGrid();
    this.MainTab.SuspendLayout();
    this.tabIPAddress.SuspendLayout();
    this.EZServerConfigGB.SuspendLayout();
    this.EZClientConfigGB.SuspendLayout();
    this.tabLicense.SuspendLayout();
    this.LicenseKeyGB.SuspendLayout();
    this.tabConfiguration.SuspendLayout();
    ((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
    this.SuspendLayout();
    // 
    // ToolBar
    // 
    this.ToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                this.PortsButton, 
                this.GradesButton, 
                this.TanksButton, 
                this.ZigBeeButton, 
                this.PumpsButton, 
                this.AttendantsButton, 
                this.CardClientsButton, 
                this.SensorsButton, 
                this.ProductsButton, 
                this.Sep1, 
                this.Sep3, 
                this.Sep2, 
                this.SetupButton, 
                this.DefaultButton, 
                this.Sep4, 
                this.Sep5, 
                this.Sep6, 
                this.NewButton, 
                this.DeleteButton, 
                this.SaveButton, 
                this.Sep8, 
                this.Sep9, 
                this.Sep10, 
                this.ExitButton, 
                this.Sep11, 
                this.ExpandButton});
    this.ToolBar.DropDownArrows = true;
    this.ToolBar.ImageList = this.ToolImages;
    this.ToolBar.Location = new System.Drawing.Point(0, 0);
    this.ToolBar.Name = "ToolBar";
    this.ToolBar.ShowToolTips = true;
    this.ToolBar.Size = new System.Drawing.Size(944, 50);
    this.ToolBar.TabIndex = 1;
    this.ToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.ToolBar_ButtonClick);
    // 
    // PortsButton
    // 
    this.PortsButton.Name = "PortsButton";
    this.PortsButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
    this.PortsButton.Text = "Ports";
    // 
    // GradesButton
    // 
    this.GradesButton.Name = "GradesButton";
    this.GradesButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
    this.GradesButton.Text = "Grades";
    // 
    // TanksButton
    // 
    this.TanksButton.Name = "TanksButton";
    this.TanksButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
    this.TanksButton.Text = "Tanks";
    // 
    // ZigBeeButton
    // 
    this.ZigBeeButton.Name = "ZigBeeButton";
    this.ZigBeeButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
    this.ZigBeeButton.Text = "ZigBee";
    // 
    // PumpsButton
    // 
    this.PumpsButton.Name = "PumpsButton";
    this.PumpsButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
    this.PumpsButton.Text = "Fuelling positon";
    // 
    // AttendantsButton
    // 
    this.AttendantsButton.Name = "AttendantsButton";
    this.AttendantsButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
    this.AttendantsButton.Text = "Attendant";
    // 
    // CardClientsButton
    // 
    this.CardClientsButton.Name = "CardClientsButton";
    this.CardClientsButton.Text = "Clients";
    // 
    // SensorsButton
    // 
    this.SensorsButton.Name = "SensorsButton";
    this.SensorsButton.Text = "Sensors";
    // 
    // ProductsButton
    // 
    this.ProductsButton.Name = "ProductsButton";
    this.ProductsButton.Text = "Products";
    // 
    // Sep1
    // 
    this.Sep1.Name = "Sep1";
    this.Sep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
    // 
    // Sep3
    // 
    this.Sep3.Name = "Sep3";
    this.Sep3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
    // 
    // Sep2
    // 
    this.Sep2.Name = "Sep2";
    this.Sep2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
    // 
    // SetupButton
    // 
    this.SetupButton.ImageIndex = 8;
    this.SetupButton.Name = "SetupButton";
    this.SetupButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
    this.SetupButton.Text = "Setup";
    // 
    // DefaultButton
    // 
    this.DefaultButton.ImageIndex = 9;
    this.DefaultButton.Name = "DefaultButton";
    this.DefaultButton.Text = "Default";
    // 
    // Sep4
    // 
    this.Sep4.Name = "Sep4";
    this.Sep4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
    // 
    // Sep5
    // 
    this.Sep5.Name = "Sep5";
    this.Sep5.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
    // 
    // Sep6
    // 
    this.Sep6.Name = "Sep6";
    this.Sep6.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
    // 
    // NewButton
    // 
    this.NewButton.ImageIndex = 4;
    this.NewButton.Name = "NewButton";
    this.NewButton.Text = "New";
    // 
    // DeleteButton
    // 
    this.DeleteButton.ImageIndex = 3;
    this.DeleteButton.Name = "DeleteButton";
    this.DeleteButton.Text = "Delete";
    // 
    // SaveButton
    // 
    this.SaveButton.ImageIndex = 7;
    this.SaveButton.Name = "SaveButton";
    this.SaveButton.Text = "Save";
    // 
    // Sep8
    // 
    this.Sep8.Name = "Sep8";
    this.Sep8.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
    // 
    // Sep9
    // 
    this.Sep9.Name = "Sep9";
    this.Sep9.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
    // 
    // Sep10
    // 
    this.Sep10.Name = "Sep10";
    this.Sep10.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
    // 
    // ExitButton
    // 
    this.ExitButton.ImageIndex = 5;
    this.ExitButton.Name = "ExitButton";
    this.ExitButton.Text = "Exit";
    // 
    // Sep11
    // 
    this.Sep11.Name = "Sep11";
    this.Sep11.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
    // 
    // ExpandButton
    // 
    this.ExpandButton.Name = "ExpandButton";
    // 
    // ToolImages
    // 
    this.ToolImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ToolImages.ImageStream")));
    this.ToolImages.TransparentColor = System.Drawing.Color.Transparent;
    this.ToolImages.Images.SetKeyName(0, "");
    this.ToolImages.Images.SetKeyName(1, "");
    this.ToolImages.Images.SetKeyName(2, "");
    this.ToolImages.Images.SetKeyName(3, "");
    this.ToolImages.Images.SetKeyName(4, "");
    this.ToolImages.Images.SetKeyName(5, "");
    this.ToolImages.Images.SetKeyName(6, "");
    this.ToolImages.Images.SetKeyName(7, "");
    this.ToolImages.Images.SetKeyName(8, "Setup.ico");
    this.ToolImages.Images.SetKeyName(9, "Refresh.ico");
    // 
    // statusBar1
    // 
    this.statusBar1.Location = new System.Drawing.Point(0, 540);
    this.statusBar1.Name = "statusBar1";
    this.statusBar1.Size = new System.Drawing.Size(944, 21);
    this.statusBar1.TabIndex = 3;
    // 
    // MainTab
    // 
    this.MainTab.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
    this.MainTab.Controls.Add(this.tabIPAddress);
    this.MainTab.Controls.Add(this.tabLicense);
    this.MainTab.Controls.Add(this.tabConfiguration);
    this.MainTab.Location = new System.Drawing.Point(0, 49);
    this.MainTab.Name = "MainTab";
    this.MainTab.SelectedIndex = 0;
    this.MainTab.Size = new System.Drawing.Size(944, 513);
    this.MainTab.TabIndex = 4;
    this.MainTab.SelectedIndexChanged += new System.EventHandler(this.MainTab_SelectedIndexChanged);
    // 
    // tabIPAddress
    // 
    this.tabIPAddress.Controls.Add(this.EZServerConfigGB);
    this.tabIPAddress.Controls.Add(this.EZClientConfigGB);
    this.tabIPAddress.Location = new System.Drawing.Point(4, 22);
    this.tabIPAddress.Name = "tabIPAddress";
    this.tabIPAddress.Size = new System.Drawing.Size(936, 487);
    this.tabIPAddress.TabIndex = 2;
    this.tabIPAddress.Text = "IP Address";
    this.tabIPAddress.UseVisualStyleBackColor = true;
    // 
    // EZServerConfigGB
    // 
    this.EZServerConfigGB.Controls.Add(this.EZServerDeviceNameTB);
    this.EZServerConfigGB.Controls.Add(this.EZServerResetBN);
    this.EZServerConfigGB.Controls.Add(this.EZServerSaveBN);
    this.EZServerConfigGB.Controls.Add(this.SubNetMaskLB);
    this.EZServerConfigGB.Controls.Add(this.EZServerReloadBN);
    this.EZServerConfigGB.Controls.Add(this.EZServerSubnetMaskTB);
    this.EZServerConfigGB.Controls.Add(this.DNSServerLB);
    this.EZServerConfigGB.Controls.Add(this.GatewayLB);
    this.EZServerConfigGB.Controls.Add(this.IPAddressLB);
    this.EZServerConfigGB.Controls.Add(this.DeviceNameLB);
    this.EZServerConfigGB.Controls.Add(this.EZServerDHCPCB);
    this.EZServerConfigGB.Controls.Add(this.EZServerDNSTB);
    this.EZServerConfigGB.Controls.Add(this.EZServerGatewayTB);
    this.EZServerConfigGB.Controls.Add(this.EZServerIPAddress);
    this.EZServerConfigGB.Location = new System.Drawing.Point(12, 193);
    this.EZServerConfigGB.Name = "EZServerConfigGB";
    this.EZServerConfigGB.Size = new System.Drawing.Size(906, 276);
    this.EZServerConfigGB.TabIndex = 6;
    this.EZServerConfigGB.TabStop = false;
    this.EZServerConfigGB.Text = "EZForecourt server TCP/IP Configuration";
    // 
    // EZServerDeviceNameTB
    // 
    this.EZServerDeviceNameTB.Location = new System.Drawing.Point(235, 41);
    this.EZServerDeviceNameTB.Mask = "aaaaaaaaaaaaa";
    this.EZServerDeviceNameTB.Name = "EZServerDeviceNameTB";
    this.EZServerDeviceNameTB.Size = new System.Drawing.Size(106, 20);
    this.EZServerDeviceNameTB.TabIndex = 11;
    // 
    // EZServerResetBN
    // 
    this.EZServerResetBN.Location = new System.Drawing.Point(252, 233);
    this.EZServerResetBN.Name = "EZServerResetBN";
    this.EZServerResetBN.Size = new System.Drawing.Size(88, 25);
    this.EZServerResetBN.TabIndex = 20;
    this.EZServerResetBN.Text = "Reset";
    this.EZServerResetBN.UseVisualStyleBackColor = true;
    this.EZServerResetBN.Click += new System.EventHandler(this.EZServerResetBN_Click);
    // 
    // EZServerSaveBN
    // 
    this.EZServerSaveBN.Location = new System.Drawing.Point(137, 233);
    this.EZServerSaveBN.Name = "EZServerSaveBN";
    this.EZServerSaveBN.Size = new System.Drawing.Size(88, 25);
    this.EZServerSaveBN.TabIndex = 11;
    this.EZServerSaveBN.Text = "Save";
    this.EZServerSaveBN.UseVisualStyleBackColor = true;
    this.EZServerSaveBN.Click += new System.EventHandler(this.EZServerSaveBN_Click);
    // 
    // SubNetMaskLB
    // 
    this.SubNetMaskLB.AutoSize = true;
    this.SubNetMaskLB.Location = new System.Drawing.Point(105, 134);
    this.SubNetMaskLB.Name = "SubNetMaskLB";
    this.SubNetMaskLB.Size = new System.Drawing.Size(69, 13);
    this.SubNetMaskLB.TabIndex = 19;
    this.SubNetMaskLB.Text = "Subnet mask";
    // 
    // EZServerReloadBN
    // 
    this.EZServerReloadBN.Location = new System.Drawing.Point(23, 233);
    this.EZServerReloadBN.Name = "EZServerReloadBN";
    this.EZServerReloadBN.Size = new System.Drawing.Size(88, 25);
    this.EZServerReloadBN.TabIndex = 10;
    this.EZServerReloadBN.Text = "Reload";
    this.EZServerReloadBN.UseVisualStyleBackColor = true;
    this.EZServerReloadBN.Click += new System.EventHandler(this.EZServerReloadBN_Click);
    // 
    // EZServerSubnetMaskTB
    // 
    this.EZServerSubnetMaskTB.Location = new System.Drawing.Point(234, 131);
    this.EZServerSubnetMaskTB.Mask = "999.999.999.999";
    this.EZServerSubnetMaskTB.Name = "EZServerSubnetMaskTB";
    this.EZServerSubnetMaskTB.Size = new System.Drawing.Size(106, 20);
    this.EZServerSubnetMaskTB.TabIndex = 18;
    // 
    // DNSServerLB
    // 
    this.DNSServerLB.AutoSize = true;
    this.DNSServerLB.Location = new System.Drawing.Point(105, 197);
    this.DNSServerLB.Name = "DNSServerLB";
    this.DNSServerLB.Size = new System.Drawing.Size(65, 13);
    this.DNSServerLB.TabIndex = 17;
    this.DNSServerLB.Text = "DNS Server";
    // 
    // GatewayLB
    // 
    this.GatewayLB.AutoSize = true;
    this.GatewayLB.Location = new System.Drawing.Point(105, 166);
    this.GatewayLB.Name = "GatewayLB";
    this.GatewayLB.Size = new System.Drawing.Size(49, 13);
    this.GatewayLB.TabIndex = 16;
    this.GatewayLB.Text = "Gateway";
    // 
    // IPAddressLB
    // 
    this.IPAddressLB.AutoSize = true;
    this.IPAddressLB.Location = new System.Drawing.Point(105, 103);
    this.IPAddressLB.Name = "IPAddressLB";
    this.IPAddressLB.Size = new System.Drawing.Size(57, 13);
    this.IPAddressLB.TabIndex = 15;
    this.IPAddressLB.Text = "IP address";
    // 
    // DeviceNameLB
    // 
    this.DeviceNameLB.AutoSize = true;
    this.DeviceNameLB.Location = new System.Drawing.Point(105, 44);
    this.DeviceNameLB.Name = "DeviceNameLB";
    this.DeviceNameLB.Size = new System.Drawing.Size(70, 13);
    this.DeviceNameLB.TabIndex = 14;
    this.DeviceNameLB.Text = "Device name";
    // 
    // EZServerDHCPCB
    // 
    this.EZServerDHCPCB.AutoSize = true;
    this.EZServerDHCPCB.Location = new System.Drawing.Point(235, 72);
    this.EZServerDHCPCB.Name = "EZServerDHCPCB";
    this.EZServerDHCPCB.Size = new System.Drawing.Size(59, 17);
    this.EZServerDHCPCB.TabIndex = 13;
    this.EZServerDHCPCB.Text = "DHCP ";
    this.EZServerDHCPCB.UseVisualStyleBackColor = true;
    this.EZServerDHCPCB.CheckedChanged += new System.EventHandler(this.EZServerDHCPCB_CheckedChanged);
    // 
    // EZServerDNSTB
    // 
    this.EZServerDNSTB.Location = new System.Drawing.Point(234, 193);
    this.EZServerDNSTB.Mask = "999.999.999.999";
    this.EZServerDNSTB.Name = "EZServerDNSTB";
    this.EZServerDNSTB.Size = new System.Drawing.Size(106, 20);
    this.EZServerDNSTB.TabIndex = 12;
    // 
    // EZServerGatewayTB
    // 
    this.EZServerGatewayTB.Location = new System.Drawing.Point(234, 162);
    this.EZServerGatewayTB.Mask = "999.999.999.999";
    this.EZServerGatewayTB.Name = "EZServerGatewayTB";
    this.EZServerGatewayTB.Size = new System.Drawing.Size(106, 20);
    this.EZServerGatewayTB.TabIndex = 11;
    // 
    // EZServerIPAddress
    // 
    this.EZServerIPAddress.Location = new System.Drawing.Point(234, 100);
    this.EZServerIPAddress.Mask = "999.999.999.999";
    this.EZServerIPAddress.Name = "EZServerIPAddress";
    this.EZServerIPAddress.Size = new System.Drawing.Size(106, 20);
    this.EZServerIPAddress.TabIndex = 10;
    // 
    // EZClientConfigGB
    // 
    this.EZClientConfigGB.Controls.Add(this.EZClientDeviceNameTB);
    this.EZClientConfigGB.Controls.Add(this.EZClientConnectBN);
    this.EZClientConfigGB.Controls.Add(this.EZClientSaveBN);
    this.EZClientConfigGB.Controls.Add(this.EZClientReloadBN);
    this.EZClientConfigGB.Controls.Add(this.VisionDefBN);
    this.EZClientConfigGB.Controls.Add(this.EZForecourtPlusDefBN);
    this.EZClientConfigGB.Controls.Add(this.EZClientIPAddressTB);
    this.EZClientConfigGB.Controls.Add(this.IPFixedRB);
    this.EZClientConfigGB.Controls.Add(this.IPByNameRB);
    this.EZClientConfigGB.Controls.Add(this.IPLocalRB);
    this.EZClientConfigGB.Location = new System.Drawing.Point(12, 13);
    this.EZClientConfigGB.Name = "EZClientConfigGB";
    this.EZClientConfigGB.Size = new System.Drawing.Size(906, 162);
    this.EZClientConfigGB.TabIndex = 5;
    this.EZClientConfigGB.TabStop = false;
    this.EZClientConfigGB.Text = "EZForecourt client TCP/IP configuration ";
    // 
    // EZClientDeviceNameTB
    // 
    this.EZClientDeviceNameTB.Location = new System.Drawing.Point(235, 51);
    this.EZClientDeviceNameTB.Mask = "aaaaaaaaaaaaa";
    this.EZClientDeviceNameTB.Name = "EZClientDeviceNameTB";
    this.EZClientDeviceNameTB.Size = new System.Drawing.Size(106, 20);
    this.EZClientDeviceNameTB.TabIndex = 10;
    // 
    // EZClientConnectBN
    // 
    this.EZClientConnectBN.Location = new System.Drawing.Point(252, 120);
    this.EZClientConnectBN.Name = "EZClientConnectBN";
    this.EZClientConnectBN.Size = new System.Drawing.Size(88, 25);
    this.EZClientConnectBN.TabIndex = 9;
    this.EZClientConnectBN.Text = "Connect";
    this.EZClientConnectBN.UseVisualStyleBackColor = true;
    this.EZClientConnectBN.Click += new System.EventHandler(this.EZClientConnectBN_Click);
    // 
    // EZClientSaveBN
    // 
    this.EZClientSaveBN.Location = new System.Drawing.Point(137, 120);
    this.EZClientSaveBN.Name = "EZClientSaveBN";
    this.EZClientSaveBN.Size = new System.Drawing.Size(88, 25);
    this.EZClientSaveBN.TabIndex = 8;
    this.EZClientSaveBN.Text = "Save";
    this.EZClientSaveBN.UseVisualStyleBackColor = true;
    this.EZClientSaveBN.Click += new System.EventHandler(this.EZClientSaveBN_Click);
    // 
    // EZClientReloadBN
    // 
    this.EZClientReloadBN.Location = new System.Drawing.Point(23, 120);
    this.EZClientReloadBN.Name = "EZClientReloadBN";
    this.EZClientReloadBN.Size = new System.Drawing.Size(88, 25);
    this.EZClientReloadBN.TabIndex = 7;
    this.EZClientReloadBN.Text = "Reload";
    this.EZClientReloadBN.UseVisualStyleBackColor = true;
    this.EZClientReloadBN.Click += new System.EventHandler(this.EZClientReloadBN_Click);
    // 
    // VisionDefBN
    // 
    this.VisionDefBN.Location = new System.Drawing.Point(465, 52);
    this.VisionDefBN.Name = "VisionDefBN";
    this.VisionDefBN.Size = new System.Drawing.Size(65, 46);
    this.VisionDefBN.TabIndex = 6;
    this.VisionDefBN.Text = "Vision Default";
    this.VisionDefBN.UseVisualStyleBackColor = true;
    this.VisionDefBN.Click += new System.EventHandler(this.VisionDefBN_Click);
    // 
    // EZForecourtPlusDefBN
    // 
    this.EZForecourtPlusDefBN.Location = new System.Drawing.Point(367, 51);
    this.EZForecourtPlusDefBN.Name = "EZForecourtPlusDefBN";
    this.EZForecourtPlusDefBN.Size = new System.Drawing.Size(82, 47);
    this.EZForecourtPlusDefBN.TabIndex = 5;
    this.EZForecourtPlusDefBN.Text = " EZForecourt PLUS/2GS Default";
    this.EZForecourtPlusDefBN.UseVisualStyleBackColor = true;
    this.EZForecourtPlusDefBN.Click += new System.EventHandler(this.EZForecourtPlusDefBN_Click);
    // 
    // EZClientIPAddressTB
    // 
    this.EZClientIPAddressTB.Location = new System.Drawing.Point(234, 78);
    this.EZClientIPAddressTB.Mask = "999.999.999.999";
    this.EZClientIPAddressTB.Name = "EZClientIPAddressTB";
    this.EZClientIPAddressTB.Size = new System.Drawing.Size(106, 20);
    this.EZClientIPAddressTB.TabIndex = 3;
    // 
    // IPFixedRB
    // 
    this.IPFixedRB.AutoSize = true;
    this.IPFixedRB.Location = new System.Drawing.Point(19, 80);
    this.IPFixedRB.Name = "IPFixedRB";
    this.IPFixedRB.Size = new System.Drawing.Size(107, 17);
    this.IPFixedRB.TabIndex = 2;
    this.IPFixedRB.TabStop = true;
    this.IPFixedRB.Text = "Fixed IP Address ";
    this.IPFixedRB.UseVisualStyleBackColor = true;
    this.IPFixedRB.CheckedChanged += new System.EventHandler(this.IPFixedRB_CheckedChanged);
    // 
    // IPByNameRB
    // 
    this.IPByNameRB.AutoSize = true;
    this.IPByNameRB.Location = new System.Drawing.Point(19, 52);
    this.IPByNameRB.Name = "IPByNameRB";
    this.IPByNameRB.Size = new System.Drawing.Size(189, 17);
    this.IPByNameRB.TabIndex = 1;
    this.IPByNameRB.TabStop = true;
    this.IPByNameRB.Text = "By Name ( DHCP server required ) ";
    this.IPByNameRB.UseVisualStyleBackColor = true;
    this.IPByNameRB.CheckedChanged += new System.EventHandler(this.IPByNameRB_CheckedChanged);
    // 
    // IPLocalRB
    // 
    this.IPLocalRB.AutoSize = true;
    this.IPLocalRB.Location = new System.Drawing.Point(19, 24);
    this.IPLocalRB.Name = "IPLocalRB";
    this.IPLocalRB.Size = new System.Drawing.Size(206, 17);
    this.IPLocalRB.TabIndex = 0;
    this.IPLocalRB.TabStop = true;
    this.IPLocalRB.Text = "Local IP address ( EZForecourt USB ) ";
    this.IPLocalRB.UseVisualStyleBackColor = true;
    this.IPLocalRB.CheckedChanged += new System.EventHandler(this.IPLocalRB_CheckedChanged);
    // 
    // tabLicense
    // 
    this.tabLicense.Controls.Add(this.LicenseKeyGB);
    this.tabLicense.Location = new System.Drawing.Point(4, 22);
    this.tabLicense.Name = "tabLicense";
    this.tabLicense.Padding = new System.Windows.Forms.Padding(3);
    this.tabLicense.Size = new System.Drawing.Size(936, 487);
    this.tabLicense.TabIndex = 1;
    this.tabLicense.Text = "License Key";
    this.tabLicense.UseVisualStyleBackColor = true;
    // 
    // LicenseKeyGB
    // 
    this.LicenseKeyGB.Controls.Add(this.VerifyKeyBN);
    this.LicenseKeyGB.Controls.Add(this.KeyStateLB);
    this.LicenseKeyGB.Controls.Add(this.LicenseStateTB);
    this.LicenseKeyGB.Controls.Add(this.SaveKeyBN);
    this.LicenseKeyGB.Controls.Add(this.ReloadKeyBN);
    this.LicenseKeyGB.Controls.Add(this.LicensedForLB);
    this.LicenseKeyGB.Controls.Add(this.LicenseSerialNoLB);
    this.LicenseKeyGB.Controls.Add(this.SerialNoLB);
    this.LicenseKeyGB.Controls.Add(this.ExpiryDateLB);
    this.LicenseKeyGB.Controls.Add(this.LicenseKeyLB);
    this.LicenseKeyGB.Controls.Add(this.LicensedForList);
    this.LicenseKeyGB.Controls.Add(this.SerialNoTB);
    this.LicenseKeyGB.Controls.Add(this.LicensedSerialNoTB);
    this.LicenseKeyGB.Controls.Add(this.ExpiryDateTB);
    this.LicenseKeyGB.Controls.Add(this.LicenseKeyTB);
    this.LicenseKeyGB.Location = new System.Drawing.Point(10, 16);
    this.LicenseKeyGB.Name = "LicenseKeyGB";
    this.LicenseKeyGB.Size = new System.Drawing.Size(380, 462);
    this.LicenseKeyGB.TabIndex = 26;
    this.LicenseKeyGB.TabStop = false;
    this.LicenseKeyGB.Text = "License Key Configuration ";
    // 
    // VerifyKeyBN
    // 
    this.VerifyKeyBN.Location = new System.Drawing.Point(137, 419);
    this.VerifyKeyBN.Name = "VerifyKeyBN";
    this.VerifyKeyBN.Size = new System.Drawing.Size(89, 25);
    this.VerifyKeyBN.TabIndex = 25;
    this.VerifyKeyBN.Text = "Verify";
    this.VerifyKeyBN.UseVisualStyleBackColor = true;
    this.VerifyKeyBN.Click += new System.EventHandler(this.VerifyKeyBN_Click);
    // 
    // KeyStateLB
    // 
    this.KeyStateLB.AutoSize = true;
    this.KeyStateLB.Location = new System.Drawing.Point(15, 161);
    this.KeyStateLB.Name = "KeyStateLB";
    this.KeyStateLB.Size = new System.Drawing.Size(75, 13);
    this.KeyStateLB.TabIndex = 24;
    this.KeyStateLB.Text = "License State ";
    // 
    // LicenseStateTB
    // 
    this.LicenseStateTB.Location = new System.Drawing.Point(139, 158);
    this.LicenseStateTB.Name = "LicenseStateTB";
    this.LicenseStateTB.ReadOnly = true;
    this.LicenseStateTB.Size = new System.Drawing.Size(190, 20);
    this.LicenseStateTB.TabIndex = 23;
    // 
    // SaveKeyBN
    // 
    this.SaveKeyBN.Location = new System.Drawing.Point(238, 419);
    this.SaveKeyBN.Name = "SaveKeyBN";
    this.SaveKeyBN.Size = new System.Drawing.Size(89, 25);
    this.SaveKeyBN.TabIndex = 22;
    this.SaveKeyBN.Text = "Save";
    this.SaveKeyBN.UseVisualStyleBackColor = true;
    this.SaveKeyBN.Click += new System.EventHandler(this.SaveKeyBN_Click);
    // 
    // ReloadKeyBN
    // 
    this.ReloadKeyBN.Location = new System.Drawing.Point(36, 419);
    this.ReloadKeyBN.Name = "ReloadKeyBN";
    this.ReloadKeyBN.Size = new System.Drawing.Size(89, 25);
    this.ReloadKeyBN.TabIndex = 21;
    this.ReloadKeyBN.Text = "Reload";
    this.ReloadKeyBN.UseVisualStyleBackColor = true;
    this.ReloadKeyBN.Click += new System.EventHandler(this.ReloadKeyBN_Click);
    // 
    // LicensedForLB
    // 
    this.LicensedForLB.AutoSize = true;
    this.LicensedForLB.Location = new System.Drawing.Point(15, 213);
    this.LicensedForLB.Name = "LicensedForLB";
    this.LicensedForLB.Size = new System.Drawing.Size(71, 13);
    this.LicensedForLB.TabIndex = 20;
    this.LicensedForLB.Text = "Licensed For ";
    // 
    // LicenseSerialNoLB
    // 
    this.LicenseSerialNoLB.AutoSize = true;
    this.LicenseSerialNoLB.Location = new System.Drawing.Point(15, 128);
    this.LicenseSerialNoLB.Name = "LicenseSerialNoLB";
    this.LicenseSerialNoLB.Size = new System.Drawing.Size(93, 13);
    this.LicenseSerialNoLB.TabIndex = 19;
    this.LicenseSerialNoLB.Text = "License Serial No.";
    // 
    // SerialNoLB
    // 
    this.SerialNoLB.AutoSize = true;
    this.SerialNoLB.Location = new System.Drawing.Point(15, 95);
    this.SerialNoLB.Name = "SerialNoLB";
    this.SerialNoLB.Size = new System.Drawing.Size(53, 13);
    this.SerialNoLB.TabIndex = 18;
    this.SerialNoLB.Text = "Serial No.";
    // 
    // ExpiryDateLB
    // 
    this.ExpiryDateLB.AutoSize = true;
    this.ExpiryDateLB.Location = new System.Drawing.Point(15, 62);
    this.ExpiryDateLB.Name = "ExpiryDateLB";
    this.ExpiryDateLB.Size = new System.Drawing.Size(61, 13);
    this.ExpiryDateLB.TabIndex = 17;
    this.ExpiryDateLB.Text = "Expiry Date";
    // 
    // LicenseKeyLB
    // 
    this.LicenseKeyLB.AutoSize = true;
    this.LicenseKeyLB.Location = new System.Drawing.Point(15, 29);
    this.LicenseKeyLB.Name = "LicenseKeyLB";
    this.LicenseKeyLB.Size = new System.Drawing.Size(65, 13);
    this.LicenseKeyLB.TabIndex = 16;
    this.LicenseKeyLB.Text = "License Key";
    // 
    // LicensedForList
    // 
    this.LicensedForList.FormattingEnabled = true;
    this.LicensedForList.Location = new System.Drawing.Point(139, 204);
    this.LicensedForList.Name = "LicensedForList";
    this.LicensedForList.Size = new System.Drawing.Size(189, 186);
    this.LicensedForList.TabIndex = 15;
    // 
    // SerialNoTB
    // 
    this.SerialNoTB.Location = new System.Drawing.Point(139, 92);
    this.SerialNoTB.Name = "SerialNoTB";
    this.SerialNoTB.ReadOnly = true;
    this.SerialNoTB.Size = new System.Drawing.Size(109, 20);
    this.SerialNoTB.TabIndex = 14;
    // 
    // LicensedSerialNoTB
    // 
    this.LicensedSerialNoTB.Location = new System.Drawing.Point(139, 125);
    this.LicensedSerialNoTB.Name = "LicensedSerialNoTB";
    this.LicensedSerialNoTB.ReadOnly = true;
    this.LicensedSerialNoTB.Size = new System.Drawing.Size(109, 20);
    this.LicensedSerialNoTB.TabIndex = 13;
    // 
    // ExpiryDateTB
    // 
    this.ExpiryDateTB.Location = new System.Drawing.Point(139, 59);
    this.ExpiryDateTB.Name = "ExpiryDateTB";
    this.ExpiryDateTB.ReadOnly = true;
    this.ExpiryDateTB.Size = new System.Drawing.Size(190, 20);
    this.ExpiryDateTB.TabIndex = 12;
    // 
    // LicenseKeyTB
    // 
    this.LicenseKeyTB.Location = new System.Drawing.Point(139, 26);
    this.LicenseKeyTB.Mask = ">AAAA-AAAA-AAAA-AAAA-AAAA-AAAA";
    this.LicenseKeyTB.Name = "LicenseKeyTB";
    this.LicenseKeyTB.Size = new System.Drawing.Size(190, 20);
    this.LicenseKeyTB.TabIndex = 11;
    this.LicenseKeyTB.MaskInputRejected += new System.Windows.Forms.MaskInputRejectedEventHandler(this.LicenseKeyTB_MaskInputRejected);
    // 
    // tabConfiguration
    // 
    this.tabConfiguration.Controls.Add(this.Grid);
    this.tabConfiguration.Location = new System.Drawing.Point(4, 22);
    this.tabConfiguration.Name = "tabConfiguration";
    this.tabConfiguration.Padding = new System.Windows.Forms.Padding(3);
    this.tabConfiguration.Size = new System.Drawing.Size(936, 487);
    this.tabConfiguration.TabIndex = 0;
    this.tabConfiguration.Text = "Configuration";
    this.tabConfiguration.UseVisualStyleBackColor = true;
    // 
    // Grid
    // 
    this.Grid.AllowSorting = false;
    this.Grid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
    this.Grid.CaptionFont = new System.Drawing.Font("Arial Black", 12F);
    this.Grid.DataMember = "";
    this.Grid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
    this.Grid.Location = new System.Drawing.Point(3, 3);
    this.Grid.Name = "Grid";
    this.Grid.Size = new System.Drawing.Size(933, 484);
    this.Grid.TabIndex = 3;
    // 
    // MainForm
    // 
    this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
    this.ClientSize = new System.Drawing.Size(944, 561);
    this.Controls.Add(this.MainTab);
    this.Controls.Add(this.statusBar1);
    this.Controls.Add(this.ToolBar);
    this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
    this.Name = "MainForm";
    this.Load += new System.EventHandler(this.MainForm_Load);
    this.Activated += new System.EventHandler(this.MainForm_Activated);
    this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
    this.MainTab.ResumeLayout(false);
    this.tabIPAddress.ResumeLayout(false);
    this.EZServerConfigGB.ResumeLayout(false);
    this.EZServerConfigGB.PerformLayout();
    this.EZClientConfigGB.ResumeLayout(false);
    this.EZClientConfigGB.PerformLayout();
    this.tabLicense.ResumeLayout(false);
    this.LicenseKeyGB.ResumeLayout(false);
    this.LicenseKeyGB.PerformLayout();
    this.tabConfiguration.ResumeLayout(false);
    ((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
    this.ResumeLayout(false);
    this.PerformLayout();

    }

}
#endregion
}
