using System;
using System.Windows.Forms;

namespace EZPriceSign
{
  /// <summary>
  /// Asks for the time the sign turns on and the time it turns off. MainForm sets the captions and
  /// reads the two pickers when OK closes it.
  /// </summary>
  public class OnOffTime : Form
  {
    public DateTimePicker OnTimePicker = new DateTimePicker();
    public DateTimePicker OffTimePicker = new DateTimePicker();
    public Label label1 = new Label();
    public Label label2 = new Label();
    public Button OKBn = new Button();
    public Button CancelBn = new Button();

    public OnOffTime()
    {
      label1.SetBounds(12, 15, 90, 20);
      OnTimePicker.SetBounds(110, 12, 90, 20);
      label2.SetBounds(12, 45, 90, 20);
      OffTimePicker.SetBounds(110, 42, 90, 20);
      OnTimePicker.Format = OffTimePicker.Format = DateTimePickerFormat.Custom;
      OnTimePicker.CustomFormat = OffTimePicker.CustomFormat = "HH:mm";
      OnTimePicker.ShowUpDown = OffTimePicker.ShowUpDown = true;
      OKBn.SetBounds(12, 80, 90, 25);
      OKBn.Text = "OK";
      OKBn.DialogResult = DialogResult.OK;
      CancelBn.SetBounds(110, 80, 90, 25);
      CancelBn.DialogResult = DialogResult.Cancel;
      Controls.AddRange(new Control[] { label1, OnTimePicker, label2, OffTimePicker, OKBn, CancelBn });
      AcceptButton = OKBn;
      CancelButton = CancelBn;
      ClientSize = new System.Drawing.Size(215, 117);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = MinimizeBox = false;
      StartPosition = FormStartPosition.CenterParent;
    }
  }
}
