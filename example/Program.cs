// Exemple d'add-on SBOTools : démarré comme SAP Business One démarre un add-on, avec la chaîne de
// connexion du client en argument. Il ouvre un formulaire géré sur une table utilisateur, y saisit
// une ville comme le ferait un utilisateur, la retrouve et y navigue.
using System;
using LorriNo;
using SAPbouiCOM;

class Program
{
    static EditText Edit(Form pForm, string pItemUID) { return (EditText)pForm.Items.Item(pItemUID).Specific; }

    static void Main(string[] args)
    {
        SBOTools.Connect(args[0]);
        Console.WriteLine("Connecté à " + SBOTools.SBOcomp.CompanyDB + " (" + SBOTools.SBOcomp.UserName + ")");

        // La table utilisateur des villes, créée au premier lancement
        var oUTMD = (SAPbobsCOM.UserTablesMD)SBOTools.SBOcomp.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserTables);
        if (!oUTMD.GetByKey("EX_VILLES"))
        {
            oUTMD.TableName = "EX_VILLES";
            oUTMD.TableDescription = "Villes";
            oUTMD.Add();
            var oUFMD = (SAPbobsCOM.UserFieldsMD)SBOTools.SBOcomp.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserFields);
            oUFMD.TableName = "@EX_VILLES";
            oUFMD.Name = "Pays";
            oUFMD.Description = "Pays";
            oUFMD.Add();
        }

        clsSBOForms oVilles = new clsSBOForms("Villes.xml");
        SBOTools.UI.Forms.Add(oVilles, true, true, "@EX_VILLES", "Code");
        Form f = oVilles.SBOForm;
        Console.WriteLine("Formulaire '" + f.Title + "' ouvert : " + f.UniqueID);

        SBOTools.SBOapp.ActivateMenuItem(SBOTools.MenuStrings.MenuNouveau);
        Edit(f, "3").Value = "PAR";
        Edit(f, "4").Value = "Paris";
        Edit(f, "5").Value = "France";
        f.Items.Item("1").Click();
        Console.WriteLine("Enregistré : " + SBOTools.GetSelect("SELECT Code || ' ' || Name || ' (' || U_Pays || ')' FROM [@EX_VILLES]"));

        SBOTools.SBOapp.ActivateMenuItem(SBOTools.MenuStrings.MenuCherche);
        Edit(f, "5").Value = "France";
        f.Items.Item("1").Click();
        Console.WriteLine("Trouvé par le pays : " + Edit(f, "3").Value + " " + Edit(f, "4").Value);

        SBOTools.SBOapp.ActivateMenuItem(SBOTools.MenuStrings.MenuNouveau);
        SBOTools.SBOapp.ActivateMenuItem(SBOTools.MenuStrings.MenuDernier);
        Console.WriteLine("Dernier enregistrement : " + Edit(f, "3").Value + " " + Edit(f, "4").Value + " (mode " + f.Mode + ")");

        Console.WriteLine("Type d'objet 'Devis' : " + SBOTools.GetObjectTypeFromStrings("Devis"));
    }
}
