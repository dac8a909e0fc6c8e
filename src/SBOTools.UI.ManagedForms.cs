using System;
using System.Diagnostics;
using System.Xml;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using SAPbobsCOM;
using SAPbouiCOM;
using System.Collections;
using IXVINOR_ClassLib;

namespace LorriNo
{

	/// <summary>
	/// Class SBOTools
	/// </summary>
	public partial class SBOTools
	{
		/// <summary>
		/// Class UI
		/// </summary>
		public partial class UI
		{

			#region "SBOtools member functions"

			/// <summary>
			/// Filters the SBO_App ItemEvent event
			/// </summary>
			/// <param name="FormUID"></param>
			/// <param name="pVal"></param>
			/// <param name="BubbleEvent"></param>
			private static void SBOapp_ItemEvent(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
			{
				try
				{
					if (UI.Forms.htForms.ContainsKey(FormUID))
					{
							var MyForm = (clsSBOForms)UI.Forms.htForms[FormUID];
							SAPbouiCOM.Items Items = MyForm.SBOForm.Items;
							if (pVal.BeforeAction)
							{
									/// ################ FORMS - BEGIN BEFORE ACTION ###################
									object oEvent = pVal;
									// The event is passed as object by reference so the form's
									// handler can replace it; it is cast back so the later steps
									// see that version. It runs before the auto save below, so
									// setting BubbleEvent to false there stops the save.
									MyForm.ItemEvent(ref oEvent, ref BubbleEvent);
									pVal = (ItemEvent)oEvent;

									  //// FORMS - MANAGE PICKERS EVENTS
									if (_ManagePickers)
									{
										// The picker target is kept only if the form handler did
										// not cancel the event. It is used on the next form
										// activation.
										if (BubbleEvent && pVal.EventType == SAPbouiCOM.BoEventTypes.et_PICKER_CLICKED)
										{
											MyForm.PickerClicked = true;
											MyForm.PickerClicked_ItemUID = pVal.ItemUID;
											MyForm.PickerClicked_ColUID = pVal.ColUID;
											MyForm.PickerClicked_Row = pVal.Row;
										}

									}

									//// FORMS - END BEFORE ACTION
									//// #############################################################
							}
							else
							{
									//// #################### FORMS - MANAGE AFTER ACTION ####################
									if (_ManagePickers)
									{
										if (pVal.EventType == SAPbouiCOM.BoEventTypes.et_PICKER_CLICKED)
										{
												// The picker was kept before the action; the next
												// activation calls PickerEvent.
										}
										else if (pVal.EventType == SAPbouiCOM.BoEventTypes.et_FORM_ACTIVATE && MyForm.PickerClicked)
										{
											try
											{
												object oTempItem = Items.Item(MyForm.PickerClicked_ItemUID).Specific;
												// The value is copied only when the item is data
												// bound and its TableName is empty, which means a
												// user data source. Items bound to a table, or not
												// bound at all, are skipped.
												if (Conversions.ToBoolean(NewLateBinding.LateGet(NewLateBinding.LateGet(oTempItem, null, "DataBind", new object[] {}, null, null, null), null, "DataBound", new object[] {}, null, null, null)) && Conversions.ToBoolean(Operators.ConditionalCompareObjectEqual(NewLateBinding.LateGet(NewLateBinding.LateGet(oTempItem, null, "DataBind", new object[] {}, null, null, null), null, "TableName", new object[] {}, null, null, null), "", false)))
												{
													MyForm.SBOForm.DataSources.UserDataSources.Item(NewLateBinding.LateGet(NewLateBinding.LateGet(oTempItem, null, "DataBind", new object[] {}, null, null, null), null, "Alias", new object[] {}, null, null, null)).ValueEx = Conversions.ToString(NewLateBinding.LateGet(oTempItem, null, "Value", new object[] {}, null, null, null));
												}
												oTempItem = null;

											}
											catch (Exception ex)
											{
												// A failed copy is dropped on purpose so that
												// PickerEvent below still fires.
											}
											// PickerEvent fires on the first activation after the
											// picker, whether or not the value copy worked. The
											// row is passed as a string.
											MyForm.PickerEvent(MyForm.PickerClicked_ItemUID, MyForm.PickerClicked_ColUID, Conversions.ToString(MyForm.PickerClicked_Row));
											// Clearing the flag makes later activations of this
											// form skip the picker handling.
											MyForm.PickerClicked = false;
										}
									}

									//// FORMS - CF EVENTS
									if (MyForm.CFLAutoManaged)
									{
										if (pVal.EventType == SAPbouiCOM.BoEventTypes.et_CHOOSE_FROM_LIST)
										{
											ManageCFLEvent(pVal);
										}
									}

									//// END MANAGE AFTER ACTION
									object oEvent = pVal;
									// Here the form handler runs after the CFL handling, so it
									// sees any values the CFL step wrote.
									MyForm.ItemEvent(ref oEvent, ref BubbleEvent);
									pVal = (ItemEvent)oEvent;
							}
							//// ##################### FORMS - DATABROWSER EVENTS ####################
							if (MyForm.AutoManaged)
							{
								//// AVANT EVENEMENT
								if (pVal.BeforeAction && BubbleEvent != false)
								{
									//// Gestion du OK (Ajouter ou Mettre à Jour)
									if (pVal.ItemUID == "1" && pVal.EventType == SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED)
									{

										// This only runs before the action, for button "1" and
										// when nothing cancelled the event. In OK mode the button
										// closes the form.
										switch                 (MyForm.SBOForm.Mode)
											{
											case SAPbouiCOM.BoFormMode.fm_OK_MODE:
												MyForm.Close();
												break;
											case SAPbouiCOM.BoFormMode.fm_UPDATE_MODE:
											case SAPbouiCOM.BoFormMode.fm_ADD_MODE:
											case SAPbouiCOM.BoFormMode.fm_EDIT_MODE:
												//===> L utilisateur valide la fiche
												if (MyForm.AutoManage.AutoSave)
												{
													//===> AUTOSAVE : Action en fonction du statut du résultat de la sauvegarde
													if (MyForm.AutoManage.Save() == 0)
													{
														//===> Controle que la clé primaire est toujours en affiche et non editable (Cas de l'ajout ou l'autonuméro est actif)
														//Manage la clé primaire
														NewLateBinding.LateSetComplex(Items.Item(MyForm.AutoManage.KeyField_ItemName).Specific, null, "Active", new object[] {false}, null, null, false, true);
														// After a successful save the key field is made
														// inactive and disabled, so the saved key cannot be
														// edited in OK mode.
														Items.Item(MyForm.AutoManage.KeyField_ItemName).Enabled = false;
														//Retour a l'état nous sommes
														MyForm.SBOForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
													}
													else
													{
														// Cancelling stops the client from running its own
														// add or update. The exception is caught by the
														// outer handler and shown on the status bar.
														BubbleEvent = false;
														//Libere le message et le log precisément
														if (!string.IsNullOrEmpty(LastErrorString))
														{
															// LastErrorString is preferred when it is not empty;
															// otherwise the DI API's last error is shown.
															throw (new Exception(LastErrorString));
														}
														else
														{
															throw (new Exception(SBOcomp.GetLastErrorDescription()));
														}
													}
												}
												break;
											case SAPbouiCOM.BoFormMode.fm_FIND_MODE:
												if (MyForm.AutoManage.AutoSearch)
												{
													// In find mode the search happens before the action,
													// and the key lookup happens after it, in the
													// after-action branch.
													MyForm.AutoManage.Search();
												}
												break;
										}
									}
								}
								//// APERE EVENEMENT
								else if (MyForm.AutoManaged && !pVal.BeforeAction)
								{
									//// Gestion du "AutoSearch" et "AutoBrowse" au chargement de liste
									if (BubbleEvent)
									{
										switch                         (pVal.EventType)
											{
											case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
												if (pVal.ItemUID == "1")
												{
													//Lors du premier événement "OK", Autosearch et si le formulaire actif est notre formulaire
													if (MyForm.SBOForm.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE && SBOApp.Forms.ActiveForm.UniqueID == FormUID && MyForm.AutoManage.AutoSearch)
													{
														// The key item is cast to EditText, so the key field
														// must be an edit text. An empty key shows a status
														// message instead of loading.
														string strKeyValue = ((EditText)Items.Item(MyForm.AutoManage.KeyField_ItemName).Specific).Value;
														if (!string.IsNullOrEmpty(strKeyValue))
														{
															MyForm.AutoManage.Load(strKeyValue);
														}
														else
														{
															SetStatusBarMessage("Aucun enregistrement concordant trouvé  '" + MyForm.SBOForm.Title + "' (" + My.MyProject.Application.Info.ProductName + "." + MyForm.SBOForm.TypeEx + ")", SAPbouiCOM.BoMessageTime.bmt_Short, true);
														}
													}
												}
												break;
											case SAPbouiCOM.BoEventTypes.et_FORM_ACTIVATE:
												//Recherche automatique
												//Lors du premier événement "OK" Autosearch et si le formulaire actif est notre formulaire
												if (MyForm.AutoManage.AutoSearch && MyForm.SBOForm.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE && MyForm.SBOForm.ActiveItem == MyForm.AutoManage.KeyField_ItemName)
												{
													// Unlike the button path, an empty key is passed to
													// Load here.
													string strKeyValue = ((EditText)Items.Item(MyForm.AutoManage.KeyField_ItemName).Specific).Value;
													MyForm.AutoManage.Load(strKeyValue);
												}
												//Gestion des affiche des méthodes FIRST PREV NEXT LAST
												MyForm.AutoManage.EnableBrowseMenus(MyForm.AutoManage.AutoBrowse);

												break;
										}
									}
								}
							}

					}
				}
				catch (Exception ex)
				{
					SetStatusBarMessage(My.MyProject.Application.Info.ProductName + " : SBOapp_ItemEvent : " + ex.Message + " (Détails: FormType=" + pVal.FormTypeEx.ToString() + ",FormUID=" + pVal.FormUID.ToString() + ",ItemUID=" + pVal.ItemUID.ToString() + ",Evt=" + pVal.EventType.ToString() + " " + ex.StackTrace + ")", SAPbouiCOM.BoMessageTime.bmt_Short, true);
				}
			}

			/// <summary>
			/// Filtre I'SBO_App MenuEvent
			/// </summary>
			/// <param name="pVal"></param>
			/// <param name="BubbleEvent"></param>
			private static void SBOApp_MenuEvent(ref MenuEvent pVal, ref bool BubbleEvent)
			{
				string FormUID;
				try
				{

					// A menu event with no active form is ignored.
					if (SBOApp.Forms.ActiveForm is null)
					{
						//No Active Form
						return;
					}
					else
					{
						FormUID = SBOApp.Forms.ActiveForm.UniqueID;
					}

					if (UI.Forms.htForms.ContainsKey(FormUID))
					{
						var MyForm = (clsSBOForms)UI.Forms.htForms[FormUID];
						object oEvent = pVal;
						// The form handler runs first and can cancel the automatic new and browse
						// actions below.
						MyForm.MenuEvent(ref oEvent, ref BubbleEvent);
						pVal = (MenuEvent)oEvent;

						if (MyForm.AutoManaged && pVal.BeforeAction)
						{
							if (BubbleEvent)
							{
								switch                 (pVal.MenuUID)
									{
									//Database records:  Add new
									case MenuStrings.MenuNouveau:
									// Both menu IDs clear the form and re-enable the key field,
									// which a save disables.
									case MenuStrings.MenuCherche:
										if (MyForm.AutoManage.AutoNew)
										{
											MyForm.AutoManage.Clear();
											MyForm.SBOForm.Items.Item(MyForm.AutoManage.KeyField_ItemName).Enabled = true;
										}

										break;
									//Database records:  First record
									case MenuStrings.MenuPremier:
										if (MyForm.AutoManage.AutoBrowse)
										{
											MyForm.AutoManage.MoveFirst();
										}

										break;
									//Database records:  Previous record
									case MenuStrings.MenuPrecedent:
										if (MyForm.AutoManage.AutoBrowse)
										{
											MyForm.AutoManage.MovePrevious();
										}
										break;
									//Database records:  Next record
									case MenuStrings.MenuSuivant:
										if (MyForm.AutoManage.AutoBrowse)
										{
											MyForm.AutoManage.MoveNext();
										}

										break;
									//Database records:  Last record
									case MenuStrings.MenuDernier:
										if (MyForm.AutoManage.AutoBrowse)
										{
											MyForm.AutoManage.MoveLast();
										}

										break;
								}
							}
						}

					}

				}
				catch (Exception ex)
				{
					SetStatusBarMessage(My.MyProject.Application.Info.ProductName + " : SBOApp_MenuEvent : " + ex.Message + ex.StackTrace, SAPbouiCOM.BoMessageTime.bmt_Short, true);
				}
			}

			#endregion
			/// <summary>
			/// Class Forms
			/// </summary>
			public class Forms
			{

				//Collection of managed forms - The member variable type should actually inherit from simpleBaseClass, but we can not have multiple types in a collection. Casting is required.
				public static System.Collections.Hashtable htForms  = new Hashtable();

				private static System.Collections.Hashtable _PickerFormTypes;
				private static int _FormsCount;

				/// <summary>
				/// Initializes a new instance of the <see cref="Forms" /> class.
				/// </summary>
				public Forms() : base()
				{
				}

				/// <summary>
				/// Afters the SBO_Addin form has been loaded, you should add it to the collection.
				/// </summary>
				/// <param name="pForm"></param>
				/// <param name="pAutoAddEvents"></param>
				/// <param name="pCflAutoManaged"></param>
				/// <param name="pAutoManageUserTable"></param>
				/// <param name="pAutoManageUserTableKeyField"></param>
				public static void Add(clsSBOForms pForm, bool pAutoAddEvents = true, bool pCFLAutoManaged = false, string pAutoManageUserTable = "", string pAutoManageUserTableKeyField = "Code")
				{
					//Load the forms
					var oFormSBONewUID = pForm.Load("");
					//Linked to a form in the server
					pForm.SBOForm = UI.SBOApp.Forms.Item(oFormSBONewUID);

					//Activate the CFL manages by default
					pForm.CFLAutoManaged = pCFLAutoManaged;

					// An empty table name leaves AutoManage unset. The "@", "[" and "]" characters
					// are stripped, so "[@TBL]" becomes "TBL".
					if (!string.IsNullOrEmpty(pAutoManageUserTable))
					{
						//Add the management of DataBrowser
						pForm.AutoManage = new clsSBOForms.clsAutoManage(pForm, pAutoManageUserTable.Replace("@", "").Replace("[", "").Replace("]", ""), pAutoManageUserTableKeyField);
						pForm.AutoManaged = true;
					}

					// Hashtable.Add throws on a duplicate UID. By this point the form is already
					// loaded on the client.
					htForms.Add(oFormSBONewUID, pForm);

					//Add filter for this form type if not already there
					if (pAutoAddEvents)
					{
						if (_PickerFormTypes is null)
						{
							_PickerFormTypes = new Hashtable();
						}
						var strFormTypeEx = pForm.SBOForm.TypeEx;
						if (!_PickerFormTypes.ContainsKey(strFormTypeEx))
						{
							var EventFilters = UI.SBOApp.GetFilter();

							//You can't add a blank or empty value or assigned it to another variable
							if (EventFilters.Count > 0)
							{
								var RefEventFilter = EventFilters.Add(SAPbouiCOM.BoEventTypes.et_ALL_EVENTS);
								RefEventFilter.AddEx(strFormTypeEx);
								UI.SBOApp.SetFilter(EventFilters);
							}
							//You can't remove a element of a collection so if you want delete just filter this time
							_PickerFormTypes.Add(strFormTypeEx, strFormTypeEx);
						}
					}
				}

				/// <summary>
				/// Loads a form dispensing XML file
				/// </summary>
				/// <param name="XMLFile">File path XML</param>
				/// <param name="FormUID">Unique ID of the XML * OPTIONAL</param>
				/// <returns>String:  FormUID (unique ID)</returns>
				public static string LoadFromXML(string pXMLFile, string pFormUID = "")
				{
					//Static -> Constructor shared for this class
					if (_FormsCount == 0)
					{
						// The counter starts at 1 and is increased before use, so the first
						// generated UID ends in 2.
						_FormsCount = 1;
					}

					//Load the XML file
					XmlDocument xmlFormDoc = new XmlDocument();
					string FormUID = pFormUID;

					string strXMLPath = pXMLFile;
					// A name without a backslash is treated as relative to the application folder.
					if (!strXMLPath.Contains("\\"))
					{
						strXMLPath = Objets.AppPath(true) + strXMLPath;
					}

					xmlFormDoc.Load(strXMLPath);
					xmlFormDoc.InnerXml = xmlFormDoc.InnerXml.Replace("F:\\Valdanor\\IXVINOR\\Opti-One\\Dev_VB.NET\\Common Library\\Images\\", Objets.AppPath(true));

					//Incrementing the counter form
					_FormsCount += 1;

					//If FormUID is empty, generate an unique ID
					if (string.IsNullOrEmpty(FormUID))
					{
						// The generated UID is the form's FormType followed by the counter.
						FormUID = xmlFormDoc.SelectSingleNode("/Application/forms/action/form/@FormType").Value + _FormsCount;
					}

					//Apply a unique form ID
					xmlFormDoc.SelectSingleNode("/Application/forms/action/form/@uid").Value = FormUID;

					//Set info/debug to valid_formtype,action_a_specific_command,dbg_initialhide
					SBOTools.FormXMLLoadSettings(My.MyProject.Application.Info.ProductName, ref xmlFormDoc, true, false);

					string strXML = xmlFormDoc.InnerXml;
					// LoadBatchActions takes the XML by reference, and the returned text is
					// written back into the document.
					UI.SBOApp.LoadBatchActions(ref strXML);
					xmlFormDoc.InnerXml = strXML;

					return FormUID;
				}

			}

			/// <summary>
			/// Class ComboBox
			/// </summary>
			public class ComboBox
			{

				/// <summary>
				/// Initializes a new instance of the <see cref="ComboBox" /> class.
				/// </summary>
				public ComboBox() : base()
				{
				}

				/// <summary>
				/// Charge les valeurs valides d'une ComboBox via une requete retournant 1 ou 2 colonnes
				/// </summary>
				/// <param name="pFormUID">Form UID</param>
				/// <param name="pItemUID">ComboBox UID</param>
				/// <param name="pReqSql">Requete retournant 1 ou 2 colonnes (Description optionelle)</param>
				/// <param name="pAppend">Ajoute les données si vrai</param>
				public static void LoadValidValuesByXML(string pFormUID, string pItemUID, string pReqSql, bool pAppend = false)
				{
					string strValue;
					string strDescription;
					string strBatchResults; // Resultat d'une execution de requete via le moteur LoadBatchActions
					SAPbobsCOM.Recordset oRcsData;
					bool blnFlagDescription;

					oRcsData = (SAPbobsCOM.Recordset)SBOcomp.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
					blnFlagDescription = false;
					//Exec SQL
					oRcsData.DoQuery(pReqSql);

					//Evaluate this SQL formation to check if 2 columns are declared
					blnFlagDescription = oRcsData.Fields.Count > 1;

					//Ajoute les données?
					if (!pAppend)
					{
						//Sinon vide les valeurs de la combobox
						ComboBox.Clear((SAPbouiCOM.ComboBox)SBOforms.Item(pFormUID).Items.Item(pItemUID).Specific);
					}

					string strXML;
					strXML = "<?xml version=\"1.0\" encoding=\"UTF-16\" ?><Application>";
					strXML += "<forms><action type=\"update\">";
					strXML += "<form uid=\"" + pFormUID + "\">";
					strXML += "<items><action type=\"update\">";
					strXML += "<item uid=\"" + pItemUID + "\">";
					strXML += "<specific><ValidValues><action type=\"add\">";

					//Genere les valeurs XML
					while (!oRcsData.EoF)
					{
						strValue = Conversions.ToString(oRcsData.Fields.Item(0).Value);

						//Si presence d'une seconde colonne = Description/
						if (blnFlagDescription)
						{
							strDescription = Conversions.ToString(oRcsData.Fields.Item(1).Value);
						}
						else
						{
							strDescription = Conversions.ToString(oRcsData.Fields.Item(0).Value);
						}
						// Values and descriptions are passed through StrCleanXML before they go
						// into the attributes.
						strXML += "<ValidValue value=\"" + Objets.StrCleanXML(strValue) + "\" description=\"" + Objets.StrCleanXML(strDescription) + "\" />";

						//Ligne suivante...
						oRcsData.MoveNext();
					}
					ReleaseComObject(oRcsData);
					strXML += "</action></ValidValues></specific>";
					strXML += "</item>";
					strXML += "</action></items>";
					strXML += "</form>";
					strXML += "</action></forms>";
					strXML += "</Application>";

					//Charge les valeurs de la combobox
					UI.SBOApp.LoadBatchActions(ref strXML);
					// The batch result is read right after the load, so it reports this batch.
					strBatchResults = UI.SBOApp.GetLastBatchResults();

					//utilise le retour comme info
					if (strBatchResults.Replace(" ", "").Contains("<result><errors/></result>") == false)
					{
						Objets.FileWrite(System.Environment.GetEnvironmentVariable("TEMP") + "\\dbg_LoadValidValues_" + Objets.CleanNomChamp(pItemUID) + ".xml", strXML);
						throw ( new Exception("Une erreur s'est produite lors du chargement des valeurs de la combobox " + pItemUID + "\r\n\r\nDétails : \r\n" + strBatchResults));
					}

				}

				/// <summary>
				/// Charge les valeurs valides d'une ComboBox via une requete retournant 1 ou 2 colonnes sans passer par le moteur LoadBatchActions
				/// </summary>
				/// <param name="pCB">SAP ComboBox Object</param>
				/// <param name="pReqSql">Requete retournant 1 ou 2 colonnes (Description optionelle)</param>
				/// <param name="pAppend">Ajoute les données si vrai</param>
				public static void LoadValidValuesByInLine(SAPbouiCOM.ComboBox pCB, string pReqSql, bool pAppend = false)
				{
					string strValue;
					SAPbobsCOM.Recordset oRcsData;
					bool blnFlagDescription;

					oRcsData = (SAPbobsCOM.Recordset)SBOcomp.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
					blnFlagDescription = false;
					//Exec SQL
					oRcsData.DoQuery(pReqSql);

					//Evaluate this SQL formation to check if 2 columns are declared
					blnFlagDescription = oRcsData.Fields.Count > 1;
					if (!pAppend)
					{
						// Without append, the list is cleared first; with append, the new rows are
						// added after the existing ones.
						ComboBox.Clear(pCB);
					}
					while (  !oRcsData.EoF)
					{
						//Si presence d'une seconde colonne = Description/
						strValue = Conversions.ToString(oRcsData.Fields.Item(0).Value);
						if (blnFlagDescription)
						{
							// Values are added one at a time through the UI API, with no batch
							// XML.
							pCB.ValidValues.Add(strValue, Conversions.ToString(oRcsData.Fields.Item(1).Value));
						}
						else
						{
							pCB.ValidValues.Add(strValue, strValue);
						}
						//Ligne suivante...
						oRcsData.MoveNext();
					}
					ReleaseComObject(oRcsData);
				}

				/// <summary>
				/// Vide les valeurs d'une ComboBox
				/// </summary>
				/// <param name="pCB">SAP ComboBox Object</param>
				public static void Clear(SAPbouiCOM.ComboBox pCB)
				{
					//Remove all Valide values already present
					SBOTools._ClearCombo(pCB);
				}
			}

			/// <summary>
			/// Class UserQueries
			/// </summary>
			public partial class UserQueries
			{

				/// <summary>
				/// Initializes a new instance of the <see cref="UserQueries" /> class.
				/// </summary>
				public UserQueries() : base()
				{
				}

				/// <summary>
				/// Creates or update a formatted search element
				/// </summary>
				/// <param name="CatName">Category name of the searche</param>
				/// <param name="QueryName">User query name</param>
				/// <param name="Query">Query (Max 4000 chars)</param>
				/// <param name="Form">Form UID ([FormUID] Tag)</param>
				/// <param name="Item">Item UID ([ItemUID] Tag)</param>
				/// <param name="Col">Column number[ColUID] Tag)</param>
				/// <param name="OnUpdatedItem">[OnUpdatedItem] Tag</param>
				/// <param name="OverwriteQuery">Overwrite the query</param>
				/// <returns></returns>
				public static int CheckFormatedSearch(string CatName, string QueryName, string Query, string Form = null, string Item = null, string Col = "-1", string OnUpdatedItem = null, bool OverwriteQuery = false)
				{
					// This passes everything to SBOTools.CheckFormatedSearch. Col defaults to
					// "-1".
					return SBOTools.CheckFormatedSearch(CatName, QueryName, Query, Form, Item, Col, OnUpdatedItem, OverwriteQuery);
				}
			}
		}
	}
}
