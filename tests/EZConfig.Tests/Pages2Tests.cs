using System;
using System.Windows.Forms;
using Xunit;
using StrID = EZConfig.MainForm.StrID;

namespace EZConfig.Tests
{
  /// <summary>
  /// The ZigBee, attendants, card clients, sensors and products pages of an installer: what they add,
  /// edit and delete reaches the controller and comes back on reload, and their checks refuse a value
  /// with its message before anything is sent. Card clients, sensors and products are not licensed
  /// (the controller refuses every licence): their buttons stay hidden, and their tests call the page's
  /// own methods as the toolbar would.
  /// </summary>
  public class Pages2Tests : IDisposable
  {
    readonly Installer S = new Installer();

    public void Dispose()
    {
      S.Dispose();
    }

    /// <summary>Each value for the cell is refused with the message; reloaded, the row is as it was.</summary>
    void Refused(StrID id, Action reload, int row, string column, params object[] values)
    {
      object[] before = S.View[row].Row.ItemArray;
      foreach (object value in values)
        Assert.Equal(MainForm.GetString(id), S.Edit(row, column, value));
      reload();
      Assert.Equal(before, S.View[row].Row.ItemArray);
    }

    /// <summary>The number is refused out of its range and when record 1 has it, the name when blank.</summary>
    void NumberAndName(Action reload, StrID range, StrID unique, StrID name, params object[] outOfRange)
    {
      Refused(range, reload, 1, "Number", outOfRange);
      Refused(unique, reload, 1, "Number", 1);
      Refused(name, reload, 1, "Name", " ");
    }

    Action Page(string button)
    {
      return () => S.Click(button);
    }

    Action Call(string method)
    {
      return () => S.Call(method);
    }

    /// <summary>Opens the page and adds two records with its New; gives the page's reload.</summary>
    static Action TwoNew(Action open, Action add)
    {
      open();
      add();
      add();
      return open;
    }

    /// <summary>Deletes the row (confirmed as the message says); reloaded, the page has the rows left.</summary>
    void Deleted(int row, Action delete, Action reload, string confirmed, int left)
    {
      S.Grid.CurrentRowIndex = row;
      delete();
      Assert.Equal(MainForm.GetString(StrID.DeleteConfirm_STR) + confirmed + "\" ?", S.Messages[S.Messages.Count - 1]);
      reload();
      Assert.Equal(left, S.View.Count);
    }

    void Pump(int id, int slot)
    {
      S.Controller.SetPumpPropertiesEx(id, id, "Pump " + id, (short)id, 1, 1, 1, 2, 2, 10, 10, 2, 1, -1, 3, 3, 0, 0, slot, -1, 1, 1);
    }

    /// <summary>The first USB port installed and a grade, loaded as the ZigBee page needs them.</summary>
    void ForZigBee()
    {
      S.Controller.SetPortProperties(1, 1, "USB1", 8, 0, "");
      S.Controller.SetGradePropertiesEx(1, 1, "Grade 1", "G1", "", 2);
      S.Click("PortsButton");
      S.Click("GradesButton");
    }

    static DateTime At(int hour, int minute)
    {
      return new DateTime(2012, 1, 1, hour, minute, 0);
    }

    [Fact]
    public void ZigBeeDevicesAddEditAndDeleteOnTheController()
    {
      ForZigBee();
      Action reload = TwoNew(Page("ZigBeeButton"), Page("NewButton"));
      Assert.Equal(new[] { "USB1" }, S.Items("PortID"));
      Assert.Null(S.Edit(0, "SerialNumber", " 1234/56 "));
      // An EZPS in slot 1 takes the EZPS name.
      Assert.Null(S.Edit(0, "DeviceType", (short)11));
      // A renumbered device takes the new number into its name.
      Assert.Null(S.Edit(1, "Number", 7));
      S.Click("GradesButton");
      reload();
      Assert.Equal(new object[] { 5, 1, "EZPS 1", (short)11, "1234/56", 1 }, S.View[0].Row.ItemArray);
      Assert.Equal(new object[] { 6, 7, "EZR 7", (short)5, "0000/00", 1 }, S.View[1].Row.ItemArray);

      Deleted(1, Page("DeleteButton"), reload, "EZR 7", 1);
    }

    [Fact]
    public void ZigBeeDevicesCheckNumbersNamesSerialNumbersAndSlotsAndKeepADeviceAPumpUses()
    {
      // No device before there is a grade.
      S.Click("ZigBeeButton");
      S.Click("NewButton");
      Assert.Empty(S.View);

      ForZigBee();
      Action reload = TwoNew(Page("ZigBeeButton"), Page("NewButton"));
      NumberAndName(reload, StrID.ZigBeeNumberRange_ERR, StrID.ZigBeeNumberUnique_ERR, StrID.NoZigBeeName_ERR, 0, 1000, "x");
      Refused(StrID.InvalidSerialNo_ERR, reload, 1, "SerialNumber", "1234/5", "12345/6", "1234-56", "12a4/56", "1234/567");

      // Pumps on USB1 in slot 2 and on device 5; a tank probe in slot 3.
      Pump(1, 2);
      Pump(2, 5);
      S.Controller.SetTankPropertiesEx3(1, 1, "Tank 1", 1, 0, 20000, 2.5, 0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 0, 3, 0, 0, -1);
      S.Click("TanksButton");
      S.Click("PumpsButton");
      reload();
      Refused(StrID.SlotInUse_ERR, reload, 1, "DeviceType", (short)7, (short)18);
      Assert.Null(S.Edit(1, "DeviceType", (short)9));

      S.Click("DeleteButton", 0);
      Assert.Equal(MainForm.GetString(StrID.DeletePumps_ERR), S.Messages[S.Messages.Count - 1]);
      reload();
      Assert.Equal(2, S.View.Count);
    }

