/*
 * Drives the ports, grades, tanks and pumps pages through the Installer harness: a test writes
 * records straight to the controller with its Set*Properties calls, clicks toolbar buttons so each
 * page reloads its table, edits grid cells, then checks what a reload brings back or the message
 * an edit or delete was refused with. S.Edit returns null when an edit is accepted and the message
 * text when it is refused. A page that lists another page's records needs that page clicked first,
 * so setup clicks run in dependency order, as in ForPumps. Each test builds its own Installer and
 * shares no state with the others.
 */
using System;
using System.Reflection;
using EZTech;
using Xunit;
using StrID = EZConfig.MainForm.StrID;

namespace EZConfig.Tests
{
  /// <summary>
  /// The ports, grades (and prices), tanks and pumps (and hoses) pages, used from the toolbar by an
  /// installer: what they add, edit and delete reaches the controller and comes back on reload, and the
  /// checks they rest on refuse a value with its message before anything is sent.
  /// </summary>
  public class Pages1Tests : IDisposable
  {
    readonly Installer S = new Installer();

    public void Dispose()
    {
      S.Dispose();
    }

    /// <summary>
    /// Resolves the id through the form's own GetString, so the assertions compare against the
    /// exact text the form shows.
    /// </summary>
    static string Msg(StrID id)
    {
      return MainForm.GetString(id);
    }

    /// <summary>Delete on the row is refused with the message: the page, reloaded, still has the row.</summary>
    void DeleteRefused(int row, StrID id, string page)
    {
      S.Click("DeleteButton", row);
      // The refusal must be the last message; the count is taken only after that, so the reload
      // that follows shows the row was kept on the controller, not just in the grid.
      Assert.Equal(Msg(id), S.Messages[S.Messages.Count - 1]);
      int count = S.View.Count;
      S.Click(page);
      Assert.Equal(count, S.View.Count);
    }

    /// <summary>Each edit of the row (column, value, message) is refused with its message.</summary>
    void Refused(int row, params object[] edits)
    {
      // Edits come in triples of column, value and message id, so i steps by 3; for example,
      // (Number, 0, GradeNumber_ERR) edits Number to 0 and expects that message back.
      for (int i = 0; i < edits.Length; i += 3)
        Assert.Equal(Msg((StrID)edits[i + 2]), S.Edit(row, (string)edits[i], edits[i + 1]));
    }

    void Grade(int id)
    {
      S.Controller.SetGradePropertiesEx(id, id, "Grade " + id, "G" + id, "", 2);
    }

    void Tank(int id, int grade, int port)
    {
      // The last port-like argument here is the tank's port id, -1 in ForPumps and the grades
      // test, 13 for a tank put on the added port.
      S.Controller.SetTankPropertiesEx3(id, id, "Tank " + id, grade, 0, 20000, 2.5, 0, 0, 0, 0, 0, 0, 0, 0, port, 0, 0, -1, 0, 0, -1);
    }

    void Pump(int id, int port, short type)
    {
      // The type argument is the pump type, 2 in most tests; the port argument is the port id the
      // pump sits on.
      S.Controller.SetPumpPropertiesEx(id, id, "Pump " + id, (short)id, 1, 1, 1, 2, 2, 10, 10, type, port, -1, 3, 3, 0, 0, 1, -1, 1, 1);
    }

    /// <summary>A grade, a tank of it and the first USB port installed, as the pumps page needs them.</summary>
    void ForPumps()
    {
      S.Controller.SetPortProperties(1, 1, "USB1", 8, 0, "");
      Grade(1);
      Tank(1, 1, -1);
      Clicks("PortsButton", "GradesButton", "TanksButton");
    }

    /// <summary>Clicks the toolbar buttons in turn; a page's button reloads the page from the controller.</summary>
    void Clicks(params string[] buttons)
    {
      foreach (string button in buttons)
        S.Click(button);
    }

