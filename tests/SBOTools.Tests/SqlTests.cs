/*
 * Tests of where the library stores the SQL login and password: the local registry, the global
 * registry, the IXVINOR_SBOTSQL table, or Auto, which picks among them. They also test the
 * connection string built from that login, the AskSqlCon dialog shown when a login is missing or
 * forced, the ADO connection's fallback across stores, and helpers that fill WinForms lists from
 * company tables. SQLSaveMode is shared static state that decides which store SQLLogin and
 * SQLPassword read and write, so the helpers set it and put it back to Auto. Dialogs are answered
 * by a timer running while the call blocks.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using IXVINOR_ClassLib;
using LorriNo;
using Xunit;
using Mode = LorriNo.SBOTools.enSQLSaveMode;
using S = LorriNo.SBOTools;

namespace SBOTools.Tests
{
    public class SqlTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this runs before every one. It empties both
        /// registry scopes and the table, so no login is stored, and resets the server type and
        /// UseTrusted, which some tests change.
        /// </summary>
        public SqlTests()
        {
            Connected.Ensure();
            foreach (string k in new[] { "User", "Password" })
            {
                Objets.LocalSaveSetting(Connected.App, "AuthSQL", k, "");
                Objets.GlobalSaveSetting(Connected.App, "AuthSQL", k, "");
            }
            S.InitIXVINOR_SBOTSQL();
            S.SQLExec("DELETE FROM [@IXVINOR_SBOTSQL]");
            S.SBOcomp.DbServerType = SAPbobsCOM.BoDataServerTypes.dst_MSSQL2008;
            S.SBOcomp.UseTrusted = false;
        }

        /// <summary>
        /// The setters write into the store chosen by pMode; Auto is set back afterwards so that
        /// later reads start from the default mode.
        /// </summary>
        static void Store(Mode pMode, string pLogin, string pPass)
        {
            S.SQLSaveMode = pMode;
            S.SQLLogin = pLogin;
            S.SQLPassword = pPass;
            S.SQLSaveMode = Mode.Auto;
        }

        /// <summary>
        /// Returns "login/password", for example "loc/pwl"; with nothing stored the result is "/".
        /// </summary>
        static string Read(Mode pMode)
        {
            S.SQLSaveMode = pMode;
            try { return S.SQLLogin + "/" + S.SQLPassword; } finally { S.SQLSaveMode = Mode.Auto; }
        }

        // Runs pCall; when it opens AskSqlCon, types into it as a user would and presses OK or Cancel.
        // pShown is what the login box held when it opened, null when no dialog opened.
        static T Answer<T>(Func<T> pCall, string pLogin, string pPass, bool pOK, out string pShown)
        {
            string shown = null;
            // A Windows Forms timer ticks through the message loop, so it still fires while
            // AskSqlCon runs its modal loop inside pCall. If no dialog opens, it is disposed
            // without ever doing anything.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var f = Application.OpenForms.OfType<AskSqlCon>().FirstOrDefault();
                // The dialog may not exist or be shown yet; the handler waits for a later tick,
                // every 50 ms.
                if (f == null || !f.Visible) return;
                // Stopping first means the dialog is filled and closed only once.
                timer.Stop();
                shown = f.Controls["txtLogin"].Text;
                f.Controls["txtLogin"].Text = pLogin;
                f.Controls["txtPass"].Text = pPass;
                ((Button)f.Controls[pOK ? "btnOK" : "btnCancel"]).PerformClick();
            };
            timer.Start();
            try { return pCall(); }
            finally { timer.Dispose(); pShown = shown; }
        }

        [Fact]
        public void RegistryModesKeepTheirOwnValuesWithThePasswordEncrypted()
        {
            Store(Mode.Local_Registre, "loc", "pwl");
            Store(Mode.Global_Registre, "glo", "pwg");
            Assert.Equal("loc/pwl", Read(Mode.Local_Registre));
            Assert.Equal("glo/pwg", Read(Mode.Global_Registre));
            // The local registry holds a non-empty password that does not contain the typed text,
            // so what is stored is not the plain password.
            Assert.NotEqual("", Objets.LocalGetSetting(Connected.App, "AuthSQL", "Password"));
            Assert.DoesNotContain("pwl", Objets.LocalGetSetting(Connected.App, "AuthSQL", "Password"));
            Assert.DoesNotContain("pwg", Objets.GlobalGetSetting(Connected.App, "AuthSQL", "Password"));
        }

        [Fact]
        public void DatabaseModeCreatesTheTableOnFirstUseWithOneSharedRow()
        {
            // A second company, NEUVE, has no IXVINOR_SBOTSQL table yet. It replaces SBOcomp for
            // this test, and finally restores the shared one.
            var co = new SAPbobsCOM.Company { Server = Connected.Server, CompanyDB = "NEUVE" };
            Assert.Equal(0, co.Connect());
            var old = S.SBOcomp;
            S.SBOcomp = co;
            try
            {
                Store(Mode.Database, "sa", "secret");
                Assert.Equal("sa/secret", Read(Mode.Database));
                Assert.Equal("1", S.GetSelect("SELECT COUNT(*) FROM OUTB WHERE TableName = 'IXVINOR_SBOTSQL'"));
                Assert.Equal("2", S.GetSelect("SELECT COUNT(*) FROM CUFD WHERE TableID = '@IXVINOR_SBOTSQL' AND AliasID IN ('SQLLogin', 'SQLPass')"));
                Assert.Equal("1", S.GetSelect("SELECT COUNT(*) FROM [@IXVINOR_SBOTSQL]"));
                // One shared row with Code '1' holds the login, and its password column differs
                // from the plain password.
                Assert.Equal("1", S.GetSelect("SELECT COUNT(*) FROM [@IXVINOR_SBOTSQL] WHERE Code = '1' AND U_SQLLogin = 'sa' AND U_SQLPass <> 'secret'"));
            }
            finally { S.SBOcomp = old; }
        }

        [Fact]
        public void AutoReadsLocalThenGlobalThenTableAndWritesTheTableOrGlobalWhenDisconnected()
        {
            Store(Mode.Database, "tab", "pwt");
            Store(Mode.Global_Registre, "glo", "pwg");
            Store(Mode.Local_Registre, "loc", "pwl");
            // Auto reads the local registry first when it holds a login.
            Assert.Equal("loc/pwl", Read(Mode.Auto));
            Store(Mode.Local_Registre, "", "");
            Objets.LocalSaveSetting(Connected.App, "AuthSQL", "Password", "");
            // With both local values emptied, Auto falls back to the global registry.
            Assert.Equal("glo/pwg", Read(Mode.Auto));
            Objets.GlobalSaveSetting(Connected.App, "AuthSQL", "User", "");
            Objets.GlobalSaveSetting(Connected.App, "AuthSQL", "Password", "");
            // With the global values also emptied, Auto reads the table.
            Assert.Equal("tab/pwt", Read(Mode.Auto));

            Store(Mode.Auto, "auto", "pwa");
            Assert.Equal("auto/pwa", Read(Mode.Database));
            // Writing in Auto while connected goes to the table, not the global registry, whose
            // User stays empty.
            Assert.Equal("", Objets.GlobalGetSetting(Connected.App, "AuthSQL", "User"));
            var old = S.SBOcomp;
            // With no company, Auto writes to the global registry instead, as the next read shows.
            S.SBOcomp = null;
            try { Store(Mode.Auto, "deco", "pwd"); } finally { S.SBOcomp = old; }
            Assert.Equal("deco/pwd", Read(Mode.Global_Registre));
        }

        [Fact]
        public void AStoredPasswordThatCannotBeDecryptedReadsEmpty()
        {
            Objets.LocalSaveSetting(Connected.App, "AuthSQL", "Password", "pas chiffré !");
            // Stored text that cannot be decrypted reads as an empty password, and the login is
            // empty from the constructor, giving "/".
            Assert.Equal("/", Read(Mode.Local_Registre));
        }

        [Fact]
        public void ConnectionStringNamesTheProviderOfTheServerTypeAndNoLoginWhenTrusted()
        {
            Store(Mode.Auto, "sa", "secret");
            // MSSQL2008 gives provider SQLNCLI10 and MSSQL2012 gives SQLNCLI.
            Assert.StartsWith("Provider=SQLNCLI10;", S.GetConnectionString());
            S.SBOcomp.DbServerType = SAPbobsCOM.BoDataServerTypes.dst_MSSQL2012;
            string s = S.GetConnectionString();
            Assert.StartsWith("Provider=SQLNCLI;", s);
            Assert.Contains("Data Source=" + Connected.Server + ";User ID=sa;Password=secret;Initial Catalog=SBODEMO", s);
            S.SBOcomp.UseTrusted = true;
            // When trusted, the string has Integrated Security=SSPI and no User ID or Password;
            // the doubled semicolon is part of the exact text expected.
            Assert.Equal("Provider=SQLNCLI;;Integrated Security=SSPI;Data Source=" + Connected.Server + ";Initial Catalog=SBODEMO", S.GetConnectionString());
        }

        [Fact]
        public void WithAStoredLoginNoDialogOpens()
        {
            Store(Mode.Auto, "sa", "secret");
            string shown;
            // With a stored login, no dialog opens: shown stays null and the x/y answers are never
            // typed.
            Assert.Contains("User ID=sa;Password=secret;", Answer(() => S.GetConnectionString(), "x", "y", true, out shown));
            Assert.Null(shown);
        }

        [Fact]
        public void WithoutLoginTheDialogAsksWithTheDbUserNameAndOKSavesWhatWasTyped()
        {
            // No login is stored, so the dialog opens filled with the company's DbUserName, and OK
            // saves what was typed where Auto then reads it.
            S.SBOcomp.DbUserName = "dbuser";
            string shown;
            Assert.Contains("User ID=sa2;Password=pw2;", Answer(() => S.GetConnectionString(), "sa2", "pw2", true, out shown));
            Assert.Equal("dbuser", shown);
            Assert.Equal("sa2/pw2", Read(Mode.Auto));
        }

        [Fact]
        public void InAutoModeALoginTypedAtThePromptReplacesTheOneInTheRegistry()
        {
            Store(Mode.Global_Registre, "old", "oldpw");
            string shown;
            // Passing true forces the dialog even though the global registry holds old/oldpw; the
            // typed login is saved to the table, as the Database read shows.
            Assert.Contains("User ID=sa;Password=secret;", Answer(() => S.GetConnectionString(true), "sa", "secret", true, out shown));
            Assert.Equal("sa/secret", Read(Mode.Database));
        }

        [Fact]
        public void CancellingAForcedDialogKeepsTheStoredValues()
        {
            Store(Mode.Auto, "sa", "secret");
            string shown;
            // Cancel keeps the stored sa/secret, and a non-null shown proves the dialog did open.
            Assert.Contains("User ID=sa;Password=secret;", Answer(() => S.GetConnectionString(true), "x", "y", false, out shown));
            Assert.NotNull(shown);
        }

        [Fact]
        public void GetADOcnxOpensWithTheStoredLogin()
        {
            Store(Mode.Auto, "sa", "secret");
            // State 1 is ADO's adStateOpen.
            Assert.Equal(1, S.GetADOcnx().State);
        }

        [Fact]
        public void GetADOcnxFallsBackToGlobalThenTableThenDialogAndRestoresTheMode()
        {
            Store(Mode.Local_Registre, "sa", "faux");
            Store(Mode.Global_Registre, "sa", "faux");
            Store(Mode.Database, "sa", "secret");
            S.SQLSaveMode = Mode.Local_Registre;
            // Local and global hold the wrong password faux; the connection still opens with the
            // table's login, and the mode returns to Local_Registre.
            Assert.Equal(1, S.GetADOcnx().State);
            Assert.Equal(Mode.Local_Registre, S.SQLSaveMode);

            Store(Mode.Database, "sa", "faux");
            S.SQLSaveMode = Mode.Local_Registre;
            string shown;
            // With every store wrong, the dialog is the last fallback. The login typed there is
            // saved to the mode that was set (local), while the global registry keeps sa/faux.
            Assert.Equal(1, Answer(() => S.GetADOcnx(), "sa", "secret", true, out shown).State);
            Assert.Equal(Mode.Local_Registre, S.SQLSaveMode);
            Assert.Equal("sa/secret", Read(Mode.Local_Registre));
            Assert.Equal("sa/faux", Read(Mode.Global_Registre));
        }

        [Fact]
        public void ListLoadersFillTheirControlsOnce()
        {
            var cb = new ComboBox();
            S.CBLoadServerType(cb);
            S.CBLoadServerType(cb);
            var types = cb.Items.Cast<string>().ToList();
            // Calling the loader twice still yields one entry per MSSQL server type, so filling is
            // not repeated. Each entry, prefixed with dst_, maps back through Str2ServerType.
            Assert.Equal(Enum.GetNames(typeof(SAPbobsCOM.BoDataServerTypes)).Count(n => n.Contains("MSSQL")), types.Count);
            Assert.All(types, n => Assert.Equal("dst_" + n, S.Str2ServerType(n).ToString()));
            var stores = new CheckedListBox();
            S.CLBLoadStores(stores);
            // Warehouse names come from OWHS and price list names from OPLN, in the order they
            // were seeded.
            Assert.Equal(new[] { "Principal", "Annexe" }, stores.Items.Cast<string>());
            var prices = new ComboBox();
            S.CBLoadListePrix(prices);
            Assert.Equal(new[] { "Base", "Remise" }, prices.Items.Cast<string>());
        }

        [Fact]
        public void CLBLoadZUListsTheFieldDescriptionsOfATableAndReportsSqlFailuresOnTheStatusBar()
        {
            // The table ID O'T holds a quote, written '' inside the SQL literal, so CLBLoadZU must
            // cope with a quote in its argument.
            S.SQLExec("INSERT INTO CUFD (TableID, FieldID, AliasID, Descr) VALUES ('O''T', 0, 'A', 'Champ A'), ('O''T', 1, 'B', 'Champ B')");
            var clb = new CheckedListBox();
            S.CLBLoadZU(clb, "O'T");
            Assert.Equal(new[] { "Champ A", "Champ B" }, clb.Items.Cast<string>());
            S.SQLExec("ALTER TABLE CUFD RENAME TO CUFD_X");
            // Renaming CUFD makes the query fail; the message starting "SBOTools : CLBLoadZU : "
            // is captured from the console by Out, and finally restores the name for other tests.
            try { Assert.Contains("SBOTools : CLBLoadZU : ", Connected.Out(() => S.CLBLoadZU(new CheckedListBox(), "O'T"))); }
            finally { S.SQLExec("ALTER TABLE CUFD_X RENAME TO CUFD"); }
        }

        [Fact]
        public void ObjectTypeListHoldsEveryTypeWithItsDescription()
        {
            Hashtable ht = S.GetObjectTypeList();
            // Keys are numeric type values as strings, covering every BoObjectTypes value and
            // every literal constant of ObjectIDs; "23" is described as Devis.
            foreach (int v in Enum.GetValues(typeof(SAPbobsCOM.BoObjectTypes))) Assert.True(ht.ContainsKey(v.ToString()));
            foreach (var f in typeof(S.ObjectIDs).GetFields().Where(f => f.IsLiteral)) Assert.True(ht.ContainsKey(f.GetValue(null).ToString()));
            Assert.Equal("Devis", ht["23"]);
        }

        [Fact]
        public void ObjectTypeAndKeyFromStrings()
        {
            // The lookup by description ignores case: "dEVIS" gives "23".
            Assert.Equal("23", S.GetObjectTypeFromStrings("dEVIS"));
            var doc = (SAPbobsCOM.Documents)S.SBOcomp.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oQuotations);
            doc.CardCode = "C001";
            doc.Lines.ItemCode = "A1";
            Assert.Equal(0, doc.Add());
            S.SQLExec("UPDATE OQUT SET DocNum = DocNum + 500 WHERE DocEntry = " + doc.DocEntry);
            // Shifting DocNum by 500 makes it differ from DocEntry, so the lookup by document
            // number is seen to return the DocEntry.
            Assert.Equal(doc.DocEntry.ToString(), S.GetObjectKeyFromStrings("23", (doc.DocNum + 500).ToString()));
            Assert.Equal("@T", S.GetObjectKeyFromStrings("153", "@T"));
            // An object type with no definition, here 999, throws with a message saying so.
            Assert.Contains("n'est pas définit", Assert.Throws<Exception>(() => S.GetObjectKeyFromStrings("999", "1")).Message);
        }
    }
}