    [Fact]
    public void AttendantsAddEditAndDeleteOnTheController()
    {
      Action reload = TwoNew(Page("AttendantsButton"), Page("NewButton"));
      // Card price types up to the two price levels.
      Assert.Equal(9, S.Items("Type").Count);
      Assert.Null(S.Edit(1, "Name", "Bob"));
      Assert.Null(S.Edit(1, "Tag", "1a2b"));
      Assert.Null(S.Edit(1, "Type", (short)4));
      Assert.Null(S.Edit(1, "ShiftAStart", At(7, 30)));
      Assert.Null(S.Edit(1, "ShiftBEnd", At(23, 0)));
      S.Click("PortsButton");
      reload();
      Assert.Equal(new object[] { 2, 2, "Bob", "*AT2", "", "1a2b", "", At(7, 30), At(23, 59), At(0, 0), At(23, 0), (short)4 },
        S.View[1].Row.ItemArray);

      Deleted(0, Page("DeleteButton"), reload, "*Att 1", 1);
      Assert.Equal("Bob", S.View[0]["Name"]);
    }

    [Fact]
    public void AttendantsCheckNumbersNamesAndTags()
    {
      Action reload = TwoNew(Page("AttendantsButton"), Page("NewButton"));
      NumberAndName(reload, StrID.AttNumRange_ERR, StrID.AttNumUnique_ERR, StrID.NoAttName_ERR, 0, 10000, "x");
      Refused(StrID.Tag_ERR, reload, 1, "Tag", "12G4", "1 2");
      Assert.Null(S.Edit(1, "Number", 9999));
    }

    [Fact]
    public void CardClientsStayUnlicensedAndFromBehindTheLicenceAddEditAndDelete()
    {
      Assert.False(((ToolBarButton)S.Get("CardClientsButton")).Visible);
      Assert.False((bool)S.Get("HasClients"));

      Action reload = TwoNew(Call("SelectCardClientGrid"), Call("AddCardClient"));
      Assert.Null(S.Edit(0, "EZOdo", "1234/56"));
      Assert.Null(S.Edit(0, "Odometer", 1000.5));
      Assert.Null(S.Edit(0, "Factor", 10));
      Assert.Null(S.Edit(0, "LimitType", (short)2));
      Assert.Null(S.Edit(0, "Limit", 50.0));
      Assert.Null(S.Edit(0, "EntryType", (short)4));
      // A second vehicle card takes the first vehicle card as its parent, and no odometer.
      Assert.Null(S.Edit(1, "EZOdo", "4321/00"));
      Assert.Null(S.Edit(1, "CardType", (short)4));
      Assert.Null(S.Edit(1, "ExpirationDate", new DateTime(2030, 6, 30)));
      reload();
      Assert.Equal(new object[] { 1, 1, "*Client 1", "", (short)1, "", "", "", "", (short)1, (short)0, (short)1, (short)2, 50.0,
        (short)4, new DateTime(2099, 12, 31), -1, "1234/56", 1000.5, 10 }, S.View[0].Row.ItemArray);
      Assert.Equal(new object[] { (short)4, new DateTime(2030, 6, 30), 1, "0000/00", 0.0, 1 },
        new[] { S.View[1]["CardType"], S.View[1]["ExpirationDate"], S.View[1]["ParentID"], S.View[1]["EZOdo"], S.View[1]["Odometer"], S.View[1]["Factor"] });

      Deleted(1, Call("DeleteCardClient"), reload, "*Client 2", 1);
    }

    [Fact]
    public void CardClientsCheckNumbersNamesTagsOdometersAndTheCardsLinkedToThem()
    {
      Action reload = TwoNew(Call("SelectCardClientGrid"), Call("AddCardClient"));
      NumberAndName(reload, StrID.ClientNumRange_ERR, StrID.ClientNumUnique_ERR, StrID.NoClientName_ERR, 0, 10000);
      Refused(StrID.Tag_ERR, reload, 1, "Tag", "ABCG");
      Refused(StrID.InvalidSerial_ERR, reload, 1, "EZOdo", "1234/5", "12345/6", "1234-56", "A234/56");
      Refused(StrID.OdoRange_ERR, reload, 1, "Odometer", -0.1);
      Refused(StrID.OdoInvalid_ERR, reload, 1, "Odometer", "many");
      Refused(StrID.FactorRange_ERR, reload, 1, "Factor", 0, 10000);
      Refused(StrID.FactorInvalid_ERR, reload, 1, "Factor", 40000, "x");

      // A vehicle card with a second card on it keeps its type.
      Assert.Null(S.Edit(1, "CardType", (short)4));
      Refused(StrID.CardLink_ERR, reload, 0, "CardType", (short)3);
    }

