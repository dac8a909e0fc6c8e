/*
 * Integration tests that drive a connected client and company through the S alias. Most tests open
 * a managed form with Connected.NewForm, click items or activate menus, and then check three
 * things: the event log kept on the form, the form's fields and mode, and rows read back with
 * S.GetSelect. Several tests seed [@SBOT_VILLES] with SQL before opening the form. Tests that
 * change client event filters reset them with SetFilter(null) in a finally block, so later tests
 * run unfiltered.
 */
using System;
using System.IO;
using System.Linq;
using IXVINOR_ClassLib;
using LorriNo;
using SAPbouiCOM;
using Xunit;
using S = LorriNo.SBOTools;

namespace SBOTools.Tests
{
    public class UITests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so Ensure runs before every test.
        /// </summary>
        public UITests() { Connected.Ensure(); }

        /// <summary>
        /// Activates the menu in the client by its UID; the tests then read the effect on the form
        /// they opened.
        /// </summary>
        static void Menu(string pMenuUID) { S.SBOapp.ActivateMenuItem(pMenuUID); }

        [Fact]
        public void ConnectJoinsTheClientTheCompanyAndTheEvents()
        {
            // The DI company, the client's company and the UI wrapper must all be the same live
            // objects.
            Assert.True(S.SBOcomp.Connected);
            Assert.Same(S.SBOcomp, S.SBOapp.Company.GetDICompany());
            Assert.Same(S.SBOapp, S.UI.SBOApp);
            // Log entries read kind, event, item UID and before-action flag; form activation has
            // no item, hence the double space.
            Assert.Contains("item et_FORM_ACTIVATE  False", Connected.NewForm().Events);
        }

        [Fact]
        public void AddLoadsTheXmlFromTheAddOnFolderWithItsSavedSettingsAndRegistersTheForm()
        {
            // The XML comes back as the return value, and the form type comes back through the out
            // parameter.
            string type, xml = Connected.FormXml(out type);
            // Only Left and Width are saved, so Top and Height keep 10 and 300 in the assertion
            // below.
            Objets.LocalSaveSetting(Connected.App, type, "Left", "123");
            Objets.LocalSaveSetting(Connected.App, type, "Width", "456");
            var f = new clsSBOForms(xml);
            var g = new clsSBOForms(xml);
            // The table is given once with brackets and once without; both must resolve the key
            // field to item "3".
            S.UI.Forms.Add(f, true, false, "[@SBOT_VILLES]");
            S.UI.Forms.Add(g, true, false, "@SBOT_VILLES");
            Assert.Matches("^" + type + "[0-9]+$", f.SBOForm.UniqueID);
            // The whole UniqueID parses as a long, and the second form's ID is exactly one more
            // than the first's.
            Assert.Equal(long.Parse(f.SBOForm.UniqueID) + 1, long.Parse(g.SBOForm.UniqueID));
            Assert.Same(f, S.UI.Forms.htForms[f.SBOForm.UniqueID]);
            Assert.Equal(new[] { 123, 10, 456, 300 }, new[] { f.SBOForm.Left, f.SBOForm.Top, f.SBOForm.Width, f.SBOForm.Height });
            Assert.True(f.AutoManaged && g.AutoManaged);
            Assert.Equal("3", f.AutoManage.KeyField_ItemName);
            Assert.Equal("3", g.AutoManage.KeyField_ItemName);
        }

        [Fact]
        public void AddListensToItsFormTypeWhenFiltersAreSet()
        {
            var filters = S.SBOapp.GetFilter();
            // Only form type "1" receives ITEM_PRESSED, so the click below reaches the new form
            // only if adding it extended the filter with its own type.
            filters.Add(BoEventTypes.et_ITEM_PRESSED).AddEx("1");
            S.SBOapp.SetFilter(filters);
            try
            {
                var f = Connected.NewForm();
                f.SBOForm.Items.Item("4").Click();
                Assert.Contains("item et_ITEM_PRESSED 4 True", f.Events);
            }
            finally { S.SBOapp.SetFilter(null); }
        }

