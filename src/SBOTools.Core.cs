using System;
using System.Collections;
using System.IO;
using System.Xml;
using Microsoft.VisualBasic.CompilerServices;
using SAPbobsCOM;
using SAPbouiCOM;
using IXVINOR_ClassLib;
using LorriNo.My;

namespace LorriNo
{
    public partial class SBOTools
    {
        public enum LogTypes
        {
            LocalDB,
            InternalError
        }

        public static SAPbobsCOM.Company SBOcomp;
        public static SAPbouiCOM.Application SBOapp;
        public static enSQLSaveMode SQLSaveMode = enSQLSaveMode.Auto;
        /// <summary>
        /// Message d'erreur affiché après l'échec d'une sauvegarde automatique (sinon l'erreur de la DI API)
        /// </summary>
        public static string LastErrorString = "";
        // Caches de GetObjectTypeFromStrings et GetObjectKeyFromStrings
        private static Hashtable htObjectTypes;
        private static Hashtable htObjectKeys;

        /// <summary>
        /// Formulaires du client SAP Business One
        /// </summary>
        public static SAPbouiCOM.Forms SBOforms
        {
            get { return SBOapp.Forms; }
        }

        /// <summary>
        /// Démarrage de l'add-on : connexion à l'UI API avec la chaîne de connexion reçue du client,
        /// puis à la société par la DI API, et abonnement aux événements du client.
        /// </summary>
        public static void Connect(string pConnectionString)
        {
            SboGuiApi oGuiApi = new SboGuiApi();
            oGuiApi.Connect(pConnectionString);
            // SBOapp est défini avant le premier accès à UI, qui le mémorise à son initialisation
            SBOapp = oGuiApi.GetApplication(-1);
            SBOcomp = (SAPbobsCOM.Company)SBOapp.Company.GetDICompany();
            UI.AddEventHandlers();
        }

        /// <summary>
        /// Retourne le premier champ de la première ligne d'une requête, "" si aucune ligne
        /// </summary>
        public static string GetSelect(string pReq)
        {
            SAPbobsCOM.Recordset ors = (SAPbobsCOM.Recordset)SBOcomp.GetBusinessObject(BoObjectTypes.BoRecordset);
            ors.DoQuery(pReq);
            string pRes = ors.EoF ? "" : Conversions.ToString(ors.Fields.Item(0).Value);
            ReleaseComObject(ors);
            return pRes;
        }

        /// <summary>
        /// Exécute une requête sans résultat
        /// </summary>
        public static void SQLExec(string pReq)
        {
            SAPbobsCOM.Recordset ors = (SAPbobsCOM.Recordset)SBOcomp.GetBusinessObject(BoObjectTypes.BoRecordset);
            ors.DoQuery(pReq);
            ReleaseComObject(ors);
        }

        /// <summary>
        /// Crée si besoin la table utilisateur IXVINOR_SBOTSQL avec ses champs SQLLogin et SQLPass.
        /// </summary>
        /// <returns>Vrai si la table existe ou a été créée, faux si la DI API a refusé</returns>
        public static bool InitIXVINOR_SBOTSQL()
        {
            SAPbobsCOM.UserTablesMD oUTMD = (SAPbobsCOM.UserTablesMD)SBOcomp.GetBusinessObject(BoObjectTypes.oUserTables);
            int lRet = 0;
            if (!oUTMD.GetByKey("IXVINOR_SBOTSQL"))
            {
                oUTMD.TableName = "IXVINOR_SBOTSQL";
                oUTMD.TableDescription = "SBOTools - Connexion SQL";
                lRet = oUTMD.Add();
                foreach (string pField in new[] { "SQLLogin", "SQLPass" })
                {
                    if (lRet != 0) break;
                    SAPbobsCOM.UserFieldsMD oUFMD = (SAPbobsCOM.UserFieldsMD)SBOcomp.GetBusinessObject(BoObjectTypes.oUserFields);
                    oUFMD.TableName = "@IXVINOR_SBOTSQL";
                    oUFMD.Name = pField;
                    oUFMD.Description = pField;
                    oUFMD.Type = BoFieldTypes.db_Alpha;
                    oUFMD.EditSize = 254;
                    lRet = oUFMD.Add();
                    ReleaseComObject(oUFMD);
                }
            }
            ReleaseComObject(oUTMD);
            return lRet == 0;
        }

