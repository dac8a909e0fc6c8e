using System.Collections.Generic;
using SAPbobsCOM;
using SAPbouiCOM;

namespace LorriNo
{
    /// <summary>
    /// Formulaire géré par SBOTools.UI.Forms : chargé depuis son fichier XML, il reçoit les événements
    /// du client par ses méthodes virtuelles, que l'add-on redéfinit.
    /// </summary>
    public class clsSBOForms
    {
        public SAPbouiCOM.Form SBOForm;
        public bool CFLAutoManaged;
        public bool AutoManaged;
        public clsAutoManage AutoManage;
        public bool PickerClicked;
        public string PickerClicked_ItemUID;
        public string PickerClicked_ColUID;
        public int PickerClicked_Row;
        private readonly string _XMLFile;

        public clsSBOForms(string pXMLFile)
        {
            _XMLFile = pXMLFile;
        }

        /// <summary>
        /// Charge le formulaire et retourne son UID
        /// </summary>
        public virtual string Load(string pFormUID)
        {
            return SBOTools.UI.Forms.LoadFromXML(_XMLFile, pFormUID);
        }

        public virtual void ItemEvent(ref object pVal, ref bool BubbleEvent) { }
        public virtual void MenuEvent(ref object pVal, ref bool BubbleEvent) { }
        public virtual void FormDataEvent(ref object pVal, ref bool BubbleEvent) { }
        public virtual void PickerEvent(string pItemUID, string pColUID, string pRow) { }

        /// <summary>
        /// Ferme le formulaire et le retire des formulaires gérés
        /// </summary>
        public void Close()
        {
            SBOTools.UI.Forms.htForms.Remove(SBOForm.UniqueID);
            SBOForm.Close();
        }

        /// <summary>
        /// Navigateur d'enregistrements d'un formulaire lié à la table utilisateur @pTableName : les
        /// éléments gérés sont les EditText liés à cette table.
        /// </summary>
        public class clsAutoManage
        {
            public bool AutoSave = true;
            public bool AutoSearch = true;
            public bool AutoNew = true;
            public bool AutoBrowse = true;
            public string KeyField_ItemName = "";
            private readonly clsSBOForms _Form;
            private readonly string _TableName;
            private readonly string _KeyField;

            public clsAutoManage(clsSBOForms pForm, string pTableName, string pKeyField)
            {
                _Form = pForm;
                _TableName = pTableName;
                _KeyField = pKeyField;
                for (int i = 0; i < pForm.SBOForm.Items.Count; i++)
                {
                    EditText oEdit = pForm.SBOForm.Items.Item(i).Specific as EditText;
                    if (oEdit != null && oEdit.DataBind.TableName == "@" + pTableName && oEdit.DataBind.Alias == pKeyField)
                        KeyField_ItemName = pForm.SBOForm.Items.Item(i).UniqueID;
                }
            }

            // Champ lié -> EditText, pour chaque élément lié à la table
            private Dictionary<string, EditText> ManagedItems()
            {
                Dictionary<string, EditText> d = new Dictionary<string, EditText>();
                for (int i = 0; i < _Form.SBOForm.Items.Count; i++)
                {
                    EditText oEdit = _Form.SBOForm.Items.Item(i).Specific as EditText;
                    if (oEdit != null && oEdit.DataBind.TableName == "@" + _TableName) d[oEdit.DataBind.Alias] = oEdit;
                }
                return d;
            }

            /// <summary>
            /// Ajoute ou met à jour l'enregistrement de la clé affichée
            /// </summary>
            /// <returns>Le code retour de la DI API (0 si OK)</returns>
            public int Save()
            {
                Dictionary<string, EditText> oItems = ManagedItems();
                UserTable oUT = SBOTools.SBOcomp.UserTables.Item(_TableName);
                string pKey = oItems[_KeyField].Value;
                bool bExists = pKey != "" && oUT.GetByKey(pKey);
                oUT.Code = pKey;
                oUT.Name = oItems.ContainsKey("Name") ? oItems["Name"].Value : pKey;
                foreach (KeyValuePair<string, EditText> kv in oItems)
                    if (kv.Key.StartsWith("U_")) oUT.UserFields.Fields.Item(kv.Key).Value = kv.Value.Value;
                int lRet = bExists ? oUT.Update() : oUT.Add();
                SBOTools.ReleaseComObject(oUT);
                return lRet;
            }

