using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EZConfig;
using EZTech;
using Xunit;

namespace EZConfig.Tests
{
  /// <summary>
  /// The start of EZConfig against the controller stand-in, each test on a fresh data file, the logon
  /// dialog answered as S.Answer says (see Installer).
  /// </summary>
  public class StartTests : IDisposable
  {
    readonly Installer S = new Installer(false);

    public void Dispose()
    {
      S.Dispose();
    }

    [Fact]
    public void InstallerSetsAPasswordLogsOnToThePortsPageAndAWrongPasswordIsRefused()
    {
      S.Form.Show();
      Assert.True(S.Form.Visible);
      Assert.Equal("Ports", S.View.Table.TableName);
      int licenceRefusals = S.Messages.Count;

      EZClient client = new EZClient();
      string server = "";
      S.Answer = Installer.LogOn(ELogonType.INSTALLER_MAINTENANCE, null, "4321");
      Assert.Equal(DialogResult.OK, new Logon(ref client, ref server).ShowDialog());
      S.Answer = Installer.LogOn(ELogonType.INSTALLER_MAINTENANCE, null, "1234");
      Logon wrong = new Logon(ref client, ref server);
      Assert.Equal(DialogResult.Cancel, wrong.ShowDialog());
      Assert.Equal(ELogonType.INVALID_USER, wrong._logonType);
      Assert.Equal(licenceRefusals + 1, S.Messages.Count);
    }

    bool ReloadAll(ELogonType type, bool admin, params string[] ini)
    {
      EZClient client = new EZClient();
      client.InternalClientLogon(1, 1, "test", 1, "", 0, "", 0, 0, 0);
      for (int i = 0; i < ini.Length; i += 2)
        client.SetIniValueEx(EZClient.ServerIniName, "Parameters", ini[i], ini[i + 1]);
      S.Set("_logonType", type);
      S.Set("IsAdmin", admin);
      S.Call("InitDataSet");
      return (bool)S.Call("ReloadAll", "");
    }

    string Flags(params string[] names)
    {
      List<string> set = new List<string>();
      foreach (string name in names)
        if ((bool)S.Get(name))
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
      Assert.True(((ToolBarButton)S.Get("PortsButton")).Visible);

      // A site user: no ports page, and what the ini leaves open stays closed to him.
      Assert.True(ReloadAll(ELogonType.SITE_USER, true));
      Assert.Equal("PortsReadOnly HasGrades GradesReadOnly HasTanks TanksReadOnly HasPumps PumpsReadOnly HasAttendants", Flags(PagesAndReadOnly.Split(' ')));
      Assert.False(((ToolBarButton)S.Get("PortsButton")).Visible);

      // With MVC, read-only prices hide grades and pumps from a site manager.
      Assert.True(ReloadAll(ELogonType.SITE_MANAGER, true, "HasMVC", "Yes", "PricesReadOnly", "Yes"));
      Assert.Equal("GradesReadOnly HasTanks TanksReadOnly PumpsReadOnly HasAttendants PricesReadOnly", Flags(PagesAndReadOnly.Split(' ')));
      Assert.False(((ToolBarButton)S.Get("GradesButton")).Visible);
    }
  }
}
