using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EZTech;
using ZenteVio;

namespace EZConfig.Tests
{
  /// <summary>
  /// EZConfig's main window as an installer has it on a fresh controller (a data file of its own): shown
  /// after the installer's first logon, on the ports page, reading the shipped data files. A timer answers
  /// the logon dialog with Answer and each message box with Reply, keeping its text in Messages. Toolbar
  /// buttons are clicked by name, cells edited as the grid commits them, the form's other members reached
  /// by name. Installer(false) leaves the window to the test, neither shown nor logged on.
  /// </summary>
  public class Installer : IDisposable
  {
    public readonly MainForm Form = new MainForm();
    public readonly List<string> Messages = new List<string>();
    public DialogResult Reply = DialogResult.Yes;
    readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();

    public Action<Logon> Answer = LogOn(ELogonType.INSTALLER_MAINTENANCE, "4321", "4321");
    readonly HashSet<Form> _answered = new HashSet<Form>();

    public Installer() : this(true)
    {
    }

    public Installer(bool start)
    {
      Environment.SetEnvironmentVariable("EZCLIENT_DATA", Path.Combine(Path.GetTempPath(),
        "ezi-" + Guid.NewGuid().ToString("N"), "controller.dat"));
      Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
      foreach (string ini in new[] { "DriverIni:EZDriver.ini", "ATGIni:EZATG.ini", "EZConfigIni:EZConfig.ini" })
        Set(ini.Split(':')[0], new CINIFile(Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "data", ini.Split(':')[1])));
      _timer.Interval = 50;
      _timer.Tick += delegate
      {
        foreach (Form f in Application.OpenForms)
          if (f is Logon)
          {
            // Answered outside the tick, so that the tick can close the message box it may raise.
            if (f.Visible && _answered.Add(f))
            {
              f.BeginInvoke(Answer, f);
              break;
            }
          }
          else if (f != Form && f.Visible && f.DialogResult == DialogResult.None)
          {
            Messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
            f.DialogResult = Reply;
            break;
          }
      };
      _timer.Start();
      if (!start)
        return;
      Form.Show();
      Messages.Clear();
    }

    /// <summary>Picks the logon type, fills the key (the new password) if given and the password, and clicks OK.</summary>
    public static Action<Logon> LogOn(ELogonType type, string key, string password)
    {
      return logon =>
      {
        ((ComboBox)logon.Controls["LogonTypeCB"]).SelectedIndex = (int)type;
        if (key != null)
          logon.Controls["KeyTB"].Text = key;
        logon.Controls["PasswordTB"].Text = password;
        ((Button)logon.Controls["OkBN"]).PerformClick();
      };
    }

    public void Dispose()
    {
      _timer.Dispose();
      Form.Dispose();
    }

    public object Get(string member)
    {
      return typeof(MainForm).GetField(member, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(Form);
    }

    public void Set(string member, object value)
    {
      typeof(MainForm).GetField(member, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(Form, value);
    }

    public object Call(string method, params object[] args)
    {
      return typeof(MainForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, args);
    }

    /// <summary>The controller, as the form is logged on to it.</summary>
    public EZClient Controller { get { return (EZClient)Get("EZClient"); } }

    public DataGrid Grid { get { return (DataGrid)Get("Grid"); } }

    /// <summary>The rows the page shows.</summary>
    public DataView View { get { return (DataView)Grid.DataSource; } }

    /// <summary>Clicks a toolbar button, or any other button, by its field name.</summary>
    public void Click(string name)
    {
      object control = Get(name);
      if (control is ToolBarButton)
        Call("ToolBar_ButtonClick", Get("ToolBar"), new ToolBarButtonClickEventArgs((ToolBarButton)control));
      else
        ((Button)control).PerformClick();
    }

    /// <summary>Makes a row of the page current and clicks a toolbar button there.</summary>
    public void Click(string name, int row)
    {
      Grid.CurrentRowIndex = row;
      Click(name);
    }

    /// <summary>
    /// Edits a cell of the page as the grid commits it (the row takes the value unless the page's
    /// ColumnChanging refuses it) and gives the message then shown, or null.
    /// </summary>
    public string Edit(int row, string column, object value)
    {
      Grid.CurrentRowIndex = row;
      int shown = Messages.Count;
      try
      {
        View[row].Row[column] = value;
      }
      catch (Exception)
      {
      }
      return Messages.Count > shown ? Messages[Messages.Count - 1] : null;
    }

    /// <summary>The texts a combo box column of the page offers.</summary>
    public List<string> Items(string column)
    {
      List<string> items = new List<string>();
      foreach (object item in ((ComboBox)typeof(DataGridComboBoxColumn).GetField("myComboBox", BindingFlags.NonPublic
        | BindingFlags.Instance).GetValue(Grid.TableStyles[0].GridColumnStyles[column])).Items)
        items.Add(item.ToString());
      return items;
    }
  }
}
