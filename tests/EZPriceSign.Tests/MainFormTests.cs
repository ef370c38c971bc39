/*
 * Drives the EZPriceSign MainForm against a client data file named by EZCLIENT_DATA. The
 * constructor seeds grades, tanks and hoses through a logged-on EZClient, builds the form and
 * starts a timer. Each tick closes any other visible form whose DialogResult is still None,
 * records its type in Popups and passes it to _onDialog, which cancels unless AnswerTimes replaces
 * it. Tests reach private controls and menu items by field name through reflection. They then read
 * back the price sign elements stored on the controller with a fresh client.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EZPriceSign;
using EZTech;
using Xunit;

namespace EZPriceSign.Tests
{
  /// <summary>
  /// Drives the real MainForm against the controller stand-in, each test on a fresh data file.
  /// Dialogs (message boxes, OnOffTime, AboutBox) are answered by a timer that runs inside their
  /// modal loop; Popups records each one's type.
  /// </summary>
  public class MainFormTests : IDisposable
  {
    readonly MainForm _form;
    readonly List<string> Popups = new List<string>();
    /// <summary>
    /// A Windows Forms timer raises Tick on the UI thread, so the handler can touch forms directly.
    /// </summary>
    readonly System.Windows.Forms.Timer _answer = new System.Windows.Forms.Timer();
    Action<Form> _onDialog = f => f.DialogResult = DialogResult.Cancel;

    public MainFormTests()
    {
      // The file sits in a new GUID-named temp folder, so tests never share controller data.
      Environment.SetEnvironmentVariable("EZCLIENT_DATA", Path.Combine(Path.GetTempPath(),
        "ezps-" + Guid.NewGuid().ToString("N"), "controller.dat"));
      // en-US makes "1.234" parse with a decimal point and prices display as "1.500".
      Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
      // Seeding runs before the form is created, so whatever the form reads already includes these
      // grades and hoses.
      Seed();
      _form = new MainForm();
      _answer.Interval = 50;
      _answer.Tick += delegate
      {
        // A snapshot is iterated because closing a dialog changes Application.OpenForms; the None
        // check stops a dialog that is already answered from being handled again.
        foreach (Form f in new List<Form>(Forms()))
          if (f != _form && f.Visible && f.DialogResult == DialogResult.None)
          {
            Popups.Add(f.GetType().Name);
            _onDialog(f);
          }
      };
      _answer.Start();
    }

    static IEnumerable<Form> Forms()
    {
      foreach (Form f in Application.OpenForms)
        yield return f;
    }

    public void Dispose()
    {
      // The timer stops first; Close is skipped when Exit has already disposed the form.
      _answer.Dispose();
      if (!_form.IsDisposed)
        _form.Close();
    }

    static EZClient Client()
    {
      EZClient c = new EZClient();
      Assert.Equal(0, c.InternalClientLogon(1, 1, "test", 1, "", 0, "", 0, 0, 0));
      return c;
    }

    /// <summary>Two grades (Diesel with a second price, Unleaded whose 0.1 is no second price),
    /// a tank each, and a hose on each tank; hose 1 has a second price.</summary>
    static void Seed()
    {
      EZClient c = Client();
      c.SetGradePropertiesEx(1, 1, "Diesel", "DSL", "D", 1);
      c.SetGradePrice(1, 1, 1.239);
      c.SetGradePrice(1, 2, 1.299);
      c.SetGradePropertiesEx(2, 2, "Unleaded", "ULP", "U", 1);
      c.SetGradePrice(2, 1, 1.459);
      c.SetGradePrice(2, 2, 0.1);
      // Tanks are set through the non-public Put: tank 1 gets grade 1 and tank 2 gets grade 2.
      MethodInfo put = typeof(EZClient).GetMethod("Put", BindingFlags.NonPublic | BindingFlags.Instance);
      for (int id = 1; id <= 2; id++)
        put.Invoke(c, new object[] { "Tank", id, new object[] { "GradeID", id } });
      // 1.249 and 1.309 are hose 1's two prices; the hose price test reads 1.309 back as Price 2.
      c.SetHosePropertiesEx3(1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 1.249, 1.309, 0, 0, 1);
      c.SetHosePropertiesEx3(2, 2, 1, 2, 2, 0, 0, 0, 0, 0, 1.469, 0, 0, 0, 1);
    }

    /// <summary>
    /// The field types match the ref parameters of GetPriceSignElement.
    /// </summary>
    struct Element { public short Type, Decimals, State, On, Off; public int Link; public double Price; }

    /// <summary>
    /// Returns the call's result code, so a test can assert that nothing was stored.
    /// </summary>
    static int Stored(short n, out Element e)
    {
      e = new Element();
      return Client().GetPriceSignElement(n, ref e.Type, ref e.Link, ref e.Decimals, ref e.Price,
        ref e.State, ref e.On, ref e.Off);
    }

    static Element Read(short n)
    {
      Element e;
      Assert.Equal(0, Stored(n, out e));
      return e;
    }

    T Get<T>(string name)
    {
      // A wrong name gives a null FieldInfo and so a NullReferenceException.
      return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form);
    }

    /// <summary>
    /// Boxes map to elements in order: 1A is element 1, 1B is 2, 2A is 3, and so on.
    /// </summary>
    TextBox Box(string n) { return Get<TextBox>("PriceValueTB" + n); }
    ComboBox List(string n) { return Get<ComboBox>("PriceLinkCB" + n); }
    void Click(string item) { Get<ToolStripMenuItem>(item + "ToolStripMenuItem").PerformClick(); }

    void Start()
    {
      _form.Show();
      // Processes pending messages, such as Load, before the test touches controls.
      Application.DoEvents();
    }

    string[] Items(string n)
    {
      List<string> l = new List<string>();
      foreach (object o in List(n).Items)
        l.Add(o.ToString());
      return l.ToArray();
    }

    [Fact]
    public void LoadShowsTheElementsStoredOnTheController()
    {
      EZClient c = Client();
      for (short n = 1; n <= 10; n++)
        c.SetPriceSignElement(n, 4, -1, 2, 0, 4, 390, 1305);
      // Type 5 is a hose's second price and type 4 its first; 1.309 at 2 decimals shows as "1.31".
      // State 4 means off, hence "Turn on".
      c.SetPriceSignElement(1, 5, 1, 2, 1.309, 4, 390, 1305);
      c.SetPriceSignElement(3, 4, 2, 2, 1.469, 4, 390, 1305);
      Start();
      Assert.Equal("Hose 1-Diesel Price 2", List("1A").Text);
      Assert.Equal("Hose 2-Unleaded Price 1", List("2A").Text);
      Assert.Equal("1.31", Box("1A").Text);
      Assert.True(Get<ToolStripMenuItem>("hosePriceToolStripMenuItem").Checked);
      Assert.True(Get<ToolStripMenuItem>("format2dToolStripMenuItem").Checked);
      Assert.Equal("Turn on", Get<ToolStripMenuItem>("turnOffToolStripMenuItem").Text);
      Assert.Empty(Popups);
    }

    [Fact]
    public void FixedPriceIsSavedAndAnOutOfRangeOneRefused()
    {
      Start();
      Box("1A").Text = "1.234";
      Box("2A").Text = "10";
      Assert.Equal(new[] { "MessageBoxForm" }, Popups);
      // A refused value puts back the box's previous value.
      Assert.Equal("0.000", Box("2A").Text);
      // An empty box is saved as price 0.
      Box("3A").Text = "";
      Click("save");
      Assert.Equal(1.234, Read(1).Price);
      Assert.Equal(1, Read(1).Type);
      Assert.Equal(-1, Read(1).Link);
      Assert.Equal(0, Read(3).Price);
    }

    [Fact]
    public void HosePriceListsTheHosesWithTheirSecondPrices()
    {
      Start();
      Click("hosePrice");
      // Hose 2 has no second price, so it gets only one entry.
      Assert.Equal(new[] { "Hose 1-Diesel Price 1", "Hose 1-Diesel Price 2", "Hose 2-Unleaded Price 1" }, Items("1A"));
      Assert.False(Box("1A").Enabled);
      List("1A").SelectedIndex = 1;
      List("2A").SelectedIndex = 2;
      Click("save");
      Assert.Equal(5, Read(1).Type);
      Assert.Equal(1, Read(1).Link);
      Assert.Equal(1.309, Read(1).Price);
      Assert.Equal(4, Read(3).Type);
      Assert.Equal(2, Read(3).Link);
      // Row 3A was left alone, so element 5 keeps link -1.
      Assert.Equal(-1, Read(5).Link);
    }

    [Fact]
    public void GradePriceListsTheGradesWithSecondPricesAbovePointOne()
    {
      Start();
      Click("gradePrice");
      // Unleaded's second price of 0.1 does not count, so it is listed without a "Price" suffix.
      Assert.Equal(new[] { "Diesel Price 1", "Diesel Price 2", "Unleaded" }, Items("1A"));
      List("1A").SelectedIndex = 1;
      List("2A").SelectedIndex = 2;
      Click("save");
      // Grade types: 3 is a second price and 2 a first.
      Assert.Equal(3, Read(1).Type);
      Assert.Equal(1.299, Read(1).Price);
      Assert.Equal(2, Read(3).Type);
      Assert.Equal(2, Read(3).Link);
    }

    [Fact]
    public void MirroringSavesSideBFromSideAUntilItIsTurnedOff()
    {
      Start();
      Click("gradePrice");
      // Mirroring starts on: side B is disabled and follows side A.
      Assert.False(List("1B").Enabled);
      List("1A").SelectedIndex = 2;
      Assert.Equal(2, List("1B").SelectedIndex);
      Click("fixedPrice");
      Box("1A").Text = "2.5";
      Click("save");
      // The save copied 1A into element 2.
      Assert.Equal(2.5, Read(2).Price);
      Click("mirrorPrices");
      Assert.True(Box("1B").Enabled);
      Box("1B").Text = "3.5";
      Click("save");
      Assert.Equal(2.5, Read(1).Price);
      Assert.Equal(3.5, Read(2).Price);
    }

    [Fact]
    public void FormatSetsTheDecimalsSaved()
    {
      Start();
      Box("1A").Text = "1.239";
      Click("format1d");
      // Switching format rounds the shown price: 1.239 becomes "1.2".
      Assert.Equal("1.2", Box("1A").Text);
      Box("1A").Text = "999.9";
      Click("save");
      Assert.Equal(1, Read(1).Decimals);
      Assert.Equal(999.9, Read(1).Price);
    }

    [Theory]
    [InlineData("format2d", "99.99", "100")]
    public void EachFormatAcceptsPricesBelowItsLimit(string format, string top, string limit)
    {
      Start();
      Click(format);
      Box("1A").Text = top;
      Assert.Empty(Popups);
      Box("1A").Text = limit;
      Box("2A").Text = "-1";
      Box("3A").Text = "x";
      // 100, -1 and "x" each raise one popup.
      Assert.Equal(3, Popups.Count);
      // The refused limit leaves the last accepted value in the box.
      Assert.Equal(double.Parse(top), double.Parse(Box("1A").Text));
      Assert.Equal(0, double.Parse(Box("3A").Text));
    }

    [Fact]
    public void DiscardReloadsTheSavedPrices()
    {
      Start();
      Box("1A").Text = "1.5";
      Click("save");
      Box("1A").Text = "2.5";
      Click("discard");
      // Shown at 3 decimals, the default format.
      Assert.Equal("1.500", Box("1A").Text);
      Assert.Equal(1.5, Read(1).Price);
    }

    [Fact]
    public void TurnOffAndTurnOnSaveTheState()
    {
      Start();
      Click("turnOff");
      Assert.Equal(4, Read(1).State);
      Assert.Equal(4, Read(10).State);
      Assert.Equal("Turn on", Get<ToolStripMenuItem>("turnOffToolStripMenuItem").Text);
      Click("turnOff");
      // The second click turns the sign back on with state 2.
      Assert.Equal(2, Read(10).State);
    }

    void AnswerTimes(int on, int off)
    {
      _onDialog = f =>
      {
        OnOffTime t = f as OnOffTime;
        if (t != null)
        {
          // Times are minutes since midnight: 390 becomes 6:30 and 1305 becomes 21:45.
          t.OnTimePicker.Value = new DateTime(2000, 1, 1, on / 60, on % 60, 0);
          t.OffTimePicker.Value = new DateTime(2000, 1, 1, off / 60, off % 60, 0);
        }
        f.DialogResult = DialogResult.OK;
      };
    }

    [Fact]
    public void OnOffTimeSavesTheTimes()
    {
      Start();
      AnswerTimes(390, 1305);
      Click("onOffTime");
      Assert.Equal(new[] { "OnOffTime" }, Popups);
      Assert.Equal(390, Read(1).On);
      Assert.Equal(1305, Read(10).Off);
    }

    [Fact]
    public void AnOffTimeBeforeTheOnTimeIsRefused()
    {
      Start();
      AnswerTimes(600, 599);
      Click("onOffTime");
      // The time dialog plus the refusal message.
      Assert.Equal(2, Popups.Count);
      Element e;
      // The call fails, so nothing was stored for element 1.
      Assert.NotEqual(0, Stored(1, out e));
    }

    [Fact]
    public void AboutOpensTheAboutBox()
    {
      Start();
      Click("about");
      Assert.Equal(new[] { "AboutBox" }, Popups);
    }

    [Fact]
    public void ExitClosesTheForm()
    {
      Start();
      Click("exit");
      Assert.True(_form.IsDisposed);
    }
  }
}
