using System;
using IXVINOR_ClassLib;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace LorriNo
{
    public partial class SBOTools
    {
        public enum EnumLogType
        {
            LogNone = 0,
            LogError = 1,
            LogWarningAndError = 2,
            LogAll = 3
        }
        public struct MenuStrings
        {
            public const string MenuRoot            = "43520";      //Utilitaires  (NB:Commun à 2000,2500,2005,Business One)
            public const string MenuEquipementClient= "3591";       //Equipement Client ou Equipement Commercial
            public const string MenuContratDeService = "3585";      //Contrat de service
            //Menu Numérotés Fixes (indépendamment de la localisation)
            public const string MenuCherche = "1281";	// Chercher
            public const string MenuNouveau = "1282";	// Nouveau
            public const string MenuSuivant = "1288";	// Suivant
            public const string MenuPrecedent = "1289";	// Précédent
            public const string MenuPremier = "1290";	// Premier
            public const string MenuDernier = "1291";	// Dernier
            public const string MenuImpressionDocumentsVentes = "2058"; //Impression Document - Process de vente
            //Menu Définition des codes de personnalisation
            public const string MenuDefinition = "43525";	// Définition des codes de personnalisation
            //Menu Tous Formulaires
            public const string MenuDevis = "2049"; // Devis
            public const string MenuVente = "2048"; // Vente
            public const string MenuFacture = "2053"; // Facture
            //Menu Extensions
            public const string MenuAddOn = "43523";	// Extensions
            public const string MenuCancel = "1284";	// Annulation
            public const string MenuClose = "1286";	// Fermer
            public string EnumNew;
        }
        public struct ObjectIDs
        {
            //Description des Documents dans le TS OBJECT
            public const int FactureClient = 13;
            public const int AvoirClient = 14;
            public const int BLClient = 15;
            public const int RetourClient = 16;
            public const int BCClient = 17;
            public const int FactureFournisseur = 18;
            public const int AvoirFournisseur = 19;
            public const int BLFournisseur = 20;
            public const int RetourFournisseur = 21;
            public const int BCFournisseur = 22;
            public const int Devis = 23;
            public const int EntreeStock = 59;
            public const int SortieStock = 60;
            public const int TransfertStock = 67;
            public string EnumNew;
        }
        public struct FormStrings
        {
            public const string FormFicheEquipementClient = "60150";    //Nouveau N° pour SBO 2005 A
            public const string FormContratDeService = "60126";         //Nouveau N° pour SBO 2005 A
            public const string FormFichePartenaire = "134";
            //Documents Ventes
            public const string FormBLClient = "140";
            public const string FormDetailLot = "65053";
            public const string FormArticle = "150";
            public const string FormFacture = "133";
            public const string FormDevis = "149";
            public const string FormBCClient = "139";
            //Documents Achat
            public const string FormBCFournisseur = "142";
            public const string FormDevisAchat = "540000988";
            public string EnumNew;
        }
        public partial class UI
        {
            public partial class UserQueries
            {
                /// <summary>
                /// Assigner (ou Réasigner) une requête persnalisée "Requêtes formatées" à un affichage de Recherche
                /// </summary>
                /// <param name="QueryName">Nom de la requête</param>
                /// <param name="Form">(numérique ou "@String") Id Formulaire (ou "Id Table")</param>
                /// <param name="Item">Id de l'élément</param>
                /// <param name="Col">Id colonne DataGrid</param>
                /// <param name="OnUpdatedItem"></param>
                /// <returns>0 si OK sinon -1</returns>
                public static int AssignFormatedSearch(string QueryName, string Form, string Item, string Col = "-1", string OnUpdatedItem = null)
                {
                    SAPbobsCOM.FormattedSearches objFS;
                    int mret; int QryId;

                    SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)SBOcomp.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                    //je recherche l'Id de la requête dans la table GenericQuery OUQR
                    rs.DoQuery("SELECT IntrnalKey FROM OUQR WHERE QName='" + Objets.StrClean(QueryName) + "'");
                    if (rs.EoF) { ReleaseComObject(rs); return -1; }
                    QryId = Convert.ToInt32(rs.Fields.Item("IntrnalKey").Value);

                    //Si un Form et Item sont spécifiés, on associe cette requête persnalisée à l'Element Form::Item::Col
                    if (Form != null & Item != null)
                    {
                        //vérifier si la Form est un Id numérique ou une référence à une table utilisateur
                        if (Form.StartsWith("@"))
                        {
                            SAPbobsCOM.Recordset rsTable = (SAPbobsCOM.Recordset)SBOcomp.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                            rsTable.DoQuery("SELECT CAST(11000+TblNum AS VARCHAR(5)) AS FormID FROM OUTB WHERE TableName='" + Objets.StrClean(Form.Substring(1)) + "'");
                            // An unknown user table throws rather than returning -1.
                            if (rsTable.EoF) { ReleaseComObject(rsTable); ReleaseComObject(rs); throw new Exception("Impossible d'affecter la requête " + QueryName + " à la table " + Form + " : Table utilisateur inexistante"); }
                            Form = Convert.ToString(rsTable.Fields.Item(0).Value);
                            ReleaseComObject(rsTable);
                            Col = Item;// pour une table : Item contient la zone de recherche associée persnalisée Form/Item/Colonne pour la table correspodant à la Form
                            Item = "3";
                        }
                        objFS = (SAPbobsCOM.FormattedSearches)SBOcomp.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oFormattedSearches);
                        //S'il existe déjà un affichage Formulaire/Item/Colonne, je le charge pour le mettre à jour
                        //Normalement on ne peut pas associer plusieurs requêtes persnalisées sur un même écran
                        rs.DoQuery("SELECT IndexID FROM CSHS WHERE FormID='" + Objets.StrClean(Form) + "' AND ItemID='" + Objets.StrClean(Item) + "' AND Colid='" + Objets.StrClean(Col) + "'");
                        // An existing CSHS row for the same form, item and column is loaded and
                        // updated, so each form/item/column keeps one assignment.
                        if (!rs.EoF) {objFS.GetByKey(Convert.ToInt32(rs.Fields.Item("IndexID").Value));}
                        
                        objFS.Action = SAPbobsCOM.BoFormattedSearchActionEnum.bofsaQuery;
                        objFS.FormID = Form;
                        objFS.ItemID = Item;
                        if (Col != null) { objFS.ColumnID = Col; }
                        objFS.QueryID = QryId;
                        if (OnUpdatedItem != null)
                        {
                            // The refresh trigger field is set only when OnUpdatedItem is given;
                            // ByField is tYES only when Col is null.
                            objFS.ByField = Col==null ? SAPbobsCOM.BoYesNoEnum.tYES : SAPbobsCOM.BoYesNoEnum.tNO;
                            objFS.Refresh = SAPbobsCOM.BoYesNoEnum.tYES;
                            objFS.FieldID = OnUpdatedItem;
                        }

                        // rs still holds the CSHS lookup, so EoF here tells whether Add or Update
                        // is needed.
                        if (rs.EoF) { mret = objFS.Add(); } else { mret = objFS.Update(); }
                        if (mret != 0)
                        {
                            ReleaseComObject(objFS);
                            ReleaseComObject(rs);
                            return -1;
                        }

                        ReleaseComObject(objFS);
                    }
                    ReleaseComObject(rs);
                    return 0;
                }
                /// <summary>
                /// Retourne le nom d'une requête persnalisée "Requêtes formatées" associée à un Form/Item/Colonne
                /// </summary>
                /// <param name="Form">(numérique ou "@String") Id Formulaire (ou "Id Table")</param>
                /// <param name="Item">Id de l'élément</param>
                /// <param name="Col">Id colonne DataGrid</param>
                /// <returns>Nom de la requête ou null si cette requête n'est pas affectée</returns>
                public static string GetAssignedFormatedSearchName(string Form, string Item, string Col = "-1") 
                {
                    // The LEFT JOIN returns a row with a null QName when CSHS points to a missing
                    // query; GetSelect gets the first field of that result.
                    string SQL = "SELECT QName FROM CSHS LEFT JOIN OUQR ON OUQR.IntrnalKey=CSHS.QueryId WHERE FormID='" + Objets.StrClean(Form) + "' AND ItemID='" + Objets.StrClean(Item) + "' AND Colid='" + Objets.StrClean(Col) + "'";
                    
                    return GetSelect(SQL);
                }
            }
        }
        public class DI
        {
            public class Documents
            {
                private enum enumAddOrUpdateMethode
                {
                    Add = 0,
                    Update = 1
                }
                public static int Add(SAPbobsCOM.Documents pDoc)
                {
                    return AddOrUpdate(pDoc, enumAddOrUpdateMethode.Add);
                }
                public static int Update(SAPbobsCOM.Documents pDoc)
                {
                    return AddOrUpdate(pDoc, enumAddOrUpdateMethode.Update);
                }


                /// <summary>
                /// Effectue un Add ou un Update en détectant les erreur de Lines pendant le Add
                ///     rel. Toutes vos affectations de Documents.Lines doivent passer par cette fonction
                ///     afin de resynchroniser correctement les Lines du document si une erreur 
                ///     de ligne à l'ajout peut être identifiée
                /// </summary>
                /// <param name="pDoc"></param>
                /// <param name="pAddOrUpdate"></param>
                /// <returns></returns>
                /// Principe : 
                ///     On sauvegarde un XML du doc qui va être ajouté 
                ///     On ajoute le document (si enumAddOrUpdateMethode est Add)
                ///     On reconstruit un document à partir des Lines réellement créée
                ///     On corrige le document à partir de la différence entre les deux documents à l'aide de la réflectivité
                private static int AddOrUpdate(SAPbobsCOM.Documents pDoc, enumAddOrUpdateMethode pAddOrUpdate)
                {
                    SAPbobsCOM.Documents doc;
                    int lrt; int docentry = 0; SAPbobsCOM.Documents docsrc; bool TransactionStarted = false;

                    docsrc = null; doc = null;

                    //Sauvegarder le document Source au format Xml pour le READ au cas où il y aurait des erreurs de lignes 
                    string tempfile = System.Environment.GetEnvironmentVariable("TEMP") + "\\" + (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Name + "_doctmp.xml";
                    if (File.Exists(tempfile)) File.Delete(tempfile);
                    // Export/import mode makes the XML loadable again through
                    // GetBusinessObjectFromXML.
                    SBOcomp.XmlExportType = SAPbobsCOM.BoXmlExportTypes.xet_ExportImportMode;
                    pDoc.SaveXML(ref tempfile);
                    docsrc = (SAPbobsCOM.Documents)SBOcomp.GetBusinessObjectFromXML(tempfile, 0);
                    doc = (SAPbobsCOM.Documents)SBOcomp.GetBusinessObjectFromXML(tempfile, 0);

                    //L'écriture dans la BD peut s'effectuer en dehors d'une transaction de B1 (habituellement)
                    //or il est obligatoire d'être en transaction pour resynchroniser les lignes du document
                    //donc on sécurise toute cette procédure Add/Update dans une transaction (si pas déjà en transaction, on crée)
                    if (!SBOcomp.InTransaction) { SBOcomp.StartTransaction(); TransactionStarted = true; }

                    if (pAddOrUpdate == enumAddOrUpdateMethode.Add)
                    {
                        lrt = pDoc.Add();
                        // GetNewObjectKey is read right after a successful Add, before any other
                        // add could replace the last key.
                        if (lrt==0) { docentry = Convert.ToInt32(SBOcomp.GetNewObjectKey()); }
                    }
                    else
                    {
                        // On Update the key comes from the document passed in, so pDoc must
                        // already be loaded.
                        docentry = pDoc.DocEntry;
                        lrt = pDoc.Update();
                    }
                    if (lrt != 0)
                    {
                        // On failure the error code from Add/Update is returned unchanged.
                        if (TransactionStarted) { SBOcomp.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack); }
                        ReleaseComObject(docsrc); ReleaseComObject(doc);
                        return lrt;
                    }

                    // doc is reloaded from the database so its Lines show what Add/Update actually
                    // created.
                    doc.GetByKey(docentry);

                    // Realignment runs only when the saved and reread line counts differ; with
                    // equal counts no line is compared or rewritten, even if values differ.
                    if (doc.Lines.Count != docsrc.Lines.Count 
                        //et qu'il y a eu des modifications, réaffecter la doc et update
                        && CorrigeDocFromSource(docsrc, ref doc))
                    {
                        lrt = doc.Update();
                        if (lrt != 0)
                        {
                            // Before rollback the realigned document that failed is written to
                            // errdoc.xml in the TEMP folder.
                            string fichier = System.Environment.GetEnvironmentVariable("TEMP") + "\\errdoc.xml"; doc.SaveXML(ref fichier);
                            if (TransactionStarted) { SBOcomp.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack); }
                            ReleaseComObject(docsrc); ReleaseComObject(doc);
                            return lrt;
                        }
                    }
                    // The commit covers both the first Add/Update and any realigning Update, so
                    // they are kept or lost together.
                    if (TransactionStarted) {SBOcomp.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);}

                    if (docsrc != null) { ReleaseComObject(docsrc); };
                    if (doc != null) { ReleaseComObject(doc); }

                    return lrt;
                }


                //Ajuster les lignes du doc 2 pour être identique à doc1
                private static bool CorrigeDocFromSource(SAPbobsCOM.Documents pDocSource, ref SAPbobsCOM.Documents pDocDest)
                {
                    int i;  int d = 0; int scount = pDocSource.Lines.Count; int j=0; bool NonConforme=false;
                    System.Type srcdocline = System.Type.GetType("SAPbobsCOM.Document_Lines,Interop.SAPbobsCOM", false, true);
                    System.Reflection.PropertyInfo spi; string pname; object SrcObject; string SrcData; string DestData;

                    AddLog("CorrigeDoc : DocSource.Lines.Count=" + pDocSource.Lines.Count.ToString() + ", DocDest.Lines.Count=" + pDocDest.Lines.Count.ToString(), LogTypes.LocalDB);

                    // Source lines left once every destination line is used were not created: the
                    // realignment stops there rather than point the cursor past the last line.
                    for (i = 0; i <= scount-1 && d < pDocDest.Lines.Count; i++)
                    {
                        AddLog("CorrigeDoc : Ligne #" + i.ToString() + " : DocSource.SetCurrentLine", LogTypes.LocalDB);
                        pDocSource.Lines.SetCurrentLine(i);
                        AddLog("CorrigeDoc : Ligne #" + i.ToString() + " : DocDest.SetCurrentLine", LogTypes.LocalDB);
                        pDocDest.Lines.SetCurrentLine(d);
                        // Destination lines whose ItemCode differs from the current source line
                        // are dropped until one matches, comparing without case. Because &
                        // evaluates both sides, ItemCode is still read after d reaches the count.
                        while (pDocDest.Lines.ItemCode.ToUpper() != pDocSource.Lines.ItemCode.ToUpper() & d < pDocDest.Lines.Count)
                        {
                            AddLog("Suppr ligne " + pDocDest.Lines.LineNum + " (VisOrder=" + pDocDest.Lines.VisualOrder + ") ItemCodeSource=" + pDocSource.Lines.ItemCode + ", ItemCodeDest=" + pDocDest.Lines.ItemCode + ", Qte=" + pDocDest.Lines.Quantity + ", TreeType=" + pDocDest.Lines.TreeType.ToString(), LogTypes.LocalDB);
                            // Lines with TreeType iIngredient are never deleted; the cursor skips
                            // past them and they stay in the document.
                            if (pDocDest.Lines.TreeType == SAPbobsCOM.BoItemTreeTypes.iIngredient)
                            {
                                AddLog("Impossible de supprimer une ligne avec un TreeType=iIngredient ; on saute la ligne", LogTypes.LocalDB);
                                d += 1;
                            }
                            else {pDocDest.Lines.Delete();}
                            // Delete removes the line at position d, so the next candidate moves
                            // into d and d is not advanced; the cursor is set again only while d
                            // is still in range.
                            if (d < pDocDest.Lines.Count) { pDocDest.Lines.SetCurrentLine(d); }
                            NonConforme = true;
                        }
                        if (d >= pDocDest.Lines.Count) { break; }

                        for (j = 0; j <= srcdocline.GetInterface("IDocument_Lines").GetProperties().Length - 1; j++)
                        {
                            //Affecter toutes les propriétés pouvant l'être - uniquement Documents.Lines
                            spi = srcdocline.GetInterface("IDocument_Lines").GetProperties()[j];
                            pname = spi.Name;
                            if (!pname.StartsWith("Base") && spi.CanRead && spi.CanWrite && 
                                (((spi.PropertyType.ToString().StartsWith("SAPbobsCOM")) && (spi.PropertyType.ToString().StartsWith("SAPbobsCOM.Bo") || spi.PropertyType.ToString().EndsWith("Enum"))) || !(spi.PropertyType.ToString().StartsWith("SAPbobsCOM"))))
                            {
                                SrcObject = srcdocline.GetInterface("IDocument_Lines").GetProperty(spi.Name).GetValue(pDocSource.Lines, null);
                                SrcData = Convert.ToString(SrcObject);
                                DestData = Convert.ToString(srcdocline.GetInterface("IDocument_Lines").GetProperty(pname).GetValue(pDocDest.Lines, null));
                                if (DestData != SrcData) { AddLog(pname + " : " + SrcData + " ; " + DestData, LogTypes.LocalDB); }
                                // Any property difference marks the document for an Update, even
                                // when the later SetValue is skipped or fails.
                                NonConforme = (NonConforme || DestData != SrcData);
                                try
                                {
                                    // Null, empty and "0" source values are not written, so a
                                    // destination value is never cleared or zeroed by this copy;
                                    // such differences still mark the document as non-conforming.
                                    if (SrcObject != null && SrcObject.ToString() != "" && SrcObject.ToString() != "0")
                                    {
                                        srcdocline.GetInterface("IDocument_Lines").GetProperty(pname).SetValue(pDocDest.Lines, SrcObject, null);
                                    }
                                }
                                catch (Exception ex) { string msg = "CorrigeDocFromSource : Impossible d'affecter la valeur " + SrcObject.ToString() + " à la propriété " + pname + " : " + ex.Message; AddLog(msg, LogTypes.InternalError); }
                            }
                        }

                        //Copier les valeurs des champs utilisateurs
                        //systématiquement copier les valeurs sources dans l'objet destination
                        for (j = 0; j <= pDocSource.Lines.UserFields.Fields.Count - 1; j++)
                        {
                            pDocDest.Lines.UserFields.Fields.Item(j).Value = pDocSource.Lines.UserFields.Fields.Item(j).Value;
                        }
                        //passer à la suite
                        d += 1;
                        if (d < pDocDest.Lines.Count) { pDocDest.Lines.SetCurrentLine(d); }
                    }

                    // Destination lines left after the last source line are deleted. d is not
                    // incremented because each Delete shifts the next line down to d.
                    while (d < pDocDest.Lines.Count)
                    {
                        //supprimer le reste des lignes si DocDest.Lines.Count>DocSource.Lines.Count
                        AddLog("CorrigeDoc : Suppr ligne en trop #" + d.ToString(), LogTypes.LocalDB);
                        pDocDest.Lines.SetCurrentLine(d);
                        pDocDest.Lines.Delete();
                        NonConforme = true;
                    }

                    return NonConforme;
                }

                //supprimer les lignes d'un document
                public static void ClearLines(ref SAPbobsCOM.Documents pDoc)
                {
                    // Lines are always deleted at index 0 while more than one remains; the last
                    // line is handled separately so an empty document is never walked.
                    while (pDoc.Lines.Count > 1) { pDoc.Lines.SetCurrentLine(0); pDoc.Lines.Delete(); }
                    if (pDoc.Lines.Count > 0) { pDoc.Lines.SetCurrentLine(0); pDoc.Lines.Delete(); }
                }
            }
        }
        public struct structBackupLinkServiceContract
        {
            public int ContractID;
            public SAPbobsCOM.BoContractTypes ContractType;
            public Microsoft.VisualBasic.Collection ContractLines;
        }
        public struct structBackupLinkServiceContract_Line
        {
            public string InternalSerialNum;
            public string ManufacturerSerialNum;
            public string ItemCode;
            public System.DateTime StartDate;
            public System.DateTime TerminationDate;
            public System.DateTime EndDate;
            public System.Collections.Hashtable Userfields;
        }
        public struct structBackupLinkCustomerEquipmentCard
        {
            public int InsID;
            public Microsoft.VisualBasic.Collection colContractID;
        }
        public enum enSQLSaveMode
        {
            Local_Registre,
            Global_Registre,
            Database,
            Auto
        }
    }
    public class VersionFilesLib
    {
        /// <summary>
        /// Retourne le numéro de version d'un répertoire partagé d'un logiciel
        /// </summary>
        /// <param name="SharedDirectory">Nom du répertoire</param>
        /// <param name="AppName">NomDeL'exécutable sans le .exe à la fin</param>
        /// <returns></returns>
        private static string GetSharedDirectoryVer(string SharedDirectory, string AppName = null)
        {
            string strVer = "0";
            try
            {
                // A missing or unreadable .ver file is treated as version "0", so any other
                // version number triggers a publish.
                strVer = IXVINOR_ClassLib.Objets.FileRead(GetFileVerName(SharedDirectory, AppName), false);
            }
            catch (Exception ex) { strVer = "0"; }
            return strVer;
        }
        private static string GetFileVerName(string SharedDirectory, string AppName = null)
        {
            try
            {
                // The version file is "<AppName>.ver" in the shared folder, falling back to the
                // application's ProductName.
                if (AppName != null) { return SharedDirectory + "\\" + AppName + ".ver"; }
                return SharedDirectory + "\\" + System.Windows.Forms.Application.ProductName + ".ver";
            }
            catch (Exception ex) { }
            return SharedDirectory + "\\" + System.Windows.Forms.Application.ProductName + ".ver";
        }
        /// <summary>
        /// Mettre à jour un répertoire partagé
        /// </summary>
        /// <param name="SharedDirectory">Nom du répertoire partagé</param>
        /// <param name="FilesList">Liste de fichiers à Mettre à jour (les fichiers concernés peuvent ne pas être à jour)</param>
        /// <param name="VersionNumber">Numéro de la version du paquet fichiers opéré, sauvegardé dans le répertoire partagé dans un fichier du même nom que le logiciel et se terminant par *.ver</param>
        /// <param name="AppName">Nom de l'exécutable (sans l'extension .exe), optionel ; si absent on prend le Assembly.ProductName</param>
        public static void UpdateSharedDirectory(string SharedDirectory, Microsoft.VisualBasic.Collection FilesList, string VersionNumber, string AppName = null)
        {
            string verFile;
            string[] liSharedDirectory, liFiles;
            string directory, tmp, fileName;
            int i;
            string src;
            try
            {
                verFile = GetFileVerName(SharedDirectory, AppName);

                // Publishing happens only for the MANAGER user, case ignored, and only when the
                // version differs from the .ver file.
                if (SBOTools.SBOcomp.UserName.ToUpper() == "MANAGER" && VersionNumber != VersionFilesLib.GetSharedDirectoryVer(SharedDirectory, AppName))
                {
                    //Sauvegarde Recursive des fichiers dans le répertoire Save_NumVersion

                    liSharedDirectory = System.IO.Directory.GetDirectories(SharedDirectory);
                    liFiles = System.IO.Directory.GetFiles(SharedDirectory);

                    // The backup folder is Save_ plus the version with dots replaced by
                    // underscores, for example "2.1.3" gives Save_2_1_3. The same backup folder is
                    // used again on later runs.
                    System.IO.Directory.CreateDirectory(SharedDirectory + "\\Save_" + VersionNumber.Replace(".", "_") + "\\");
                    for (i = 0; i <= liSharedDirectory.Length - 1; i += 1)
                    {
                        directory = liSharedDirectory[i].Replace("/", "\\");
                        // Subfolders are moved, not copied, into the backup, so the shared folder
                        // keeps no subfolders afterwards. This also moves earlier Save_ folders
                        // inside the new one. Directory.Move throws if the target already exists.
                        System.IO.Directory.Move(liSharedDirectory[i], SharedDirectory + "\\Save_" + VersionNumber.Replace(".", "_") + "\\" + directory.Substring(directory.LastIndexOf("\\") + 1));
                    }

                    for (i = 0; i <= liFiles.Length - 1; i += 1)
                    {
                        tmp = liFiles[i].Replace("/", "\\");
                        // The comparison is exact string equality with the path built from
                        // SharedDirectory, so a path differing only in slash or case is copied
                        // instead of moved.
                        if (liFiles[i] == verFile)
                        {
                            //le fichier *.ver n'est pas copié mais déplacé
                            System.IO.File.Move(liFiles[i], SharedDirectory + "\\Save_" + VersionNumber.Replace(".", "_") + "\\" + tmp.Substring(tmp.LastIndexOf("\\") + 1));
                        }
                        else
                        {
                            // File.Copy without overwrite throws if the backup already holds the
                            // file, and the catch then ends the publish before the .ver is
                            // written.
                            System.IO.File.Copy(liFiles[i], SharedDirectory + "\\Save_" + VersionNumber.Replace(".", "_") + "\\" + tmp.Substring(tmp.LastIndexOf("\\") + 1));
                        }
                    }

                    foreach (object oFile in FilesList)
                    {
                        src = Conversions.ToString(oFile);
                        fileName = src.Replace("/", "\\");
                        //extraire le nom du fichier
                        fileName = fileName.Substring(fileName.LastIndexOf("\\") + 1);
                        //Copier le fichier à son nouvelle emplacement
                        if (System.IO.File.Exists(SharedDirectory + "\\" + fileName))
                        {
                            //Si en testant le repertoire partagé versionné, le fichier en question est présent, alors on Doit demander l'actualisation, 
                            //par ce Dialogue  avec l'usager actuel .
                            if (SBOTools.SBOapp == null)
                            {
                                if (Interaction.MsgBox("Le fichier \"" + fileName + "\" n'est pas à jour. Souhaiter vous le mettre à jour ? ", Microsoft.VisualBasic.MsgBoxStyle.YesNo, null) == MsgBoxResult.Yes)
                                {
                                    System.IO.File.Copy(src, SharedDirectory + "\\" + fileName, true);
                                }
                            }
                            else if (SBOTools.SBOapp.MessageBox("Le fichier \"" + fileName + "\" n'est pas à jour. Souhaiter vous le mettre à jour ? ", 1, "Oui", "Non", "") == 1)
                            {
                                System.IO.File.Copy(src, SharedDirectory + "\\" + fileName, true);
                            }
                        }
                        else
                        {
                            //Overwrite true
                            System.IO.File.Copy(src, SharedDirectory + "\\" + fileName, true);
                        }
                    }

                    //Mise à jour de ver
                    IXVINOR_ClassLib.Objets.FileWrite(verFile, VersionNumber, false, false);
                }
            }
            catch (Exception ex)
            {
                // Every error is shown to the user and swallowed; the caller never sees an
                // exception.
                Interaction.MsgBox(ex.Message);
            }
        }
        
        /// <summary>
        /// Mettre à jour un répertoire local au vu du répertoire partagé
        /// </summary>
        /// <param name="SharedDirectory">Réperoire Partagé</param>
        /// <param name="LocalDirectory">Répertoire Local ; si absent on prendra le répertoire courrant de l'application</param>
        public static void UpdateLocalDirectory(string SharedDirectory, string LocalDirectory = null)
        {
            // With no local folder given, the folder of the entry assembly is used, or of this
            // assembly when there is no entry assembly.
            if (LocalDirectory == null) { LocalDirectory = System.IO.Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location); }
            
            string file;
            // Only top-level files of the shared folder are copied; subfolders are ignored.
            foreach(string abs in System.IO.Directory.GetFiles(SharedDirectory))
            {
                file = abs.Replace("/", "\\");
                file = file.Substring(file.LastIndexOf("\\") + 1);
                //le fichier *.ver n'est pas recopié dans le répertoire local
                if (!file.EndsWith("ver"))
                {
                    // A file is copied when it is missing locally or its UTC write time differs in
                    // either direction, so an older shared file also replaces a newer local one.
                    // Copy keeps the source write time, which keeps later runs from copying it
                    // again.
                    if (!System.IO.File.Exists(LocalDirectory + "\\" + file) || DateTime.Compare(System.IO.File.GetLastWriteTimeUtc(abs), System.IO.File.GetLastWriteTimeUtc(LocalDirectory + "\\" + file)) != 0)
                    {
                        System.IO.File.Copy(abs, LocalDirectory + "\\" + file, true);
                    }
                }
            }
        }
    }
}