    [Fact]
    public void PortsAddEditAndDeleteAPortOnTheController()
    {
      // A fresh data file lists 12 ports, so the port New adds lands at row 12.
      Assert.Equal(12, S.View.Count);
      S.Click("NewButton");
      Assert.Null(S.Edit(12, "Name", "P9"));
      Assert.Null(S.Edit(0, "ProtocolID", 8));
      Assert.Null(S.Edit(0, "SerialNo", "2m1234/56"));
      // A name under 3 characters is saved, and the pages that list the USB ports open.
      Clicks("ZigBeeButton", "PumpsButton", "PortsButton");
      // Name, ProtocolID and SerialNo are what was edited; the id and number are both 13, the next
      // after the 12 listed ports.
      Assert.Equal(new object[] { 13, 13, "P9", 21, (short)5, "" }, S.View[12].Row.ItemArray);
      Assert.Equal(new object[] { 1, 1, "USB1", 8, (short)0, "2m1234/56" }, S.View[0].Row.ItemArray);

      S.Click("DeleteButton", 12);
      S.Click("PortsButton");
      Assert.Equal(12, S.View.Count);
      // Deletion is confirmed with the confirm text, the port's name and a closing quote and
      // question mark; the port is gone after the reload.
      Assert.Equal(Msg(StrID.DeleteConfirm_STR) + "P9\" ?", S.Messages[S.Messages.Count - 1]);
    }

    [Fact]
    public void PortsTakeSerialNumbersLikeCL0000_00AndKeepTheFixedPortsAndThoseInUse()
    {
      Assert.Null(S.Edit(0, "ProtocolID", 8));
      // Each is off in one way: prefix, a letter among the digits, separator, one digit short, one
      // too many; ZA0000/00 below is taken.
      foreach (string serial in new[] { "XY1234/56", "CL12A4/56", "CL1234-56", "CL1234/5", "CL1234/567" })
        Refused(0, "SerialNo", serial, StrID.InvalidSerial_ERR);
      Assert.Null(S.Edit(0, "SerialNo", "ZA0000/00"));

      // A USB port drives pumps, the others tank gauges.
      Refused(4, "ProtocolID", 8, StrID.PortDriverMismatch_ERR);
      Refused(1, "ProtocolID", 16, StrID.PortDriverMismatch_ERR);

      // Port row 4 is one of the fixed ports and cannot be deleted.
      DeleteRefused(4, StrID.DeletePort_ERR, "PortsButton");

      S.Click("NewButton");
      Pump(1, 1, 2);
      Tank(1, 1, 13);
      // The pumps and tanks pages are loaded before the ports page so its checks can see which
      // ports are in use.
      Clicks("PumpsButton", "TanksButton", "PortsButton");
      Refused(0, "ProtocolID", 1, StrID.DeletePumpPort_ERR);
      DeleteRefused(12, StrID.DeleteTankPort_ERR, "PortsButton");
      // The serial number and protocol accepted at the start survive all of the refused edits.
      Assert.Equal(new object[] { 8, "ZA0000/00" }, new[] { S.View[0]["ProtocolID"], S.View[0]["SerialNo"] });
      Assert.Equal(1, S.View[4]["ProtocolID"]);

      // New and Delete are the installer's and support's.
      S.Set("_logonType", ELogonType.MVC_TECHNICAL_SUPPORT);
      // Setting the logon type alone leaves the toolbar as it was; SetButtonsEnabled recomputes
      // it.
      S.Call("SetButtonsEnabled");
      Assert.False(((System.Windows.Forms.ToolBarButton)S.Get("NewButton")).Enabled);
      Assert.False(((System.Windows.Forms.ToolBarButton)S.Get("DeleteButton")).Enabled);
    }

