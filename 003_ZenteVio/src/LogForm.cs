/*
 * Shows log text in a child window of the main form, with a toggle that pauses logging. Closing
 * the window logs a final line and tells the owner.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZenteVio
{
	/// <summary>
	/// Summary description for LogForm.
	/// </summary>
	public class LogForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox LogTB;
		private System.Windows.Forms.CheckBox checkBox1;
		private MainForm _owner;
		private bool _paused;
		private System.ComponentModel.Container components = null;

		public LogForm( MainForm Owner )
		{
			_owner = Owner;
			_paused = false;
			MdiParent = _owner;
			InitializeComponent();
		}
		// Assume owner is MDI container

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null ) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		public void Log( string s )
		{
			if ( _paused )
				return;
				
			// Once the text passes 30000 characters, the first 5000 are dropped to keep it
			// bounded.
			if ( LogTB.Text.Length > 30000 )
				LogTB.Text = LogTB.Text.Substring( 5000 );  // CAUTION
			// Moving the caret to the end and setting SelectedText appends s in place of
			// reassigning the whole text.
			LogTB.Select( LogTB.Text.Length, 0 );
			LogTB.SelectedText = s;
			LogTB.SelectionLength = s.Length;
			
		}

		private void InitializeComponent()
		{
			this.LogTB = new System.Windows.Forms.TextBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// LogTB
			// 
			this.LogTB.Anchor = ( (System.Windows.Forms.AnchorStyles)((( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)| System.Windows.Forms.AnchorStyles.Left)| System.Windows.Forms.AnchorStyles.Right));
			this.LogTB.Location = new System.Drawing.Point( 0, 32 );
			this.LogTB.Multiline = true;
			this.LogTB.Name = "LogTB";
			this.LogTB.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.LogTB.Size = new System.Drawing.Size( 720, 480 );
			this.LogTB.TabIndex = 0;
			this.LogTB.Text = "";
			// 
			// checkBox1
			// 
			this.checkBox1.Appearance = System.Windows.Forms.Appearance.Button;
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(64, 32);
			this.checkBox1.TabIndex = 1;
			this.checkBox1.Text = "Pause";
			this.checkBox1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
			// 
			// LogForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(720, 510);
			this.Controls.AddRange( new System.Windows.Forms.Control[] {
				this.checkBox1,
				this.LogTB});
			this.Name = "LogForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Log";
			this.Closed += new System.EventHandler( this.LogForm_Closed );
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Unlike Log, this ignores both the pause and the size limit.
		/// </summary>
		public void Debug( string s )
		{
			LogTB.Text += s;
		}
		
		private void LogForm_Closed(object sender, System.EventArgs e)
		{
			Log( "*** log ended ***" );
			_owner.LogClosed();
		}

		private void checkBox1_CheckedChanged( object sender, System.EventArgs e )
		{
			// The flag flips on every change, so it matches the checked state, starting from
			// unchecked.
			_paused = ! _paused;
			if ( _paused )
				checkBox1.Text = "resume";
			else
				checkBox1.Text = "pause";
		}
	}
}
