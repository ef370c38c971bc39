/*
 * Lets the user view and edit the ten price sign elements held through the EZClient connection,
 * shown as five rows with an A and a B side. LoadConfiguration logs on if needed and reads every
 * element into the parallel arrays _price, _linkedID and _level. LoadPriceCB then fills each row
 * either with a typed fixed price or with a drop-down of grade or hose prices fetched from
 * EZClient. Edits in the text boxes and combo boxes write back into those arrays through the two
 * change handlers, and SaveConfiguration sends every element back, taking side A's row for both
 * sides when mirroring is checked. Any failed EZClient call goes through GoodResult, which warns,
 * logs off and makes the next load or save log on again.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Globalization;
using EZTech;
using ZenteVio;

namespace EZPriceSign
{
  public partial class MainForm : Form
  {
    /// <summary>
    /// Element types as sent to and read from EZClient; the level 2 variants are only produced by
    /// SavePrice and are folded back into the level 1 types by LoadConfiguration, so the menus only
    /// ever show fixed, hose or grade.
    /// </summary>
    private enum TPriceSignElementType
    {
      FIXED_PRICE_PS_EL_TYPE = 1,
      GRADE_LEVEL1_PS_EL_TYPE = 2,
      GRADE_LEVEL2_PS_EL_TYPE = 3,
      HOSE_LEVEL1_PS_EL_TYPE = 4,
      HOSE_LEVEL2_PS_EL_TYPE = 5
    };

    /// <summary>
    /// Sign states passed to EZClient as short; the form only toggles between NORMAL_PSSTATE and
    /// TURNED_OFF_PSSTATE, and it treats TIMER_OFF_PSSTATE as normal.
    /// </summary>
    public enum EPriceStates
    {
      NOT_PRESENT_PSSTATE = 1,
      NORMAL_PSSTATE = 2,
      TIMER_OFF_PSSTATE = 3,
      TURNED_OFF_PSSTATE = 4,
      DEMO_PSSTATE = 5
    };

    /// <summary>
    /// Number of sign elements: five rows of the form times two sides, addressed as Index 1 to 10,
    /// where odd indexes are side A and even indexes are side B.
    /// </summary>
    const short MaxPrices = 10;

    ///////////////////////////////////////////////////////
    // Strings
    private static string[] StringEG = 
    {
      "EZPriceSign",
      "Settings",
      "Fixed price",
      "Hose price",
      "Grade price ",
      "Mirror prices A <-> B",
      "Format 8888",
      "Format 888.8",
      "Format 88.88",
      "Format 8.888",
      "Actions",
      "Save",
      "Discard",
      "Exit",
      "Turn off",
      "Turn on",
      "On/Off time",
      "About",
      "Hose ",
      " Price 1",
      " Price 2",
      "Grade ",
      "Price value out of range, must be between ",
      " and ",
      "Invalid price format",
      "The off time must be after the on time",
      "&Cancel",
      "On time",
      "Off time"
    };
    /// <summary>
    /// Like the English table above, this table must hold one entry per StrID member in the same
    /// order, because GetString indexes it directly by the enum value.
    /// </summary>
    private static string[] StringPT = 
    { 
      "EZPriceSign",
      "Configurações",
      "Preço fixo",
      "Preço do bico",
      "Preço do Combustível",
      "Duplicar preços A <-> B",
      "Formato 8888",
      "Formato 888.8",
      "Formato 88.88",
      "Formato 8.888",
      "Acões",
      "Salvar",
      "Descartar",
      "Sair",
      "Desligar",
      "Ligar",
      "Horário de funcionamento",
      "Sobre",
      "Bico ",
      " Preço 1",
      " Preço 2",
      "Combustível ",
      "Valor de preço fora de faixa, deve ser entre ",
      " e ",
      "Foramto de preço inválido",
      "O horário incial precisa ser menor que o horário final.",
      "&Cancela",
      "Horário Incial",
      "Horário Final"
    };
    /// <summary>
    /// Selected by GetString when the culture name starts with ES; same entry order as the other
    /// two tables.
    /// </summary>
    private static string[] StringSP = 
    { 
      "EZPriceSign",
      "Configurações",
      "Preço fixo",
      "Preço do bico",
      "Preco do combustivel",
      "Duplica preços A <-> B",
      "Formato 8888",
      "Formato 888.8",
      "Formato 88.88",
      "Formato 8.888",
      "Acões",
      "Salvar",
      "Discartar",
      "Sair",
      "Desligar",
      "Ligar",
      "Hora Ligar/Desligar",
      "Sobre",
      "Bico ",
      " Preço 1",
      " Preço 2",
      "Combustivel ",
      "Valor de preço fora de faixa, deve ser entre ",
      " e ",
      "Foramto de preço inválido",
      "A hora de desligar tem ser depois a hora de ligar.",
      "&Cancela",
      "Hora de ligar",
      "Hora de desligar"
    };
    /// <summary>
    /// Combo box entry tying a displayed label to a linked grade or hose ID (-1 for a fixed price),
    /// its price and its price level 1 or 2; ToString supplies the text the combo box shows.
    /// </summary>
    public class PriceTypeItem
    {
      public string Text { get; set; }
      public int Value { get; set; }
      public double Price { get; set; }
      public short Level { get; set; }
      public override String ToString() { return Text; }
    }

    /// <summary>
    /// Indexes into the string tables; any member added here needs a matching entry at the same
    /// position in StringEG, StringPT and StringSP.
    /// </summary>
    public enum StrID
    {
      Title_STR,
      Settings_STR,
      FixedPrice_STR,
      HosePrice_STR,
      GradePrice_STR,
      MirrorPrices_STR,
      Format40_STR,
      Format31_STR,
      Format22_STR,
      Format13_STR,
      Actions_STR,
      Save_STR,
      Discard_STR,
      Exit_STR,
      TurnOff_STR,
      TurnOn_STR,
      OnOffTime_STR,
      About_STR,
      Hose_STR,
      Price1_STR,
      Price2_STR,
      Grade_STR,
      PriceRange_ERR,
      And_STR,
      PriceFormat_ERR,
      TimeRange_ERR,
      Cancel_STR,
      OnTime_STR,
      OffTime_STR
    }

    /// <summary>
    /// Picks the table from the first two letters of the current culture name, compared in upper
    /// case: ES selects StringSP, PT selects StringPT, and any other culture selects the English
    /// table. An ID outside the chosen table returns the marker text "** bad str" instead of
    /// throwing.
    /// </summary>
    public static string GetString(StrID ID)
    {
      if (Application.CurrentCulture.Name.Substring(0, 2).ToUpper() == "ES")
      {
        if ((int)ID >= StringSP.GetLowerBound(0) && (int)ID <= StringSP.GetUpperBound(0))
          return StringSP[(int)ID];
      }
      else if (Application.CurrentCulture.Name.Substring(0, 2).ToUpper() == "PT")
      {
        if ((int)ID >= StringPT.GetLowerBound(0) && (int)ID <= StringPT.GetUpperBound(0))
          return StringPT[(int)ID];
      }
      else
      {
        if ((int)ID >= StringEG.GetLowerBound(0) && (int)ID <= StringEG.GetUpperBound(0))
          return StringEG[(int)ID];
      }
      return "** bad str";
    }

    ///////////////////////////////////////////////////////
    // Properties
    EZClient EZClient;
    /// <summary>
    /// Both times are minutes since midnight, for example 6 * 60 + 30 = 390.
    /// </summary>
    short _onTime = 390; // 6:30 AM
    /// <summary>
    /// Minutes since midnight: 21 * 60 + 45 = 1305.
    /// </summary>
    short _offTime = 1305; // 9:45 PM
    /// <summary>
    /// One state shared by every element on save; LoadConfiguration resets it from the elements it
    /// reads.
    /// </summary>
    EPriceStates _globalState = EPriceStates.NORMAL_PSSTATE;
    TPriceSignElementType _priceType = TPriceSignElementType.FIXED_PRICE_PS_EL_TYPE;
    /// <summary>
    /// _price, _linkedID and _level are parallel arrays indexed by Index - 1, and they hold the
    /// current, possibly unsaved, state of each element.
    /// </summary>
    double[] _price = new double[MaxPrices];
    /// <summary>
    /// Also sets the allowed price range checked in PriceValueTB_TextChanged, which is values below
    /// 10^(4 - _decimals).
    /// </summary>
    short _decimals = 3; // Price decimal positions: 0, 1, 2, 3
    int[] _linkedID = new int[MaxPrices];
    short[] _level = new short[MaxPrices];
    /// <summary>
    /// True from a successful Logon until GoodResult sees a failure; load and save log on again
    /// whenever it is false.
    /// </summary>
    bool _loggedOn = false;

    public MainForm()
    {
      InitializeComponent();

      // An empty Language value keeps the system culture. Otherwise the culture is replaced before
      // any GetString call below, so the menu captions follow it.
      CINIFile EZIniFile = new CINIFile("\\EZForecourt\\EZClient.ini");
      EZIniFile.GoToSection("Parameters");
      string IniLanguage = EZIniFile.GetValue("Language");
      if (IniLanguage != "")
        Application.CurrentCulture = new CultureInfo(IniLanguage);

      EZClient = new EZTech.EZClient();
      EZClient.CurrentPump = -1;
      
      EZClient.Name = "EZClient";
      EZClient.Visible = false;

      // The captions set by InitializeComponent are replaced here with the strings for the
      // selected culture.
      settingsToolStripMenuItem.Text = GetString(StrID.Settings_STR);
      fixedPriceToolStripMenuItem.Text = GetString(StrID.FixedPrice_STR);
      hosePriceToolStripMenuItem.Text = GetString(StrID.HosePrice_STR);
      gradePriceToolStripMenuItem.Text = GetString(StrID.GradePrice_STR);
      mirrorPricesToolStripMenuItem.Text = GetString(StrID.MirrorPrices_STR);
      format0dToolStripMenuItem.Text = GetString(StrID.Format40_STR);
      format1dToolStripMenuItem.Text = GetString(StrID.Format31_STR);
      format2dToolStripMenuItem.Text = GetString(StrID.Format22_STR);
      format3dToolStripMenuItem.Text = GetString(StrID.Format13_STR);
      actionsToolStripMenuItem.Text = GetString(StrID.Actions_STR);
      saveToolStripMenuItem.Text = GetString(StrID.Save_STR);
      discardToolStripMenuItem.Text = GetString(StrID.Discard_STR);
      exitToolStripMenuItem.Text = GetString(StrID.Exit_STR);
      turnOffToolStripMenuItem.Text = GetString(StrID.TurnOff_STR);
      onOffTimeToolStripMenuItem.Text = GetString(StrID.OnOffTime_STR);
      aboutToolStripMenuItem.Text = GetString(StrID.About_STR);
      this.Text = GetString(StrID.Title_STR);
    }

    /// <summary>
    /// Returns true only for result 0. Any other result shows EZClient's text for that code, logs
    /// off and clears _loggedOn, so a caller only has to stop its work; the next LoadConfiguration
    /// or SaveConfiguration then logs on again.
    /// </summary>
    bool GoodResult(int Res, string DebugStr)
    {
      if (Res != 0)
      {
        MessageBox.Show(
          this, EZClient.ResultString(Res), "EZPriceSign",
          MessageBoxButtons.OK, MessageBoxIcon.Warning);
        EZClient.ClientLogoff();
        _loggedOn = false;
        return false;
      }
      return true;
    }

    /// <summary>
    /// Maps element Index 1..10 to its text box: odd indexes are side A and even indexes side B of
    /// row (Index + 1) / 2, so 6 is 3B. Any other index falls back to 1A.
    /// </summary>
    TextBox PriceValue(int Index)
    {
      switch (Index)
      {
        case 1: return PriceValueTB1A;
        case 2: return PriceValueTB1B;
        case 3: return PriceValueTB2A;
        case 4: return PriceValueTB2B;
        case 5: return PriceValueTB3A;
        case 6: return PriceValueTB3B;
        case 7: return PriceValueTB4A;
        case 8: return PriceValueTB4B;
        case 9: return PriceValueTB5A;
        case 10: return PriceValueTB5B;
        default: return PriceValueTB1A;
      }
    }

    /// <summary>
    /// Same index mapping as PriceValue, applied to the link combo boxes.
    /// </summary>
    ComboBox PriceLink(int Index)
    {
      switch (Index)
      {
        case 1: return PriceLinkCB1A;
        case 2: return PriceLinkCB1B;
        case 3: return PriceLinkCB2A;
        case 4: return PriceLinkCB2B;
        case 5: return PriceLinkCB3A;
        case 6: return PriceLinkCB3B;
        case 7: return PriceLinkCB4A;
        case 8: return PriceLinkCB4B;
        case 9: return PriceLinkCB5A;
        case 10: return PriceLinkCB5B;
        default: return PriceLinkCB1A;
      }
    }

    /// <summary>
    /// Shows a price with 0 to 3 decimals using the current culture's N format; any other Decimals
    /// value falls back to no decimals. Setting Text raises PriceValueTB_TextChanged, which
    /// validates the value shown.
    /// </summary>
    void SetPrice(int Index, double Price, short Decimals)
    {
      switch (Decimals)
      {
        case 1: PriceValue(Index).Text = Price.ToString("N1");  break;
        case 2: PriceValue(Index).Text = Price.ToString("N2");  break;
        case 3: PriceValue(Index).Text = Price.ToString("N3"); break;
        default: PriceValue(Index).Text = Price.ToString("N0"); break;
      }
    }

    /// <summary>
    /// With mirroring on, returns the side A index of the same row, so 4 -&gt; (3 / 2) * 2 + 1 = 3
    /// and 3 -&gt; 3; with mirroring off, Index is returned unchanged.
    /// </summary>
    short SideA(short Index)
    {
      return mirrorPricesToolStripMenuItem.Checked ? (short)(((Index - 1) / 2) * 2 + 1) : Index;
    }

    /// <summary>
    /// Rebuilds one row's combo box for the current _priceType and restores the selection that
    /// matches the _linkedID and _level stored for that element.
    /// </summary>
    private void LoadPriceCB(int Index)
    {
      switch (_priceType)
      {
        case TPriceSignElementType.FIXED_PRICE_PS_EL_TYPE:
          {
            // A fixed price has no link, so the row keeps a single blank item and the typed value.
            _linkedID[Index - 1] = -1;
            _level[Index - 1] = 1;
            PriceLink(Index).Items.Clear();
            PriceTypeItem Item = new PriceTypeItem();
            Item.Text = "";
            Item.Value = -1;
            Item.Price = _price[Index - 1];
            Item.Level = 1;
            PriceLink(Index).Items.Add(Item);
            // Setting SelectedIndex raises PriceLinkCB_SelectedIndexChanged, which copies this
            // item's -1, price and level back into the arrays.
            PriceLink(Index).SelectedIndex = 0;
            PriceLink(Index).Enabled = false;
            SetPrice(Index, _price[Index - 1], _decimals);
            // With mirroring on, side B boxes stay disabled because their values are saved from
            // side A.
            PriceValue(Index).Enabled = !mirrorPricesToolStripMenuItem.Checked || Index % 2 == 1;
          }
          break;

        case TPriceSignElementType.GRADE_LEVEL1_PS_EL_TYPE:
        case TPriceSignElementType.GRADE_LEVEL2_PS_EL_TYPE:
          {
            // Linked prices come from the chosen item, so the text box is disabled; when
            // mirroring, only the side A combo boxes are enabled.
            PriceLink(Index).Enabled = !mirrorPricesToolStripMenuItem.Checked || Index % 2 == 1;
            PriceValue(Index).Enabled = false;
            PriceLink(Index).Items.Clear();
            int GradesCount = 0;
            // On failure GoodResult has already logged off, and the break leaves the row empty.
            if (!GoodResult(EZClient.GetGradesCount(ref GradesCount), "GetGradesCount"))
              break;
            for (int GradeOrd = 1; GradeOrd <= GradesCount; ++GradeOrd)
            {
              int GradeID = -1;
              int NAXMLGradeID = 0;
              string GradeName = "";
              string ProductCode = "";
              string CurrencySymbol = "";
              short CurrencyDecimals = 0;
              // A break inside the loop stops listing further grades but keeps the items already
              // added.
              if (!GoodResult(EZClient.GetGradeByOrdinal(GradeOrd, ref GradeID), "GetGradeByOrdinal"))
                break;
              if (!GoodResult(EZClient.GetGradePropertiesEx(GradeID, ref NAXMLGradeID, ref GradeName,
                ref ProductCode, ref CurrencySymbol, ref CurrencyDecimals), "GetGradePropertiesEx"))
                break;
              double Price1 = 0;
              if (!GoodResult(EZClient.GetGradePrice(GradeID, 1, ref Price1), "GetGradePrice 1"))
                break;
              double Price2 = 0;
              if (!GoodResult(EZClient.GetGradePrice(GradeID, 2, ref Price2), "GetGradePrice 2"))
                break;
              PriceTypeItem Item = new PriceTypeItem();
              // The Price 1 suffix is added only when the grade has a second price above 0.1, so a
              // single-price grade shows its bare name.
              Item.Text = GradeName + (Price2 > 0.1 ? GetString(StrID.Price1_STR) : "");
              Item.Value = GradeID;
              Item.Price = Price1;
              Item.Level = 1;
              PriceLink(Index).Items.Add(Item);
              // Selecting the matching item raises PriceLinkCB_SelectedIndexChanged, which
              // refreshes _price from the grade's current price.
              if (GradeID == _linkedID[Index - 1] && _level[Index - 1] == 1)
                PriceLink(Index).SelectedIndex = PriceLink(Index).Items.Count - 1;
              // A second entry with Level 2 is offered only for a second price above 0.1.
              if (Price2 > 0.1)
              {
                Item = new PriceTypeItem();
                Item.Text = GradeName + GetString(StrID.Price2_STR);
                Item.Value = GradeID;
                Item.Price = Price2;
                Item.Level = 2;
                PriceLink(Index).Items.Add(Item);
                if (GradeID == _linkedID[Index - 1] && _level[Index - 1] == 2)
                  PriceLink(Index).SelectedIndex = PriceLink(Index).Items.Count - 1;
              }
            }
          }
          break;

        case TPriceSignElementType.HOSE_LEVEL1_PS_EL_TYPE:
        case TPriceSignElementType.HOSE_LEVEL2_PS_EL_TYPE:
          {
            PriceLink(Index).Enabled = !mirrorPricesToolStripMenuItem.Checked || Index % 2 == 1;
            PriceValue(Index).Enabled = false;
            PriceLink(Index).Items.Clear();
            int HosesCount = 0;
            if (!GoodResult(EZClient.GetHosesCount(ref HosesCount), "GetHosesCount"))
              break;
            for (int HoseOrd = 1; HoseOrd <= HosesCount; ++HoseOrd)
            {
              int HoseID = -1;
              int HoseNumber = 0;
              int HoseCompartment = 0;
              int PumpID = -1;
              int GradeOrdinalNumber = 0;
              string PumpName = "";
              int GradeID = -1;
              int GradeNumber = 0;
              string GradeName = "";
              int PriceSignID = -1;
              int PriceSignNumber = 0;
              string Description = "";
              string NAXMLHoseType = "";
              string ProductCode = "";
              double Price1 = 0;
              double Price2 = 0;
              double GradeCost = 0;
              double FuelCost = 0;
              double ProductPrice = 0;
              double ProductPrice2 = 0;
              short CurrencyDecimals = 0;
              if (!GoodResult(EZClient.GetHoseByOrdinal(HoseOrd, ref HoseID), "GetHoseByOrdinal"))
                break;
              if (!GoodResult(EZClient.GetHoseSummaryEx(HoseID,
                ref HoseNumber, ref HoseCompartment, ref PumpID, ref GradeOrdinalNumber, ref PumpName,
                ref GradeID, ref GradeNumber, ref GradeName, ref PriceSignID, ref PriceSignNumber,
                ref Description, ref NAXMLHoseType, ref ProductCode, ref Price1, ref Price2,
                ref GradeCost, ref FuelCost, ref ProductPrice, ref ProductPrice2, ref CurrencyDecimals),
                "GetHoseSummaryEx"))
                break;
              PriceTypeItem Item = new PriceTypeItem();
              // Hose items always carry the Price 1 suffix and a label built from the compartment
              // and description; their prices come from ProductPrice and ProductPrice2.
              Item.Text = GetString(StrID.Hose_STR) + HoseCompartment.ToString() + "-" + Description + GetString(StrID.Price1_STR);
              Item.Value = HoseID;
              Item.Price = ProductPrice;
              Item.Level = 1;
              PriceLink(Index).Items.Add(Item);
              if (HoseID == _linkedID[Index - 1] && _level[Index - 1] == 1)
                PriceLink(Index).SelectedIndex = PriceLink(Index).Items.Count - 1;
              if (ProductPrice2 > 0.1)
              {
                Item = new PriceTypeItem();
                Item.Text = GetString(StrID.Hose_STR) + HoseCompartment.ToString() + "-" + Description + GetString(StrID.Price2_STR);
                Item.Value = HoseID;
                Item.Price = ProductPrice2;
                Item.Level = 2;
                PriceLink(Index).Items.Add(Item);
                if (HoseID == _linkedID[Index - 1] && _level[Index - 1] == 2)
                  PriceLink(Index).SelectedIndex = PriceLink(Index).Items.Count - 1;
              }
            }
          }
          break;
      }
    }

    /// <summary>
    /// Checks the menu item for a level 1 type and clears the other two; level 2 and other values
    /// leave the menu unchanged.
    /// </summary>
    void SetPriceType(TPriceSignElementType PriceType)
    {
      switch (PriceType)
      {
        case TPriceSignElementType.FIXED_PRICE_PS_EL_TYPE:
          fixedPriceToolStripMenuItem.Checked = true;
          hosePriceToolStripMenuItem.Checked = false;
          gradePriceToolStripMenuItem.Checked = false;
          break;
        case TPriceSignElementType.HOSE_LEVEL1_PS_EL_TYPE:
          fixedPriceToolStripMenuItem.Checked = false;
          hosePriceToolStripMenuItem.Checked = true;
          gradePriceToolStripMenuItem.Checked = false;
          break;
        case TPriceSignElementType.GRADE_LEVEL1_PS_EL_TYPE:
          fixedPriceToolStripMenuItem.Checked = false;
          hosePriceToolStripMenuItem.Checked = false;
          gradePriceToolStripMenuItem.Checked = true;
          break;
      }
    }

    /// <summary>
    /// Switching the type reloads all ten rows, and picking the type that is already active does
    /// nothing. The arrays keep their values, so each row's _price from its last link is shown as
    /// the fixed price.
    /// </summary>
    private void fixedPriceToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (_priceType != TPriceSignElementType.FIXED_PRICE_PS_EL_TYPE)
      {
        Cursor.Current = Cursors.WaitCursor;
        _priceType = TPriceSignElementType.FIXED_PRICE_PS_EL_TYPE;
        for (int Index = 1; Index <= MaxPrices; ++Index)
          LoadPriceCB(Index);
        Cursor.Current = Cursors.Default;
        SetPriceType(_priceType);
      }
    }

    /// <summary>
    /// Reloads all rows with hose choices from EZClient; a row's selection is restored only where
    /// its stored link ID and level match a listed hose price.
    /// </summary>
    private void hosePriceToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (_priceType != TPriceSignElementType.HOSE_LEVEL1_PS_EL_TYPE)
      {
        Cursor.Current = Cursors.WaitCursor;
        _priceType = TPriceSignElementType.HOSE_LEVEL1_PS_EL_TYPE;
        for (int Index = 1; Index <= MaxPrices; ++Index)
          LoadPriceCB(Index);
        SetPriceType(_priceType);
        Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// Works like the hose handler, but lists grades with their one or two prices.
    /// </summary>
    private void gradePriceToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (_priceType != TPriceSignElementType.GRADE_LEVEL1_PS_EL_TYPE)
      {
        Cursor.Current = Cursors.WaitCursor;
        _priceType = TPriceSignElementType.GRADE_LEVEL1_PS_EL_TYPE;
        for (int Index = 1; Index <= MaxPrices; ++Index)
          LoadPriceCB(Index);
        SetPriceType(_priceType);
        Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// Flipping the mirror mode reloads everything from EZClient, so edits not yet saved are
    /// dropped and the rows are rebuilt with the new enabled states.
    /// </summary>
    private void mirrorPricesToolStripMenuItem_Click(object sender, EventArgs e)
    {
      mirrorPricesToolStripMenuItem.Checked = !mirrorPricesToolStripMenuItem.Checked;
      LoadConfiguration();
    }

    /// <summary>
    /// Writes one element. The value and link are read from SideA(Index), so with mirroring on,
    /// side B is saved with side A's data. An empty text box saves 0, and with no selected item the
    /// link ID is -1. A level 2 item turns the type into its level 2 variant; a grade item with
    /// Level 2 is sent as GRADE_LEVEL2_PS_EL_TYPE (3). Decimals, state and on/off times are the
    /// same shared values for every element.
    /// </summary>
    bool SavePrice(short Index)
    {
      short ps_el_type = (short)_priceType;
      double price_val = PriceValue(SideA(Index)).Text.Length >= 1 ? Convert.ToDouble(PriceValue(SideA(Index)).Text) : 0;
      PriceTypeItem Type = (PriceTypeItem)PriceLink(SideA(Index)).SelectedItem;
      int id_val = -1;
      if (Type != null)
      {
        id_val = Type.Value;
        if (Type.Level == 2)
        {
          if (_priceType == TPriceSignElementType.HOSE_LEVEL1_PS_EL_TYPE)
            ps_el_type = (short)TPriceSignElementType.HOSE_LEVEL2_PS_EL_TYPE;
          else if (_priceType == TPriceSignElementType.GRADE_LEVEL1_PS_EL_TYPE)
            ps_el_type = (short)TPriceSignElementType.GRADE_LEVEL2_PS_EL_TYPE;
        }
      }
      if (!GoodResult(EZClient.SetPriceSignElement(Index, ps_el_type, id_val, _decimals,
        price_val, (short)_globalState, _onTime, _offTime), "SetPriceSignElement"))
        return false;
      return true;
    }

    /// <summary>
    /// Sends all ten elements in order and stops at the first failure. Elements already sent stay
    /// as written, and GoodResult has logged off by then.
    /// </summary>
    private bool SaveConfiguration()
    {
      if (!_loggedOn && !Logon())
        return false;
      Cursor.Current = Cursors.WaitCursor;
      for (short Index = 1; Index <= MaxPrices; ++Index)
        if (!SavePrice(Index))
        {
          Cursor.Current = Cursors.Default;
          return false;
        }
      Cursor.Current = Cursors.Default;
      return true;
    }

    /// <summary>
    /// Reads each element from EZClient and rebuilds its row. _priceType, _decimals, the on/off
    /// times and the state are taken from each element in turn, so the last element read sets the
    /// final form-wide values.
    /// </summary>
    private bool LoadConfiguration()
    {
      if (!_loggedOn && !Logon())
        return false;
      short ps_el_type = 0;
      int id_val = -1;
      double price = 0;
      short dec_pos = 0;
      short state = 0;
      short on_time = 0;
      short off_time = 0;
      Cursor.Current = Cursors.WaitCursor;
      for (short Index = 1; Index <= MaxPrices; ++Index)
      {
        int Res = EZClient.GetPriceSignElement(Index, ref ps_el_type, ref id_val,
          ref dec_pos, ref price, ref state, ref on_time, ref off_time);
        // These two result codes are treated as an unconfigured element instead of an error.
        if (Res == 6 || Res == 7)
          ps_el_type = 0;
        else if (!GoodResult(Res, "GetPriceSignElement"))
        {
          Cursor.Current = Cursors.Default;
          return false;
        }
        // Unconfigured elements default to a fixed price with 3 decimals, normal state and an
        // on/off window from 0 to 24 * 60 - 1 = 1439, the last minute of the day.
        if (ps_el_type <= 0) // Not configured
        {
          _priceType = TPriceSignElementType.FIXED_PRICE_PS_EL_TYPE;
          dec_pos = 3;
          state = (short)EPriceStates.NORMAL_PSSTATE;
          on_time = 0;
          off_time = 24 * 60 - 1;
        }
        else
        {
          _priceType = (TPriceSignElementType)ps_el_type;
        }
        // Level 2 types are folded to level 1 for the menus; the level itself is kept in _level,
        // taken from the raw ps_el_type.
        if (_priceType == TPriceSignElementType.HOSE_LEVEL2_PS_EL_TYPE)
          _priceType = TPriceSignElementType.HOSE_LEVEL1_PS_EL_TYPE;
        if (_priceType == TPriceSignElementType.GRADE_LEVEL2_PS_EL_TYPE)
          _priceType = TPriceSignElementType.GRADE_LEVEL1_PS_EL_TYPE;
        _price[Index - 1] = price; 
        _level[Index - 1] = (short)((ps_el_type == (short)TPriceSignElementType.HOSE_LEVEL2_PS_EL_TYPE
          || ps_el_type == (short)TPriceSignElementType.GRADE_LEVEL2_PS_EL_TYPE) ? 2 : 1);
        _decimals = dec_pos;
        _linkedID[Index - 1] = id_val;
        // LoadPriceCB uses the _priceType, _linkedID and _level just set for this element.
        LoadPriceCB(Index);
        _onTime = on_time;
        _offTime = off_time;
        // Normal and timer-off both count as on. Other states, including not present and demo,
        // leave _globalState as it was.
        if (state == (short)EPriceStates.NORMAL_PSSTATE
          || state == (short)EPriceStates.TIMER_OFF_PSSTATE)
        {
          _globalState = EPriceStates.NORMAL_PSSTATE;
          turnOffToolStripMenuItem.Text = GetString(StrID.TurnOff_STR);
        }
        else if (state == (short)EPriceStates.TURNED_OFF_PSSTATE)
        {
          _globalState = EPriceStates.TURNED_OFF_PSSTATE;
          turnOffToolStripMenuItem.Text = GetString(StrID.TurnOn_STR);
        }
      }
      // Reformats all rows with the final decimals, which also runs each value through the range
      // check.
      SetFormatMenuItems(_decimals);
      SetPriceType(_priceType);
      Cursor.Current = Cursors.Default;
      return true;
    }

    /// <summary>
    /// Always starts a fresh session, logging off any existing one first; every argument is a fixed
    /// value.
    /// </summary>
    private bool Logon()
    {
      if (_loggedOn)
        EZClient.ClientLogoff();
      if (!GoodResult(EZClient.InternalClientLogon(76, 1, "EZPriceSign",
        8, "XXXX-XXXX-XXXX-XXXX-XXXX-XXXX", 0, "", 0, 0, 0), "ClientLogon"))
      {
        _loggedOn = false;
        return false;
      }
      _loggedOn = true;
      return true;
    }

    /// <summary>
    /// The form cannot work without a session, so it closes when the first load fails.
    /// </summary>
    private void MainForm_Load(object sender, EventArgs e)
    {
      if (!LoadConfiguration())
        Close();
    }

    private void exitToolStripMenuItem_Click(object sender, EventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Ends the session when the form closes, including after a failed load.
    /// </summary>
    private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (_loggedOn)
        EZClient.ClientLogoff();
    }

    /// <summary>
    /// Discard re-reads every element from EZClient, replacing edits not yet saved.
    /// </summary>
    private void discardToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (!LoadConfiguration())
        Close();
    }

    /// <summary>
    /// A failed save closes the form.
    /// </summary>
    private void saveToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (!SaveConfiguration())
        Close();
    }

    /// <summary>
    /// Stores the decimals, checks the one menu item matching 0 to 3, and reformats all ten boxes
    /// from _price rather than from their current text.
    /// </summary>
    void SetFormatMenuItems(short Decimals)
    {
      _decimals = Decimals;
      format3dToolStripMenuItem.Checked = _decimals == 3;
      format2dToolStripMenuItem.Checked = _decimals == 2;
      format1dToolStripMenuItem.Checked = _decimals == 1;
      format0dToolStripMenuItem.Checked = _decimals == 0;
      for (short Index = 1; Index <= MaxPrices; ++Index)
        SetPrice(Index, _price[Index - 1], _decimals);
    }

    private void format3dToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SetFormatMenuItems(3);
    }

    private void format2dToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SetFormatMenuItems(2);
    }

    private void format1dToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SetFormatMenuItems(1);
    }

    private void format0dToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SetFormatMenuItems(0);
    }

    /// <summary>
    /// Finds which element the sender belongs to and validates its text. The allowed range is 0 up
    /// to, but not including, 10^(4 - _decimals): with 3 decimals 9.999 fits and 10 is rejected,
    /// and with 0 decimals the limit is 10000. An out-of-range or unparsable value is reported, and
    /// the box is reset to the last accepted _price.
    /// </summary>
    private void PriceValueTB_TextChanged(object sender, EventArgs e)
    {
      for (short Index = 1; Index <= MaxPrices; ++Index)
        if (PriceValue(Index) == (TextBox)sender)
        {
          try
          {
            // Empty text counts as 0; parsing follows the current culture.
            double TextVal = PriceValue(Index).Text.Length >= 1 ? Convert.ToDouble(PriceValue(Index).Text) : 0;
            double MinPrice = 0;
            double MaxPrice = Math.Pow(10, 4 - _decimals);
            if (TextVal < MinPrice || TextVal >= MaxPrice)
            {
              MessageBox.Show(GetString(StrID.PriceRange_ERR) + MinPrice.ToString() + GetString(StrID.And_STR) + MaxPrice.ToString(), GetString(StrID.Title_STR), MessageBoxButtons.OK, MessageBoxIcon.Error);
              // Restoring the text raises this handler again, this time with the old value.
              SetPrice(Index, _price[Index - 1], _decimals); // Unchanged
            }
            else
              _price[Index - 1] = TextVal;
          }
          catch
          {
            MessageBox.Show(GetString(StrID.PriceFormat_ERR), GetString(StrID.Title_STR), MessageBoxButtons.OK, MessageBoxIcon.Error);
            SetPrice(Index, _price[Index - 1], _decimals);
          }
          break;
        }
    }

    /// <summary>
    /// Copies the chosen item's link ID, price and level into the arrays for that element, then
    /// shows its price.
    /// </summary>
    private void PriceLinkCB_SelectedIndexChanged(object sender, EventArgs e)
    {
      for (short Index = 1; Index <= MaxPrices; ++Index)
        if (PriceLink(Index) == (ComboBox)sender)
        {
          PriceTypeItem Type = (PriceTypeItem)PriceLink(Index).SelectedItem;
          _linkedID[Index - 1] = Type.Value;
          _price[Index - 1] = Type.Price;
          _level[Index - 1] = Type.Level;
          SetPrice(Index, _price[Index - 1], _decimals);
          // When mirroring, a side A change selects the same position on side B if side B has that
          // many items; this in turn raises the handler for side B.
          if (mirrorPricesToolStripMenuItem.Checked && Index % 2 == 1
            && PriceLink(Index + 1).Items.Count > PriceLink(Index).SelectedIndex)
            PriceLink(Index + 1).SelectedIndex = PriceLink(Index).SelectedIndex;
          break;
        }
    }

    /// <summary>
    /// Edits the on and off times in a dialog, converting minutes since midnight to a time on a
    /// fixed date and back; 390 becomes 06:30, and 06:30 becomes 6 * 60 + 30 = 390 again.
    /// </summary>
    private void onOffTimeToolStripMenuItem_Click(object sender, EventArgs e)
    {
      OnOffTime Time = new OnOffTime();
      Time.OnTimePicker.Value = new DateTime(2000, 1, 1, _onTime / 60, _onTime % 60 , 0);
      Time.OffTimePicker.Value = new DateTime(2000, 1, 1, _offTime / 60, _offTime % 60, 0);
      Time.CancelBn.Text = GetString(StrID.Cancel_STR);
      Time.label1.Text = GetString(StrID.OnTime_STR);
      Time.label2.Text = GetString(StrID.OffTime_STR);
      Time.Text = GetString(StrID.Title_STR);
      if (Time.ShowDialog(this) == DialogResult.OK)
      {
        DateTime ot = Time.OnTimePicker.Value;
        DateTime ft = Time.OffTimePicker.Value;
        short iot = (short)(ot.Hour * 60 + ot.Minute);
        short ift = (short)(ft.Hour * 60 + ft.Minute);
        // Equal times are accepted; an off time before the on time is rejected, and nothing is
        // saved.
        if (ift < iot)
          MessageBox.Show(GetString(StrID.TimeRange_ERR), GetString(StrID.Title_STR), MessageBoxButtons.OK);
        else
        {
          _onTime = iot;
          _offTime = ift;
          // Accepted times are sent at once, together with all current element data.
          SaveConfiguration();
        }
      }
      Time.Dispose();
    }

    /// <summary>
    /// Toggles between on and turned off and sets the menu caption to the opposite action. Other
    /// states are left unchanged, and all elements are saved immediately in every case.
    /// </summary>
    private void turnOffToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (_globalState == EPriceStates.NORMAL_PSSTATE || _globalState == EPriceStates.TIMER_OFF_PSSTATE)
      {
        _globalState = EPriceStates.TURNED_OFF_PSSTATE;
        turnOffToolStripMenuItem.Text = GetString(StrID.TurnOn_STR);
      }
      else if (_globalState == EPriceStates.TURNED_OFF_PSSTATE)
      {
        _globalState = EPriceStates.NORMAL_PSSTATE;
        turnOffToolStripMenuItem.Text = GetString(StrID.TurnOff_STR);
      }
      SaveConfiguration();
    }

    private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Shows the about dialog modally and releases it afterwards.
      AboutBox About = new AboutBox();
      About.ShowDialog(this);
      About.Dispose();
    }
  }
}