    [Fact]
    public void SensorsStayUnlicensedAndFromBehindTheLicenceAddEditAndDelete()
    {
      Assert.False(((ToolBarButton)S.Get("SensorsButton")).Visible);
      S.Controller.SetPortProperties(5, 5, "COM1", 16, 0, "");
      S.Click("PortsButton");
      Action reload = TwoNew(Call("SelectSensorsGrid"), Call("AddSensor"));
      Assert.Equal(new[] { "not gauged", "COM1" }, S.Items("SensorPortID"));
      // On a remote port an OEM sensor by address; on a local port an XPTec one in the first free slot.
      Assert.Null(S.Edit(0, "SensorPortID", 5));
      Assert.Null(S.Edit(0, "Address", (short)3));
      Assert.Null(S.Edit(1, "SensorPortID", 2));
      Assert.Null(S.Edit(1, "SensorSerialNo", 1234));
      reload();
      Assert.Equal(new object[] { 1, 1, "*Sensor 1", 5, (short)7, (short)3, (short)1, -1, 0 }, S.View[0].Row.ItemArray);
      Assert.Equal(new object[] { 2, 2, "*Sensor 2", 2, (short)2, (short)1, (short)2, 1, 1234 }, S.View[1].Row.ItemArray);

      Deleted(0, Call("DeleteSensor"), reload, "*Sensor 1", 1);
      Assert.Equal("*Sensor 2", S.View[0]["Name"]);
    }

    [Fact]
    public void SensorsCheckNumbersNamesAddressesSlotsAndSerialNumbers()
    {
      Action reload = TwoNew(Call("SelectSensorsGrid"), Call("AddSensor"));
      NumberAndName(reload, StrID.SensorNumRange_ERR, StrID.SensorNumUnique_ERR, StrID.NoSensorName_ERR, 0, 100);
      Refused(StrID.AddressRange_ERR, reload, 1, "Address", (short)0, (short)17);
      Refused(StrID.SensorNumRange_ERR, reload, 1, "SensorNo", (short)0, (short)17);
      // Sensor 1 at address 1 is taken.
      Refused(StrID.SensorNumberUnique_ERR, reload, 1, "SensorNo", (short)1);
      Assert.Null(S.Edit(0, "SensorSerialNo", 77));
      Refused(StrID.SerialNoNumberRange_ERR, reload, 1, "SensorSerialNo", -1, 1000000);
      Refused(StrID.SerialNumberUnique_ERR, reload, 1, "SensorSerialNo", 77);

      Assert.Null(S.Edit(1, "SensorPortID", 1));
      Pump(1, 2);
      S.Click("PumpsButton");
      reload();
      Refused(StrID.SlotInUse_ERR, reload, 1, "SlotZBID", 2);
    }

    [Fact]
    public void ProductsStayUnlicensedAndFromBehindTheLicenceAddEditAndDelete()
    {
      Assert.False(((ToolBarButton)S.Get("ProductsButton")).Visible);
      S.Call("SelectProductsGrid");
      Assert.Equal("Ports", S.View.Table.TableName);

      // As if licensed and on: the page, its groups from the controller's EZProductGroup.ini.
      S.Set("HasProducts", true);
      S.Controller.SetIniValueEx("EZProductGroup.ini", "ProductGroup001", "Name", "Shop");
      S.Controller.SetIniValueEx("EZProductGroup.ini", "ProductGroup002", "Name", "Oils");
      Action reload = TwoNew(Call("SelectProductsGrid"), Call("AddProduct"));
      Assert.Equal(new[] { "Shop", "Oils" }, S.Items("ProductGroup"));
      Assert.Null(S.Edit(1, "Name", "Oil 1L"));
      Assert.Null(S.Edit(1, "Tag", "0a0b"));
      Assert.Null(S.Edit(1, "Barcode", "7891234567895"));
      Assert.Null(S.Edit(1, "Price1", 9.5));
      Assert.Null(S.Edit(1, "ProductGroup", 2));
      reload();
      Assert.Equal(new object[] { 2, 2, "Oil 1L", "0a0b", (short)1, "", "7891234567895", 1, 9.5, 0.0, 0.0, 0.0, 2 }, S.View[1].Row.ItemArray);

      Deleted(0, Call("DeleteProduct"), reload, "*Product 1", 1);
    }

    [Fact]
    public void ProductsCheckNumbersNamesTagsAndBarcodes()
    {
      S.Set("HasProducts", true);
      Action reload = TwoNew(Call("SelectProductsGrid"), Call("AddProduct"));
      NumberAndName(reload, StrID.ProductNumRange_ERR, StrID.ProductNumUnique_ERR, StrID.NoProductName_ERR, 0, 100000000);
      Refused(StrID.Tag_ERR, reload, 1, "Tag", "0G");
      Refused(StrID.Barcode_ERR, reload, 1, "Barcode", "12A4", "-1");
    }
  }
}