        [Fact]
        public void ItemMenuAndFormDataEventsReachOnlyTheirManagedForm()
        {
            // Seeds the code that the find below loads, which produces the data-load events.
            S.SQLExec("INSERT INTO [@SBOT_VILLES] (Code, Name) VALUES ('EVT', 'Evénements')");
            var other = Connected.NewForm();
            var f = Connected.NewForm();
            f.SBOForm.Items.Item("4").Click();
            Menu("1281");
            f.SBOForm.Edit("3").Value = "EVT";
            f.SBOForm.Items.Item("1").Click();
            // Skip(1) drops the activation entry. Each event logs a before/after pair, and the
            // data load nests inside the press of button 1.
            Assert.Equal(new[] { "item et_ITEM_PRESSED 4 True", "item et_ITEM_PRESSED 4 False", "menu 1281 True", "menu 1281 False",
                "item et_ITEM_PRESSED 1 True", "data et_FORM_DATA_LOAD True", "data et_FORM_DATA_LOAD False", "item et_ITEM_PRESSED 1 False" }, f.Events.Skip(1));
            // The second form only ever records its own activation.
            Assert.Equal(new[] { "item et_FORM_ACTIVATE  False" }, other.Events);
        }

        [Fact]
        public void PickerEventFollowsEachPickerAndTheChosenValueLandsInTheUserDataSource()
        {
            var f = Connected.NewForm(true);
            f.SBOForm.Edit("6").Value = "C00";
            // Typing a prefix and opening the picker stores the chosen code in the user data
            // source, e.g. "C00" gives "C001".
            f.SBOForm.Edit("6").ClickPicker();
            Assert.Equal("C001", f.SBOForm.DataSources.UserDataSources.Item("UD_CLI").ValueEx);
            Assert.Equal(new[] { "picker 6  -1" }, f.Events.FindAll(e => e.StartsWith("picker")));
            f.SBOForm.Edit("8").Value = "0";
            f.SBOForm.Edit("8").ClickPicker();
            Assert.Equal("01", f.SBOForm.DataSources.UserDataSources.Item("UD_WHS").ValueEx);
            // The second picker adds one entry and does not repeat item 6's.
            Assert.Equal(new[] { "picker 6  -1", "picker 8  -1" }, f.Events.FindAll(e => e.StartsWith("picker")));
        }

        [Fact]
        public void AHandlerCancellingButton1StopsTheAutoSave()
        {
            var f = Connected.NewForm();
            Menu("1282");
            f.SBOForm.Edit("3").Value = "STOP";
            // The handler cancels the press of item 1, so the count of zero shows nothing was
            // inserted.
            f.CancelButton1 = true;
            f.SBOForm.Items.Item("1").Click();
            Assert.Equal("0", S.GetSelect("SELECT COUNT(*) FROM [@SBOT_VILLES] WHERE Code = 'STOP'"));
        }

        [Fact]
        public void Button1AddsTheRecordThenUpdatesIt()
        {
            var form = Connected.NewForm().SBOForm;
            Menu("1282");
            Assert.Equal(BoFormMode.fm_ADD_MODE, form.Mode);
            form.Edit("3").Value = "LYO";
            form.Edit("4").Value = "Lyon";
            form.Edit("5").Value = "FR";
            form.Items.Item("1").Click();
            // The SQL joins name and country with || so both can be checked in one value.
            Assert.Equal("Lyon|FR", S.GetSelect("SELECT Name || '|' || U_Pays FROM [@SBOT_VILLES] WHERE Code = 'LYO'"));
            // After the add, the key field is locked and the form returns to OK mode; editing a
            // field moves it to update mode.
            Assert.False(form.Items.Item("3").Enabled);
            Assert.Equal(BoFormMode.fm_OK_MODE, form.Mode);
            form.Edit("5").Value = "France";
            Assert.Equal(BoFormMode.fm_UPDATE_MODE, form.Mode);
            form.Items.Item("1").Click();
            Assert.Equal("France", S.GetSelect("SELECT U_Pays FROM [@SBOT_VILLES] WHERE Code = 'LYO'"));
            Assert.Equal(BoFormMode.fm_OK_MODE, form.Mode);
        }

