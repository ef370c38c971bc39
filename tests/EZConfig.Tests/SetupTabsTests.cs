/*
 * Exercises the EZConfig setup page, its IP address and licence tabs, the export on close and card
 * reads through an Installer harness S. Each test clicks buttons by name, reaches private fields,
 * controls and handlers through S.Get and S.Call, and then checks three things: what reached the
 * controller's server ini, what was written to files under /EZForecourt, and the text S collected
 * in Messages. xUnit builds a new instance per test, so each test gets its own Installer, disposed
 * in Dispose. Tests that use a tab click SetupButton before selecting the tab.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using EZTech;
using Xunit;

namespace EZConfig.Tests
{
  /// <summary>
  /// The setup page, the IP address and licence tabs, the export on close and card reads, used by an
  /// installer (see Installer). The client ini files and the export are /EZForecourt/'s (MONO_IOMAP=all,
  /// as in .ci/run); a test that writes one puts it back.
  /// </summary>
  public class SetupTabsTests : IDisposable
  {
    readonly Installer S = new Installer();
    /// <summary>
    /// Tests use this EZClient to seed and read controller ini values directly, bypassing the form.
    /// </summary>
    EZClient Client { get { return S.Controller; } }

    public void Dispose()
    {
      S.Dispose();
    }

    /// <summary>
    /// Throws InvalidCastException if the name resolves to something that is not a Control.
    /// </summary>
    Control Box(string name)
    {
      return (Control)S.Get(name);
    }

    /// <summary>Opens a tab of the setup page, as the user does before using its buttons.</summary>
    void Tab(string name)
    {
      ((TabControl)S.Get("MainTab")).SelectedTab = (TabPage)S.Get(name);
    }

    static string Str(MainForm.StrID id)
    {
      return MainForm.GetString(id);
    }

    /// <summary>
    /// The tests treat a result of "" as the key never having been written.
    /// </summary>
    string ServerIni(string key)
    {
      string value = "";
      Client.GetIniValue("Parameters", key, ref value);
      return value;
    }

    /// <summary>Runs a job with /EZForecourt/EZClient.ini holding the given text, then puts the file back.</summary>
    static void WithClientIni(string text, Action<string> job)
    {
      string file = "/EZForecourt/EZClient.ini";
      // A null here records that the file did not exist, so the finally block deletes the file
      // instead of rewriting it.
      string old = File.Exists(file) ? File.ReadAllText(file) : null;
      Directory.CreateDirectory("/EZForecourt");
      File.WriteAllText(file, text);
      // The finally block restores the file even when an assertion inside the job throws.
      try { job(file); }
      finally
      {
        if (old == null)
          File.Delete(file);
        else
          File.WriteAllText(file, old);
      }
    }

    [Fact]
    public void SetupPageShowsTheControllersValuesSavesAChangeAndRestoresTheDefault()
    {
      // Seeded before the page opens, so row 0 shows the stored 3 against its default of 2.
      Client.SetIniValueEx(EZClient.ServerIniName, "Parameters", "PriceLevels", "3");
      S.Click("SetupButton");
      DataGrid grid = S.Grid;
      DataTable setup = (DataTable)S.Get("_setupTable");
      Assert.Equal(new object[] { "Price levels", "3", "2" }, new[] { setup.Rows[0]["Name"], setup.Rows[0]["Options"], setup.Rows[0]["Default"] });
      Assert.Equal(new object[] { "Has products", "0", "0" }, new[] { setup.Rows[2]["Name"], setup.Rows[2]["Options"], setup.Rows[2]["Default"] });

      // Has products picked Yes in its cell, then the cursor moves on to the name.
      grid.CurrentCell = new DataGridCell(2, 3);
      // Column 3 is the Options column; the option index maps onto this list, so "1" is stored as
      // "Yes".
      Assert.Equal(new[] { "No", "Yes" }, S.Items("Options"));
      setup.Rows[2]["Options"] = "1";
      grid.CurrentCell = new DataGridCell(2, 2);
      Assert.Equal("Yes", ServerIni("HasProducts"));

      S.Click("DefaultButton");
      Assert.Equal("No", ServerIni("HasProducts"));
      Assert.Equal("0", setup.Rows[2]["Options"]);
      // Messages is not cleared in this test, so this is the only message from startup through
      // reset.
      Assert.Equal(new[] { "Not licensed" }, S.Messages);
    }

    [Fact]
    public void SetupValueOptionsOutsideTheirRangeOrUnchangedAreNotSent()
    {
      S.Click("SetupButton");
      DataTable setup = (DataTable)S.Get("_setupTable");
      // Cleared so only messages raised by the edits below are counted.
      S.Messages.Clear();

      // Price levels (1 to 4): 5 is refused with the item's message.
      Assert.ThrowsAny<Exception>(() => setup.Rows[0]["Options"] = "5");
      Assert.Equal(new[] { "Price levels must be from 1 to 4." }, S.Messages);
      Assert.Equal("", ServerIni("PriceLevels"));
      // An option past the list, and the stored option again (in other letters), are not written.
      setup.Rows[1]["Options"] = "2";
      Assert.Equal("", ServerIni("HasMVC"));
      // Stored as lower-case "no", so setting option 0 ("No") counts as no change and leaves it as
      // is.
      Client.SetIniValueEx(EZClient.ServerIniName, "Parameters", "HasMVC", "no");
      setup.Rows[1]["Options"] = "0";
      Assert.Equal("no", ServerIni("HasMVC"));
      // 4 is the top of the range, so it is accepted and written.
      setup.Rows[0]["Options"] = "4";
      Assert.Equal("4", ServerIni("PriceLevels"));
    }

    [Fact]
    public void ClientAddressIsReadFromEZClientIniSavedThereAndConnectsAgain()
    {
      WithClientIni("[Server]\r\nName=localhost\r\n", file =>
      {
        S.Click("SetupButton");
        Tab("tabIPAddress");
        S.Click("EZClientReloadBN");
        Assert.True(((RadioButton)S.Get("IPByNameRB")).Checked);
        // The host name from the ini selects the by-name option and is shown upper-cased.
        Assert.Equal("LOCALHOST", Box("EZClientDeviceNameTB").Text);

        ((RadioButton)S.Get("IPFixedRB")).Checked = true;
        Box("EZClientIPAddressTB").Text = "127.000.000.001";
        S.Click("EZClientSaveBN");
        Assert.Contains("Name=127.0.0.1", File.ReadAllText(file));

        // Logged off here so the connect button has to log on again for the checks below to pass.
        Client.ClientLogoff();
        S.Click("EZClientConnectBN");
        Assert.True((bool)S.Get("_loggedOn"));
        string version = "";
        Assert.Equal(0, Client.GetServerVersion(ref version));
        Assert.Equal(Str(MainForm.StrID.ReConnect_STR), Box("EZClientConnectBN").Text);
      });
    }

    [Fact]
    public void ServerAddressIsShownSavedAfterConfirmationAndResetLogsOff()
    {
      S.Click("SetupButton");
      Tab("tabIPAddress");
      Assert.Equal("127.000.000.001", Box("EZServerIPAddress").Text);

      // A new gateway, not confirmed, then confirmed: only the second reaches the controller.
      foreach (DialogResult answer in new[] { DialogResult.No, DialogResult.Yes })
      {
        Box("EZServerDeviceNameTB").Text = "EZSERVER1";
        Box("EZServerGatewayTB").Text = "127.000.000.002";
        // The No pass saves nothing, so reload still shows .001; the Yes pass makes reload show
        // .002.
        S.Reply = answer;
        S.Click("EZServerSaveBN");
        S.Click("EZServerReloadBN");
        Assert.Equal(answer == DialogResult.Yes ? "127.000.000.002" : "127.000.000.001", Box("EZServerGatewayTB").Text);
      }
      // The device name reached the controller on the Yes pass.
      Assert.Equal("EZSERVER1", Box("EZServerDeviceNameTB").Text);

      S.Click("EZServerResetBN");
      // After a reset the client is logged off, so the server call returns NOT_LOGGED_ON_RESULT.
      Assert.False((bool)S.Get("_loggedOn"));
      string version = "";
      Assert.Equal(EZClient.NOT_LOGGED_ON_RESULT, Client.GetServerVersion(ref version));
      Assert.False(((ToolBarButton)S.Get("PortsButton")).Enabled);
      Assert.Equal(Str(MainForm.StrID.Connect_STR), Box("EZClientConnectBN").Text);
      Assert.Equal(Str(MainForm.StrID.ResetEZForecourt_STR), S.Messages[S.Messages.Count - 1]);
    }

    [Fact]
    public void TheLicenceTabShowsTheLicenceServersRefusal()
    {
      S.Click("SetupButton");
      Tab("tabLicense");
      S.Messages.Clear();
      S.Click("ReloadKeyBN");
      Box("LicenseKeyTB").Text = "0123-4567-89AB-CDEF-0123-4567";
      S.Click("VerifyKeyBN");
      // Invoked by name rather than clicked; the assertions below expect the button to end up
      // disabled.
      S.Call("SaveKeyBN_Click", null, EventArgs.Empty);
      // One refusal each from reload, verify and save.
      Assert.Equal(new[] { "Not licensed", "Not licensed", "Not licensed" }, S.Messages);
      Assert.Equal(Str(MainForm.StrID.LicenseKeyInvalid_STR), Box("LicenseStateTB").Text);
      Assert.Empty(((ListBox)S.Get("LicensedForList")).Items);
      Assert.False(Box("SaveKeyBN").Enabled);
    }

    [Theory]
    [InlineData("0123-4567-89AB-CDEF-0123-456")]
    [InlineData("0123-4567-89AB-CDEF-0123-456G")]
    public void TheLicenceKeyFormatIsCheckedBeforeTheServerIsAsked(string key)
    {
      S.Click("SetupButton");
      Tab("tabLicense");
      S.Messages.Clear();
      Box("LicenseKeyTB").Text = key;
      S.Click("VerifyKeyBN");
      // Index 0 proves the format error is raised before any server message.
      Assert.Equal(Str(MainForm.StrID.InvalidLicenseKey_ERR), S.Messages[0]);
    }

    [Theory]
    [InlineData("127.0.0.1", true)]
    [InlineData("10.0.0", false)]
    [InlineData("10..0.1", false)]
    [InlineData("1000.0.0.1", false)]
    public void AnAddressIsFourNumbersOfUpToThreeDigits(string address, bool valid)
    {
      Assert.Equal(valid, (bool)S.Call("ValidIPAddress", address));
    }

    [Fact]
    public void ABadDeviceNameOrAddressIsRefusedWithItsMessage()
    {
      S.Click("SetupButton");
      Tab("tabIPAddress");
      S.Messages.Clear();
      ((RadioButton)S.Get("IPByNameRB")).Checked = true;
      Box("EZClientDeviceNameTB").Text = "EZSRV";
      // "EZSRV" is refused as a device name on both the client and the server side.
      S.Click("EZClientConnectBN");
      ((RadioButton)S.Get("IPFixedRB")).Checked = true;
      Box("EZClientIPAddressTB").Text = "127";
      S.Click("EZClientConnectBN");
      Box("EZServerDeviceNameTB").Text = "EZSRV";
      S.Click("EZServerSaveBN");
      Box("EZServerDeviceNameTB").Text = "EZSERVER1";
      // With a valid name restored, the subnet mask is the next thing checked.
      Box("EZServerSubnetMaskTB").Text = "255";
      S.Click("EZServerSaveBN");
      Assert.Equal(new[] { Str(MainForm.StrID.InvalidDeviceName_ERR), Str(MainForm.StrID.InvalidIPAddress_ERR),
        Str(MainForm.StrID.InvalidDeviceName_ERR), Str(MainForm.StrID.InvalidSubNetMask_ERR) }, S.Messages);
      // None of the refused connects logged the session off.
      Assert.True((bool)S.Get("_loggedOn"));
    }

    [Fact]
    public void ClosingAfterASaveExportsTheConfiguration()
    {
      string export = "/EZForecourt/EZConfig.xml";
      Directory.CreateDirectory("/EZForecourt");
      // Deleted first so an export left by an earlier run cannot make the test pass.
      File.Delete(export);
      S.Click("GradesButton");
      S.Click("NewButton");
      S.Form.Close();
      try
      {
        DataSet exported = new DataSet();
        exported.ReadXml(export);
        Assert.Equal(1, exported.Tables["Grades"].Rows.Count);
      }
      finally { File.Delete(export); }
    }

    [Fact]
    public void ACardReadPutsTheTagIntoTheRowBeingEdited()
    {
      S.Click("AttendantsButton");
      S.Click("NewButton");
      // ReadCard returns 0 both times, including when the form refuses the tag.
      Assert.Equal(0, Client.ReadCard(1, "04A2B3C4"));
      Assert.Equal("04A2B3C4", S.View[S.Grid.CurrentRowIndex]["Tag"]);
      // A tag the row's checks refuse is shown refused and leaves the row as it was.
      Assert.Equal(0, Client.ReadCard(1, "04A2B3CZ"));
      Assert.Equal(Str(MainForm.StrID.Tag_ERR), S.Messages[S.Messages.Count - 1]);
      Assert.Equal("04A2B3C4", S.View[S.Grid.CurrentRowIndex]["Tag"]);
    }
  }
}
