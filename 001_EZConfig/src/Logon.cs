/*
 * Implements the logon dialog: the user picks a logon type and enters a password, and OK sets
 * DialogResult and _logonType. For site users and managers, a three-digit key is derived from the
 * load-time clock, and the matching code is computed locally with a cosine formula. For the three
 * support types, the dialog connects to ServerName through EZClient, reads a stored SHA-256 hex
 * hash from EZLicense.ini, and compares the hashed input against it. If the stored value is too
 * short, the dialog asks for a new password and writes its hash back. The shared Password field
 * holds either the local code or the server hash, depending on the selected type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using EZTech;

namespace EZConfig
{
	public partial class Logon : Form
	{
		#region Variables
		private IContainer components;
		private TextBox PasswordTB;
		private Label PasswordLB;
		private TextBox KeyTB;
		private Label KeyLB;
		private Button OkBN;
		private Button CancelBN;
		private ComboBox LogonTypeCB;
		private Label LogonTypeLB;
        /// <summary>
        /// Stays INVALID_USER until a logon succeeds, and is reset to it after each failure.
        /// SetLogonType compares against it, so any selection after a failure is processed again.
        /// </summary>
        public ELogonType _logonType = ELogonType.INVALID_USER;
        private string ServerName = "";
        private string Password = "";
		private int _iSeed;
        private EZClient EZClient;
        private bool ConfirmPassword;
		#endregion

        /// <summary>
        /// The ref parameters are only read; the form keeps the client and server name for later
        /// connections.
        /// </summary>
        public Logon(ref EZClient ParentEZClient, ref string ParentServerName)
        {
            InitializeComponent();
            EZClient = ParentEZClient;
            ServerName = ParentServerName;
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(Logon));
			PasswordTB = new TextBox();
			PasswordLB = new Label();
			KeyTB = new TextBox();
			KeyLB = new Label();
			OkBN = new Button();
			CancelBN = new Button();
			LogonTypeCB = new ComboBox();
			LogonTypeLB = new Label();
			SuspendLayout();
			// PasswordTB
			PasswordTB.Location = new Point(122, 103);
			PasswordTB.Margin = new Padding(2);
			PasswordTB.MaxLength = 4;
			PasswordTB.Name = "PasswordTB";
			PasswordTB.PasswordChar = '*';
			PasswordTB.Size = new Size(91, 20);
			PasswordTB.TabIndex = 1;
			PasswordTB.UseSystemPasswordChar = true;
			// PasswordLB
			PasswordLB.AutoSize = true;
			PasswordLB.Location = new Point(9, 107);
			PasswordLB.Margin = new Padding(2, 0, 2, 0);
			PasswordLB.Name = "PasswordLB";
			PasswordLB.Size = new Size(56, 13);
			PasswordLB.TabIndex = 1;
			PasswordLB.Text = "Password ";
			PasswordLB.TextAlign = ContentAlignment.MiddleCenter;
			// KeyTB
			KeyTB.Location = new Point(122, 76);
			KeyTB.Margin = new Padding(2);
			KeyTB.MaxLength = 4;
			KeyTB.Name = "KeyTB";
			KeyTB.ReadOnly = true;
			KeyTB.Size = new Size(91, 20);
			KeyTB.TabIndex = 2;
			KeyTB.TabStop = false;
			KeyTB.Text = "Test";
			// KeyLB
			KeyLB.AutoSize = true;
			KeyLB.Location = new Point(9, 78);
			KeyLB.Margin = new Padding(2, 0, 2, 0);
			KeyLB.Name = "KeyLB";
			KeyLB.Size = new Size(25, 13);
			KeyLB.TabIndex = 3;
			KeyLB.Text = "Key";
			KeyLB.TextAlign = ContentAlignment.TopRight;
			// OkBN
			OkBN.Location = new Point(139, 133);
			OkBN.Margin = new Padding(2);
			OkBN.Name = "OkBN";
			OkBN.Size = new Size(74, 24);
			OkBN.TabIndex = 2;
			OkBN.Text = "OK";
			OkBN.UseVisualStyleBackColor = true;
			OkBN.Click += new EventHandler(OkBN_Click);
			// CancelBN
			CancelBN.DialogResult = DialogResult.Cancel;
			CancelBN.Location = new Point(9, 133);
			CancelBN.Margin = new Padding(2);
			CancelBN.Name = "CancelBN";
			CancelBN.Size = new Size(65, 24);
			CancelBN.TabIndex = 3;
			CancelBN.Text = "Cancel";
			CancelBN.UseVisualStyleBackColor = true;
			// LogonTypeCB
			LogonTypeCB.DropDownStyle = ComboBoxStyle.DropDownList;
			LogonTypeCB.FormattingEnabled = true;
			LogonTypeCB.Location = new Point(9, 37);
			LogonTypeCB.Name = "LogonTypeCB";
			LogonTypeCB.Size = new Size(204, 21);
			LogonTypeCB.TabIndex = 4;
			LogonTypeCB.SelectedIndexChanged += new EventHandler(LogonTypeCB_SelectedIndexChanged);
			// LogonTypeLB
			LogonTypeLB.AutoSize = true;
			LogonTypeLB.Location = new Point(9, 12);
			LogonTypeLB.Name = "LogonTypeLB";
			LogonTypeLB.Size = new Size(60, 13);
			LogonTypeLB.TabIndex = 5;
			LogonTypeLB.Text = "Logon type";
			// Logon
			AcceptButton = OkBN;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = CancelBN;
			ClientSize = new Size(225, 170);
			ControlBox = false;
			Controls.Add(LogonTypeLB);
			Controls.Add(LogonTypeCB);
			Controls.Add(CancelBN);
			Controls.Add(OkBN);
			Controls.Add(KeyLB);
			Controls.Add(KeyTB);
			Controls.Add(PasswordLB);
			Controls.Add(PasswordTB);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Icon = (Icon)resources.GetObject("$this.Icon");
			Margin = new Padding(2);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "Logon";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "EZConfig Logon";
			Load += new EventHandler(Logon_Load);
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// Maps each support logon type to its key in the Application section of EZLicense.ini.
		/// Site types and any other value fall through to the default key.
		/// </summary>
		private string GetPasswordKey(ELogonType LogonType)
		{
			switch(LogonType)
			{
				case ELogonType.INSTALLER_MAINTENANCE:
					return "TechnicianPassword";

				case ELogonType.MVC_TECHNICAL_SUPPORT:
					return "MVCPassword";

				case ELogonType.EZTECH_TECHNICAL_SUPPORT:
					return "EZTechSupportPassword";

				default:
					return "EZConfigPassword";
			}
		}

		/// <summary>
		/// Opens a temporary session, reads the value into Password, and logs off. A nonzero code
		/// from the logon is returned at once, with no logoff call.
		/// </summary>
		public int GetServerPassword(ELogonType LogonType, ref string Password)
		{
            int iRetCode = EZClient.InternalClientLogon(75,
                                                        (short)1,
                                                        "EZConfig", (short)9,
                                                        "XXXX-XXXX-XXXX-XXXX-XXXX-XXXX", 0, ServerName,
                                                        (short)5123, (short)5124,
                                                        5000);
            if (iRetCode != 0)
            {
                return iRetCode;
            }
            iRetCode = EZClient.GetIniValueEx("EZLicense.ini", "Application", GetPasswordKey(LogonType),
                                              ref Password);
            EZClient.ClientLogoff();
            return iRetCode;
		}

		/// <summary>
		/// Uses the same session pattern as GetServerPassword but writes the value. Callers pass
		/// the already hashed password.
		/// </summary>
		public int SetServerPassword(ELogonType LogonType, string Password)
		{
            int iRetCode = EZClient.InternalClientLogon(75,
                                                        (short)1,
                                                        "EZConfig", (short)9,
                                                        "XXXX-XXXX-XXXX-XXXX-XXXX-XXXX", 0, ServerName,
                                                        (short)5123, (short)5124,
                                                        5000);
            if (iRetCode != 0)
            {
                return iRetCode;
            }
            iRetCode = EZClient.SetIniValueEx("EZLicense.ini", "Application", GetPasswordKey(LogonType),
                                              Password);
            EZClient.ClientLogoff();
            return iRetCode;
		}

        /// <summary>
        /// Returns 64 lower-case hex characters, for example the SHA-256 of the UTF-8 bytes with
        /// the dashes removed, in the same form as the stored value it is compared with.
        /// </summary>
        private static string getHash(string text)
        {
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                var hashedBytes = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text));
                return BitConverter.ToString(hashedBytes).Replace("-", "").ToLower();
            }
        }

		private void OkBN_Click(object sender, EventArgs e)
		{
			string pw = PasswordTB.Text;
			// This cast relies on the item order added in Logon_Load lining up with ELogonType's
			// numbering.
			_logonType = (ELogonType)LogonTypeCB.SelectedIndex;
			switch(_logonType)
			{
				case ELogonType.SITE_USER:
				case ELogonType.SITE_MANAGER:
					// Site types compare the plain input with the three-digit code computed in
					// SetLogonType.
					if (pw == Password)
					{
						DialogResult = DialogResult.OK;
						return;
					}
					break;

				case ELogonType.INSTALLER_MAINTENANCE:
				case ELogonType.MVC_TECHNICAL_SUPPORT:
				case ELogonType.EZTECH_TECHNICAL_SUPPORT:
					if (ConfirmPassword)
					{
						string pw2;
						pw2 = KeyTB.Text;
						// In new-password mode, KeyTB holds the new password and PasswordTB its
						// confirmation. Both must match, be at least 4 characters long, and be
						// saved successfully.
						if ((pw2.Length >= 4) && (pw == pw2) && (SetServerPassword(_logonType, getHash(pw2)) == 0))
						{
							DialogResult = DialogResult.OK;
							return;
						}
					}
					else
					{
						if (getHash(pw) == Password)
						{
							DialogResult = DialogResult.OK;
							return;
						}                        
					}
					MessageBox.Show(this, MainForm.GetString(MainForm.StrID.PasswordInvalid_ERR), "EZconfig logon", MessageBoxButtons.OK, MessageBoxIcon.Exclamation); 
					// Setting DialogResult on a modal form closes it, so any failure ends the
					// dialog rather than allowing a retry.
					DialogResult = DialogResult.Cancel;
					_logonType = ELogonType.INVALID_USER;
					return;
			}
			MessageBox.Show(MainForm.GetString(MainForm.StrID.PasswordInvalid_ERR), "EZconfig logon", MessageBoxButtons.OK, MessageBoxIcon.Hand); 
			DialogResult = DialogResult.Cancel;
			_logonType = ELogonType.INVALID_USER;
		}

		private void Logon_Load(object sender, EventArgs e)
		{
			// Seed 0 forces at least one pass. The sum reduces to the millisecond value from 0 to
			// 999, and the loop redraws while it is 0, 360 or 720.
			_iSeed = 0;
			while((_iSeed % 360) == 0)
			{
				DateTime dt = DateTime.Now;
				_iSeed = (dt.Millisecond + (dt.Second * 1000) + 10000) % 1000;
			}
			OkBN.Text = MainForm.GetString(MainForm.StrID.OK_STR);
			CancelBN.Text = MainForm.GetString(MainForm.StrID.Cancel_STR);
			LogonTypeLB.Text = MainForm.GetString(MainForm.StrID.LogonType_STR);
			LogonTypeCB.Items.Clear();
			LogonTypeCB.Items.Add(MainForm.GetString(MainForm.StrID.SiteUser_STR));
			LogonTypeCB.Items.Add(MainForm.GetString(MainForm.StrID.SiteManager_STR));
			LogonTypeCB.Items.Add(MainForm.GetString(MainForm.StrID.Installer_STR));
			LogonTypeCB.Items.Add(MainForm.GetString(MainForm.StrID.MVCInstaller_STR));
			LogonTypeCB.Items.Add(MainForm.GetString(MainForm.StrID.EZTechSupport_STR));
			// Setting the index raises SelectedIndexChanged and runs SetLogonType. _iSeed must
			// therefore be set before this line.
			LogonTypeCB.SelectedIndex = 0;
		}
		 
		private void SetLogonType(ELogonType LogonType)
		{
			// Reselecting the current type does nothing, so the key and code are not recomputed.
			if(LogonType == _logonType)
				return;
			_logonType = LogonType;
			switch(_logonType)
			{
				case ELogonType.SITE_USER:
				case ELogonType.SITE_MANAGER:
					// This takes |cos(seed°)|·1000 − 0.5, rounded and taken mod 1000. For seed 60,
					// it gives about 499.5, which rounds to 500, so the code is "500" while the
					// key shows "060".
					int iCode = Convert.ToInt32((Math.Abs(Math.Cos(Convert.ToDouble(_iSeed) * Math.PI * 2 / 360)) * 1000) - 0.5) % 1000;
					Password = iCode.ToString().PadLeft(3, '0');
					KeyLB.Text = MainForm.GetString(MainForm.StrID.Key_STR);
					PasswordLB.Text = MainForm.GetString(MainForm.StrID.Password_STR);
					KeyTB.Visible = true;
					KeyTB.ReadOnly = true;
					KeyTB.PasswordChar = '\0';
					KeyTB.MaxLength = 4;
					KeyTB.UseSystemPasswordChar = false;
					KeyTB.Text = _iSeed.ToString().PadLeft(3, '0');
					PasswordTB.MaxLength = 4;
					PasswordTB.Text = "";
					PasswordTB.Focus();
                    ConfirmPassword = false;
					break;

				case ELogonType.INSTALLER_MAINTENANCE:
				case ELogonType.MVC_TECHNICAL_SUPPORT:
				case ELogonType.EZTECH_TECHNICAL_SUPPORT:
					Password = "";
					// A nonzero code ends the dialog. Code 9 is reported as already logged on, and
					// any other code as a failed connection.
					int iRetCode = GetServerPassword(LogonType, ref Password);
					if (iRetCode == 0)
					{
						// A stored value under 4 characters, such as an empty one, switches the
						// dialog into new-password mode.
						if (Password.Length < 4)
						{
							Password = "";
							KeyTB.Visible = true;
							KeyTB.ReadOnly = false;
							KeyTB.PasswordChar = '*';
							KeyTB.MaxLength = 10;
							KeyTB.UseSystemPasswordChar = true;
							KeyTB.Text = "";
							KeyLB.Text = MainForm.GetString(MainForm.StrID.NewPassword_STR);
							PasswordLB.Text = MainForm.GetString(MainForm.StrID.ConfirmPassword_STR);
                            ConfirmPassword = true;
							KeyTB.Focus();
						}
						else
						{
							KeyTB.ReadOnly = true;
							KeyTB.UseSystemPasswordChar = false;
							KeyTB.Visible = false;
							KeyTB.Text = "";
							KeyLB.Text = "";
							PasswordLB.Text = MainForm.GetString(MainForm.StrID.Password_STR);
                            ConfirmPassword = false;
							PasswordTB.Focus();
						}
						PasswordTB.MaxLength = 10;
						PasswordTB.Text = "";
					}
					else
					{
						if (iRetCode == 9)
						{
							MessageBox.Show(this, MainForm.GetString(MainForm.StrID.AlreadyLoggedOn_ERR), "EZconfig logon", MessageBoxButtons.OK, MessageBoxIcon.Exclamation); 
						}
						else
						{
							MessageBox.Show(this, MainForm.GetString(MainForm.StrID.FailedToConnect_ERR), "EZconfig logon", MessageBoxButtons.OK, MessageBoxIcon.Exclamation); 
						}
						DialogResult = DialogResult.Cancel;
						_logonType = ELogonType.INVALID_USER;
					}
					break;
			}
		}

		private void LogonTypeCB_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The selected index is passed straight through as the logon type, with the same
			// ordering assumption as OkBN_Click.
			SetLogonType((ELogonType)LogonTypeCB.SelectedIndex);
		}
	}
}
