using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EZConfig;
using EZTech;
using Xunit;

namespace EZConfig.Tests
{
  /// <summary>
  /// The start of EZConfig against the controller stand-in, each test on a fresh data file. A timer
  /// that runs inside the modal loops has the logon dialog answered (Answer) and closes message
  /// boxes, counting them in Messages.
  /// </summary>
  public class StartTests : IDisposable
  {
    readonly MainForm _form;
    readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();
    readonly HashSet<Form> _answered = new HashSet<Form>();
    int Messages;
    Action<Logon> Answer;

    public StartTests()
    {
      Environment.SetEnvironmentVariable("EZCLIENT_DATA", Path.Combine(Path.GetTempPath(),
        "ezc-" + Guid.NewGuid().ToString("N"), "controller.dat"));
      Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
      _form = new MainForm();
      _timer.Interval = 50;
      _timer.Tick += delegate
      {
        foreach (Form f in new List<Form>(Forms()))
          if (f != _form && f.Visible && _answered.Add(f))
          {
            // Answered outside the tick, so that the tick can close the message box it may raise.
            if (f is Logon)
              f.BeginInvoke(Answer, f);
            else
            {
              Messages++;
              f.Close();
            }
          }
      };
      _timer.Start();
    }

    static IEnumerable<Form> Forms()
    {
      foreach (Form f in Application.OpenForms)
        yield return f;
    }

    public void Dispose()
    {
      _timer.Dispose();
      if (!_form.IsDisposed)
        _form.Dispose();
    }

    /// <summary>Picks the logon type, fills the key (the new password) if given and the password, and clicks OK.</summary>
    static Action<Logon> LogOn(ELogonType type, string key, string password)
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

    object Field(string name)
    {
      return typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form);
    }

    [Fact]
    public void InstallerSetsAPasswordLogsOnToThePortsPageAndAWrongPasswordIsRefused()
    {
      Answer = LogOn(ELogonType.INSTALLER_MAINTENANCE, "4321", "4321");
      _form.Show();
      Assert.True(_form.Visible);
      Assert.Equal("Ports", ((DataView)((DataGrid)Field("Grid")).DataSource).Table.TableName);
      int licenceRefusals = Messages;

      EZClient client = new EZClient();
      string server = "";
      Answer = LogOn(ELogonType.INSTALLER_MAINTENANCE, null, "4321");
      Assert.Equal(DialogResult.OK, new Logon(ref client, ref server).ShowDialog());
      Answer = LogOn(ELogonType.INSTALLER_MAINTENANCE, null, "1234");
      Logon wrong = new Logon(ref client, ref server);
      Assert.Equal(DialogResult.Cancel, wrong.ShowDialog());
      Assert.Equal(ELogonType.INVALID_USER, wrong._logonType);
      Assert.Equal(licenceRefusals + 1, Messages);
    }

    bool ReloadAll(ELogonType type, bool admin, params string[] ini)
    {
      EZClient client = new EZClient();
      client.InternalClientLogon(1, 1, "test", 1, "", 0, "", 0, 0, 0);
      for (int i = 0; i < ini.Length; i += 2)
        client.SetIniValueEx(EZClient.ServerIniName, "Parameters", ini[i], ini[i + 1]);
      typeof(MainForm).GetField("_logonType", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_form, type);
      typeof(MainForm).GetField("IsAdmin", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_form, admin);
      typeof(MainForm).GetMethod("InitDataSet", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_form, null);
      return (bool)typeof(MainForm).GetMethod("ReloadAll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_form, new object[] { "" });
    }

    string Flags(params string[] names)
    {
      List<string> set = new List<string>();
      foreach (string name in names)
        if ((bool)Field(name))
          set.Add(name);
      return string.Join(" ", set);
    }

    const string PagesAndReadOnly = "HasPorts PortsReadOnly HasGrades GradesReadOnly HasTanks TanksReadOnly HasPumps PumpsReadOnly HasAttendants AttendantsReadOnly PricesReadOnly";

    [Fact]
    public void ReloadAllOpensThePagesTheLogonTypeAndTheControllersIniAllow()
    {
      // An administrator installing: every page, grades read-only as the ini says.
      Assert.True(ReloadAll(ELogonType.INSTALLER_MAINTENANCE, true, "GradesReadOnly", "Yes", "PortsReadOnly", "No"));
      Assert.Equal("HasPorts HasGrades GradesReadOnly HasTanks HasPumps HasAttendants", Flags(PagesAndReadOnly.Split(' ')));
      Assert.True(((ToolBarButton)Field("PortsButton")).Visible);

      // A site user: no ports page, and what the ini leaves open stays closed to him.
      Assert.True(ReloadAll(ELogonType.SITE_USER, true));
      Assert.Equal("PortsReadOnly HasGrades GradesReadOnly HasTanks TanksReadOnly HasPumps PumpsReadOnly HasAttendants", Flags(PagesAndReadOnly.Split(' ')));
      Assert.False(((ToolBarButton)Field("PortsButton")).Visible);

      // With MVC, read-only prices hide grades and pumps from a site manager.
      Assert.True(ReloadAll(ELogonType.SITE_MANAGER, true, "HasMVC", "Yes", "PricesReadOnly", "Yes"));
      Assert.Equal("GradesReadOnly HasTanks TanksReadOnly PumpsReadOnly HasAttendants PricesReadOnly", Flags(PagesAndReadOnly.Split(' ')));
      Assert.False(((ToolBarButton)Field("GradesButton")).Visible);
    }
  }
}
