/*
 * A fixed dialog that shows the program's name with the executing assembly's version number, and
 * closes through one OK button.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace EZPriceSign
{
  /// <summary>
  /// Names the program and its version.
  /// </summary>
  public class AboutBox : Form
  {
    public AboutBox()
    {
      Label Info = new Label();
      Info.SetBounds(12, 12, 260, 40);
      Info.Text = "EZPriceSign " + Assembly.GetExecutingAssembly().GetName().Version;
      Button OKBn = new Button();
      OKBn.SetBounds(100, 60, 80, 25);
      OKBn.Text = "OK";
      OKBn.DialogResult = DialogResult.OK;
      Controls.AddRange(new Control[] { Info, OKBn });
      // OK serves as both accept and cancel button, so Enter and Escape both close the box with
      // OK.
      AcceptButton = CancelButton = OKBn;
      Text = "EZPriceSign";
      ClientSize = new System.Drawing.Size(284, 97);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = MinimizeBox = false;
      StartPosition = FormStartPosition.CenterParent;
    }
  }
}
