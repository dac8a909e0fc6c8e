using System;
using System.IO;
using LorriNo;
using SAPbobsCOM;
using Xunit;
using S = LorriNo.SBOTools;

namespace SBOTools.Tests
{
    public class DITests
    {
        /// <summary>
        /// Ensure has an empty body, but calling it runs Connected's static constructor once, so
        /// the connection and the seeded rows exist before any test body runs.
        /// </summary>
        public DITests() { Connected.Ensure(); }

        [Fact]
        public void CheckFormatedSearchCreatesTheCategoryAndQueryOnceAndAssignsThem()
        {
            Assert.Equal(0, S.UI.UserQueries.CheckFormatedSearch("Cat FS", "Clients", "SELECT CardCode FROM OCRD", "139", "4"));
            // The second call names an existing category and query, so it still returns 0; the
            // next two assertions show that neither was created twice and that the first query
            // text was kept.
            Assert.Equal(0, S.UI.UserQueries.CheckFormatedSearch("Cat FS", "Clients", "SELECT 1", "139", "4"));
            Assert.Equal("1", S.GetSelect("SELECT COUNT(*) FROM OQCN WHERE CatName = 'Cat FS'"));
            // The || operator concatenates in SQL, giving "count|text"; "1|SELECT CardCode FROM
            // OCRD" means one query named Clients, still holding the first text rather than
            // "SELECT 1".
            Assert.Equal("1|SELECT CardCode FROM OCRD", S.GetSelect("SELECT COUNT(*) || '|' || MAX(QString) FROM OUQR WHERE QName = 'Clients'"));
            Assert.Equal("Clients", S.UI.UserQueries.GetAssignedFormatedSearchName("139", "4"));
            // With its last argument true, this call rewrites the text of the existing query, as
            // the next assertion reads back.
            Assert.Equal(0, S.UI.UserQueries.CheckFormatedSearch("Cat FS", "Clients", "SELECT 2", null, null, "-1", null, true));
            Assert.Equal("SELECT 2", S.GetSelect("SELECT QString FROM OUQR WHERE QName = 'Clients'"));
        }

        [Fact]
        public void AssignOnAUserTableUsesItsFormAndReassigningKeepsOneRowButAnUnknownQueryFails()
        {
            S.UI.UserQueries.CheckFormatedSearch("Cat FS", "Pays", "SELECT 'FR'");
            S.UI.UserQueries.CheckFormatedSearch("Cat FS", "Pays UE", "SELECT 'BE'");
            // The form of a user table is expected to be 11000 plus the table's TblNum; for
            // example, TblNum 3 gives "11003".
            string form = (11000 + int.Parse(S.GetSelect("SELECT TblNum FROM OUTB WHERE TableName = 'SBOT_VILLES'"))).ToString();
            Assert.Equal(0, S.UI.UserQueries.AssignFormatedSearch("Pays", "@SBOT_VILLES", "U_Pays"));
            Assert.Equal(0, S.UI.UserQueries.AssignFormatedSearch("Pays UE", "@SBOT_VILLES", "U_Pays"));
            // Two assignments on the same form, item "3" and column U_Pays leave a single CSHS
            // row, and the next assertion shows that the later query name replaced the earlier
            // one.
            Assert.Equal("1", S.GetSelect("SELECT COUNT(*) FROM CSHS WHERE FormID = '" + form + "' AND ItemID = '3' AND ColID = 'U_Pays'"));
            Assert.Equal("Pays UE", S.UI.UserQueries.GetAssignedFormatedSearchName(form, "3", "U_Pays"));
            // A query name that was never stored makes AssignFormatedSearch return -1.
            Assert.Equal(-1, S.UI.UserQueries.AssignFormatedSearch("Inconnue", "139", "4"));
        }

        /// <summary>
        /// Builds an unsaved quotation for customer C001 with one line per item code. A new
        /// document already has one line, so Lines.Add runs only from the second item on. Line i
        /// gets quantity i+1 and price 10*(i+1); for example, ("KIT", "A1") gives KIT 1 at 10 and
        /// A1 2 at 20. An empty code gives a line with no item.
        /// </summary>
        static Documents Quotation(params string[] pItems)
        {
            var d = (Documents)S.SBOcomp.GetBusinessObject(BoObjectTypes.oQuotations);
            d.CardCode = "C001";
            for (int i = 0; i < pItems.Length; i++)
            {
                if (i > 0) d.Lines.Add();
                d.Lines.ItemCode = pItems[i];
                d.Lines.Quantity = i + 1;
                d.Lines.Price = 10 * (i + 1);
            }
            return d;
        }

