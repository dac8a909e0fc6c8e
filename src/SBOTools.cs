/*
 * Stores and reads SQL credentials for an SAP Business One add-on and uses them to open ADO and
 * ADO.NET connections, alongside helpers that fill WinForms lists, map object type names to keys
 * and route UI form events. SQLSaveMode picks where the login and the encrypted password live:
 * global registry, local registry, the @IXVINOR_SBOTSQL table, or, in Auto mode, all of them, with
 * reads trying local, then global, then the table. GetConnectionString builds the provider string
 * from SBOcomp and these credentials. GetADOcnx and GetADONETcnx retry the open through each
 * credential source by switching the shared SQLSaveMode, and prompt only as a last step. The
 * object type helpers parse an embedded semicolon-separated resource, skipping its first line, and
 * cache the result in htObjectTypes and htObjectKeys.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using SAPbouiCOM;
using SAPbobsCOM;
using ADODB;
using LorriNo.My;
using Application = SAPbouiCOM.Application;
using Form = SAPbouiCOM.Form;
using ComboBox = System.Windows.Forms.ComboBox;

namespace LorriNo
{
    public partial class SBOTools
    {
        #region Propriétés
        /// <summary>
        /// Récupère le login de connexion SQL ou définit le Login de connexion SQL pour connexion au serveur SQL
        /// La table IXVINOR_SBOTSQL est créée à la volée le cas échéant.
        /// </summary>
        public static string SQLLogin
        {
            get
            {
    // Only the three named modes read a single source; any other value, Auto included, takes the
    // default branch, which tries the local registry, then the global registry, then the table.
    switch (SBOTools.SQLSaveMode)
    {
        case SBOTools.enSQLSaveMode.Global_Registre:
            // Registry values sit under the product name, section AuthSQL, key User, and read as
            // an empty string when absent.
            return Conversions.ToString(IXVINOR_ClassLib.Objets.GlobalGetSetting(MyProject.Application.Info.ProductName, "AuthSQL", "User", ""));
        case SBOTools.enSQLSaveMode.Local_Registre:
            return Conversions.ToString(IXVINOR_ClassLib.Objets.LocalGetSetting(MyProject.Application.Info.ProductName, "AuthSQL", "User", ""));
        case SBOTools.enSQLSaveMode.Database:
            // Database mode queries the table directly, without checking that the company is
            // connected or creating the table first.
            return GetSelect("SELECT U_SQLLogin FROM [@IXVINOR_SBOTSQL]");
        default:
            string functionReturnValue = Conversions.ToString(IXVINOR_ClassLib.Objets.LocalGetSetting(MyProject.Application.Info.ProductName, "AuthSQL", "User", ""));
            if (string.IsNullOrEmpty(functionReturnValue))
                functionReturnValue = Conversions.ToString(IXVINOR_ClassLib.Objets.GlobalGetSetting(MyProject.Application.Info.ProductName, "AuthSQL", "User", ""));
            // The table is read only when both registries return nothing and the company is
            // connected; a failed table creation shows a message box but the query still runs.
            if (string.IsNullOrEmpty(functionReturnValue) && SBOcomp != null && SBOcomp.Connected)
            {
                if (!InitIXVINOR_SBOTSQL())
                    Interaction.MsgBox("Echec de la création de la table IXVINOR_SBOTSQL : " + SBOcomp.GetLastErrorDescription(), MsgBoxStyle.Exclamation, null);
                functionReturnValue = GetSelect("SELECT U_SQLLogin FROM [@IXVINOR_SBOTSQL]");
            }
            return functionReturnValue;
            }
            }
            set
            {
                // A mode outside the four listed cases writes nothing.
                switch (SBOTools.SQLSaveMode)
                {
                    case  SBOTools.enSQLSaveMode.Global_Registre:
                            IXVINOR_ClassLib.Objets.GlobalSaveSetting(MyProject.Application.Info.ProductName, "AuthSQL", "User", value);
                        break;
                    case SBOTools.enSQLSaveMode.Local_Registre:
                            IXVINOR_ClassLib.Objets.LocalSaveSetting(MyProject.Application.Info.ProductName, "AuthSQL", "User", value);
                        break;
                    // Database and Auto both write to the table while the company is connected,
                    // and fall back to the global registry otherwise. Auto also writes the local
                    // registry, which its getter reads first.
                    case SBOTools.enSQLSaveMode.Database:
                    case SBOTools.enSQLSaveMode.Auto:
                        if (SBOTools.SQLSaveMode == SBOTools.enSQLSaveMode.Auto)
                            IXVINOR_ClassLib.Objets.LocalSaveSetting(MyProject.Application.Info.ProductName, "AuthSQL", "User", value);
                        if (SBOcomp != null && SBOcomp.Connected)
                        {
                            if (!InitIXVINOR_SBOTSQL())
                                Interaction.MsgBox("Echec de la création de la table IXVINOR_SBOTSQL : " + SBOcomp.GetLastErrorDescription(), MsgBoxStyle.Exclamation, null);
                            // The table is kept at one row: with no row, a row with Code and Name
                            // '1' is inserted, otherwise the UPDATE, which has no WHERE clause,
                            // sets the column in every row.
                            if (Conversions.ToDouble(GetSelect("SELECT COUNT(*) FROM [@IXVINOR_SBOTSQL]")) < 1)
                                SQLExec("INSERT INTO [@IXVINOR_SBOTSQL] (Code, Name, U_SQLLogin) VALUES ('1','1','" + IXVINOR_ClassLib.Objets.StrClean(value) + "')");
                            else
                                SQLExec("UPDATE [@IXVINOR_SBOTSQL] SET U_SQLLogin='" + IXVINOR_ClassLib.Objets.StrClean(value) + "'");
                        }
                        else
                            IXVINOR_ClassLib.Objets.GlobalSaveSetting(MyProject.Application.Info.ProductName, "AuthSQL", "User", value);
                        break;
                }
            }
        }

        /// <summary>
        /// Récupère ou définit le mot de passe de connexion SQL
        /// La table IXVINOR_SBOTSQL est créée à la volée le cas échéant.
        /// Le mot de passe est crypté avec la clé K¨. générée à partir du nom de l'application suivi de ces 3 caractères
        /// </summary>
        public static string SQLPassword
        {
            get
            {
                // The key is an MD5 of the product name plus a fixed suffix, derived the same way
                // in the setter, so a value written there decrypts here.
                object Key = IXVINOR_ClassLib.Objets.MD5(MyProject.Application.Info.ProductName + "K¨.", false);
                string pPass;
                // The source is chosen as in SQLLogin, but what is read is the encrypted text,
                // which is decrypted only after the switch.
                switch(SBOTools.SQLSaveMode)
                {
            case SBOTools.enSQLSaveMode.Global_Registre:

                    pPass = Conversions.ToString(IXVINOR_ClassLib.Objets.GlobalGetSetting(MyProject.Application.Info.ProductName, "AuthSQL", "Password", ""));
                
                break;
            case SBOTools.enSQLSaveMode.Local_Registre:

                    pPass = Conversions.ToString(IXVINOR_ClassLib.Objets.LocalGetSetting(MyProject.Application.Info.ProductName, "AuthSQL", "Password", ""));
                
                break;
            case SBOTools.enSQLSaveMode.Database:

                    pPass = GetSelect("SELECT U_SQLPass FROM [@IXVINOR_SBOTSQL]");
                
                break;
            default:

                    pPass = Conversions.ToString(IXVINOR_ClassLib.Objets.LocalGetSetting(MyProject.Application.Info.ProductName, "AuthSQL", "Password", ""));
                    if (string.IsNullOrEmpty(pPass))
                        pPass = Conversions.ToString(IXVINOR_ClassLib.Objets.GlobalGetSetting(MyProject.Application.Info.ProductName, "AuthSQL", "Password", ""));
                    // The table fallback runs only when neither registry holds a password and the
                    // company is connected.
                    if (string.IsNullOrEmpty(pPass) && SBOcomp != null && SBOcomp.Connected)
                    {
                        if (!InitIXVINOR_SBOTSQL())
                            Interaction.MsgBox("Echec de la création de la table IXVINOR_SBOTSQL : " + SBOcomp.GetLastErrorDescription(), MsgBoxStyle.Exclamation, null);
                        pPass = GetSelect("SELECT U_SQLPass FROM [@IXVINOR_SBOTSQL]");
                    }
                    break;
            }
                // A decryption failure returns an empty string, so GetConnectionString treats an
                // unreadable password the same as an empty one.
                try
                {
                    return IXVINOR_ClassLib.Objets.StrDecrypt(pPass, Conversions.ToString(Key));
                }
                catch(Exception ex)
                {
                   return "";
                }
                
            }
            set
            {
                object Key = IXVINOR_ClassLib.Objets.MD5(MyProject.Application.Info.ProductName + "K¨.", false);
                switch (SBOTools.SQLSaveMode)
                {
                    case SBOTools.enSQLSaveMode.Global_Registre:
                        // Every branch stores the value encrypted with the same key the getter
                        // uses.
                        IXVINOR_ClassLib.Objets.GlobalSaveSetting(MyProject.Application.Info.ProductName, "AuthSQL", "Password", IXVINOR_ClassLib.Objets.StrCrypt(value, Conversions.ToString(Key)));
                        break;
                    case SBOTools.enSQLSaveMode.Local_Registre:
                        IXVINOR_ClassLib.Objets.LocalSaveSetting(MyProject.Application.Info.ProductName, "AuthSQL", "Password", IXVINOR_ClassLib.Objets.StrCrypt(value, Conversions.ToString(Key)));
                        break;
                    case enSQLSaveMode.Database:
                    case enSQLSaveMode.Auto:
                        // Auto also writes the local registry, which its getter reads first.
                        if (SQLSaveMode == enSQLSaveMode.Auto)
                            IXVINOR_ClassLib.Objets.LocalSaveSetting(MyProject.Application.Info.ProductName, "AuthSQL", "Password", IXVINOR_ClassLib.Objets.StrCrypt(value, Conversions.ToString(Key)));
                        if (SBOcomp != null && SBOcomp.Connected)
                        {
                            if (!InitIXVINOR_SBOTSQL())
                                Interaction.MsgBox("Echec de la création de la table IXVINOR_SBOTSQL : " + SBOcomp.GetLastErrorDescription(), MsgBoxStyle.Exclamation, null);
                            // Same single-row rule as the login setter; the insert sets only
                            // U_SQLPass, so if the password is saved first, that row's login
                            // starts empty.
                            if (Conversions.ToDouble(GetSelect("SELECT COUNT(*) FROM [@IXVINOR_SBOTSQL]")) < 1)
                                SQLExec("INSERT INTO [@IXVINOR_SBOTSQL] (Code, Name, U_SQLPass) VALUES ('1','1','" + IXVINOR_ClassLib.Objets.StrClean(IXVINOR_ClassLib.Objets.StrCrypt(value, Conversions.ToString(Key))) + "')");
                            else
                                SQLExec("UPDATE [@IXVINOR_SBOTSQL] SET U_SQLPass='" + IXVINOR_ClassLib.Objets.StrClean(IXVINOR_ClassLib.Objets.StrCrypt(value, Conversions.ToString(Key))) + "'");
                        }
                        else
                            IXVINOR_ClassLib.Objets.GlobalSaveSetting(MyProject.Application.Info.ProductName, "AuthSQL", "Password", IXVINOR_ClassLib.Objets.StrCrypt(value, Conversions.ToString(Key)));
                        break;
                }
            }
        }

        /// <summary>
        /// Builds an OLE DB connection string for the company database: a SQL Server 2008 server
        /// type selects SQLNCLI10, any other type selects SQLNCLI.
        /// </summary>
        public static string GetConnectionString(bool pForceAsk = false)
        {
            BoDataServerTypes DBType = SBOcomp.DbServerType;
            string CxStr;
            if (DBType == BoDataServerTypes.dst_MSSQL2008)
                CxStr = "Provider=SQLNCLI10;";
            else
                CxStr = "Provider=SQLNCLI;";
            // With trusted authentication no stored credential is read and no prompt is shown.
            if (SBOcomp.UseTrusted)
                return CxStr + ";Integrated Security=SSPI;Data Source=" + SBOcomp.Server + ";Initial Catalog=" + SBOcomp.CompanyDB;
            else
            {
                // The dialog opens when no login is stored or the caller forces it, prefilled with
                // the company's DbUserName; on OK both values are saved through the current
                // SQLSaveMode, and on cancel the string is built from whatever is already stored.
                if (string.IsNullOrEmpty(SQLLogin) || pForceAsk)
                {

                    
                    using (AskSqlCon frmAskSqlCon = new AskSqlCon())
                    {

                        frmAskSqlCon.Login = SBOcomp.DbUserName;
                        if (frmAskSqlCon.ShowDialog() == DialogResult.OK)
                        {
                            SQLLogin = frmAskSqlCon.Login;
                            SQLPassword = frmAskSqlCon.Pass;
                        }
                    }
                }


                // Login and password are read again through their getters after any prompt, so the
                // string carries the values just saved; in Auto mode each read may query the
                // registries and the table again.
                return CxStr + ";Data Source=" + SBOcomp.Server + ";User ID=" + SQLLogin + ";Password=" + SQLPassword + ";Initial Catalog=" + SBOcomp.CompanyDB;
            }
        }
        /// <summary>
        /// Opens an ADO connection with the current credentials. On failure it retries with the
        /// global registry, then the table, and finally prompts the user in the original mode. For
        /// example, in Auto mode with a wrong local login, the first Open fails; if the global
        /// registry holds a login, the second attempt uses it.
        /// </summary>
        public static ADODB.Connection GetADOcnx()
        {
            ADODB.Connection ADOcn = new ADODB.Connection();
            ADOcn.ConnectionString = GetConnectionString();
            try
            {
                ADOcn.Open();
            }
            catch (Exception ex)
            {
                // The retries change the shared static SQLSaveMode, which every other credential
                // read also uses, so the caller's mode is saved here and restored afterwards.
                var _SQLSaveMode = SQLSaveMode;
                SQLSaveMode = enSQLSaveMode.Global_Registre;
                try
                {
                    // A source with no login goes on to the next one rather than open the prompt.
                    if (string.IsNullOrEmpty(SQLLogin)) throw;
                    // The login is not empty at this point, so this call builds the string without
                    // opening the prompt.
                    ADOcn.ConnectionString = GetConnectionString();
                    ADOcn.Open();
                }
                catch (Exception ex2)
                {
                    SQLSaveMode = enSQLSaveMode.Database;
                    try
                    {
                        if (string.IsNullOrEmpty(SQLLogin)) throw;
                        ADOcn.ConnectionString = GetConnectionString();
                        ADOcn.Open();
                    }
                    catch (Exception ex3)
                    {
                        SQLSaveMode = _SQLSaveMode;
                        // pForceAsk always shows the dialog, after the original mode is restored,
                        // so the entered values are stored where the caller's mode puts them; if
                        // this last Open fails, the exception reaches the caller.
                        ADOcn.ConnectionString = GetConnectionString(true);
                        ADOcn.Open();
                    }
                }
                // Reached only when the global registry or the table attempt succeeded.
                SQLSaveMode = _SQLSaveMode;
            } 
            return ADOcn;
        }
        /// <summary>
        /// Follows the same retry sequence as GetADOcnx, but for an OleDbConnection; the two
        /// methods should change together.
        /// </summary>
        public static System.Data.OleDb.OleDbConnection GetADONETcnx()
        {
            System.Data.OleDb.OleDbConnection ADONETcn = new System.Data.OleDb.OleDbConnection();
            ADONETcn.ConnectionString = GetConnectionString();
            try
            {
                ADONETcn.Open();
            }
            catch (Exception ex)
            {
                var _SQLSaveMode = SQLSaveMode;
                SQLSaveMode = enSQLSaveMode.Global_Registre;
                try
                {
                    // A source with no login goes on to the next one rather than open the prompt.
                    if (string.IsNullOrEmpty(SQLLogin)) throw;
                    ADONETcn.ConnectionString = GetConnectionString();
                    ADONETcn.Open();
                }
                catch (Exception ex2)
                {
                    SQLSaveMode = enSQLSaveMode.Database;
                    try
                    {
                        if (string.IsNullOrEmpty(SQLLogin)) throw;
                        ADONETcn.ConnectionString = GetConnectionString();
                        ADONETcn.Open();
                    }
                    catch (Exception ex3)
                    {
                        SQLSaveMode = _SQLSaveMode;
                        ADONETcn.ConnectionString = GetConnectionString(true);
                        ADONETcn.Open();
                    }
                }
                SQLSaveMode = _SQLSaveMode;
            } 
            return ADONETcn;
        }
        /// <summary>
        /// Charge la liste des types de serveur SQL (MSSQL2005...) connectés à SBO.
        /// </summary>
        /// <param name="pCB">ComboBox à remplir</param>
        public static void CBLoadServerType(ComboBox pCB)
        {
            // Fills only an empty list, so repeated calls add no duplicates. Names containing
            // MSSQL lose their first four characters, e.g. dst_MSSQL2008 becomes MSSQL2008, which
            // Str2ServerType turns back by adding dst_.
            if (pCB.Items.Count == 0)
            {
                foreach (string sResult in Enum.GetNames(typeof(SAPbobsCOM.BoDataServerTypes)))
                {
                    if (sResult.Contains("MSSQL"))
                        pCB.Items.Add(sResult.Substring(4));
                }
            }
        }
        /// <summary>
        /// Charge la liste des dépôts depuis OWHS si le CheckListBox est vide.
        /// </summary>
        public static void CLBLoadStores(CheckedListBox pCLB)
        {
            // Only an empty list is filled, and only warehouse names go in, all unchecked, so
            // callers work with names rather than codes.
            if (pCLB.Items.Count == 0)
            {
                SAPbobsCOM.Recordset ors;
                ors = (SAPbobsCOM.Recordset)SBOcomp.GetBusinessObject(BoObjectTypes.BoRecordset);
                string req = "SELECT WhsCode, WhsName FROM OWHS";
                ors.DoQuery(req);
                while (ors.EoF == false)
                {
                    pCLB.Items.Add(ors.Fields.Item("WhsName").Value.ToString(), false);
                    ors.MoveNext();
                }
                ReleaseComObject(ors);
            }
        }
        public static void CLBLoadZU(CheckedListBox pCLB, string idTable)
        {
            // The recordset is created before the empty check, so both the normal path and the
            // error path release it.
            SAPbobsCOM.Recordset ors = (SAPbobsCOM.Recordset)SBOcomp.GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                if (pCLB.Items.Count == 0)
                {
                    // Quotes in idTable are doubled and a null idTable becomes an empty string
                    // before it is placed in the query.
                    string req = "SELECT Descr FROM CUFD TZU WHERE TZU.TableID = '" + (idTable ?? "").Replace("'", "''") + "'";
                    ors.DoQuery(req);
                    while (ors.EoF == false)
                    {
                        pCLB.Items.Add(ors.Fields.Item("Descr").Value.ToString(), false);
                        ors.MoveNext();
                    }
                }
                ReleaseComObject(ors);
            }
            catch (Exception ex)
            {
                ReleaseComObject(ors);
                // Errors go to the SBO status bar instead of being thrown, so the list may be left
                // partly filled.
                SetStatusBarMessage("SBOTools : CLBLoadZU : " + ex.Message);
            }
        }
        public static void CBLoadListePrix(ComboBox pCB)
        {
            // Adds every price list name from OPLN, but only when the list is empty.
            if (pCB.Items.Count == 0)
            {
                SAPbobsCOM.Recordset ors;
                ors = (SAPbobsCOM.Recordset)SBOcomp.GetBusinessObject(BoObjectTypes.BoRecordset);
                string req = "SELECT ListName FROM OPLN";
                ors.DoQuery(req);
                while (ors.EoF == false)
                {
                    pCB.Items.Add(ors.Fields.Item("ListName").Value.ToString());
                    ors.MoveNext();
                }
                ReleaseComObject(ors);
            }
        }
        /// <summary>
        /// Convertit une chaîne en type de serveur SQL correspondant
        /// </summary>
        /// <param name="pStr">MSSQL...</param>
        public static SAPbobsCOM.BoDataServerTypes Str2ServerType(string pStr)
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException for a name that is
            // not a BoDataServerTypes member.
            return (SAPbobsCOM.BoDataServerTypes)System.Enum.Parse(typeof(SAPbobsCOM.BoDataServerTypes), "dst_" + pStr);
        }
        /// <summary>
        /// Retourne une table de hash contenant la liste des ObjTypes ainsi que les commentaires correspondant embarqués en ressource
        /// </summary>
        /// <returns>La liste des DI API ObjectTypes ainsi que leurs descriptions</returns>
        public static Hashtable GetObjectTypeList()
        {
            // The resource is read from its second line until an empty line or end of file; each
            // line's first field becomes a key and its second field the description.
            Hashtable htRes = new Hashtable();
            try
            {
                Hashtable htTmp = new Hashtable();
                string str;
                System.IO.StreamReader odrLR = new System.IO.StreamReader(GetEmbeddedFile("resObjectTypesNames.txt"));
                str = odrLR.ReadLine();
                str = odrLR.ReadLine();
                while (!string.IsNullOrEmpty(str))
                {
                    // A duplicate first field, or a line without ';', throws here and ends up in
                    // the wrapped exception below.
                    htTmp.Add(str.Split(';')[0], str.Split(';')[1]);
                    str = odrLR.ReadLine();
                }
                odrLR.Close();
                // With throwOnError false, an interop assembly that cannot be found gives null,
                // and the Enum.GetValues call on null then throws into the outer catch.
                Type TypeExtDocType = Type.GetType("SAPbobsCOM.BoObjectTypes,Interop.SAPbobsCOM", false, true);
                string pObjTyp = "-1";
                string pDesc = "";
                for (int i = 0; i <= System.Enum.GetValues(TypeExtDocType).Length - 1; i++)
                {
                    // Conversions.ToString gives the enum value's numeric text, which is what the
                    // resource keys are matched against.
                    pObjTyp = Conversions.ToString(System.Enum.GetValues(TypeExtDocType).GetValue(i));
                    try
                    {
                        // A missing key yields null, so ToString throws and is reported as a
                        // missing ObjType line.
                        pDesc = htTmp[pObjTyp].ToString();
                    }
                    catch (Exception ex1)
                    {
                        throw new Exception("ObjType " + pObjTyp + " est manquant dans le fichier resObjectTypesNames.txt");
                    }

                    htRes.Add(pObjTyp, pDesc);
                }
                // Resource lines whose key is not an enum value are added afterwards, so the
                // result holds every enum value plus every extra line.
                foreach (string s in htTmp.Keys)
                    if (htRes[s] == null)
                        htRes.Add(s, htTmp[s].ToString());
              }
            catch (Exception ex)
            {
                // Every failure is rethrown as a plain Exception carrying the inner message and
                // stack trace; the original exception type is not kept.
                throw new Exception("GetObjectTypeListe : " + ex.Message + "\r\nStackTrace : " + ex.StackTrace);
            }
            return htRes;
        }

        public static string GetObjectTypeFromStrings(string pStrObjectString)
        {
            // The map is built once and cached in htObjectTypes. Descriptions are uppercased, so lookups
            // ignore case, and two lines with the same description make Add throw.
            if (htObjectTypes == null)
            {
                htObjectTypes = new Hashtable();

                string str;
                System.IO.StreamReader odrLR = new System.IO.StreamReader(GetEmbeddedFile("resObjectTypesNames.txt"));
                str = odrLR.ReadLine();
                str = odrLR.ReadLine();
                while (!string.IsNullOrEmpty(str))
                {
                    string[] pInfoStr = str.Split(';');
                    htObjectTypes.Add(pInfoStr[1].ToUpper(), pInfoStr[0]);

                    str = odrLR.ReadLine();
                }
                odrLR.Close();
            }
            try {
                // A null name throws inside the try, so it gets the same "not defined" message as
                // an unknown name.
                return htObjectTypes[pStrObjectString.ToUpper()].ToString();
            }
            catch(Exception ex)
            {
                throw new Exception("GetObjectTypeFromStrings : L'objType " + pStrObjectString + " n'est pas définit dans le fichier");
            }
        }
        public static string GetObjectKeyFromStrings(string pStrObjectString, string pStrObjectKey)
        {
            // The map is cached in htObjectKeys, keyed by object type. Each value joins the third field (a
            // table suffix) and the fourth field (a 0/1 flag) with "|".
            if (htObjectKeys == null)
            {
                htObjectKeys = new Hashtable();

                string str;
                System.IO.StreamReader odrLR = new System.IO.StreamReader(GetEmbeddedFile("resObjectTypesNames.txt"));
                str = odrLR.ReadLine();
                str = odrLR.ReadLine();
                while (!string.IsNullOrEmpty(str))
                {
                    string[] pInfoStr = str.Split(';');
                    htObjectKeys.Add(pInfoStr[0], pInfoStr[2] + "|" + pInfoStr[3]);

                    str = odrLR.ReadLine();
                }
                odrLR.Close();
            }
            try
            {
                // Flag "1" treats pStrObjectKey as a document number and looks up its DocEntry in
                // the table named "O" plus the third field; e.g. a line with suffix X, flag 1 and
                // key "120" runs SELECT DocEntry FROM OX WHERE DocNum = 120. Flag "0" returns the
                // key unchanged.
                string pKey = htObjectKeys[pStrObjectString].ToString().Split('|')[1];
                if (pKey.CompareTo("1")== 0)
                {
                    // Conversions.ToLong throws on a non-numeric key; that, like every other
                    // failure in this block, the flag error included, surfaces as the "not
                    // defined" message below.
                    return GetSelect("SELECT DocEntry FROM O" + htObjectKeys[pStrObjectString].ToString().Split('|')[0] + " WHERE DocNum = " + Conversions.ToLong(pStrObjectKey).ToString());
                }
                else if (pKey.CompareTo("0")== 0)
                {
                    return pStrObjectKey;
                }
                else
                {
                    throw new Exception("GetObjectKeyFromStrings : L'objType " + pStrObjectString + " n'a pas de statut de document (0 ou 1) dans le fichier.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("GetObjectKeyFromStrings : L'objType " + pStrObjectString + " n'est pas définit dans le fichier");
            }
        }
    #endregion
    /// <summary>
    /// Holds one form's batch XML; set AppName and XML before calling Load, which fills FormUID and
    /// Form.
    /// </summary>
    private class FormLoader
    {
        internal string AppName;
        internal System.Xml.XmlDocument XML;
        internal string FormUID;
        internal Form Form;
        internal void Load()
        {
            FormUID = XML.SelectSingleNode("/Application/forms/action/form/@uid").Value;
            // The form is hidden in the XML and made visible only at the end, so it shows up only
            // after FormLoadSettings has been applied.
            FormXMLSetVisible(ref XML, false);
            string BatchXml = XML.InnerXml;
            // LoadBatchActions takes the XML by ref, so the possibly changed text is written back
            // into XML.
            SBOTools.SBOapp.LoadBatchActions(ref BatchXml);
            XML.InnerXml = BatchXml;
            FormLoadSettings(AppName, FormUID, true);
            Form = SBOforms.Item(FormUID);
            Form.Visible = true;
        }
    }
    #region Macros
    public partial class UI
    {
        /// <summary>
        /// Captured once, when UI's static fields are initialized; assigning SBOTools.SBOapp
        /// afterwards does not change this field.
        /// </summary>
        private static Application _SBOApp = SBOTools.SBOapp;
        public static Application SBOApp
            {
                get
                {
                    return _SBOApp;
                }
            }
            /// <summary>
            /// Opens the quotation menu and, when the active form is the expected type, switches it
            /// to find mode, puts the DocNum in item "8" and clicks item "1" to search. Returns
            /// that form's UID, or an empty string when the active form is of another type. If no
            /// OQUT row matches, the form stays in find mode with nothing entered.
            /// </summary>
            public static string OpenDevis(int pDocEntry)
            {
                string pFrmDevisUID = "";
                SAPbobsCOM.Recordset ors = (SAPbobsCOM.Recordset)SBOcomp.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                SBOApp.ActivateMenuItem(MenuStrings.MenuDevis);
                if (SBOforms.ActiveForm.TypeEx.CompareTo(FormStrings.FormDevis) == 0)
                {
                    Form pSBOform = SBOforms.ActiveForm;
                    pFrmDevisUID = pSBOform.UniqueID;
                    pSBOform.Mode = BoFormMode.fm_FIND_MODE;
                    ors.DoQuery("SELECT DocNum FROM OQUT WHERE DocEntry=" + pDocEntry.ToString());
                    if (!ors.EoF)
                    {
                        ((EditText)pSBOform.Items.Item("8").Specific).Value = ors.Fields.Item(0).Value.ToString();
                        pSBOform.Items.Item("1").Click();
                    }
                }
                ReleaseComObject(ors);
                return pFrmDevisUID;
            }

            /// <summary>
            /// Load filters 'on the fly'.
            /// </summary>
            /// <param name="pFileName">File path of filter definitions.</param>
            public static void LoadFilters(string pFileName, [System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.DefaultParameterValue(null)] ref Application pSboApp)
            {
                // Definition of variables
                string pStr;
                string oParams;
                EventFilter oFilter = null;
                EventFilters oFilters;
                System.IO.StreamReader odrFld;
                Application oSBOApp;

                // pSboApp is optional; when it is null the UI's captured application is used.
                if (pSboApp != null)
                {
                    oSBOApp = pSboApp;
                }
                else
                {
                    oSBOApp = UI.SBOApp;
                }

                // Instantiate the variables
                oFilters = new EventFiltersClass();

                // Define the input reader for the parameters file
                odrFld = new System.IO.StreamReader(pFileName);

                // If we get tot the end of the file, let's exit
                while (odrFld.EndOfStream == false)
                {
                    // Get the whole line
                    pStr = odrFld.ReadLine();

                    // A line starting with "Events" opens a new filter whose event type is the
                    // number after the second space, e.g. "Events a 20" gives type 20; a header
                    // with no second space makes Substring throw.
                    if (pStr.StartsWith("Events"))
            {
                        oParams = pStr.Substring(pStr.IndexOf(" ") + 1);

                        oFilter = oFilters.Add((SAPbouiCOM.BoEventTypes)Conversions.ToInteger(oParams.Substring(oParams.IndexOf(" "))));
            }
                    else if (oFilter != null)
            {
                        // Other lines add the text after their first '>' to the current filter;
                        // lines before any Events header are ignored.
                        oFilter.AddEx(pStr.Substring(pStr.IndexOf(">") + 1));
            }
        }

                
                // The filters are applied once, only after the whole file has been read.
                oSBOApp.SetFilter(oFilters);

                // Close the input file
                odrFld.Close();
        }
            /// <summary>
            /// Passes data events to the clsSBOForms registered under the event's FormUID; events
            /// for forms that are not registered return with BubbleEvent unchanged.
            /// </summary>
            private static void SBOapp_FormDataEvent(ref BusinessObjectInfo BusinessObjectInfo, ref bool BubbleEvent)
        {
                string pUID = BusinessObjectInfo.FormUID;
                Hashtable ht = SBOTools.UI.Forms.htForms;
                if (!ht.ContainsKey(pUID))
                    return;
                clsSBOForms f = (clsSBOForms)ht[pUID];
                // The object variable lets FormDataEvent take the info by ref; whatever it assigns
                // is cast back into the caller's parameter.
                object bo = BusinessObjectInfo;
                f.FormDataEvent(ref bo, ref BubbleEvent);
                BusinessObjectInfo = (BusinessObjectInfo)bo;
                ht = null;
        }

    }
    #endregion
}
}