    [Fact]
    public void GradesAndTheirPricesAddEditAndDeleteOnTheController()
    {
      Clicks("GradesButton", "NewButton");
      Assert.Null(S.Edit(0, "Name", "Diesel"));
      S.Click("ExpandButton");
      // Expanding a grade shows one row per price level; the installer has two.
      Assert.Equal(2, S.View.Count);
      Assert.Null(S.Edit(0, "Price", 1.259));
      // In the price view two News and one Delete leave 2 + 2 - 1 = 3 levels; new levels come with
      // the price 0.1.
      Clicks("NewButton", "NewButton", "DeleteButton", "ExpandButton");
      Assert.Equal(new object[] { 1, 1, "Diesel", "* Grade 1", "", (short)0 }, S.View[0].Row.ItemArray);
      S.Click("ExpandButton");
      Assert.Equal("1 1.259 2 0.1 3 0.1", Levels());

      // Deleting the grade also removes its price rows from _gradePricesTable.
      Clicks("ExpandButton", "DeleteButton", "GradesButton");
      Assert.Empty(S.View);
      Assert.Equal(0, ((System.Data.DataTable)S.Get("_gradePricesTable")).Rows.Count);
    }

    string Levels()
    {
      // Joins each row's level and price with spaces, for example "1 1.259 2 0.1".
      string levels = "";
      for (int i = 0; i < S.View.Count; i++)
        levels += " " + S.View[i]["Level"] + " " + S.View[i]["Price"];
      return levels.Trim();
    }

    [Fact]
    public void GradesCheckNumbersNamesAndPricesAndKeepAGradeWithTanks()
    {
      Clicks("GradesButton", "NewButton", "NewButton");
      Refused(1, "Number", 0, StrID.GradeNumber_ERR,
        "Number", 1, StrID.GradeNumberUnique_ERR,
        "Name", "  ", StrID.NoGradeName_ERR,
        "GradeShortName", "", StrID.NoShortGradeName_ERR,
        "GradeShortName", "ABCDEFGHIJK", StrID.ShortGradeNameLen_ERR);
      // With a row index, Expand opens the prices of that grade.
      S.Click("ExpandButton", 1);
      Refused(0, "Price", 0, StrID.PriceRange_ERR,
        "Price", 10000000, StrID.PriceRange_ERR);
      S.Click("GradesButton");
      // After the refused edits, grade 2 reloads with its defaults and its two levels still at
      // 0.1.
      Assert.Equal(new object[] { 2, 2, "* Grade 2", "* Grade 2", "", (short)0 }, S.View[1].Row.ItemArray);
      Assert.Equal("1 0.1 2 0.1", Levels2(2));

      Tank(1, 2, -1);
      // The tanks page is loaded so the grades page knows the tank on grade 2.
      Clicks("TanksButton", "GradesButton");
      DeleteRefused(1, StrID.DeleteTank_ERR, "GradesButton");
    }

    string Levels2(int grade)
    {
      // Assumes grade n sits at row n - 1, then collapses again so the view is back on the grades.
      S.Click("ExpandButton", grade - 1);
      string levels = Levels();
      S.Click("ExpandButton");
      return levels;
    }

    [Fact]
    public void TanksAddEditAndDeleteOnTheControllerWithTheirGaugeProbeAndVirtualTank()
    {
      Grade(1);
      S.Controller.SetPortProperties(5, 5, "COM1", 16, 0, "");
      Clicks("PortsButton", "GradesButton", "TanksButton", "NewButton", "NewButton");
      Assert.Null(S.Edit(0, "Capacity", 30000.0));
      Assert.Null(S.Edit(0, "TankPortID", 5));
      Assert.Null(S.Edit(0, "ProbeNo", 3));
      Assert.Null(S.Edit(1, "TankType", (short)ETankType.VIRTUAL_TANK));
      // Once row 1 is a virtual tank it becomes the one manifold choice besides none.
      Assert.Equal(new[] { " ** none ** ", "* Tank 2" }, S.Items("TankManifoldID"));
      Assert.Null(S.Edit(0, "TankManifoldID", 2));
      Assert.Equal(new[] { "not gauged", "COM1" }, S.Items("TankPortID"));

      Clicks("GradesButton", "TanksButton");
      System.Data.DataRow tank = S.View[0].Row;
      Assert.Equal(new object[] { 1, "* Tank 1", 1, (short)0, 30000.0, 2.54 }, Slice(tank, 1, 6));
      // A direct probe on a port above 4: no slot.
      Assert.Equal(new object[] { 5, (short)3, 0, -1, (short)EZClientLib.ProbeType.DIRECT_PROBE, 0, 2 }, Slice(tank, 15, 21));
      Assert.Equal((short)ETankType.VIRTUAL_TANK, S.View[1]["TankType"]);

      S.Click("DeleteButton", 1);
      S.Click("TanksButton");
      Assert.Single(S.View);
    }

