using System;
using System.Collections.Generic;
using System.IO;
using IXVINOR_ClassLib;
using LorriNo;
using SAPbouiCOM;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SBOTools.Tests
{
    // One stand-in client and company for the whole run, in a fresh server folder (the library keeps
    // its connection in static fields), with the rows the tests read.
    public static class Connected
    {
        public static readonly string Server = Path.Combine(Path.GetTempPath(), "sbotools-tests-" + Guid.NewGuid().ToString("N"));
        // The product name the library stores its settings under (outside an add-on, its own assembly's)
        public static readonly string App = new Microsoft.VisualBasic.ApplicationServices.AssemblyInfo(typeof(LorriNo.SBOTools).Assembly).ProductName;
        private static int _Forms;

        static Connected()
        {
            Directory.CreateDirectory(Server);
            LorriNo.SBOTools.Connect("Server=" + Server + ";CompanyDB=SBODEMO;UserName=manager");
            var co = LorriNo.SBOTools.SBOcomp;
            var t = (SAPbobsCOM.UserTablesMD)co.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserTables);
            t.TableName = "SBOT_VILLES";
            t.Add();
            var f = (SAPbobsCOM.UserFieldsMD)co.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserFields);
            f.TableName = "@SBOT_VILLES";
            f.Name = "Pays";
            f.Description = "Pays de la ville";
            f.Add();
            foreach (string s in new[] { "OCRD VALUES ('C001', 'Client 1'), ('C002', 'Client 2')", "OITM VALUES ('A1', 'Article'), ('KIT', 'Kit'), ('K1', 'Composant 1'), ('K2', 'Composant 2')",
                "ITT1 VALUES ('KIT', 'K1', 2), ('KIT', 'K2', 1)", "OWHS VALUES ('01', 'Principal'), ('02', 'Annexe')", "OPLN VALUES (1, 'Base'), (2, 'Remise')", "syslogins VALUES ('sa', 'secret')" })
                LorriNo.SBOTools.SQLExec("INSERT INTO " + s);
        }

        public static void Ensure() { }

        // A copy of TestForm.xml with a form type of its own, in the add-on's folder; returns its name.
        public static string FormXml(out string pFormType)
        {
            pFormType = (61000 + ++_Forms).ToString();
            File.WriteAllText(Objets.AppPath(true) + "F" + pFormType + ".xml", File.ReadAllText(Objets.AppPath(true) + "TestForm.xml").Replace("60001", pFormType));
            return "F" + pFormType + ".xml";
        }

        // A managed form on user table SBOT_VILLES, active.
        public static RecordingForm NewForm(bool pCFLAutoManaged = false)
        {
            string pType;
            var f = new RecordingForm(FormXml(out pType));
            LorriNo.SBOTools.UI.Forms.Add(f, true, pCFLAutoManaged, "@SBOT_VILLES");
            f.SBOForm.Select();
            return f;
        }

        public static string Out(Action a)
        {
            var w = new StringWriter();
            var old = Console.Out;
            Console.SetOut(w);
            try { a(); } finally { Console.SetOut(old); }
            return w.ToString();
        }

        public static EditText Edit(this Form f, string pItemUID) { return (EditText)f.Items.Item(pItemUID).Specific; }
    }

    // An add-on's form that records the events its handlers receive.
    public class RecordingForm : clsSBOForms
    {
        public readonly List<string> Events = new List<string>();
        public bool CancelButton1;
        public RecordingForm(string pXMLFile) : base(pXMLFile) { }

        public override void ItemEvent(ref object pVal, ref bool BubbleEvent)
        {
            var e = (ItemEvent)pVal;
            Events.Add("item " + e.EventType + " " + e.ItemUID + " " + e.BeforeAction);
            if (CancelButton1 && e.BeforeAction && e.ItemUID == "1") BubbleEvent = false;
        }
        public override void MenuEvent(ref object pVal, ref bool BubbleEvent) { Events.Add("menu " + ((MenuEvent)pVal).MenuUID + " " + ((MenuEvent)pVal).BeforeAction); }
        public override void FormDataEvent(ref object pVal, ref bool BubbleEvent) { Events.Add("data " + ((BusinessObjectInfo)pVal).EventType + " " + ((BusinessObjectInfo)pVal).BeforeAction); }
        public override void PickerEvent(string pItemUID, string pColUID, string pRow) { Events.Add("picker " + pItemUID + " " + pColUID + " " + pRow); }
    }
}
