// Stand-in for the SAP Business One client's UI API (SAPbouiCOM): forms and their items, built from
// SAP form XML, and what the client does when a user acts on them (see Application.cs).
using System;
using System.Collections.Generic;
using System.Xml;

namespace SAPbouiCOM
{
    public class Forms
    {
        internal readonly List<Form> L = new List<Form>();
        public Form ActiveForm { get; private set; }
        public Form Item(object Index)
        {
            Form f = L.Find(o => o.UniqueID == Convert.ToString(Index));
            if (f == null) throw new Exception("Form - Invalid Form: " + Index);
            return f;
        }
        internal void Show(Form f)
        {
            if (!L.Contains(f)) L.Add(f);
            ActiveForm = f;
        }
        internal void Remove(Form f)
        {
            L.Remove(f);
            if (ActiveForm == f) ActiveForm = L.Count == 0 ? null : L[L.Count - 1];
        }
    }

    public class Form
    {
        internal readonly Application App;
        internal readonly HashSet<string> DisabledMenus = new HashSet<string>();
        internal readonly Dictionary<string, string> ChooseFromLists = new Dictionary<string, string>(); // UID -> ObjectType
        public string UniqueID { get; private set; }
        public string TypeEx { get; private set; }
        public string Title { get; set; }
        public bool Visible { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public BoFormMode Mode { get; set; } = BoFormMode.fm_OK_MODE;
        public string ActiveItem { get; set; } = "";
        public Items Items { get; private set; } = new Items();
        public DataSources DataSources { get; private set; } = new DataSources();

        internal Form(Application pApp, XmlElement n)
        {
            App = pApp;
            UniqueID = n.GetAttribute("uid");
            TypeEx = n.GetAttribute("FormType");
            Title = n.GetAttribute("title");
            Visible = n.GetAttribute("visible") != "0";
            int i;
            Left = int.TryParse(n.GetAttribute("left"), out i) ? i : 0;
            Top = int.TryParse(n.GetAttribute("top"), out i) ? i : 0;
            Width = int.TryParse(n.GetAttribute("width"), out i) ? i : 0;
            Height = int.TryParse(n.GetAttribute("height"), out i) ? i : 0;
            foreach (XmlElement d in n.SelectNodes("datasources/userdatasources/action/datasource"))
                DataSources.UserDataSources.L.Add(new UserDataSource { UID = d.GetAttribute("uid") });
            foreach (XmlElement c in n.SelectNodes("ChooseFromListCollection/action/ChooseFromList"))
                ChooseFromLists[c.GetAttribute("UniqueID")] = c.GetAttribute("ObjectType");
            foreach (XmlElement e in n.SelectNodes("items/action/item"))
                Items.L.Add(new Item(this, e));
        }

        /// <summary>
        /// Unlike the client, whose Form.Close raises et_FORM_CLOSE and et_FORM_UNLOAD to add-ons,
        /// this stub raises no event: it only drops the form from the open list and makes the last
        /// remaining one active.
        /// </summary>
        public void Close() { App.Forms.Remove(this); }
        public void EnableMenu(string MenuUID, bool EnableFlag)
        {
            if (EnableFlag) DisabledMenus.Remove(MenuUID); else DisabledMenus.Add(MenuUID);
        }
        public void Select()
        {
            App.Forms.Show(this);
            App.RaiseItem(this, BoEventTypes.et_FORM_ACTIVATE, false);
        }

        // Button 1 in find mode: the first row of the bound table whose columns equal every value
        // typed is shown, and the form goes to OK mode; with none, the form stays in find mode.
        internal void Find()
        {
            List<EditText> l = new List<EditText>();
            foreach (Item i in Items.L)
                if (i.Specific is EditText && ((EditText)i.Specific).DataBind.TableName != "") l.Add((EditText)i.Specific);
            if (l.Count == 0) return;
            SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)App.Company.DI.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // Where several rows match, the client shows a list for the user to choose from; this
            // stub loads the first match in table order without asking.
            for (rs.DoQuery("SELECT * FROM [" + l[0].DataBind.TableName + "]"); !rs.EoF; rs.MoveNext())
                if (l.TrueForAll(e => e.Value == "" || Convert.ToString(rs.Fields.Item(e.DataBind.Alias).Value) == e.Value))
                {
                    if (!App.RaiseFormData(this, BoEventTypes.et_FORM_DATA_LOAD, true)) return;
                    foreach (EditText e in l) e.Value = Convert.ToString(rs.Fields.Item(e.DataBind.Alias).Value);
                    Mode = BoFormMode.fm_OK_MODE;
                    App.RaiseFormData(this, BoEventTypes.et_FORM_DATA_LOAD, false);
                    return;
                }
        }
    }

    public class Items
    {
        internal readonly List<Item> L = new List<Item>();
        public int Count { get { return L.Count; } }
        public Item Item(object Index)
        {
            Item i = Index is int ? L[(int)Index] : L.Find(o => o.UniqueID == Convert.ToString(Index));
            if (i == null) throw new Exception("Item - Invalid item: " + Index);
            return i;
        }
    }

    public class Item
    {
        internal readonly Form F;
        public string UniqueID { get; private set; }
        public bool Enabled { get; set; } = true;
        // EditText for types 16 and 118, ComboBox for 113, null for the others.
        public object Specific { get; private set; }

        internal Item(Form pForm, XmlElement n)
        {
            F = pForm;
            UniqueID = n.GetAttribute("uid");
            string pType = n.GetAttribute("type");
            if (pType == "16" || pType == "118") Specific = new EditText(this, n.SelectSingleNode("specific") as XmlElement);
            else if (pType == "113") Specific = new ComboBox();
        }

