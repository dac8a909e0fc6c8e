// Stand-in for the SAP Business One client's UI API (SAPbouiCOM), which can't be had here: a
// headless client that builds forms from SAP form XML, raises the item, menu and form-data events
// to the add-on, and does what the client does itself when a user presses a button, picks a value
// or chooses a menu. Its DI company is the stand-in of stubs/SAPbobsCOM. Nothing is drawn; the
// status bar and message boxes print to standard output.
using System;
using System.Collections.Generic;
using System.Xml;

namespace SAPbouiCOM
{
    public enum BoEventTypes { et_ALL_EVENTS = 0, et_ITEM_PRESSED = 1, et_FORM_ACTIVATE = 18, et_CHOOSE_FROM_LIST = 27, et_MENU_CLICK = 32, et_FORM_DATA_LOAD = 36, et_PICKER_CLICKED = 37 }
    public enum BoFormMode { fm_FIND_MODE = 0, fm_OK_MODE = 1, fm_UPDATE_MODE = 2, fm_ADD_MODE = 3, fm_EDIT_MODE = 6 }
    public enum BoMessageTime { bmt_Short = 5, bmt_Medium = 20 }
    public enum BoStatusBarMessageType { smt_Warning = 1, smt_Error = 2, smt_Success = 3 }
    public enum BoSearchKey { psk_ByValue = 0, psk_Index = 2 }

    public delegate void _IApplicationEvents_ItemEventEventHandler(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent);
    public delegate void _IApplicationEvents_MenuEventEventHandler(ref MenuEvent pVal, ref bool BubbleEvent);
    public delegate void _IApplicationEvents_FormDataEventEventHandler(ref BusinessObjectInfo BusinessObjectInfo, ref bool BubbleEvent);

    public class SboGuiApi
    {
        private string _ConnectionString;
        // The stand-in's connection string: Server=<server folder>;CompanyDB=<database>;UserName=<user>
        public void Connect(string ConnectionString) { _ConnectionString = ConnectionString; }
        /// <summary>
        /// Each call builds a new Application with its own DI connection, forms and event handlers,
        /// while the real client hands back the one running application.
        /// </summary>
        public Application GetApplication(int Index = -1) { return new Application(_ConnectionString); }
    }

    public class Company
    {
        internal SAPbobsCOM.Company DI = new SAPbobsCOM.Company();
        public object GetDICompany() { return DI; }
    }

    public class StatusBar
    {
        public void SetText(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Medium, BoStatusBarMessageType Type = BoStatusBarMessageType.smt_Error)
        {
            Console.WriteLine("[" + Type + "] " + Text);
        }
    }

    public class Application
    {
        private const string QuotationForm = "<Application><forms><action type=\"add\"><form uid=\"{0}\" FormType=\"149\" title=\"Offre de vente\" visible=\"1\"><items><action type=\"add\">"
            + "<item uid=\"1\" type=\"4\"/><item uid=\"8\" type=\"16\"><specific><databind databound=\"1\" table=\"OQUT\" alias=\"DocNum\"/></specific></item>"
            + "<item uid=\"4\" type=\"16\"><specific><databind databound=\"1\" table=\"OQUT\" alias=\"CardCode\"/></specific></item></action></items></form></action></forms></Application>";
        private EventFilters _Filters;
        private string _BatchResults = "<result><errors/></result>";
        private int _SystemForms;

        public Forms Forms { get; private set; }
        public Company Company { get; private set; }
        public StatusBar StatusBar { get; private set; }
        public event _IApplicationEvents_ItemEventEventHandler ItemEvent;
        public event _IApplicationEvents_MenuEventEventHandler MenuEvent;
        public event _IApplicationEvents_FormDataEventEventHandler FormDataEvent;

