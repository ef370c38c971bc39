namespace EZPriceSign
{
  partial class MainForm
  {
    private System.ComponentModel.IContainer components = null;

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
      this.PriceValueTB1A = new System.Windows.Forms.TextBox();
      this.PriceLinkCB1A = new System.Windows.Forms.ComboBox();
      this.mainMenuStrip = new System.Windows.Forms.MenuStrip();
      this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.fixedPriceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.hosePriceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.gradePriceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.mirrorPricesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.format0dToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.format1dToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.format2dToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.format3dToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.onOffTimeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.actionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.turnOffToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.discardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.PriceLinkCB1B = new System.Windows.Forms.ComboBox();
      this.PriceValueTB1B = new System.Windows.Forms.TextBox();
      this.PriceLinkCB2B = new System.Windows.Forms.ComboBox();
      this.PriceValueTB2B = new System.Windows.Forms.TextBox();
      this.PriceLinkCB2A = new System.Windows.Forms.ComboBox();
      this.PriceValueTB2A = new System.Windows.Forms.TextBox();
      this.PriceLinkCB3B = new System.Windows.Forms.ComboBox();
      this.PriceValueTB3B = new System.Windows.Forms.TextBox();
      this.PriceLinkCB3A = new System.Windows.Forms.ComboBox();
      this.PriceValueTB3A = new System.Windows.Forms.TextBox();
      this.PriceLinkCB4B = new System.Windows.Forms.ComboBox();
      this.PriceValueTB4B = new System.Windows.Forms.TextBox();
      this.PriceLinkCB4A = new System.Windows.Forms.ComboBox();
      this.PriceValueTB4A = new System.Windows.Forms.TextBox();
      this.PriceLinkCB5B = new System.Windows.Forms.ComboBox();
      this.PriceValueTB5B = new System.Windows.Forms.TextBox();
      this.PriceLinkCB5A = new System.Windows.Forms.ComboBox();
      this.PriceValueTB5A = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.label6 = new System.Windows.Forms.Label();
      this.label7 = new System.Windows.Forms.Label();
      this.label8 = new System.Windows.Forms.Label();
      this.label9 = new System.Windows.Forms.Label();
      this.label10 = new System.Windows.Forms.Label();
      this.mainMenuStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // PriceValueTB1A
      // 
      this.PriceValueTB1A.Location = new System.Drawing.Point(50, 40);
      this.PriceValueTB1A.MaxLength = 5;
      this.PriceValueTB1A.Name = "PriceValueTB1A";
      this.PriceValueTB1A.Size = new System.Drawing.Size(218, 20);
      this.PriceValueTB1A.TabIndex = 1;
      this.PriceValueTB1A.TextChanged += new System.EventHandler(this.PriceValueTB_TextChanged);
      // 
      // PriceLinkCB1A
      // 
      this.PriceLinkCB1A.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.PriceLinkCB1A.FormattingEnabled = true;
      this.PriceLinkCB1A.Location = new System.Drawing.Point(50, 66);
      this.PriceLinkCB1A.Name = "PriceLinkCB1A";
      this.PriceLinkCB1A.Size = new System.Drawing.Size(218, 21);
      this.PriceLinkCB1A.TabIndex = 5;
      this.PriceLinkCB1A.SelectedIndexChanged += new System.EventHandler(this.PriceLinkCB_SelectedIndexChanged);
      // 
      // mainMenuStrip
      // 
      this.mainMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
      this.settingsToolStripMenuItem,
      this.actionsToolStripMenuItem});
      this.mainMenuStrip.Location = new System.Drawing.Point(0, 0);
      this.mainMenuStrip.Name = "mainMenuStrip";
      this.mainMenuStrip.Size = new System.Drawing.Size(573, 24);
      this.mainMenuStrip.TabIndex = 6;
      this.mainMenuStrip.Text = "menuStrip1";
      // 
      // settingsToolStripMenuItem
      // 
      this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
      this.fixedPriceToolStripMenuItem,
      this.hosePriceToolStripMenuItem,
      this.gradePriceToolStripMenuItem,
      this.mirrorPricesToolStripMenuItem,
      this.format0dToolStripMenuItem,
      this.format1dToolStripMenuItem,
      this.format2dToolStripMenuItem,
      this.format3dToolStripMenuItem,
      this.onOffTimeToolStripMenuItem});
      this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
      this.settingsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
      this.settingsToolStripMenuItem.Text = "Settings";
      // 
      // fixedPriceToolStripMenuItem
      // 
      this.fixedPriceToolStripMenuItem.Checked = true;
      this.fixedPriceToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
      this.fixedPriceToolStripMenuItem.Name = "fixedPriceToolStripMenuItem";
      this.fixedPriceToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
      this.fixedPriceToolStripMenuItem.Text = "Fixed price";
      this.fixedPriceToolStripMenuItem.Click += new System.EventHandler(this.fixedPriceToolStripMenuItem_Click);
      // 
      // hosePriceToolStripMenuItem
      // 
      this.hosePriceToolStripMenuItem.Name = "hosePriceToolStripMenuItem";
      this.hosePriceToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
      this.hosePriceToolStripMenuItem.Text = "Hose price";
      this.hosePriceToolStripMenuItem.Click += new System.EventHandler(this.hosePriceToolStripMenuItem_Click);
      // 
      // gradePriceToolStripMenuItem
      // 
      this.gradePriceToolStripMenuItem.Name = "gradePriceToolStripMenuItem";
      this.gradePriceToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
      this.gradePriceToolStripMenuItem.Text = "Grade price ";
      this.gradePriceToolStripMenuItem.Click += new System.EventHandler(this.gradePriceToolStripMenuItem_Click);
      // 
      // mirrorPricesToolStripMenuItem
      // 
      this.mirrorPricesToolStripMenuItem.Checked = true;
      this.mirrorPricesToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
      this.mirrorPricesToolStripMenuItem.Name = "mirrorPricesToolStripMenuItem";
      this.mirrorPricesToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
      this.mirrorPricesToolStripMenuItem.Text = "Mirror prices A <-> B";
      this.mirrorPricesToolStripMenuItem.Click += new System.EventHandler(this.mirrorPricesToolStripMenuItem_Click);
      // 
      // format0dToolStripMenuItem
      // 
      this.format0dToolStripMenuItem.Name = "format0dToolStripMenuItem";
      this.format0dToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
      this.format0dToolStripMenuItem.Text = "Format 8888";
      this.format0dToolStripMenuItem.Click += new System.EventHandler(this.format0dToolStripMenuItem_Click);
      // 
      // format1dToolStripMenuItem
      // 
      this.format1dToolStripMenuItem.Name = "format1dToolStripMenuItem";
      this.format1dToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
      this.format1dToolStripMenuItem.Text = "Format 888.8";
      this.format1dToolStripMenuItem.Click += new System.EventHandler(this.format1dToolStripMenuItem_Click);
      // 
      // format2dToolStripMenuItem
      // 
      this.format2dToolStripMenuItem.Name = "format2dToolStripMenuItem";
      this.format2dToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
      this.format2dToolStripMenuItem.Text = "Format 88.88";
      this.format2dToolStripMenuItem.Click += new System.EventHandler(this.format2dToolStripMenuItem_Click);
      // 
      // format3dToolStripMenuItem
      // 
      this.format3dToolStripMenuItem.Checked = true;
      this.format3dToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
      this.format3dToolStripMenuItem.Name = "format3dToolStripMenuItem";
      this.format3dToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
      this.format3dToolStripMenuItem.Text = "Format 8.888";
      this.format3dToolStripMenuItem.Click += new System.EventHandler(this.format3dToolStripMenuItem_Click);
      // 
      // onOffTimeToolStripMenuItem
      // 
      this.onOffTimeToolStripMenuItem.Name = "onOffTimeToolStripMenuItem";
      this.onOffTimeToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
      this.onOffTimeToolStripMenuItem.Text = "On/Off time";
      this.onOffTimeToolStripMenuItem.Click += new System.EventHandler(this.onOffTimeToolStripMenuItem_Click);
      // 
      // actionsToolStripMenuItem
      // 
      this.actionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
      this.turnOffToolStripMenuItem,
      this.saveToolStripMenuItem,
      this.discardToolStripMenuItem,
      this.exitToolStripMenuItem,
      this.aboutToolStripMenuItem});
      this.actionsToolStripMenuItem.Name = "actionsToolStripMenuItem";
      this.actionsToolStripMenuItem.Size = new System.Drawing.Size(59, 20);
      this.actionsToolStripMenuItem.Text = "Actions";
      // 
      // turnOffToolStripMenuItem
      // 
      this.turnOffToolStripMenuItem.Name = "turnOffToolStripMenuItem";
      this.turnOffToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
      this.turnOffToolStripMenuItem.Text = "Turn off";
      this.turnOffToolStripMenuItem.Click += new System.EventHandler(this.turnOffToolStripMenuItem_Click);
      // 
      // saveToolStripMenuItem
      // 
      this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
      this.saveToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
      this.saveToolStripMenuItem.Text = "Save";
      this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
      // 
      // discardToolStripMenuItem
      // 
      this.discardToolStripMenuItem.Name = "discardToolStripMenuItem";
      this.discardToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
      this.discardToolStripMenuItem.Text = "Discard";
      this.discardToolStripMenuItem.Click += new System.EventHandler(this.discardToolStripMenuItem_Click);
      // 
      // exitToolStripMenuItem
      // 
      this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
      this.exitToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
      this.exitToolStripMenuItem.Text = "Exit";
      this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
      // 
      // aboutToolStripMenuItem
      // 
      this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
      this.aboutToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
      this.aboutToolStripMenuItem.Text = "About";
      this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
      // 
      // PriceLinkCB1B
      // 
      this.PriceLinkCB1B.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.PriceLinkCB1B.Enabled = false;
      this.PriceLinkCB1B.FormattingEnabled = true;
      this.PriceLinkCB1B.Location = new System.Drawing.Point(320, 66);
      this.PriceLinkCB1B.Name = "PriceLinkCB1B";
      this.PriceLinkCB1B.Size = new System.Drawing.Size(218, 21);
      this.PriceLinkCB1B.TabIndex = 8;
      this.PriceLinkCB1B.SelectedIndexChanged += new System.EventHandler(this.PriceLinkCB_SelectedIndexChanged);
      // 
      // PriceValueTB1B
      // 
      this.PriceValueTB1B.Enabled = false;
      this.PriceValueTB1B.Location = new System.Drawing.Point(320, 40);
      this.PriceValueTB1B.MaxLength = 5;
      this.PriceValueTB1B.Name = "PriceValueTB1B";
      this.PriceValueTB1B.Size = new System.Drawing.Size(218, 20);
      this.PriceValueTB1B.TabIndex = 7;
      this.PriceValueTB1B.TextChanged += new System.EventHandler(this.PriceValueTB_TextChanged);
      // 
      // PriceLinkCB2B
      // 
      this.PriceLinkCB2B.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.PriceLinkCB2B.Enabled = false;
      this.PriceLinkCB2B.FormattingEnabled = true;
      this.PriceLinkCB2B.Location = new System.Drawing.Point(320, 135);
      this.PriceLinkCB2B.Name = "PriceLinkCB2B";
      this.PriceLinkCB2B.Size = new System.Drawing.Size(218, 21);
      this.PriceLinkCB2B.TabIndex = 12;
      this.PriceLinkCB2B.SelectedIndexChanged += new System.EventHandler(this.PriceLinkCB_SelectedIndexChanged);
      // 
      // PriceValueTB2B
      // 
      this.PriceValueTB2B.Enabled = false;
      this.PriceValueTB2B.Location = new System.Drawing.Point(320, 109);
      this.PriceValueTB2B.MaxLength = 5;
      this.PriceValueTB2B.Name = "PriceValueTB2B";
      this.PriceValueTB2B.Size = new System.Drawing.Size(218, 20);
      this.PriceValueTB2B.TabIndex = 11;
      this.PriceValueTB2B.TextChanged += new System.EventHandler(this.PriceValueTB_TextChanged);
      // 
      // PriceLinkCB2A
      // 
      this.PriceLinkCB2A.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.PriceLinkCB2A.FormattingEnabled = true;
      this.PriceLinkCB2A.Location = new System.Drawing.Point(50, 135);
      this.PriceLinkCB2A.Name = "PriceLinkCB2A";
      this.PriceLinkCB2A.Size = new System.Drawing.Size(218, 21);
      this.PriceLinkCB2A.TabIndex = 10;
      this.PriceLinkCB2A.SelectedIndexChanged += new System.EventHandler(this.PriceLinkCB_SelectedIndexChanged);
      // 
      // PriceValueTB2A
      // 
      this.PriceValueTB2A.Location = new System.Drawing.Point(50, 109);
      this.PriceValueTB2A.MaxLength = 5;
      this.PriceValueTB2A.Name = "PriceValueTB2A";
      this.PriceValueTB2A.Size = new System.Drawing.Size(218, 20);
      this.PriceValueTB2A.TabIndex = 9;
      this.PriceValueTB2A.TextChanged += new System.EventHandler(this.PriceValueTB_TextChanged);
      // 
      // PriceLinkCB3B
      // 
      this.PriceLinkCB3B.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.PriceLinkCB3B.Enabled = false;
      this.PriceLinkCB3B.FormattingEnabled = true;
      this.PriceLinkCB3B.Location = new System.Drawing.Point(320, 201);
      this.PriceLinkCB3B.Name = "PriceLinkCB3B";
      this.PriceLinkCB3B.Size = new System.Drawing.Size(218, 21);
      this.PriceLinkCB3B.TabIndex = 16;
      this.PriceLinkCB3B.SelectedIndexChanged += new System.EventHandler(this.PriceLinkCB_SelectedIndexChanged);
      // 
      // PriceValueTB3B
      // 
      this.PriceValueTB3B.Enabled = false;
      this.PriceValueTB3B.Location = new System.Drawing.Point(320, 175);
      this.PriceValueTB3B.MaxLength = 5;
      this.PriceValueTB3B.Name = "PriceValueTB3B";
      this.PriceValueTB3B.Size = new System.Drawing.Size(218, 20);
      this.PriceValueTB3B.TabIndex = 15;
      this.PriceValueTB3B.TextChanged += new System.EventHandler(this.PriceValueTB_TextChanged);
      // 
      // PriceLinkCB3A
      // 
      this.PriceLinkCB3A.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.PriceLinkCB3A.FormattingEnabled = true;
      this.PriceLinkCB3A.Location = new System.Drawing.Point(50, 201);
      this.PriceLinkCB3A.Name = "PriceLinkCB3A";
      this.PriceLinkCB3A.Size = new System.Drawing.Size(218, 21);
      this.PriceLinkCB3A.TabIndex = 14;
      this.PriceLinkCB3A.SelectedIndexChanged += new System.EventHandler(this.PriceLinkCB_SelectedIndexChanged);
      // 
      // PriceValueTB3A
      // 
      this.PriceValueTB3A.Location = new System.Drawing.Point(50, 175);
      this.PriceValueTB3A.MaxLength = 5;
      this.PriceValueTB3A.Name = "PriceValueTB3A";
      this.PriceValueTB3A.Size = new System.Drawing.Size(218, 20);
      this.PriceValueTB3A.TabIndex = 13;
      this.PriceValueTB3A.TextChanged += new System.EventHandler(this.PriceValueTB_TextChanged);
      // 
      // PriceLinkCB4B
      // 
      this.PriceLinkCB4B.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.PriceLinkCB4B.Enabled = false;
      this.PriceLinkCB4B.FormattingEnabled = true;
      this.PriceLinkCB4B.Location = new System.Drawing.Point(320, 267);
      this.PriceLinkCB4B.Name = "PriceLinkCB4B";
      this.PriceLinkCB4B.Size = new System.Drawing.Size(218, 21);
      this.PriceLinkCB4B.TabIndex = 20;
      this.PriceLinkCB4B.SelectedIndexChanged += new System.EventHandler(this.PriceLinkCB_SelectedIndexChanged);
      // 
      // PriceValueTB4B
      // 
      this.PriceValueTB4B.Enabled = false;
      this.PriceValueTB4B.Location = new System.Drawing.Point(320, 241);
      this.PriceValueTB4B.MaxLength = 5;
      this.PriceValueTB4B.Name = "PriceValueTB4B";
      this.PriceValueTB4B.Size = new System.Drawing.Size(218, 20);
      this.PriceValueTB4B.TabIndex = 19;
      this.PriceValueTB4B.TextChanged += new System.EventHandler(this.PriceValueTB_TextChanged);
      // 
      // PriceLinkCB4A
      // 
      this.PriceLinkCB4A.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.PriceLinkCB4A.FormattingEnabled = true;
      this.PriceLinkCB4A.Location = new System.Drawing.Point(50, 267);
      this.PriceLinkCB4A.Name = "PriceLinkCB4A";
      this.PriceLinkCB4A.Size = new System.Drawing.Size(218, 21);
      this.PriceLinkCB4A.TabIndex = 18;
      this.PriceLinkCB4A.SelectedIndexChanged += new System.EventHandler(this.PriceLinkCB_SelectedIndexChanged);
      // 
      // PriceValueTB4A
      // 
      this.PriceValueTB4A.Location = new System.Drawing.Point(50, 241);
      this.PriceValueTB4A.MaxLength = 5;
      this.PriceValueTB4A.Name = "PriceValueTB4A";
      this.PriceValueTB4A.Size = new System.Drawing.Size(218, 20);
      this.PriceValueTB4A.TabIndex = 17;
      this.PriceValueTB4A.TextChanged += new System.EventHandler(this.PriceValueTB_TextChanged);
      // 
      // PriceLinkCB5B
      // 
      this.PriceLinkCB5B.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.PriceLinkCB5B.Enabled = false;
      this.PriceLinkCB5B.FormattingEnabled = true;
      this.PriceLinkCB5B.Location = new System.Drawing.Point(320, 332);
      this.PriceLinkCB5B.Name = "PriceLinkCB5B";
      this.PriceLinkCB5B.Size = new System.Drawing.Size(218, 21);
      this.PriceLinkCB5B.TabIndex = 24;
      this.PriceLinkCB5B.SelectedIndexChanged += new System.EventHandler(this.PriceLinkCB_SelectedIndexChanged);
      // 
      // PriceValueTB5B
      // 
      this.PriceValueTB5B.Enabled = false;
      this.PriceValueTB5B.Location = new System.Drawing.Point(320, 306);
      this.PriceValueTB5B.MaxLength = 5;
      this.PriceValueTB5B.Name = "PriceValueTB5B";
      this.PriceValueTB5B.Size = new System.Drawing.Size(218, 20);
      this.PriceValueTB5B.TabIndex = 23;
      this.PriceValueTB5B.TextChanged += new System.EventHandler(this.PriceValueTB_TextChanged);
      // 
      // PriceLinkCB5A
      // 
      this.PriceLinkCB5A.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.PriceLinkCB5A.FormattingEnabled = true;
      this.PriceLinkCB5A.Location = new System.Drawing.Point(50, 332);
      this.PriceLinkCB5A.Name = "PriceLinkCB5A";
      this.PriceLinkCB5A.Size = new System.Drawing.Size(218, 21);
      this.PriceLinkCB5A.TabIndex = 22;
      this.PriceLinkCB5A.SelectedIndexChanged += new System.EventHandler(this.PriceLinkCB_SelectedIndexChanged);
      // 
      // PriceValueTB5A
      // 
      this.PriceValueTB5A.Location = new System.Drawing.Point(50, 306);
      this.PriceValueTB5A.MaxLength = 5;
      this.PriceValueTB5A.Name = "PriceValueTB5A";
      this.PriceValueTB5A.Size = new System.Drawing.Size(218, 20);
      this.PriceValueTB5A.TabIndex = 21;
      this.PriceValueTB5A.TextChanged += new System.EventHandler(this.PriceValueTB_TextChanged);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(12, 43);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(20, 13);
      this.label1.TabIndex = 25;
      this.label1.Text = "1A";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(12, 109);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(20, 13);
      this.label2.TabIndex = 26;
      this.label2.Text = "2A";
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(12, 175);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(20, 13);
      this.label3.TabIndex = 27;
      this.label3.Text = "3A";
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(12, 244);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(20, 13);
      this.label4.TabIndex = 28;
      this.label4.Text = "4A";
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(12, 309);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(20, 13);
      this.label5.TabIndex = 29;
      this.label5.Text = "5A";
      // 
      // label6
      // 
      this.label6.AutoSize = true;
      this.label6.Location = new System.Drawing.Point(285, 43);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(20, 13);
      this.label6.TabIndex = 30;
      this.label6.Text = "1B";
      // 
      // label7
      // 
      this.label7.AutoSize = true;
      this.label7.Location = new System.Drawing.Point(285, 116);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(20, 13);
      this.label7.TabIndex = 31;
      this.label7.Text = "2B";
      // 
      // label8
      // 
      this.label8.AutoSize = true;
      this.label8.Location = new System.Drawing.Point(285, 178);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(20, 13);
      this.label8.TabIndex = 32;
      this.label8.Text = "3B";
      // 
      // label9
      // 
      this.label9.AutoSize = true;
      this.label9.Location = new System.Drawing.Point(285, 244);
      this.label9.Name = "label9";
      this.label9.Size = new System.Drawing.Size(20, 13);
      this.label9.TabIndex = 33;
      this.label9.Text = "4B";
      // 
      // label10
      // 
      this.label10.AutoSize = true;
      this.label10.Location = new System.Drawing.Point(285, 309);
      this.label10.Name = "label10";
      this.label10.Size = new System.Drawing.Size(20, 13);
      this.label10.TabIndex = 34;
      this.label10.Text = "5B";
      // 
      // MainForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(573, 377);
      this.Controls.Add(this.label10);
      this.Controls.Add(this.label9);
      this.Controls.Add(this.label8);
      this.Controls.Add(this.label7);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.PriceLinkCB5B);
      this.Controls.Add(this.PriceValueTB5B);
      this.Controls.Add(this.PriceLinkCB5A);
      this.Controls.Add(this.PriceValueTB5A);
      this.Controls.Add(this.PriceLinkCB4B);
      this.Controls.Add(this.PriceValueTB4B);
      this.Controls.Add(this.PriceLinkCB4A);
      this.Controls.Add(this.PriceValueTB4A);
      this.Controls.Add(this.PriceLinkCB3B);
      this.Controls.Add(this.PriceValueTB3B);
      this.Controls.Add(this.PriceLinkCB3A);
      this.Controls.Add(this.PriceValueTB3A);
      this.Controls.Add(this.PriceLinkCB2B);
      this.Controls.Add(this.PriceValueTB2B);
      this.Controls.Add(this.PriceLinkCB2A);
      this.Controls.Add(this.PriceValueTB2A);
      this.Controls.Add(this.PriceLinkCB1B);
      this.Controls.Add(this.PriceValueTB1B);
      this.Controls.Add(this.PriceLinkCB1A);
      this.Controls.Add(this.PriceValueTB1A);
      this.Controls.Add(this.mainMenuStrip);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MainMenuStrip = this.mainMenuStrip;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "MainForm";
      this.Text = "EZPriceSign";
      this.Load += new System.EventHandler(this.MainForm_Load);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
      this.mainMenuStrip.ResumeLayout(false);
      this.mainMenuStrip.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.TextBox PriceValueTB1A;
    private System.Windows.Forms.ComboBox PriceLinkCB1A;
    private System.Windows.Forms.MenuStrip mainMenuStrip;
    private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem fixedPriceToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem hosePriceToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem gradePriceToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem mirrorPricesToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem actionsToolStripMenuItem;
    private System.Windows.Forms.ComboBox PriceLinkCB1B;
    private System.Windows.Forms.TextBox PriceValueTB1B;
    private System.Windows.Forms.ComboBox PriceLinkCB2B;
    private System.Windows.Forms.TextBox PriceValueTB2B;
    private System.Windows.Forms.ComboBox PriceLinkCB2A;
    private System.Windows.Forms.TextBox PriceValueTB2A;
    private System.Windows.Forms.ComboBox PriceLinkCB3B;
    private System.Windows.Forms.TextBox PriceValueTB3B;
    private System.Windows.Forms.ComboBox PriceLinkCB3A;
    private System.Windows.Forms.TextBox PriceValueTB3A;
    private System.Windows.Forms.ComboBox PriceLinkCB4B;
    private System.Windows.Forms.TextBox PriceValueTB4B;
    private System.Windows.Forms.ComboBox PriceLinkCB4A;
    private System.Windows.Forms.TextBox PriceValueTB4A;
    private System.Windows.Forms.ComboBox PriceLinkCB5B;
    private System.Windows.Forms.TextBox PriceValueTB5B;
    private System.Windows.Forms.ComboBox PriceLinkCB5A;
    private System.Windows.Forms.TextBox PriceValueTB5A;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.ToolStripMenuItem format0dToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem format1dToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem format2dToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem format3dToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem discardToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem onOffTimeToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem turnOffToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
  }
}