        [Fact]
        public void ARecordTheDIAPIRefusesIsNotStoredAndItsErrorShowsOnTheStatusBar()
        {
            var form = Connected.NewForm().SBOForm;
            Menu("1282");
            form.Edit("4").Value = "Sans code";
            // Out captures the text shown on the status bar while the record without a code is
            // saved.
            string shown = Connected.Out(() => form.Items.Item("1").Click());
            Assert.NotEqual("", S.SBOcomp.GetLastErrorDescription());
            Assert.Contains(S.SBOcomp.GetLastErrorDescription(), shown);
            Assert.Equal("0", S.GetSelect("SELECT COUNT(*) FROM [@SBOT_VILLES] WHERE Name = 'Sans code'"));
            // The refused record leaves the form in add mode.
            Assert.Equal(BoFormMode.fm_ADD_MODE, form.Mode);
        }

        [Fact]
        public void FindModeShowsTheFirstRecordInCodeOrderMatchingWhatWasTyped()
        {
            // FND2 is inserted first, so the result depends on code order, not insertion order.
            S.SQLExec("INSERT INTO [@SBOT_VILLES] (Code, Name, U_Pays) VALUES ('FND2', 'Seconde', 'BE'), ('FND1', 'Première', 'BE')");
            var form = Connected.NewForm().SBOForm;
            Menu("1281");
            form.Edit("5").Value = "BE";
            form.Items.Item("1").Click();
            Assert.Equal("FND1", form.Edit("3").Value);
            Assert.Equal("Première", form.Edit("4").Value);
            Assert.Equal(BoFormMode.fm_OK_MODE, form.Mode);
        }

        [Fact]
        public void FindWithNoMatchSaysSo()
        {
            var form = Connected.NewForm().SBOForm;
            Menu("1281");
            form.Edit("5").Value = "Atlantide";
            // With no match, the message is shown and the form stays in find mode.
            Assert.Contains("Aucun enregistrement concordant trouvé  'Villes'", Connected.Out(() => form.Items.Item("1").Click()));
            Assert.Equal(BoFormMode.fm_FIND_MODE, form.Mode);
        }

        [Fact]
        public void NewAndFindMenusClearTheFormAndEnableTheKey()
        {
            var form = Connected.NewForm().SBOForm;
            foreach (string menu in new[] { "1282", "1281" })
            {
                // Each menu must clear the edited field and re-enable the disabled key field.
                form.Edit("4").Value = "x";
                form.Items.Item("3").Enabled = false;
                Menu(menu);
                Assert.Equal("", form.Edit("4").Value);
                Assert.True(form.Items.Item("3").Enabled);
            }
        }

        [Fact]
        public void BrowseMenusMoveInCodeOrderAndAreOffWithoutAutoBrowse()
        {
            // Emptying the table leaves only B1 to B3, so each browse menu lands on a fixed row.
            S.SQLExec("DELETE FROM [@SBOT_VILLES]");
            S.SQLExec("INSERT INTO [@SBOT_VILLES] (Code, Name) VALUES ('B2', 'b2'), ('B1', 'b1'), ('B3', 'b3')");
            var f = Connected.NewForm();
            Func<string, string> show = m => { Menu(m); return f.SBOForm.Edit("3").Value; };
            // In sequence, the four menus show B1, B2, B3 and then B2 again.
            Assert.Equal(new[] { "B1", "B2", "B3", "B2" }, new[] { show("1290"), show("1288"), show("1291"), show("1289") });
            Assert.Equal("b2", f.SBOForm.Edit("4").Value);
            f.AutoManage.AutoBrowse = false;
            // Brings f to the front so the menu applies to it; with AutoBrowse off the menu
            // throws.
            f.SBOForm.Select();
            Assert.ThrowsAny<Exception>(() => Menu("1288"));
        }