        // A user's click: et_ITEM_PRESSED before, the client's action, after. Button 1 closes a
        // form in OK mode and finds in find mode.
        public void Click()
        {
            BoFormMode pMode = F.Mode;
            if (!F.App.RaiseItem(F, BoEventTypes.et_ITEM_PRESSED, true, UniqueID)) return;
            if (UniqueID == "1" && pMode == BoFormMode.fm_OK_MODE) F.Close();
            else if (UniqueID == "1" && pMode == BoFormMode.fm_FIND_MODE) F.Find();
            if (F.App.Forms.L.Contains(F)) F.App.RaiseItem(F, BoEventTypes.et_ITEM_PRESSED, false, UniqueID);
        }
    }

    public class DataBind
    {
        public bool DataBound { get; internal set; }
        public string TableName { get; internal set; } = "";
        public string Alias { get; internal set; } = "";
    }

    public class EditText
    {
        private readonly Item _Item;
        private string _Value = "";
        public DataBind DataBind { get; private set; } = new DataBind();
        public string ChooseFromListUID { get; set; } = "";
        public string ChooseFromListAlias { get; set; } = "";

        internal EditText(Item pItem, XmlElement s)
        {
            _Item = pItem;
            XmlElement b = s?.SelectSingleNode("databind") as XmlElement;
            if (b != null) DataBind = new DataBind { DataBound = b.GetAttribute("databound") == "1", TableName = b.GetAttribute("table"), Alias = b.GetAttribute("alias") };
            if (s != null) { ChooseFromListUID = s.GetAttribute("ChooseFromListUID"); ChooseFromListAlias = s.GetAttribute("ChooseFromListAlias"); }
        }

        // Bound to a user data source, the value is the data source's. Typing in a form in OK mode
        // puts it in update mode.
        public string Value
        {
            get { return UserDataSource == null ? _Value : UserDataSource.ValueEx; }
            set
            {
                if (UserDataSource == null) _Value = value; else UserDataSource.ValueEx = value;
                if (_Item.F.Mode == BoFormMode.fm_OK_MODE) _Item.F.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }
        private UserDataSource UserDataSource
        {
            get { return DataBind.DataBound && DataBind.TableName == "" ? _Item.F.DataSources.UserDataSources.Item(DataBind.Alias) : null; }
        }

        public bool Active
        {
            get { return _Item.F.ActiveItem == _Item.UniqueID; }
            set { if (value) _Item.F.ActiveItem = _Item.UniqueID; else if (Active) _Item.F.ActiveItem = ""; }
        }

        // A user's click on the picker: et_PICKER_CLICKED before; with a choose-from-list,
        // et_CHOOSE_FROM_LIST before and after with the first row of the list's object table whose
        // alias column starts with the typed value; the form is activated again; et_PICKER_CLICKED after.
        public void ClickPicker()
        {
            Form f = _Item.F;
            if (!f.App.RaiseItem(f, BoEventTypes.et_PICKER_CLICKED, true, _Item.UniqueID)) return;
            if (ChooseFromListUID != "" && f.App.RaiseItem(f, BoEventTypes.et_CHOOSE_FROM_LIST, true, _Item.UniqueID, ChooseFromListUID))
            {
                // Only object types 2, 4 and 64 have a table here, so any other type throws
                // KeyNotFoundException. No list window opens either: the client lets the user
                // choose in its choose-from-list window, while this stub picks the row itself.
                string pTable = new Dictionary<string, string> { { "2", "OCRD" }, { "4", "OITM" }, { "64", "OWHS" } }[f.ChooseFromLists[ChooseFromListUID]];
                SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)f.App.Company.DI.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                rs.DoQuery("SELECT * FROM " + pTable);
                while (!rs.EoF && !Convert.ToString(rs.Fields.Item(ChooseFromListAlias).Value).StartsWith(Value)) rs.MoveNext();
                f.App.RaiseItem(f, BoEventTypes.et_CHOOSE_FROM_LIST, false, _Item.UniqueID, ChooseFromListUID, rs.EoF ? null : new DataTable(rs.Fields));
            }
            f.Select();
            f.App.RaiseItem(f, BoEventTypes.et_PICKER_CLICKED, false, _Item.UniqueID);
        }
    }

    public class ComboBox
    {
        public ValidValues ValidValues { get; private set; } = new ValidValues();
    }

    public class ValidValues
    {
        private readonly List<ValidValue> _L = new List<ValidValue>();
        public int Count { get { return _L.Count; } }
        public ValidValue Item(object Index) { return Index is int ? _L[(int)Index] : _L.Find(v => v.Value == Convert.ToString(Index)); }
        public void Add(string Value, string Description) { _L.Add(new ValidValue { Value = Value, Description = Description }); }
        public void Remove(object Index, BoSearchKey SearchKey = BoSearchKey.psk_ByValue)
        {
            _L.RemoveAt(SearchKey == BoSearchKey.psk_Index ? Convert.ToInt32(Index) : _L.FindIndex(v => v.Value == Convert.ToString(Index)));
        }
    }

    public class ValidValue
    {
        public string Value { get; internal set; }
        public string Description { get; internal set; }
    }

    public class DataSources
    {
        public UserDataSources UserDataSources { get; private set; } = new UserDataSources();
    }

    public class UserDataSources
    {
        internal readonly List<UserDataSource> L = new List<UserDataSource>();
        public UserDataSource Item(object Index)
        {
            UserDataSource d = Index is int ? L[(int)Index] : L.Find(o => o.UID == Convert.ToString(Index));
            if (d == null) throw new Exception("DataSource - Invalid data source: " + Index);
            return d;
        }
    }

    public class UserDataSource
    {
        public string UID { get; internal set; }
        public string ValueEx { get; set; } = "";
    }
}