        static string Lines(string pDocEntry)
        {
            // Returns one "ItemCode:Quantity:Price:TreeType" group per line, in VisOrder, joined
            // by spaces.
            return S.GetSelect("SELECT group_concat(ItemCode || ':' || Quantity || ':' || Price || ':' || TreeType, ' ') FROM (SELECT * FROM QUT1 WHERE DocEntry = " + pDocEntry + " ORDER BY VisOrder)");
        }

        [Fact]
        public void AddRealignsTheDocumentWhenTheServerExpandsABillOfMaterials()
        {
            // The log lives in TEMP under the product name; deleting it first makes the Contains
            // check read only what this Add wrote.
            string log = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), Connected.App + ".log");
            File.Delete(log);
            Assert.Equal(0, S.DI.Documents.Add(Quotation("KIT", "A1")));
            Assert.False(S.SBOcomp.InTransaction);
            // KIT has two components in ITT1 (K1 ×2, K2 ×1). The stored quotation therefore has
            // four lines: the kit, its components at price 0 with a TreeType of their own, then A1
            // still at quantity 2 and price 20.
            Assert.Equal("KIT:1.0:10.0:2 K1:2.0:0.0:5 K2:1.0:0.0:5 A1:2.0:20.0:0", Lines(S.SBOcomp.GetNewObjectKey()));
            // The log shows the realignment went from the 2 lines sent to the 4 lines stored.
            Assert.Contains("CorrigeDoc : DocSource.Lines.Count=2, DocDest.Lines.Count=4", File.ReadAllText(log));
        }

        [Fact]
        public void AddRealignsTheDocumentWhenTheServerCreatesFewerLinesThanSaved()
        {
            // The second line has no item code, so the server stores only A1; the document saved
            // has more lines than the one stored.
            Assert.Equal(0, S.DI.Documents.Add(Quotation("A1", "")));
            Assert.Equal("A1:1.0:10.0:0", Lines(S.SBOcomp.GetNewObjectKey()));
            Assert.Equal(0, S.DI.Documents.Add(Quotation("KIT", "")));
            Assert.False(S.SBOcomp.InTransaction);
            Assert.Equal("KIT:1.0:10.0:2 K1:2.0:0.0:5 K2:1.0:0.0:5", Lines(S.SBOcomp.GetNewObjectKey()));
        }

        [Fact]
        public void AddWithAnUnknownItemRollsBackAndReturnsTheDIError()
        {
            string before = S.GetSelect("SELECT COUNT(*) FROM OQUT");
            // INCONNU is not in OITM, so Add fails with the DI error -10. The unchanged OQUT count
            // and the closed transaction show the add was rolled back.
            Assert.Equal(-10, S.DI.Documents.Add(Quotation("A1", "INCONNU")));
            Assert.False(S.SBOcomp.InTransaction);
            Assert.Equal(before, S.GetSelect("SELECT COUNT(*) FROM OQUT"));
        }

        [Fact]
        public void UpdateChangesTheLinesOfALoadedDocumentAndClearLinesEmptiesIt()
        {
            S.DI.Documents.Add(Quotation("A1", "K2"));
            string key = S.SBOcomp.GetNewObjectKey();
            var doc = (Documents)S.SBOcomp.GetBusinessObject(BoObjectTypes.oQuotations);
            doc.GetByKey(int.Parse(key));
            // After GetByKey, Lines points at the first line, so only A1's quantity changes; K2
            // keeps quantity 2 and price 20 as a plain item line.
            doc.Lines.Quantity = 7;
            Assert.Equal(0, S.DI.Documents.Update(doc));
            Assert.Equal("A1:7.0:10.0:0 K2:2.0:20.0:0", Lines(key));
            // ClearLines takes the document by ref, and afterwards the document holds no lines.
            S.DI.Documents.ClearLines(ref doc);
            Assert.Equal(0, doc.Lines.Count);
        }

        static string NewDir()
        {
            // A GUID in the name gives every call a folder of its own, so tests never see one
            // another's files.
            string d = Path.Combine(Path.GetTempPath(), "sbotools-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        /// <summary>
        /// Writes each name into pDir with the content "name v2" and returns the full paths in a
        /// Visual Basic Collection, the type UpdateSharedDirectory takes.
        /// </summary>
        static Microsoft.VisualBasic.Collection Files(string pDir, params string[] pNames)
        {
            var c = new Microsoft.VisualBasic.Collection();
            foreach (string n in pNames)
            {
                File.WriteAllText(Path.Combine(pDir, n), n + " v2");
                c.Add(Path.Combine(pDir, n));
            }
            return c;
        }

        [Fact]
        public void UpdateSharedDirectoryAsManagerSavesTheOldVersionAndPublishesTheNewOne()
        {
            // For new version "2.0", the old version is expected in a subfolder named Save_2_0
            // inside the shared folder.
            string shared = NewDir(), save = Path.Combine(shared, "Save_2_0");
            Directory.CreateDirectory(Path.Combine(shared, "Ancien"));
            File.WriteAllText(Path.Combine(shared, "a.dll"), "a.dll v1");
            File.WriteAllText(Path.Combine(shared, "App.ver"), "1.0");
            // The connection's user is manager. The old a.dll, App.ver and the Ancien subfolder
            // are moved into the save folder, the new files are copied in, and the console output
            // captured by Out names a.dll as out of date.
            string shown = Connected.Out(() => VersionFilesLib.UpdateSharedDirectory(shared, Files(NewDir(), "a.dll", "b.dll"), "2.0", "App"));
            Assert.True(Directory.Exists(Path.Combine(save, "Ancien")));
            Assert.False(Directory.Exists(Path.Combine(shared, "Ancien")));
            Assert.Equal("a.dll v1", File.ReadAllText(Path.Combine(save, "a.dll")));
            Assert.Equal("1.0", File.ReadAllText(Path.Combine(save, "App.ver")));
            Assert.Contains("\"a.dll\" n'est pas à jour", shown);
            Assert.Equal("a.dll v2", File.ReadAllText(Path.Combine(shared, "a.dll")));
            Assert.Equal("b.dll v2", File.ReadAllText(Path.Combine(shared, "b.dll")));
            Assert.Equal("2.0", File.ReadAllText(Path.Combine(shared, "App.ver")));
        }

        [Fact]
        public void UpdateSharedDirectoryChangesNothingForAnotherUserOrTheSameVersion()
        {
            string shared = NewDir();
            File.WriteAllText(Path.Combine(shared, "App.ver"), "1.0");
            // Another user name must leave the folder untouched; the finally block puts manager
            // back so that later tests still update.
            S.SBOcomp.UserName = "jdupont";
            try { VersionFilesLib.UpdateSharedDirectory(shared, Files(NewDir(), "a.dll"), "2.0", "App"); }
            finally { S.SBOcomp.UserName = "manager"; }
            VersionFilesLib.UpdateSharedDirectory(shared, Files(NewDir(), "a.dll"), "1.0", "App");
            // After both calls, App.ver is the only entry left, still at 1.0: neither another user
            // nor the same version adds a file.
            Assert.Equal(new[] { Path.Combine(shared, "App.ver") }, Directory.GetFileSystemEntries(shared));
            Assert.Equal("1.0", File.ReadAllText(Path.Combine(shared, "App.ver")));
        }

        [Fact]
        public void UpdateLocalDirectoryCopiesMissingAndChangedFilesButNoVer()
        {
            string shared = NewDir(), local = NewDir();
            // The shared folder gets a.dll, b.dll, c.dll and App.ver, each holding "name v2"; the
            // local copies of b and c differ in content.
            Files(shared, "a.dll", "b.dll", "c.dll", "App.ver");
            File.WriteAllText(Path.Combine(local, "b.dll"), "b.dll v1");
            File.WriteAllText(Path.Combine(local, "c.dll"), "c.dll local");
            // Giving both c.dll copies the same write time shows that a file whose time matches is
            // left as is, even with other content, while b.dll, whose time differs, is replaced.
            foreach (string d in new[] { shared, local }) File.SetLastWriteTimeUtc(Path.Combine(d, "c.dll"), new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            VersionFilesLib.UpdateLocalDirectory(shared, local);
            Assert.Equal("a.dll v2", File.ReadAllText(Path.Combine(local, "a.dll")));
            Assert.Equal("b.dll v2", File.ReadAllText(Path.Combine(local, "b.dll")));
            Assert.Equal("c.dll local", File.ReadAllText(Path.Combine(local, "c.dll")));
            // The .ver file is not copied to the local folder.
            Assert.False(File.Exists(Path.Combine(local, "App.ver")));
        }
    }
}