    static object[] Slice(System.Data.DataRow row, int from, int to)
    {
      // Inclusive of both ends: Slice(row, 1, 6) copies six values, columns 1 to 6.
      object[] values = new object[to - from + 1];
      Array.Copy(row.ItemArray, from, values, 0, values.Length);
      return values;
    }

    [Fact]
    public void TanksCheckNumbersNamesSizesAndProbesAndKeepATankWithHoses()
    {
      Grade(1);
      Clicks("GradesButton", "TanksButton", "NewButton", "NewButton");
      // The bounds tried are just outside what is allowed: number 1000, capacity 999 and 1000000,
      // diameter 0.5 and 501.
      Refused(1, "Number", 1000, StrID.TankNumberRange_ERR,
        "Number", 1, StrID.TankNumberUnique_ERR,
        "Name", "", StrID.NoTankName_ERR,
        "Capacity", 999.0, StrID.TankCapacity_ERR,
        "Capacity", 1000000.0, StrID.TankCapacity_ERR,
        "Diameter", 0.5, StrID.TankDiameter_ERR,
        "Diameter", 501.0, StrID.TankDiameter_ERR);
      // Not gauged, the probe is 0; gauged, 1 to 16.
      Refused(1, "ProbeNo", 1, StrID.ProbeNo_ERR);
      Assert.Null(S.Edit(1, "TankPortID", 5));
      Refused(1, "ProbeNo", 17, StrID.ProbeNoRange_ERR);
      Assert.Null(S.Edit(0, "ProbeSerialNo", 1234));
      Refused(1, "ProbeSerialNo", 1234, StrID.SerialNumberUnique_ERR);
      S.Click("TanksButton");
      Assert.Equal(new object[] { 2, "* Tank 2", 1, (short)0, 15500.0, 2.54 }, Slice(S.View[1].Row, 1, 6));
      // Only the accepted port change was saved; the probe number reads 2 and the serial number 0.
      Assert.Equal(new object[] { 5, (short)2, 0 }, new[] { S.View[1]["TankPortID"], S.View[1]["ProbeNo"], S.View[1]["ProbeSerialNo"] });

      ForPumps();
      Pump(1, 1, 2);
      // The hose is set straight on the controller, so only a reload puts it in the pages' tables.
      S.Controller.SetHosePropertiesEx3(1, 1, 1, 2, 1, 0, 0, 0, 0, 0, 1, 1, 0, 0, 1);
      // Straight after a logon, before the pumps page has opened.
      S.Call("ReloadAll", "");
      S.Click("TanksButton");
      DeleteRefused(1, StrID.DeleteHoses_ERR, "TanksButton");
    }

    [Fact]
    public void PumpsAndTheirHosesAddEditAndDeleteOnTheController()
    {
      ForPumps();
      Clicks("PumpsButton", "NewButton");
      Assert.Null(S.Edit(0, "Name", "Pump A"));
      // Only the installed USB port is offered to a pump.
      Assert.Equal(new[] { "USB1" }, S.Items("PumpPortID"));
      // The view shows two hoses after one New, so the new pump came with a hose of its own.
      Clicks("ExpandButton", "NewButton");
      Assert.Null(S.Edit(1, "Price1", 1.259));
      Assert.Null(S.Edit(1, "MtrElecVolume", 1500.0));
      Clicks("ExpandButton", "ExpandButton");
      Assert.Equal(new object[] { 2, 2, "44", 1, 1, 2 }, Slice(S.View[1].Row, 0, 5));
      Assert.Equal(new object[] { 1500.0, 1.259, (short)1 }, new[] { S.View[1]["MtrElecVolume"], S.View[1]["Price1"], S.View[1]["Enabled"] });
      // Deleting the current hose leaves the pump and one hose in _hosesTable.
      Clicks("DeleteButton", "ExpandButton");
      Assert.Equal("Pump A", S.View[0]["Name"]);
      Assert.Equal(1, ((System.Data.DataTable)S.Get("_hosesTable")).Rows.Count);

      // Deleting the pump also removes its hoses from _hosesTable.
      Clicks("DeleteButton", "PumpsButton");
      Assert.Empty(S.View);
      Assert.Equal(0, ((System.Data.DataTable)S.Get("_hosesTable")).Rows.Count);
    }