        [Fact]
        public void ComboBoxLoadersReplaceOrAppendValidValues()
        {
            var form = Connected.NewForm().SBOForm;
            var cb = (SAPbouiCOM.ComboBox)form.Items.Item("7").Specific;
            // Renders each valid value as value=description, joined by spaces.
            Func<string> values = () => string.Join(" ", Enumerable.Range(0, cb.ValidValues.Count).Select(i => cb.ValidValues.Item(i).Value + "=" + cb.ValidValues.Item(i).Description));
            S.UI.ComboBox.LoadValidValuesByXML(form.UniqueID, "7", "SELECT WhsCode, WhsName FROM OWHS");
            // The true argument appends. A one-column query uses the same text for value and
            // description, and &, < and > come through intact.
            S.UI.ComboBox.LoadValidValuesByXML(form.UniqueID, "7", "SELECT 'R&D <1>'", true);
            Assert.Equal("01=Principal 02=Annexe R&D <1>=R&D <1>", values());
            // Without the flag, the list is replaced.
            S.UI.ComboBox.LoadValidValuesByXML(form.UniqueID, "7", "SELECT ListName FROM OPLN");
            Assert.Equal("Base=Base Remise=Remise", values());
            // The inline loader also appends when passed true.
            S.UI.ComboBox.LoadValidValuesByInLine(cb, "SELECT WhsCode, WhsName FROM OWHS", true);
            Assert.Equal("Base=Base Remise=Remise 01=Principal 02=Annexe", values());
            S.UI.ComboBox.LoadValidValuesByInLine(cb, "SELECT ListName FROM OPLN");
            Assert.Equal("Base=Base Remise=Remise", values());
            S.UI.ComboBox.Clear(cb);
            Assert.Equal("", values());
        }

        [Fact]
        public void OpenDevisShowsTheQuotationInTheClient()
        {
            var doc = (SAPbobsCOM.Documents)S.SBOcomp.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oQuotations);
            doc.CardCode = "C002";
            doc.Lines.ItemCode = "A1";
            doc.Add();
            // The new quotation's entry comes from GetNewObjectKey after Add.
            int key = int.Parse(S.SBOcomp.GetNewObjectKey());
            // OpenDevis returns the UID of the client form it opened.
            Form form = S.SBOforms.Item(S.UI.OpenDevis(key));
            Assert.Equal("149", form.TypeEx);
            // Item 8 shows the document number matching that entry.
            Assert.Equal(S.GetSelect("SELECT DocNum FROM OQUT WHERE DocEntry = " + key), form.Edit("8").Value);
            Assert.Equal("C002", form.Edit("4").Value);
            Assert.Equal(BoFormMode.fm_OK_MODE, form.Mode);
        }

        [Fact]
        public void LoadFiltersReplacesTheClientFilters()
        {
            var listed = Connected.NewForm();
            var other = Connected.NewForm();
            string file = Path.Combine(Path.GetTempPath(), "sbotools-filtres.txt");
            // Each Events line is followed by a ">" line naming the listed form's type.
            File.WriteAllText(file, "Events ITEM 1\n>" + listed.SBOForm.TypeEx + "\nEvents MENU 32\n>" + listed.SBOForm.TypeEx + "\n");
            // A null application is passed by reference to LoadFilters.
            SAPbouiCOM.Application app = null;
            S.UI.LoadFilters(file, ref app);
            try
            {
                listed.SBOForm.Items.Item("4").Click();
                other.SBOForm.Items.Item("4").Click();
                Assert.Contains("item et_ITEM_PRESSED 4 True", listed.Events);
                // Only the listed form type receives the item press once the file's filters
                // replace the client's.
                Assert.DoesNotContain("item et_ITEM_PRESSED 4 True", other.Events);
            }
            finally { S.SBOapp.SetFilter(null); }
        }
    }
}