        /// <summary>
        /// Retourne le contenu d'une ressource incorporée à SBOTools.dll
        /// </summary>
        public static Stream GetEmbeddedFile(string pName)
        {
            return typeof(SBOTools).Assembly.GetManifestResourceStream(pName);
        }

        /// <summary>
        /// Ajoute une ligne datée au journal de l'application (fichier NomDuProduit.log du dossier TEMP)
        /// </summary>
        public static void AddLog(string pMsg, LogTypes pType)
        {
            File.AppendAllText(Path.Combine(Environment.GetEnvironmentVariable("TEMP"), MyProject.Application.Info.ProductName + ".log"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + pType.ToString() + "] " + pMsg + Environment.NewLine);
        }

        /// <summary>
        /// Affiche un message dans la barre d'état du client, ou l'inscrit au journal hors du client
        /// </summary>
        public static void SetStatusBarMessage(string pMsg, BoMessageTime pTime = BoMessageTime.bmt_Short, bool pError = true)
        {
            if (SBOapp == null)
                AddLog(pMsg, LogTypes.InternalError);
            else
                SBOapp.StatusBar.SetText(pMsg, pTime, pError ? BoStatusBarMessageType.smt_Error : BoStatusBarMessageType.smt_Warning);
        }

        /// <summary>
        /// Supprime toutes les valeurs valides d'une ComboBox
        /// </summary>
        public static void _ClearCombo(SAPbouiCOM.ComboBox pCB)
        {
            while (pCB.ValidValues.Count > 0)
                pCB.ValidValues.Remove(0, BoSearchKey.psk_Index);
        }

        /// <summary>
        /// Crée si besoin la catégorie CatName et la requête QueryName (réécrite si OverwriteQuery),
        /// puis l'affecte à Form/Item/Col quand Form et Item sont donnés.
        /// </summary>
        /// <returns>0 si OK sinon -1</returns>
        public static int CheckFormatedSearch(string CatName, string QueryName, string Query, string Form, string Item, string Col, string OnUpdatedItem, bool OverwriteQuery)
        {
            int CatId = -1, QryId = -1;
            SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)SBOcomp.GetBusinessObject(BoObjectTypes.BoRecordset);
            for (rs.DoQuery("SELECT CategoryId, CatName FROM OQCN"); !rs.EoF && CatId < 0; rs.MoveNext())
                if (Conversions.ToString(rs.Fields.Item("CatName").Value) == CatName) CatId = Convert.ToInt32(rs.Fields.Item("CategoryId").Value);
            if (CatId < 0)
            {
                SAPbobsCOM.QueryCategories oQC = (SAPbobsCOM.QueryCategories)SBOcomp.GetBusinessObject(BoObjectTypes.oQueryCategories);
                oQC.Name = CatName;
                int lRet = oQC.Add();
                ReleaseComObject(oQC);
                if (lRet != 0) { ReleaseComObject(rs); return -1; }
                CatId = Convert.ToInt32(SBOcomp.GetNewObjectKey());
            }
            for (rs.DoQuery("SELECT IntrnalKey, QCategory, QName FROM OUQR"); !rs.EoF && QryId < 0; rs.MoveNext())
                if (Conversions.ToString(rs.Fields.Item("QName").Value) == QueryName && Convert.ToInt32(rs.Fields.Item("QCategory").Value) == CatId)
                    QryId = Convert.ToInt32(rs.Fields.Item("IntrnalKey").Value);
            ReleaseComObject(rs);
            if (QryId < 0 || OverwriteQuery)
            {
                SAPbobsCOM.UserQueries oUQ = (SAPbobsCOM.UserQueries)SBOcomp.GetBusinessObject(BoObjectTypes.oUserQueries);
                if (QryId >= 0) oUQ.GetByKey(QryId, CatId);
                oUQ.QueryCategory = CatId;
                oUQ.QueryDescription = QueryName;
                oUQ.Query = Query;
                int lRet = QryId < 0 ? oUQ.Add() : oUQ.Update();
                ReleaseComObject(oUQ);
                if (lRet != 0) return -1;
            }
            if (Form != null && Item != null)
                return UI.UserQueries.AssignFormatedSearch(QueryName, Form, Item, Col, OnUpdatedItem);
            return 0;
        }