        internal Application(string pConnectionString)
        {
            Forms = new Forms();
            Company = new Company();
            StatusBar = new StatusBar();
            foreach (string s in pConnectionString.Split(';'))
            {
                string[] kv = s.Split(new[] { '=' }, 2);
                if (kv[0].Trim() == "Server") Company.DI.Server = kv[1];
                else if (kv[0].Trim() == "CompanyDB") Company.DI.CompanyDB = kv[1];
                else if (kv[0].Trim() == "UserName") Company.DI.UserName = kv[1];
            }
            if (Company.DI.Connect() != 0) throw new Exception("Connexion impossible : " + Company.DI.GetLastErrorDescription());
        }

        // Prints the message and answers its default button, as a user pressing Enter.
        public int MessageBox(string Text, int DefaultBtn = 1, string Btn1Caption = "Ok", string Btn2Caption = "", string Btn3Caption = "")
        {
            Console.WriteLine(Text);
            return DefaultBtn;
        }

        public EventFilters GetFilter() { return _Filters ?? new EventFiltersClass(); }
        public void SetFilter(EventFilters oFilters = null) { _Filters = oFilters; }
        public string GetLastBatchResults() { return _BatchResults; }

        // Adds the forms of "add" actions and the combo box valid values of "update" actions.
        public void LoadBatchActions(ref string XmlStr)
        {
            // Only form adds and combo box valid values are read. Every other action or attribute
            // the real client accepts in batch XML is passed over without an error.
            string pErrors = "";
            XmlDocument x = new XmlDocument();
            x.LoadXml(XmlStr);
            foreach (XmlElement n in x.SelectNodes("/Application/forms/action[@type='add']/form"))
                if (Forms.L.Exists(f => f.UniqueID == n.GetAttribute("uid"))) pErrors += Error("Form - Already exists: " + n.GetAttribute("uid"));
                else Forms.Show(new Form(this, n));
            foreach (XmlElement n in x.SelectNodes("/Application/forms/action[@type='update']/form"))
            {
                Form f = Forms.L.Find(o => o.UniqueID == n.GetAttribute("uid"));
                if (f == null) { pErrors += Error("Form - Invalid Form: " + n.GetAttribute("uid")); continue; }
                foreach (XmlElement i in n.SelectNodes("items/action[@type='update']/item"))
                {
                    ComboBox c = f.Items.L.Find(o => o.UniqueID == i.GetAttribute("uid"))?.Specific as ComboBox;
                    if (c == null) { pErrors += Error("Item - Invalid item: " + i.GetAttribute("uid")); continue; }
                    foreach (XmlElement v in i.SelectNodes("specific/ValidValues/action[@type='add']/ValidValue"))
                        c.ValidValues.Add(v.GetAttribute("value"), v.GetAttribute("description"));
                }
            }
            _BatchResults = pErrors == "" ? "<result><errors/></result>" : "<result><errors>" + pErrors + "</errors></result>";
        }
        private static string Error(string pText) { return "<error code=\"-7000\" descr=\"" + System.Security.SecurityElement.Escape(pText) + "\"/>"; }

        // The menu event before, the client's action, the menu event after.
        public void ActivateMenuItem(string MenuUID)
        {
            Form f = Forms.ActiveForm;
            if (f != null && f.DisabledMenus.Contains(MenuUID)) throw new Exception("Menu " + MenuUID + " désactivé");
            if (!RaiseMenu(MenuUID, true)) return;
            // Of the client's own menus, only find, add and 2049 do anything here, whereas the
            // real client carries out whatever menu is activated.
            if (MenuUID == "1281" && f != null) f.Mode = BoFormMode.fm_FIND_MODE;
            else if (MenuUID == "1282" && f != null) f.Mode = BoFormMode.fm_ADD_MODE;
            else if (MenuUID == "2049")
            {
                string pXml = string.Format(QuotationForm, "F_" + ++_SystemForms);
                LoadBatchActions(ref pXml);
            }
            RaiseMenu(MenuUID, false);
        }

