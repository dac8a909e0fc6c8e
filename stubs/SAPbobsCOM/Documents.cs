// Stand-in for the SAP Business One DI API (SAPbobsCOM): marketing documents, here sales quotations
// (header OQUT, lines QUT1), with the server's checks and bill of materials expansion.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace SAPbobsCOM
{
    // SBOTools reads and writes these properties by reflection.
    public interface IDocument_Lines
    {
        string ItemCode { get; set; }
        double Quantity { get; set; }
        double Price { get; set; }
        BoItemTreeTypes TreeType { get; set; }
        int LineNum { get; }
        int VisualOrder { get; }
        UserFields UserFields { get; }
    }

    public class Document_Lines : IDocument_Lines
    {
        internal class Line
        {
            internal string ItemCode = "";
            internal double Quantity, Price;
            internal BoItemTreeTypes TreeType;
            internal int LineNum = -1;
            internal UserFields UserFields;
        }
        private readonly Company _co;
        private readonly string _Table;
        private int _Cur;
        internal readonly List<Line> L = new List<Line>();
        internal Document_Lines(Company pCo, string pTable) { _co = pCo; _Table = pTable; }
        internal Line NewLine() { return new Line { UserFields = new UserFields(_co, _Table) }; }
        private Line C { get { return L.Count == 0 ? NewLine() : L[Math.Min(_Cur, L.Count - 1)]; } }

        public string ItemCode { get { return C.ItemCode; } set { C.ItemCode = value; } }
        public double Quantity { get { return C.Quantity; } set { C.Quantity = value; } }
        public double Price { get { return C.Price; } set { C.Price = value; } }
        public BoItemTreeTypes TreeType { get { return C.TreeType; } set { C.TreeType = value; } }
        public int LineNum { get { return C.LineNum; } }
        public int VisualOrder { get { return L.IndexOf(C); } }
        public UserFields UserFields { get { return C.UserFields; } }
        public int Count { get { return L.Count; } }
        public void SetCurrentLine(int LineNum)
        {
            if (LineNum < 0 || LineNum >= L.Count) throw new ArgumentOutOfRangeException("LineNum", "Ligne " + LineNum + " inexistante");
            _Cur = LineNum;
        }
        public void Add() { L.Add(NewLine()); _Cur = L.Count - 1; }
        public void Delete() { if (_Cur < L.Count) L.RemoveAt(_Cur); }
    }

    public class Documents
    {
        private readonly Company _co;
        private readonly BoObjectTypes _Type;
        private const string _Head = "OQUT", _Lines = "QUT1";
        public int DocEntry, DocNum;
        public string CardCode = "";
        public Document_Lines Lines { get; private set; }

        internal Documents(Company pCo, BoObjectTypes pType)
        {
            // Only sales quotations can be made here. The real DI API serves orders, invoices and
            // the other marketing documents through this same object, so any other type throws at
            // once.
            if (pType != BoObjectTypes.oQuotations) throw new NotSupportedException("Objet " + pType + " non géré");
            _co = pCo;
            _Type = pType;
            Lines = new Document_Lines(pCo, _Lines);
            Lines.Add();
        }

        public int Add() { return Save(true); }
        public int Update() { return Save(false); }

        // As the server does: a line left without an item is not created, every other item must be in
        // OITM, a line whose item has a sales bill of materials (ITT1) becomes iSalesTree and, on Add,
        // its components follow it as iIngredient lines.
        private int Save(bool pAdd)
        {
            List<Document_Lines.Line> l = new List<Document_Lines.Line>();
            foreach (Document_Lines.Line d in Lines.L)
            {
                if (d.ItemCode == "") continue;
                if (_co.Query("SELECT ItemCode FROM OITM WHERE ItemCode = @p0", d.ItemCode).EoF)
                    return _co.Error(-10, "[" + _Lines + ".ItemCode][ligne " + (l.Count + 1) + "] Article '" + d.ItemCode + "' inexistant");
                l.Add(d);
                Recordset rs = _co.Query("SELECT Code, Quantity FROM ITT1 WHERE Father = @p0", d.ItemCode);
                if (d.TreeType != BoItemTreeTypes.iIngredient) d.TreeType = rs.EoF ? BoItemTreeTypes.iNotATree : BoItemTreeTypes.iSalesTree;
                for (; pAdd && !rs.EoF; rs.MoveNext())
                {
                    Document_Lines.Line c = Lines.NewLine();
                    c.ItemCode = Convert.ToString(rs.Fields.Item(0).Value);
                    c.Quantity = d.Quantity * Convert.ToDouble(rs.Fields.Item(1).Value);
                    c.TreeType = BoItemTreeTypes.iIngredient;
                    l.Add(c);
                }
            }
            // The business partner in CardCode is never checked, and no totals or taxes are
            // computed. The real server rejects a marketing document without a valid customer.
            if (l.Count == 0) return _co.Error(-5002, "Le document doit contenir au moins une ligne");
            if (pAdd)
            {
                // DocEntry and DocNum are each the table's maximum plus one, whereas the real
                // server takes DocNum from the document's numbering series.
                DocEntry = Convert.ToInt32(_co.Query("SELECT IFNULL(MAX(DocEntry), 0) + 1 FROM " + _Head).Fields.Item(0).Value);
                DocNum = Convert.ToInt32(_co.Query("SELECT IFNULL(MAX(DocNum), 0) + 1 FROM " + _Head).Fields.Item(0).Value);
            }
            _co.Exec("INSERT OR REPLACE INTO " + _Head + " (DocEntry, DocNum, CardCode) VALUES (@p0, @p1, @p2)", DocEntry, DocNum, CardCode);
            _co.Exec("DELETE FROM " + _Lines + " WHERE DocEntry = @p0", DocEntry);
            for (int i = 0; i < l.Count; i++)
            {
                string pCols = "DocEntry, LineNum, VisOrder, ItemCode, Quantity, Price, TreeType", pValues = "@p0, @p1, @p1, @p2, @p3, @p4, @p5";
                List<object> a = new List<object> { DocEntry, i, l[i].ItemCode, l[i].Quantity, l[i].Price, (int)l[i].TreeType };
                Fields f = l[i].UserFields.Fields;
                for (int j = 0; j < f.Count; j++) { pCols += ", [" + f.Names[j] + "]"; pValues += ", @p" + a.Count; a.Add(f.Values[j]); }
                _co.Exec("INSERT INTO " + _Lines + " (" + pCols + ") VALUES (" + pValues + ")", a.ToArray());
            }
            _co.NewKey = DocEntry.ToString();
            return 0;
        }

        public bool GetByKey(int DocEntry)
        {
            Recordset rs = _co.Query("SELECT DocNum, CardCode FROM " + _Head + " WHERE DocEntry = @p0", DocEntry);
            if (rs.EoF) return false;
            this.DocEntry = DocEntry;
            DocNum = Convert.ToInt32(rs.Fields.Item(0).Value);
            CardCode = Convert.ToString(rs.Fields.Item(1).Value);
            Lines.L.Clear();
            for (rs = _co.Query("SELECT * FROM " + _Lines + " WHERE DocEntry = @p0 ORDER BY VisOrder", DocEntry); !rs.EoF; rs.MoveNext())
                AddLine(n => rs.Fields.Item(n).Value);
            Lines.SetCurrentLine(0);
            return true;
        }

        public void SaveXML(ref string FileName)
        {
            XElement pLines = new XElement("Document_Lines");
            foreach (Document_Lines.Line d in Lines.L)
            {
                XElement r = new XElement("row", new XElement("LineNum", d.LineNum), new XElement("ItemCode", d.ItemCode),
                    new XElement("Quantity", d.Quantity), new XElement("Price", d.Price), new XElement("TreeType", (int)d.TreeType));
                for (int j = 0; j < d.UserFields.Fields.Count; j++) r.Add(new XElement(d.UserFields.Fields.Names[j], d.UserFields.Fields.Values[j]));
                pLines.Add(r);
            }
            // Only a handful of header and line fields are written, far fewer than the real
            // SaveXML puts out.
            new XElement("BOM", new XElement("BO", new XElement("AdmInfo", new XElement("Object", (int)_Type)),
                new XElement("Documents", new XElement("row", new XElement("DocEntry", DocEntry), new XElement("DocNum", DocNum), new XElement("CardCode", CardCode))),
                pLines)).Save(FileName);
        }

        internal void ReadXML(XElement pBO)
        {
            XElement h = pBO.Element("Documents").Element("row");
            DocEntry = (int)h.Element("DocEntry");
            DocNum = (int)h.Element("DocNum");
            CardCode = (string)h.Element("CardCode");
            Lines.L.Clear();
            foreach (XElement r in pBO.Element("Document_Lines").Elements("row")) AddLine(n => (string)r.Element(n));
        }

        private void AddLine(Func<string, object> pGet)
        {
            Document_Lines.Line d = Lines.NewLine();
            d.LineNum = Convert.ToInt32(pGet("LineNum"));
            d.ItemCode = Convert.ToString(pGet("ItemCode"));
            d.Quantity = Convert.ToDouble(pGet("Quantity"), CultureInfo.InvariantCulture);
            d.Price = Convert.ToDouble(pGet("Price"), CultureInfo.InvariantCulture);
            d.TreeType = (BoItemTreeTypes)Convert.ToInt32(pGet("TreeType"));
            for (int j = 0; j < d.UserFields.Fields.Count; j++) d.UserFields.Fields.Values[j] = pGet(d.UserFields.Fields.Names[j]);
            Lines.L.Add(d);
        }
    }
}