        /// <summary>
        /// Rend visible ou masque le formulaire décrit par le XML
        /// </summary>
        public static void FormXMLSetVisible(ref XmlDocument pXML, bool pVisible)
        {
            ((XmlElement)pXML.SelectSingleNode("/Application/forms/action/form")).SetAttribute("visible", pVisible ? "1" : "0");
        }

        /// <summary>
        /// Applique au XML du formulaire la position et la taille enregistrées pour son type
        /// (paramètres locaux de pAppName, une section par FormType), puis le masque si pInitialHide.
        /// </summary>
        public static void FormXMLLoadSettings(string pAppName, ref XmlDocument pXML, bool pLoadSettings, bool pInitialHide)
        {
            XmlElement oForm = (XmlElement)pXML.SelectSingleNode("/Application/forms/action/form");
            if (pLoadSettings)
                foreach (string pKey in new[] { "Left", "Top", "Width", "Height" })
                {
                    string pValue = Objets.LocalGetSetting(pAppName, oForm.GetAttribute("FormType"), pKey, "");
                    if (pValue != "") oForm.SetAttribute(pKey.ToLower(), pValue);
                }
            if (pInitialHide) FormXMLSetVisible(ref pXML, false);
        }

        /// <summary>
        /// Applique à un formulaire chargé la position et la taille enregistrées pour son type
        /// </summary>
        public static void FormLoadSettings(string pAppName, string pFormUID, bool pLoadSettings)
        {
            if (!pLoadSettings) return;
            SAPbouiCOM.Form oForm = SBOforms.Item(pFormUID);
            foreach (string pKey in new[] { "Left", "Top", "Width", "Height" })
            {
                string pValue = Objets.LocalGetSetting(pAppName, oForm.TypeEx, pKey, "");
                if (pValue != "") NewLateBinding.LateSet(oForm, null, pKey, new object[] { Conversions.ToInteger(pValue) }, null, null);
            }
        }

        /// <summary>
        /// Libère un objet COM ; les autres objets sont laissés au ramasse-miettes.
        /// </summary>
        public static void ReleaseComObject(object o)
        {
            if (System.Runtime.InteropServices.Marshal.IsComObject(o))
                System.Runtime.InteropServices.Marshal.ReleaseComObject(o);
        }

        public partial class UI
        {
            // Drapeau de gestion des pickers lu par SBOapp_ItemEvent
            private static bool _ManagePickers = true;

            internal static void AddEventHandlers()
            {
                SBOApp.ItemEvent += SBOapp_ItemEvent;
                SBOApp.MenuEvent += SBOApp_MenuEvent;
                SBOApp.FormDataEvent += SBOapp_FormDataEvent;
            }

            /// <summary>
            /// Après un choix dans une liste de choix, écrit la valeur choisie (colonne ChooseFromListAlias)
            /// dans la source de données utilisateur liée à l'élément ; un choix annulé ne change rien.
            /// </summary>
            private static void ManageCFLEvent(ItemEvent pVal)
            {
                SAPbouiCOM.DataTable oDataTable = ((IChooseFromListEvent)pVal).SelectedObjects;
                if (oDataTable == null) return;
                SAPbouiCOM.Form oForm = SBOforms.Item(pVal.FormUID);
                EditText oEdit = (EditText)oForm.Items.Item(pVal.ItemUID).Specific;
                oForm.DataSources.UserDataSources.Item(oEdit.DataBind.Alias).ValueEx = Conversions.ToString(oDataTable.GetValue(oEdit.ChooseFromListAlias, 0));
            }
        }
    }
}