        // Once filters are set, an event goes to the add-on only when a filter for its type, or
        // for all events, lists the form type.
        private bool Passes(BoEventTypes pType, string pFormType)
        {
            return _Filters == null || _Filters.L.Exists(f => (f.EventType == pType || f.EventType == BoEventTypes.et_ALL_EVENTS) && f.FormTypes.Contains(pFormType));
        }

        internal bool RaiseItem(Form f, BoEventTypes pType, bool pBefore, string pItemUID = "", string pCFL = "", DataTable pChosen = null)
        {
            bool bubble = true;
            ItemEvent e = new ItemEvent { FormUID = f.UniqueID, FormTypeEx = f.TypeEx, ItemUID = pItemUID, EventType = pType, BeforeAction = pBefore, ChooseFromListUID = pCFL, SelectedObjects = pChosen };
            if (ItemEvent != null && Passes(pType, f.TypeEx)) ItemEvent(f.UniqueID, ref e, ref bubble);
            return bubble;
        }

        private bool RaiseMenu(string pMenuUID, bool pBefore)
        {
            bool bubble = true;
            MenuEvent e = new MenuEvent { MenuUID = pMenuUID, BeforeAction = pBefore };
            if (MenuEvent != null && Passes(BoEventTypes.et_MENU_CLICK, Forms.ActiveForm == null ? "" : Forms.ActiveForm.TypeEx)) MenuEvent(ref e, ref bubble);
            return bubble;
        }

        internal bool RaiseFormData(Form f, BoEventTypes pType, bool pBefore)
        {
            bool bubble = true;
            BusinessObjectInfo e = new BusinessObjectInfo { FormUID = f.UniqueID, EventType = pType, BeforeAction = pBefore };
            if (FormDataEvent != null && Passes(pType, f.TypeEx)) FormDataEvent(ref e, ref bubble);
            return bubble;
        }
    }

    public class EventFilters
    {
        internal readonly List<EventFilter> L = new List<EventFilter>();
        public int Count { get { return L.Count; } }
        public EventFilter Add(BoEventTypes EventType)
        {
            EventFilter f = new EventFilter { EventType = EventType };
            L.Add(f);
            return f;
        }
    }
    public class EventFiltersClass : EventFilters { }

    public class EventFilter
    {
        internal readonly List<string> FormTypes = new List<string>();
        public BoEventTypes EventType { get; internal set; }
        public void AddEx(string FormType) { FormTypes.Add(FormType); }
    }

    public interface IChooseFromListEvent
    {
        string ChooseFromListUID { get; }
        DataTable SelectedObjects { get; }
    }

    public class ItemEvent : IChooseFromListEvent
    {
        public string FormUID { get; internal set; }
        public string FormTypeEx { get; internal set; }
        public string ItemUID { get; internal set; }
        public string ColUID { get; internal set; } = "";
        public int Row { get; internal set; } = -1;
        public BoEventTypes EventType { get; internal set; }
        public bool BeforeAction { get; internal set; }
        public string ChooseFromListUID { get; internal set; }
        // The row chosen in a choose-from-list, null when the choice was cancelled.
        public DataTable SelectedObjects { get; internal set; }
    }

    public class MenuEvent
    {
        public string MenuUID { get; internal set; }
        public bool BeforeAction { get; internal set; }
    }

    public class BusinessObjectInfo
    {
        public string FormUID { get; internal set; }
        public BoEventTypes EventType { get; internal set; }
        public bool BeforeAction { get; internal set; }
    }

    public class DataTable
    {
        private readonly SAPbobsCOM.Fields _Row;
        internal DataTable(SAPbobsCOM.Fields pRow) { _Row = pRow; }
        public object GetValue(object Column, int rowIndex)
        {
            // Only one chosen row is held, whereas the real choose-from-list data table can hold
            // several rows when multiple selection is on.
            if (rowIndex != 0) throw new IndexOutOfRangeException("Ligne " + rowIndex + " inexistante");
            return _Row.Item(Column).Value;
        }
    }
}
