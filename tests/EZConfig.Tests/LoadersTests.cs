using System;
using System.Data;
using EZTech;
using Xunit;

namespace EZConfig.Tests
{
  /// <summary>
  /// Each loader brings back what the matching Save* sent to the controller, on a fresh data
  /// file. A message box (a controller call refused) would be closed and fail the test.
  /// </summary>
  public class LoadersTests : IDisposable
  {
    readonly Installer S = new Installer(false);

    public LoadersTests()
    {
      S.Call("InitDataSet");
      S.Set("_priceLevels", (short)2);
      S.Controller.InternalClientLogon(1, 1, "test", 1, "", 0, "", 0, 0, 0);
    }

    public void Dispose()
    {
      S.Dispose();
    }

    /// <summary>
    /// A row with a different value in each column, filled and saved as the Add* methods do (the
    /// table handlers idle), then loaded back into the emptied table.
    /// </summary>
    [Theory]
    [InlineData("_portsTable", "SavePort", "LoadPorts")]
    [InlineData("_gradesTable", "SaveGrade", "LoadGrades")]
    [InlineData("_tanksTable", "SaveTank", "LoadTanks")]
    [InlineData("_ZigBeeTable", "SaveZigBee", "LoadZigBee")]
    [InlineData("_pumpsTable", "SavePump", "LoadPumps")]
    [InlineData("_hosesTable", "SaveHose", "LoadHoses")]
    [InlineData("_attendantsTable", "SaveAttendant", "LoadAttendants")]
    [InlineData("_cardClientsTable", "SaveCardClient", "LoadCardClients")]
    [InlineData("_sensorsTable", "SaveSensor", "LoadSensors")]
    [InlineData("_productsTable", "SaveProduct", "LoadProducts")]
    public void ALoaderBringsBackWhatItsSaveSent(string table, string save, string load)
    {
      DataTable t = (DataTable)S.Get(table);
      S.Set("_populatingTables", true);
      DataRow row = t.NewRow();
      for (int i = 0; i < t.Columns.Count; i++)
      {
        Type type = t.Columns[i].DataType;
        row[i] = type == typeof(string) ? "v" + i : type == typeof(DateTime) ? new DateTime(2012, 1, 1).AddMinutes(i * 61)
          : Convert.ChangeType(10 + i + (type == typeof(double) ? 0.5 : 0), type);
      }
      if (table == "_hosesTable")
      {
        // Derived, not sent: the code of hose 11 on no known pump, the totals as sent, no price type set.
        row["CompanyID"] = "04";
        row["OldElecValue"] = row["MtrElecValue"];
        row["OldElecVolume"] = row["MtrElecVolume"];
        row["PriceDuration"] = row["PriceType"] = (short)0;
      }
      object[] sent = row.ItemArray;

      Assert.True((bool)S.Call(save, row));
      t.Clear();
      Assert.True((bool)S.Call(load));
      Assert.Equal(1, t.Rows.Count);
      Assert.Equal(sent, t.Rows[0].ItemArray);
      Assert.Empty(S.Messages);
    }

    [Fact]
    public void LoadGradesBringsBackThePriceLevelsAndTheHighest()
    {
      DataTable prices = (DataTable)S.Get("_gradePricesTable");
      S.Set("_populatingTables", true);
      DataRow grade = ((DataTable)S.Get("_gradesTable")).NewRow();
      grade.ItemArray = new object[] { 3, 1, "Diesel", "DSL", "D", (short)2 };
      S.Call("SaveGrade", grade);
      for (short level = 1; level <= 2; level++)
      {
        DataRow price = prices.NewRow();
        price.ItemArray = new object[] { 3, level, 1.1 * level };
        S.Call("SaveGradePrice", price);
      }

      Assert.True((bool)S.Call("LoadGrades"));
      Assert.Equal(new object[] { 3, (short)2, 2.2 }, prices.Rows[1].ItemArray);
      Assert.Equal(2, prices.Rows.Count);
      Assert.Equal((short)2, S.Get("_maxPriceLevel"));
    }

    [Fact]
    public void LoadPumpsTakesEachPumpTypesProtocolFromEZDriverIni()
    {
      Assert.True((bool)S.Call("LoadPumps"));
      short[] protocols = (short[])S.Get("_pumpType2ProtocolType");
      Assert.Equal(1, protocols[4]);    // EZCAT
      Assert.Equal(12, protocols[38]);  // Series6
      Assert.Equal(0, protocols[13]);   // P00, no protocol of that name
    }

    [Fact]
    public void LoadSetupListsTheItemsOfEZConfigIniWithTheControllersValues()
    {
      EZClient client = S.Controller;
      client.SetIniValueEx(EZClient.ServerIniName, "Parameters", "TagsReadOnly", "yes");
      client.SetIniValueEx(EZClient.ServerIniName, "Parameters", "PriceLevels", "3");

      Assert.True((bool)S.Call("LoadSetup"));
      DataTable setup = (DataTable)S.Get("_setupTable");
      Assert.Equal(new object[] { 0, "Parameters", "Price levels", "3", "2" }, Row(setup, "Price levels"));
      Assert.Equal(new object[] { 13, "Parameters", "Tags read only", "1", "0" }, Row(setup, "Tags read only"));
      Assert.Equal(new object[] { 1, "Parameters", "Has MVC", "0", "0" }, Row(setup, "Has MVC"));
      Assert.Empty(S.Messages);
    }

    static object[] Row(DataTable setup, string name)
    {
      foreach (DataRow row in setup.Rows)
        if ((string)row["Name"] == name)
          return new object[] { row["Number"], row["Section"], row["Name"], row["Options"], row["Default"] };
      return null;
    }
  }
}