    [Fact]
    public void PumpsCheckNumbersAddressesAndProtocolsAndKeepAPumpWithPendingDeliveries()
    {
      ForPumps();
      Clicks("PumpsButton", "NewButton", "NewButton");
      Refused(1, "Number", 0, StrID.PumpNumberRange_ERR,
        "Number", 1, StrID.PumpNumberUnique_ERR,
        "Name", " ", StrID.NoPumpName_ERR,
        "PhysicalNumber", 1000, StrID.PhysicalPumpNumberRange_ERR);
      // Pump 2 is the second side of pump number 1.
      Refused(1, "Side", 1, StrID.PhysicalPumpNumberUnique_ERR,
        "Address", 17, StrID.AddressRange_ERR,
        "Address", "x", StrID.AddressRange_ERR,
        "Address", 1, StrID.AddressUnique_ERR,
        "MuxSlotZBID", 1, StrID.InvalidMuxSlot_ERR);
      // Series6 (protocol 12) wants address 1 on a slot above 4, and that slot to itself.
      Refused(0, "PumpType", 38, StrID.IBMonIRB_ERR);
      Refused(1, "PumpType", 38, StrID.IBMAddr_ERR);
      S.Click("PumpsButton");
      // Every refused edit left pump 2 as created, its type still 2.
      Assert.Equal(new object[] { 2, 2, "* FP 2", (short)1, (short)2, (short)2 }, Slice(S.View[1].Row, 0, 5));
      Assert.Equal((short)2, S.View[1]["PumpType"]);

      // The controller client's non-public Put stores a Delivery record for pump 2, giving the
      // pump a pending delivery without any public call.
      typeof(EZClient).GetMethod("Put", BindingFlags.NonPublic | BindingFlags.Instance)
        .Invoke(S.Controller, new object[] { "Delivery", 1, new object[] { "PumpID", 2 } });
      DeleteRefused(1, StrID.PumpHasDeliveries_ERR, "PumpsButton");
    }

    [Fact]
    public void HosesCheckNumbersPricesAndTotalsAndSendTheTotalsOnlyWhenChanged()
    {
      ForPumps();
      Clicks("PumpsButton", "NewButton", "ExpandButton", "NewButton");
      Refused(1, "PhysicalNumber", 1, StrID.PhysicalHoseNumberUnique_ERR,
        "PhysicalNumber", 0, StrID.PhysicalNumberRange_ERR,
        "Price1", -0.5, StrID.PriceRange_ERR,
        "MtrElecVolume", 0.0, StrID.ETotalRange_ERR);

      // A delivery moves the meter meanwhile; a price edit leaves it, an edit of the total sets it.
      S.Controller.SetHoseETotals(2, 250, 300);
      Assert.Null(S.Edit(1, "Price1", 1.1));
      Clicks("ExpandButton", "ExpandButton");
      // The price edit sent the price alone: the totals read the 250 and 300 set meanwhile, not
      // what the grid held before.
      Assert.Equal(new object[] { 300.0, 250.0, 1.1 }, new[] { S.View[1]["MtrElecValue"], S.View[1]["MtrElecVolume"], S.View[1]["Price1"] });
      Assert.Null(S.Edit(1, "MtrElecVolume", 400.0));
      Clicks("ExpandButton", "ExpandButton");
      // Editing the volume sent 400 but left the value at 300, and the hose kept physical number
      // 2.
      Assert.Equal(new object[] { 300.0, 400.0, 2 }, new[] { S.View[1]["MtrElecValue"], S.View[1]["MtrElecVolume"], S.View[1]["PhysicalNumber"] });
    }
  }
}