            /// <summary>
            /// Affiche l'enregistrement pKey (formulaire en mode OK)
            /// </summary>
            public void Load(string pKey)
            {
                UserTable oUT = SBOTools.SBOcomp.UserTables.Item(_TableName);
                if (!oUT.GetByKey(pKey))
                    SBOTools.SetStatusBarMessage("Enregistrement '" + pKey + "' introuvable dans @" + _TableName);
                else
                {
                    foreach (KeyValuePair<string, EditText> kv in ManagedItems())
                        kv.Value.Value = kv.Key == "Code" ? oUT.Code : kv.Key == "Name" ? oUT.Name : Microsoft.VisualBasic.CompilerServices.Conversions.ToString(oUT.UserFields.Fields.Item(kv.Key).Value);
                    _Form.SBOForm.Mode = BoFormMode.fm_OK_MODE;
                }
                SBOTools.ReleaseComObject(oUT);
            }

            /// <summary>
            /// En mode recherche : écrit dans l'élément clé le code du premier enregistrement (par code)
            /// dont les champs valent toutes les valeurs saisies, "" si aucun
            /// </summary>
            public void Search()
            {
                Dictionary<string, EditText> oItems = ManagedItems();
                string pFound = "";
                SAPbobsCOM.Recordset ors = (SAPbobsCOM.Recordset)SBOTools.SBOcomp.GetBusinessObject(BoObjectTypes.BoRecordset);
                for (ors.DoQuery("SELECT * FROM [@" + _TableName + "] ORDER BY Code"); !ors.EoF && pFound == ""; ors.MoveNext())
                {
                    bool bMatch = true;
                    foreach (KeyValuePair<string, EditText> kv in oItems)
                        bMatch = bMatch && (kv.Value.Value == "" || Microsoft.VisualBasic.CompilerServices.Conversions.ToString(ors.Fields.Item(kv.Key).Value) == kv.Value.Value);
                    if (bMatch) pFound = Microsoft.VisualBasic.CompilerServices.Conversions.ToString(ors.Fields.Item(_KeyField).Value);
                }
                SBOTools.ReleaseComObject(ors);
                oItems[_KeyField].Value = pFound;
            }

            /// <summary>
            /// Vide les éléments gérés
            /// </summary>
            public void Clear()
            {
                foreach (EditText oEdit in ManagedItems().Values) oEdit.Value = "";
            }

            public void MoveFirst() { Browse(int.MinValue); }
            public void MovePrevious() { Browse(-1); }
            public void MoveNext() { Browse(1); }
            public void MoveLast() { Browse(int.MaxValue); }

            // Affiche l'enregistrement situé pStep rangs (par code) après celui affiché, borné au premier et au dernier
            private void Browse(int pStep)
            {
                List<string> lKeys = new List<string>();
                SAPbobsCOM.Recordset ors = (SAPbobsCOM.Recordset)SBOTools.SBOcomp.GetBusinessObject(BoObjectTypes.BoRecordset);
                for (ors.DoQuery("SELECT " + _KeyField + " FROM [@" + _TableName + "] ORDER BY Code"); !ors.EoF; ors.MoveNext())
                    lKeys.Add(Microsoft.VisualBasic.CompilerServices.Conversions.ToString(ors.Fields.Item(0).Value));
                SBOTools.ReleaseComObject(ors);
                if (lKeys.Count == 0) return;
                long i = lKeys.IndexOf(((EditText)_Form.SBOForm.Items.Item(KeyField_ItemName).Specific).Value);
                if (i < 0 && pStep < 0) i = lKeys.Count;
                Load(lKeys[(int)System.Math.Max(0, System.Math.Min(lKeys.Count - 1, i + pStep))]);
            }

            /// <summary>
            /// Active ou désactive les menus de navigation (1288 à 1291) du formulaire
            /// </summary>
            public void EnableBrowseMenus(bool pEnable)
            {
                foreach (string pMenu in new[] { SBOTools.MenuStrings.MenuSuivant, SBOTools.MenuStrings.MenuPrecedent, SBOTools.MenuStrings.MenuPremier, SBOTools.MenuStrings.MenuDernier })
                    _Form.SBOForm.EnableMenu(pMenu, pEnable);
            }
        }
    }
}
