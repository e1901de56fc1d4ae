/*
 * Builds a new bond in memory across several web pages and saves it in one AddBond call. The user
 * attaches contacts, transactions and linked applications to the bond through modal editor pages.
 * The component list is the shared state. It holds the bond for the whole run, plus one working
 * contact, transaction or application: a New or Update handler places it there before opening its
 * editor, and the matching save handler reads it back and adds it to the bond's collections. Flags
 * and counters kept in applet state record whether each editor holds a new or an existing item and
 * hand out temporary keys for new child rows. InitialLoad adjusts whichever page is showing, and
 * ValidateCDRApplication turns a typed application number into an application key.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.ClientScript;
using Welririx.Resources;
using Welririx.CDR.Building;
using Welririx.CDR.Planning;
using Welririx.CDR.Project;
using Welririx.CDR.Use;

namespace Welririx.CDR
{
	/// <summary>
	/// <see cref="Welririx.UI.Web.IVisualApplet"/> for HandlingBond.
	/// </summary>
    public class BondCreateApplet : VisualApplet
    {
        #region Result Codes
        /// <summary>
        /// Result codes that this applet attaches to its error Results. ComponentIsNull is used
        /// wherever an expected component is missing from CompList or NewComponent returns null.
        /// </summary>
        public struct ResultCodesApplet
        {
            public static long ComponentIsNull;
        }
        #endregion Result Codes

        #region Member Variables
        /// <summary>
        /// IDs under which components are stored in CompList. The Bond entry is registered once in
        /// SetDefaultValues and lives for the whole applet. The other three each hold the single
        /// item open in a modal editor, and they are removed and re-added each time an editor
        /// opens.
        /// </summary>
        private const string m_COMPID_Bond = "Bond";
        private const string m_COMPID_BondContact = "BondContact";
        private const string m_COMPID_BondTransaction = "BondTransaction";
        private const string m_COMPID_BondApplication = "BondApplication";
        #endregion Member Variables

        #region Properties
        /// <summary>
        /// Entry page of the applet, used by both InitView overloads. The editor, success and
        /// sub-view paths elsewhere are built from the same PagePath.
        /// </summary>
        protected override string PageUrl
        {
            get { return PagePath + "/BondCreate.aspx"; }
        }
        private bool IsNewBondContact
        {
            // A missing state value reads as true, so an item counts as new until an update
            // handler stores false. SaveBondContact reads this flag to decide whether to add the
            // working contact to the bond.
            get { return GetStateValue("IsNewBondContact") == null || (bool)GetStateValue("IsNewBondContact"); }
            set { SaveStateValue("IsNewBondContact", value); }
        }
        private int BondContactKey
        {
            // Next temporary key for a new contact row. With nothing in state it starts at 2. Each
            // BondContactKey++ reads the current value and saves the incremented one, so the first
            // new contact gets 2 and state then holds 3.
            get { return (GetStateValue("BondContactKey") != null) ? (int)GetStateValue("BondContactKey") : 2; }
            set { SaveStateValue("BondContactKey", value); }
        }
        private bool IsNewBondTransaction
        {
            // Read by InitialLoad and OnSaveTransaction. Missing state again means new, so the
            // family sub-view is preloaded only after OnUpdateTransaction stores false.
            get { return GetStateValue("IsNewBondTransaction") == null || (bool)GetStateValue("IsNewBondTransaction"); }
            set { SaveStateValue("IsNewBondTransaction", value); }
        }
        private int BondTransactionKey
        {
            // Counter for new transaction rows, used the same way as BondContactKey: it starts at
            // 2 and moves up by one per new or copied transaction.
            get { return (GetStateValue("BondTransactionKey") != null) ? (int)GetStateValue("BondTransactionKey") : 2; }
            set { SaveStateValue("BondTransactionKey", value); }
        }
        private bool IsNewBondApplication
        {
            // Read by InitialLoad, InitialLoad(id) and OnSaveApplication. When it is false, the
            // family and number controls are disabled and saving skips validation.
            get { return GetStateValue("IsNewBondApplication") == null || (bool)GetStateValue("IsNewBondApplication"); }
            set { SaveStateValue("IsNewBondApplication", value); }
        }
        private int BondApplicationKey
        {
            // Counter for new bond application rows. OnSaveTransaction, OnSaveApplication and
            // CopyBond all draw from it, so their rows share one sequence starting at 2.
            get { return (GetStateValue("BondApplicationKey") != null) ? (int)GetStateValue("BondApplicationKey") : 2; }
            set { SaveStateValue("BondApplicationKey", value); }
        }
        #endregion Properties

        #region Class Framework Overriden Methods
        /// <summary>
        /// Configure default VisualApplet defaults.
        /// </summary>
        /// <returns></returns>
        protected override Result SetDefaultValues()
        {
            // Registers the bond and one component per product family. The four family components
            // are filled by InitialLoad when an editor opens on an existing item, and
            // ClearCDRApplications empties them. The working contact, transaction and application
            // entries are not registered here; the New and Update handlers add them.
            Result rtn = base.SetDefaultValues();
            // Setup component list
            CompList.Add("Welririx.CDR.Bond", m_COMPID_Bond);
            CompList.Add("Welririx.CDR.Building.BuildingApplication", "BuildingApplication");
            CompList.Add("Welririx.CDR.Project.ProjectApplication", "ProjectApplication");
            CompList.Add("Welririx.CDR.Planning.PlanningApplication", "PlanningApplication");
            CompList.Add("Welririx.CDR.Use.UseApplication", "UseApplication");
            return rtn;
        }
        /// <summary>
        /// Removes all three flags and all three counters from state, so a later run reads the
        /// defaults again: items count as new and keys restart at 2.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue("IsNewBondContact");
            ClearStateValue("BondContactKey");
            ClearStateValue("IsNewBondTransaction");
            ClearStateValue("BondTransactionKey");
            ClearStateValue("IsNewBondApplication");
            ClearStateValue("BondApplicationKey");
        }
        #endregion Class Framework Overriden Methods

        #region Visual Applet Framework Overridden Methods
        /// <summary>
        /// Sets intial view when only page URL is given.
        /// </summary>
        /// <returns></returns>
        public override Result InitView()
        {
            // Shows the entry page over the empty bond that SetDefaultValues registered.
            Result rtn = base.SetViewPage(PageUrl);
            return rtn;
        }
        /// <summary>
        /// Set initial view and load values for a given key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Result InitView(int key)
        {
            // Loads the bond with the given key into a separate, unregistered component. Its
            // fields and child rows are then copied into the registered bond. CopyBond does not
            // copy BondKey, so OnSaveBond still adds the result as a new bond.
            Result rtn = base.SetViewPage(PageUrl);
            IBond loadBond = (IBond)NewComponent("Welririx.CDR.Bond");
            IBond bond = (IBond)CompList.GetByID(m_COMPID_Bond);
            // Both components must exist: loadBond is the source read from storage, and bond is
            // the target shown on the page.
            if (loadBond != null && bond != null) 
            {
                loadBond.BondKey = key;
                rtn = loadBond.LoadByKey();
                // When the key matches no bond, nothing is copied, and the no-data Result goes
                // back to the caller with the registered bond still empty.
                if (!rtn.IsNoDataFound) 
                {
                    rtn = CopyBond(loadBond, bond);
                }
            }
            else 
            {
                // Reached when either component is null. The entry page has already been set, so
                // the error comes back together with the view.
                rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Components were null in InitView(int key)");
            }
            return rtn;
        }
        /// <summary>
        /// Applet setup perform intial data loading.
        /// </summary>
        /// <returns></returns>
        protected override Result InitialLoad()
        {
            // Runs for each page shown and adjusts it by looking for a name in the view page path.
            // The four checks are independent, and each one acts only on the page whose name it
            // finds. Results from the family loads are not added to rtn; the control updates and
            // view swaps are.
            Result rtn = base.InitialLoad();
            // Any earlier contact child applet is removed first, so each opening of the contact
            // editor gets a fresh one. The new one is bound to BondContact.Contact.ContactKey,
            // which is the ContactKey of the working contact that OnNewBondContact or
            // OnUpdateBondContact placed in CompList.
            if (VContext.Page.ViewPage.IndexOf("BondContactEditor") != -1) 
            {
                // Add Contact view to edit a bond contact we need.
                string moniker = "Welririx.Resources.ContactControlApplet";
                string comp = "BondContact.Contact.ContactKey";
                VisualDelegate vdel = FindChild(moniker);
                if (vdel != null) 
                {
                    RemoveChild(vdel.AppletID);
                }
                rtn = AddChildAppletEx(null, moniker, "uccContact", comp, true, false);
            }
            // Only for an existing transaction. Its application's product family picks a family
            // component, which is loaded with the family-specific application key. The dropdown is
            // then set to that family and the family sub-view is swapped into uccTransAppl, so the
            // stored application shows. New transactions skip this and keep the cleared components
            // left by ClearCDRApplications.
            if (VContext.Page.ViewPage.IndexOf("BondTransactionEditor") != -1 && !IsNewBondTransaction) 
            {
                IBondTransaction transaction = (IBondTransaction)CompList.GetByID(m_COMPID_BondTransaction);
                if (transaction != null) 
                {
                    // A family outside the four cases changes nothing, and the editor keeps
                    // whatever view and dropdown value it started with.
                    switch (transaction.Application.CDRProductFamily) 
                    {
                        case CDRProductFamily.Building:
                            BuildingApplication bldg = (BuildingApplication)CompList.GetByID("BuildingApplication");
                            bldg.BuildingApplicationKey = transaction.Application.CDRProductFamilyApplicationKey;
                            bldg.LoadByKey();
                            // The dropdown value set here is what ValidateCDRApplication later
                            // reads to choose the number box, so it must match the sub-view
                            // swapped in on the next line.
                            rtn += SetControlValue(GetDecoratedName("ddbCDRFam"), "Building");
                            rtn += SwapView("uccTransAppl", PagePath + "/BondTransactionEditorBldgSwap.ascx");
                            break;
                        case CDRProductFamily.Planning:
                            PlanningApplication plan = (PlanningApplication)CompList.GetByID("PlanningApplication");
                            plan.PlanningApplicationKey = transaction.Application.CDRProductFamilyApplicationKey;
                            plan.LoadByKey();
                            rtn += SetControlValue(GetDecoratedName("ddbCDRFam"), "Planning");
                            rtn += SwapView("uccTransAppl", PagePath + "/BondTransactionEditorPlanSwap.ascx");
                            break;
                        case CDRProductFamily.Project:
                            ProjectApplication proj = (ProjectApplication)CompList.GetByID("ProjectApplication");
                            proj.ProjectApplicationKey = transaction.Application.CDRProductFamilyApplicationKey;
                            proj.LoadByKey();
                            rtn += SetControlValue(GetDecoratedName("ddbCDRFam"), "Project");
                            rtn += SwapView("uccTransAppl", PagePath + "/BondTransactionEditorProjSwap.ascx");
                            break;
                        case CDRProductFamily.Use:
                            UseApplication use = (UseApplication)CompList.GetByID("UseApplication");
                            use.UseApplicationKey = transaction.Application.CDRProductFamilyApplicationKey;
                            use.LoadByKey();
                            rtn += SetControlValue(GetDecoratedName("ddbCDRFam"), "Use");
                            rtn += SwapView("uccTransAppl", PagePath + "/BondTransactionEditorUseSwap.ascx");
                            break;
                        default:
                            break;
                    }
                }
            }
            // Same handling as the transaction editor, but for the working bond application. The
            // family dropdown is disabled first, so an existing association cannot switch family.
            // The sub-view goes into uccApplications, and the transaction editor's family
            // sub-views are reused.
            if (VContext.Page.ViewPage.IndexOf("BondApplicationEditor") != -1 && !IsNewBondApplication) 
            {
                DropDownBox ddb = (DropDownBox)FindControl("ddbCDRFam");
                if (ddb != null) 
                {
                    ddb.Enabled = false;
                }
                // For an existing association this is the row taken from the bond's collection by
                // OnUpdateApplication.
                IBondApplication appl = (IBondApplication)CompList.GetByID(m_COMPID_BondApplication);
                if (appl != null) 
                {
                    switch (appl.Application.CDRProductFamily) 
                    {
                        case CDRProductFamily.Building:
                            BuildingApplication bldg = (BuildingApplication)CompList.GetByID("BuildingApplication");
                            bldg.BuildingApplicationKey = appl.Application.CDRProductFamilyApplicationKey;
                            bldg.LoadByKey();
                            rtn += SetControlValue(GetDecoratedName("ddbCDRFam"), "Building");
                            rtn += SwapView("uccApplications", PagePath + "/BondTransactionEditorBldgSwap.ascx");
                            break;
                        case CDRProductFamily.Planning:
                            PlanningApplication plan = (PlanningApplication)CompList.GetByID("PlanningApplication");
                            plan.PlanningApplicationKey = appl.Application.CDRProductFamilyApplicationKey;
                            plan.LoadByKey();
                            rtn += SetControlValue(GetDecoratedName("ddbCDRFam"), "Planning");
                            rtn += SwapView("uccApplications", PagePath + "/BondTransactionEditorPlanSwap.ascx");
                            break;
                        case CDRProductFamily.Project:
                            ProjectApplication proj = (ProjectApplication)CompList.GetByID("ProjectApplication");
                            proj.ProjectApplicationKey = appl.Application.CDRProductFamilyApplicationKey;
                            proj.LoadByKey();
                            rtn += SetControlValue(GetDecoratedName("ddbCDRFam"), "Project");
                            rtn += SwapView("uccApplications", PagePath + "/BondTransactionEditorProjSwap.ascx");
                            break;
                        case CDRProductFamily.Use:
                            UseApplication use = (UseApplication)CompList.GetByID("UseApplication");
                            use.UseApplicationKey = appl.Application.CDRProductFamilyApplicationKey;
                            use.LoadByKey();
                            rtn += SetControlValue(GetDecoratedName("ddbCDRFam"), "Use");
                            rtn += SwapView("uccApplications", PagePath + "/BondTransactionEditorUseSwap.ascx");
                            break;
                        default:
                            break;
                    }
                }
            }
            // Shown after a successful OnSaveBond. The saved bond's key goes into the second label
            // (index 1) of the title template.
            if (VContext.Page.ViewPage.IndexOf("BondCreateSuccess.aspx") != -1) 
            {
                IBond bond = (IBond)CompList.GetByID(m_COMPID_Bond);
                if (bond != null) 
                {
                    TextTemplate tmpl = (TextTemplate)FindControl("ttTitle");
                    if (tmpl != null) 
                    {
                        Label lbl = tmpl.Labels[1];
                        lbl.Text = bond.BondKey.ToString();
                        // Users without this access right get the emphasized style on the key
                        // label; users with it keep the label's default style.
                        if (!this.CurrentUser.HasAccess(8663))
                        {
                            lbl.CssClass = "LabelEmphasized";
                        }
                    }
                }
                else 
                {
                    // Reached only on the success page when the bond entry is missing from
                    // CompList.
                    rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Bond was null from CompList.");
                }
            }
            return rtn;
        }
        /// <summary>
        /// Called with the ID of a sub-view being loaded. When the sub-view sits in uccApplications
        /// and belongs to an existing bond application, the application number box of every family
        /// is disabled. Boxes absent from the loaded view are skipped by the null checks, so one
        /// block covers all four families.
        /// </summary>
        protected override Result InitialLoad(string id)
        {
            Result rtn = base.InitialLoad(id);
            // id may be null, and that case is guarded before IndexOf.
            if (id != null && id.IndexOf("uccApplications") != -1 && !IsNewBondApplication) 
            {
                // Disable ApplicationNumber
                EditBox eb = (EditBox)FindControl("ebBldgNo");
                if (eb != null)
                {
                    eb.Enabled = false;
                }
                eb = (EditBox)FindControl("ebProjNo");
                if (eb != null)
                {
                    eb.Enabled = false;
                }
                eb = (EditBox)FindControl("ebPlanNo");
                if (eb != null)
                {
                    eb.Enabled = false;
                }
                eb = (EditBox)FindControl("ebUseNo");
                if (eb != null)
                {
                    eb.Enabled = false;
                }
            }
            return rtn;

        }
        /// <summary>
        /// Handle user action OK
        /// </summary>
        /// <returns></returns>
        protected override Result CheckContinue()
        {
            // Handles the OK action while the contact editor hosts its contact child applet. The
            // child's primary key is written through the child's bind path into the working
            // contact, and the contact is then saved as in OnSaveBondContact, but without page or
            // child validation.
            Result rtn = Result.Success;
            VisualDelegate vdel = FindChild("Welririx.Resources.ContactControlApplet");
            // FindChild has already matched by moniker; the CompareTo test additionally requires
            // an exact, case-sensitive match.
            if (vdel != null && vdel.Moniker.CompareTo("Welririx.Resources.ContactControlApplet") == 0) 
            {
                object key = GetDelegateProperty(vdel, "PrimaryKey");
                // A key that is not an int, a key of 1 or less, or an empty bind path leaves the
                // contact unsaved, and success is returned.
                if (key is int && (int)key > 1 && vdel.Bind != null && vdel.Bind.Length > 0) 
                {
                    // With the bind path added in InitialLoad, this sets
                    // BondContact.Contact.ContactKey before SaveBondContact reads the working
                    // contact.
                    SetComponentProperty(vdel.Bind, (int)key);
                    rtn += SaveBondContact();
                }
            }
            return rtn;
        }
        #endregion Visual Applet Framework Overridden Methods

        #region Action Methods
        /// <summary>
        /// Writes the bond with everything collected in its collections. On success the view moves
        /// to the success page, where InitialLoad shows the new key. On failure the user stays on
        /// the current page and gets the failing Result.
        /// </summary>
        public Result OnSaveBond()
        {
            Result rtn = Result.Success;
            IBond bond = (IBond)CompList.GetByID(m_COMPID_Bond);
            if (bond != null) 
            {
                // The flag is set on every save attempt, immediately before AddBond.
                bond.ProcessCollectionsRecursively = true;
                rtn = bond.AddBond();
                if (rtn.IsSuccess) 
                {
                    // Load the success page
                    SetViewPage(PagePath + "/BondCreateSuccess.aspx");
                }
            }
            else 
            {
                rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Bond was null from CompList.");
            }
            return rtn;
        }
        /// <summary>
        /// Adds new Bond Contact to Contact for Bond and brings up editor.
        /// </summary>
        /// <returns></returns>
        public Result OnNewBondContact()
        {
            // Replaces any earlier working contact with a fresh one and opens the contact editor
            // as a modal window. The contact is marked new, so SaveBondContact will give it a
            // temporary key and add it to the bond.
            Result rtn = Result.Success;
            IBondContact bondPt = (IBondContact)NewComponent("Welririx.CDR.BondContact");
            if (bondPt != null) 
            {
                // Removal before Add keeps a single BondContact entry in CompList, whatever the
                // previous editor left there.
                CompList.RemoveByID(m_COMPID_BondContact);
                CompList.Add(bondPt, m_COMPID_BondContact);
                rtn += OpenModalWindow(PagePath + "/BondContactEditor.aspx", 1000, 536, "Bond Contact");
                IsNewBondContact = true;
            }
            else 
            {
                rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "New Bond Contact was null.");
            }
            return rtn;
        }
        /// <summary>
        /// Updates an existing Bond Contact to editor.
        /// </summary>
        /// <returns></returns>
        public Result OnUpdateBondContact(params object[] obj)
        {
            // obj[0] must be the int key of a contact row. The contact is looked up in the bond's
            // own collection and registered as the working contact. Because the flag is set to
            // false, SaveBondContact will not add it to the collection a second time.
            Result rtn = Result.Success;
            IBond bond = (IBond)CompList.GetByID(m_COMPID_Bond);
            if (bond != null) 
            {
                // The grid state is only checked for presence. The row key comes from obj, not
                // from the grid.
                GridState gstate = (GridState)GetControlValueContaining("gdContacts");
                if (gstate != null) 
                {
                    int key = (int)obj[0];
                    IComponent comp = null;
                    // If the key is not found, comp stays null and a null working contact is
                    // registered; SaveBondContact then reports ComponentIsNull.
                    bond.BondContacts.FindByKey(key, ref comp);
                    IBondContact bondPt = (IBondContact)comp;
                    CompList.RemoveByID(m_COMPID_BondContact);
                    CompList.Add(bondPt, m_COMPID_BondContact);
                    rtn += OpenModalWindow(PagePath + "/BondContactEditor.aspx", 1000, 536, "Bond Contact");
                    IsNewBondContact = false;
                }
            }
            else
            {
                rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Bond Contact or Bond was null in CompList.");
            }
            return rtn;
        }
        /// <summary>
        /// Save action of the contact editor. It proceeds only when the page controls validate and
        /// the child applets validate. A successful child result that carries Information severity
        /// also stops the save, so the user can see the message first.
        /// </summary>
        public Result OnSaveBondContact()
        {
            Result rtn = Result.Success;
            if (ValidatePageControls()) 
            {
                rtn = ValidateChildApplets();
                if (rtn.IsSuccess && rtn.Severity != ResultSeverity.Information) 
                {
                    rtn += SaveBondContact();
                }
            }
            return rtn;
        }
        /// <summary>
        /// Validates the Contact Delegate and adds the new BondContact 
        /// to the compList and closes the editor.
        /// </summary>
        /// <returns></returns>
        private Result SaveBondContact()
        {
            // Shared by OnSaveBondContact and CheckContinue. It needs both the working contact and
            // the bond in CompList; if either is missing, it returns ComponentIsNull and leaves
            // the modal open.
            Result rtn = Result.Success;
            IBondContact bondPt = (IBondContact)CompList.GetByID(m_COMPID_BondContact);
            IBond bond = (IBond)CompList.GetByID(m_COMPID_Bond);
            if (bondPt != null && bond != null) 
            {
                // Only new contacts get a temporary key and join the bond's collection. With no
                // earlier state, the first new contact gets key 2 and the second gets 3. Existing
                // contacts were taken from the collection and are not added again.
                if (IsNewBondContact) 
                {
                    bondPt.BondContactKey = BondContactKey++;
                    // Needed to clear IPAddress value.
                    bondPt.Contact.LoadByKey();
                    // The Add result is accumulated, but the modal closes on the next line
                    // whatever it returned.
                    rtn += bond.BondContacts.Add(bondPt);
                }
                // Passes the name of UpdateContactsGrid, the grid refresh handler defined below.
                CloseModalView("UpdateContactsGrid");
                // If we add a new Contact Delegate remove it upon completion.
                string appID = null;
                // Finds the first child whose moniker contains the contact applet moniker. The
                // loop only records its ID and breaks, and removal happens after the loop ends, so
                // ChildDelegates is not changed while it is being enumerated.
                foreach (VisualDelegate del in base.ChildDelegates)
                {
                    if (del.Moniker.IndexOf("Welririx.Resources.ContactControlApplet") != -1)
                    {
                        appID = del.AppletID;
                        break;
                    }
                }
                if (appID != null)
                {
                    RemoveChild(appID);
                }
            }
            else
            {
                rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Bond Contact or Bond was null in CompList.");
            }
            return rtn;
        }
        /// <summary>
        /// Refreshes the contacts grid.
        /// </summary>
        /// <returns></returns>
        public Result UpdateContactsGrid()
        {
            // Refreshes the contacts grid after the editor closes. When the grid is not on the
            // page, it returns success and does nothing.
            Result rtn = Result.Success;
            GridState gstate = (GridState)GetControlValueContaining("gdContacts");
            if (gstate != null) 
            {
                rtn = gstate.Refresh(true);
            }
            return rtn;
        }
        /// <summary>
        /// Adds new Bond Transaction to Bond and brings up editor.
        /// </summary>
        /// <returns></returns>
        public Result OnNewTransaction()
        {
            // Clears the four family components first, so the editor starts with empty application
            // fields; InitialLoad reloads them only for existing transactions. A fresh working
            // transaction is then registered and the transaction editor opens.
            Result rtn = Result.Success;
            IBondTransaction transaction= (IBondTransaction)NewComponent("Welririx.CDR.BondTransaction");
            if (transaction != null) 
            {
                // Clear CDR Application
                rtn += ClearCDRApplications();
                // Add to CompList
                CompList.RemoveByID(m_COMPID_BondTransaction);
                CompList.Add(transaction, m_COMPID_BondTransaction);
                rtn += OpenModalWindow(PagePath + "/BondTransactionEditor.aspx", 1000, 536, "Bond Transaction");
                // Setting the flag to true makes InitialLoad skip the family preload and makes
                // OnSaveTransaction stamp and add the transaction.
                IsNewBondTransaction = true;
            }
            else 
            {
                rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "New Bond Transaction was null.");
            }
            return rtn;
        }
        /// <summary>
        /// Updates an existing Bond Transaction and brings up editor.
        /// </summary>
        /// <returns></returns>
        public Result OnUpdateTransaction(params object[] obj)
        {
            // obj[0] must be the int key of a transaction row. The transaction is taken from the
            // bond's collection and becomes the working transaction. The family components are
            // cleared before the editor opens, and InitialLoad refills the matching one because
            // the flag is false.
            Result rtn = Result.Success;
            IBond bond = (IBond)CompList.GetByID(m_COMPID_Bond);
            if (bond != null) 
            {
                GridState gstate = (GridState)GetControlValueContaining("gdTransactions");
                if (gstate != null) 
                {
                    int key = (int)obj[0];
                    IComponent comp = null;
                    bond.BondTransactions.FindByKey(key, ref comp);
                    // A key with no match leaves comp null, so a null working transaction is
                    // registered and OnSaveTransaction reports it as missing.
                    IBondTransaction transaction = (IBondTransaction)comp;
                    CompList.RemoveByID(m_COMPID_BondTransaction);
                    CompList.Add(transaction, m_COMPID_BondTransaction);
                    // Clear CDR Application
                    rtn += ClearCDRApplications();
                    rtn += OpenModalWindow(PagePath + "/BondTransactionEditor.aspx", 1000, 536, "Bond Transaction");
                    IsNewBondTransaction = false;
                }
            }
            else 
            {
                rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Bond Contact or Bond was null in CompList.");
            }
            return rtn;
        }
        public Result OnSaveTransaction()
        {
            // Runs in this order: page validation; the family and number check, which writes the
            // resolved application key onto the transaction; adding the transaction to the bond if
            // it is new; and finally making sure the bond has an application row for that key. If
            // page validation fails, success is returned and the editor stays open.
            Result rtn = Result.Success;
            if (ValidatePageControls()) 
            {
                bool valid = false;
                IBondTransaction transaction = (IBondTransaction)CompList.GetByID(m_COMPID_BondTransaction);
                if (transaction != null) 
                {
                    // Validate CDR Application
                    rtn = ValidateCDRApplication(out valid, transaction);
                    // When the number was not found, the validation message is already on the page
                    // and the modal stays open.
                    if (valid) 
                    {
                        IBond bond = (IBond)CompList.GetByID(m_COMPID_Bond);
                        if (bond != null)
                        {
                            if (IsNewBondTransaction) 
                            {
                                // A new transaction gets the next temporary key, the current
                                // user's employee as AppliedBy, and the server's current date. An
                                // existing transaction keeps its own values, and edits to its
                                // application key apply to it in place.
                                transaction.BondTransactionKey = BondTransactionKey++;
                                transaction.AppliedBy.PrimaryKey = this.CurrentUser.Employee.PrimaryKey;
                                transaction.AppliedDateTime = ServerApplication.GetDateNow();
                                bond.BondTransactions.Add(transaction);
                            }
                            // Add a New Bond Application if approriate
                            if (transaction.Application.ApplicationKey > 1) 
                            {
                                // valid is reused as a missing-row flag: it stays true only when
                                // no bond application already carries this application key. This
                                // keeps one bond application per application key; two transactions
                                // on the same application add only one row.
                                valid = true;
                                foreach (IBondApplication appl in bond.BondApplications)
                                {
                                    if (appl.Application.ApplicationKey == transaction.Application.ApplicationKey)
                                    {
                                        valid = false;
                                    }
                                }
                                if (valid)
                                {
                                    IBondApplication newAppl =
                                        (IBondApplication)NewComponent("Welririx.CDR.BondApplication");
                                    if (newAppl != null)
                                    {
                                        // The new row takes the transaction's application key and
                                        // the next key from the application counter, so the rows
                                        // share one sequence with those from OnSaveApplication.
                                        newAppl.Application.ApplicationKey = transaction.Application.ApplicationKey;
                                        newAppl.BondApplicationKey = BondApplicationKey++;
                                        // After this, closing the modal names
                                        // UpdateTransactionGrids, which refreshes the transactions
                                        // grid and the applications grid, since a row may have
                                        // been added to either.
                                        bond.BondApplications.Add(newAppl);
                                    }
                                }
                            }
                            // Refresh Bond Transactions and Bond Applications
                            rtn += CloseModalView("UpdateTransactionGrids");
                        }
                        else 
                        {
                            rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Bond was null from New Component.");
                        }
                    }
                }
                else 
                {
                    rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Bond Transaction was null from CompList.");
                }
            }
            return rtn;
        }
        /// <summary>
        /// Refreshes both grids because saving a transaction can also add a bond application. The
        /// returned Result is the applications grid's refresh result when that grid is present.
        /// </summary>
        public Result UpdateTransactionGrids()
        {
            Result rtn = Result.Success;
            GridState gstate = (GridState)GetControlValueContaining("gdTransactions");
            if (gstate != null) 
            {
                rtn = gstate.Refresh(true);
            }
            gstate = (GridState)GetControlValueContaining("gdApplications");
            if (gstate != null) 
            {
                rtn = gstate.Refresh(true);
            }
            return rtn;
        }
        /// <summary>
        /// Runs when the family dropdown changes in the transaction editor and swaps the matching
        /// sub-view into uccTransAppl. None shows the blank view, and any value outside the five
        /// listed leaves the current view as it is.
        /// </summary>
        public Result OnTransactionCDRChange()
        {
            Result rtn = Result.Success;
            // The dropdown value is read as a string and compared case-sensitively with the family
            // names that InitialLoad also writes.
            string cdrFamily = (string)GetControlValueContaining("ddbCDRFam");
            if (cdrFamily.Equals("None"))
            {
                rtn += SwapView("uccTransAppl", PagePath + "/BondBlank.ascx");
            }
            else if (cdrFamily.Equals("Building"))
            {
                rtn += SwapView("uccTransAppl", PagePath + "/BondTransactionEditorBldgSwap.ascx");
            }
            else if (cdrFamily.Equals("Planning"))
            {
                rtn += SwapView("uccTransAppl", PagePath + "/BondTransactionEditorPlanSwap.ascx");
            }
            else if (cdrFamily.Equals("Project"))
            {
                rtn += SwapView("uccTransAppl", PagePath + "/BondTransactionEditorProjSwap.ascx");
            }
            else if (cdrFamily.Equals("Use"))
            {
                rtn += SwapView("uccTransAppl", PagePath + "/BondTransactionEditorUseSwap.ascx");
            }
            return rtn;
        }
        /// <summary>
        /// Adds new Bond Application bring up editor.
        /// </summary>
        /// <returns></returns>
        public Result OnNewApplication()
        {
            // Same pattern as OnNewTransaction, for an application association: the family
            // components are cleared, a fresh working bond application is registered, and the
            // association editor opens with the flag set to new.
            Result rtn = Result.Success;
            IBondApplication appl = (IBondApplication)NewComponent("Welririx.CDR.BondApplication");
            if (appl != null) 
            {
                // Clear CDR Application
                rtn += ClearCDRApplications();
                // Add to CompList
                CompList.RemoveByID(m_COMPID_BondApplication);
                CompList.Add(appl, m_COMPID_BondApplication);
                rtn += OpenModalWindow(PagePath + "/BondApplicationEditor.aspx", 1000, 536, "Associate Application");
                IsNewBondApplication = true;
            }
            else 
            {
                rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "New Bond Application was null.");
            }
            return rtn;
        }
        /// <summary>
        /// Updates existing Bond Application bring up editor.
        /// </summary>
        /// <returns></returns>
        public Result OnUpdateApplication(params object[] obj)
        {
            // obj[0] must be the int key of an application row. The row becomes the working bond
            // application, the family components are cleared, and InitialLoad later reloads the
            // matching family and disables the family controls.
            Result rtn = Result.Success;
            IBond bond = (IBond)CompList.GetByID(m_COMPID_Bond);
            if (bond != null) 
            {
                GridState gstate = (GridState)GetControlValueContaining("gdApplications");
                if (gstate != null) 
                {
                    int key = (int)obj[0];
                    IComponent comp = null;
                    bond.BondApplications.FindByKey(key, ref comp);
                    IBondApplication appl = (IBondApplication)comp;
                    CompList.RemoveByID(m_COMPID_BondApplication);
                    CompList.Add(appl, m_COMPID_BondApplication);
                    // Clear CDR Application
                    rtn += ClearCDRApplications();
                    rtn += OpenModalWindow(PagePath + "/BondApplicationEditor.aspx", 1000, 536, "Associate Application");
                    IsNewBondApplication = false;
                }
            }
            else 
            {
                rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Bond Transaction or Bond was null in CompList.");
            }
            return rtn;
        }
        public Result OnSaveApplication()
        {
            // For a new association, None is refused with a localized message rather than saved
            // with key 1. Any other family is checked, including for an existing association, and
            // on success the row is keyed, added and the modal closed. For an existing association
            // nothing is checked, because its family dropdown and number boxes are disabled, and
            // the modal is simply closed.
            Result rtn = Result.Success;
            if (ValidatePageControls()) 
            {
                if (IsNewBondApplication) 
                {
                    string cdrFamily = (string)GetControlValueContaining("ddbCDRFam");
                    if (cdrFamily.Equals("None"))
                    {
                        string message = "";
                        // The message is shown only when the localized string loads, but the
                        // loading result is always added to rtn.
                        rtn += LoadLocalString(ref message, "SelectProductFamily");
                        if (rtn.IsSuccess) 
                        {
							rtn += SetValidationMessage(GetDecoratedName("ddbCDRFam"), message);
                        }
                    }
                    else 
                    {
                        bool valid = false;
                        IBondApplication bondAppl = (IBondApplication)CompList.GetByID(m_COMPID_BondApplication);
                        if (bondAppl != null) 
                        {
                            // rtn is replaced by the validation Result here; an invalid or
                            // duplicate number leaves its message on the page and the modal open.
                            rtn = ValidateCDRApplication(out valid, bondAppl);
                            if (valid && IsNewBondApplication)
                            {
                                IBond bond = (IBond)CompList.GetByID(m_COMPID_Bond);
                                if (bond != null)
                                {
                                    // Valid so add to Collection.
                                    bondAppl.BondApplicationKey = BondApplicationKey++;
                                    // With no earlier state and no other application rows, the
                                    // first new association gets key 2 from the counter set just
                                    // before.
                                    bond.BondApplications.Add(bondAppl);
                                    // Refresh Grids
                                    rtn += CloseModalView("UpdateApplicationsGrids");
                                }
                            }
                        }
                    }
                }
                else 
                {
                    // Closes without touching the bond, and names UpdateApplicationsGrids so the
                    // grid refreshes.
                    rtn += CloseModalView("UpdateApplicationsGrids");
                }
            }
            return rtn;
        }
        public Result OnDeleteApplication()
        {
            Result rtn = Result.Success;
            // Runs after rows are marked deleted in the applications grid. Each deleted key is
            // removed from the bond only if no transaction of the bond uses the same application
            // key; otherwise a localized message box is shown and the row stays.
            GridState gstate = (GridState)GetControlValueContaining("gdApplications");
            if (gstate != null) 
            {
                IBond bond = (IBond)CompList.GetByID(m_COMPID_Bond);
                // The bond is used without a null check, so this relies on the Bond entry
                // registered in SetDefaultValues.
                foreach (int key in gstate.DeletedKeys)
                {
                    IComponent comp = null;
                    bool remove = true;
                    bond.BondApplications.FindByKey(key, ref comp);
                    if (comp != null) 
                    {
                        IBondApplication application = (IBondApplication)comp;
                        // Check for Use in Bond Transaction
                        foreach (IBondTransaction transaction in bond.BondTransactions) 
                        {
                            // A single matching transaction is enough to keep the row, so the
                            // search stops at the first match.
                            if (transaction.Application.ApplicationKey == application.Application.ApplicationKey) 
                            {
                                remove = false;
                                break;
                            }
                        }
                        if (remove)
                        {
                            rtn += bond.BondApplications.RemoveByKey(key);
                        }
                        else 
                        {
                            string message = null;
                            Result messageResult = LoadLocalString(ref message, "ApplicationUsedByTransaction");
                            rtn += messageResult;
                            if (messageResult.IsSuccess) 
                            {
                                OpenMessageBox(message);
                            }
                        }
                    }
                    // The grid is refreshed once for each deleted key, including keys that were
                    // not found in the collection.
                    gstate.Refresh(true);
                }
            }
            return rtn;
        }
        /// <summary>
        /// Application editor counterpart of OnTransactionCDRChange. It swaps the family sub-view
        /// into uccApplications; None shows the blank view, and unknown values change nothing.
        /// </summary>
        public Result OnApplicationCDRChange()
        {
            Result rtn = Result.Success;
            string cdrFamily = (string)GetControlValueContaining("ddbCDRFam");
            if (cdrFamily.Equals("None"))
            {
                rtn += SwapView("uccApplications", PagePath + "/BondBlank.ascx");
            }
            else if (cdrFamily.Equals("Building"))
            {
                rtn += SwapView("uccApplications", PagePath + "/BondTransactionEditorBldgSwap.ascx");
            }
            else if (cdrFamily.Equals("Planning"))
            {
                rtn += SwapView("uccApplications", PagePath + "/BondTransactionEditorPlanSwap.ascx");
            }
            else if (cdrFamily.Equals("Project"))
            {
                rtn += SwapView("uccApplications", PagePath + "/BondTransactionEditorProjSwap.ascx");
            }
            else if (cdrFamily.Equals("Use"))
            {
                rtn += SwapView("uccApplications", PagePath + "/BondTransactionEditorUseSwap.ascx");
            }
            return rtn;
        }
        public Result UpdateApplicationsGrids()
        {
            Result rtn = Result.Success;
            // Refreshes only the applications grid, after the association editor closes.
            GridState gstate = (GridState)GetControlValueContaining("gdApplications");
            if (gstate != null) 
            {
                rtn = gstate.Refresh(true);
            }
            return rtn;
        }
        /// <summary>
        /// Handle application number zoom buttons at trarnsaction level.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public Result OnApNumberZoom(params object[] obj)
        {
            // obj[0] must be an int application key. The general application is loaded to learn
            // its product family, which picks the viewer applet. The viewer is then called with
            // the family-specific application key, not the general one. A family outside the four
            // cases opens nothing and returns success.
            Result rtn = Result.Success;
            IApplication application = (IApplication)NewComponent("Welririx.CDR.Application");
            string moniker = null;
            application.ApplicationKey = (int)obj[0];
            application.LoadByKey();
            switch (application.CDRProductFamily) 
            {
                case CDRProductFamily.Building:
                    moniker = "Welririx.CDR.Building.BldgApplicationViewerApplet";
                    break;
                case CDRProductFamily.Planning:
                    moniker = "Welririx.CDR.Planning.PlanApplicationViewerApplet";
                    break;
                case CDRProductFamily.Project:
                    moniker = "Welririx.CDR.Project.ProjApplicationViewerApplet";
                    break;
                case CDRProductFamily.Use:
                    moniker = "Welririx.CDR.Use.UseApplicationViewerApplet";
                    break;
                default: break;
            }
            if (moniker != null) 
            {
                rtn += base.CallChildApplet(moniker, null, application.CDRProductFamilyApplicationKey);
            }
            return rtn;
        }
        /// <summary>
        /// Opens the building application search popup with two arguments: true, and the text
        /// currently in the building number box. The popup's result comes back through
        /// OnBldgApNoClosed.
        /// </summary>
        public Result OnBldgApNo()
        {
            Result rtn = Result.Success;
            object[] obj = new object[2];
            obj[0] = true;
            obj[1] = GetControlValueContaining("ebBldgNo").ToString();
            rtn = base.CallChildApplet("Welririx.CDR.Building.BldgApplicationsPopupApplet",
                new EventDelegate(this.OnBldgApNoClosed), obj);
            return rtn;
        }
        /// <summary>
        /// Writes the popup grid's selected key into the building number box. Any other result,
        /// such as an empty array or an object that is not a grid state, leaves the box unchanged.
        /// </summary>
        public Result OnBldgApNoClosed(params object[] obj)
        {
            Result rtn = Result.Success;
            if (obj.Length > 0 && obj[0] is GridState)
            {
                GridState gstate = (GridState)obj[0];
                rtn += SetControlValue(GetDecoratedName("ebBldgNo"), gstate.SelectedKey);
            }
            return rtn;
        }
        /// <summary>
        /// Planning counterpart of OnBldgApNo: it passes the same two arguments with the planning
        /// number box's text and returns through OnPlanApNoClosed.
        /// </summary>
        public Result OnPlanApNo()
        {
            Result rtn = Result.Success;
            object[] obj = new object[2];
            obj[0] = true;
            obj[1] = GetControlValueContaining("ebPlanNo").ToString();
            rtn = base.CallChildApplet("Welririx.CDR.Planning.PlanApplicationsPopupApplet",
                new EventDelegate(this.OnPlanApNoClosed), obj);
            return rtn;
        }
        /// <summary>
        /// Copies the selected key into the planning number box only when the first argument is a
        /// grid state.
        /// </summary>
        public Result OnPlanApNoClosed(params object[] obj)
        {
            Result rtn = Result.Success;
            if (obj.Length > 0 && obj[0] is GridState)
            {
                GridState gstate = (GridState)obj[0];
                rtn += SetControlValue(GetDecoratedName("ebPlanNo"), gstate.SelectedKey);
            }
            return rtn;
        }
        /// <summary>
        /// Project counterpart of OnBldgApNo: it passes the project number box's text and returns
        /// through OnProjApNoClosed.
        /// </summary>
        public Result OnProjApNo()
        {
            Result rtn = Result.Success;
            object[] obj = new object[2];
            obj[0] = true;
            obj[1] = GetControlValueContaining("ebProjNo").ToString();
            rtn = base.CallChildApplet("Welririx.CDR.Project.ProjApplicationsPopupApplet",
                new EventDelegate(this.OnProjApNoClosed), obj);
            return rtn;
        }
        /// <summary>
        /// Copies the selected key into the project number box only when the first argument is a
        /// grid state.
        /// </summary>
        public Result OnProjApNoClosed(params object[] obj)
        {
            Result rtn = Result.Success;
            if (obj.Length > 0 && obj[0] is GridState)
            {
                GridState gstate = (GridState)obj[0];
                rtn += SetControlValue(GetDecoratedName("ebProjNo"), gstate.SelectedKey);
            }
            return rtn;
        }
        /// <summary>
        /// Use counterpart of OnBldgApNo: it passes the use number box's text and returns through
        /// OnUseApNoClosed.
        /// </summary>
        public Result OnUseApNo()
        {
            Result rtn = Result.Success;
            object[] obj = new object[2];
            obj[0] = true;
            obj[1] = GetControlValueContaining("ebUseNo").ToString();
            rtn = base.CallChildApplet("Welririx.CDR.Use.UseApplicationsPopupApplet",
                new EventDelegate(this.OnUseApNoClosed), obj);
            return rtn;
        }
        /// <summary>
        /// Copies the selected key into the use number box only when the first argument is a grid
        /// state.
        /// </summary>
        public Result OnUseApNoClosed(params object[] obj)
        {
            Result rtn = Result.Success;
            if (obj.Length > 0 && obj[0] is GridState)
            {
                GridState gstate = (GridState)obj[0];
                rtn += SetControlValue(GetDecoratedName("ebUseNo"), gstate.SelectedKey);

            }
            return rtn;
        }
        /// <summary>
        /// Set up new applet with same contact.
        /// </summary>
        /// <returns></returns>
        public Result OnNewBondSameInfo()
        {
            // Calls this applet again, passing the saved bond's key, which is the argument
            // InitView(int) takes to prefill a new bond through CopyBond. Unlike OnBondInfoViewer,
            // the bond is not checked for null first.
            Result rtn = Result.Success;
            IBond bond = (IBond)CompList.GetByID(m_COMPID_Bond);
            rtn = base.CallChildApplet("Welririx.CDR.BondCreateApplet", null, bond.BondKey);
            return rtn;
        }
        /// <summary>
        /// Set up new applet new bond.
        /// </summary>
        /// <returns></returns>
        public Result OnNewBond()
        {
            // Calls this applet again with no arguments, so the new instance starts from an empty
            // bond.
            Result rtn = Result.Success;
            rtn = base.CallChildApplet("Welririx.CDR.BondCreateApplet");
            return rtn;
        }
        /// <summary>
        /// View the newly created bond.
        /// </summary>
        /// <returns></returns>
        public Result OnBondInfoViewer()
        {
            // Opens the bond editor applet for the bond saved by OnSaveBond, using its key. If the
            // bond entry is missing, nothing opens and success is returned.
            Result rtn = Result.Success;
            IBond bond = (IBond)CompList.GetByID(m_COMPID_Bond);
            if (bond != null) 
            {
                rtn = base.CallChildApplet("Welririx.CDR.BondEditorApplet", null, bond.BondKey);
            }
            return rtn;
        }
        #endregion Action Methods

        #region Private Methods
        /// <summary>
        /// Validate the CDR Application for the transaction
        /// </summary>
        /// <param name="isValid">Application Number is valid, true.</param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        private Result ValidateCDRApplication(out bool isValid, IBondTransaction transaction)
        {
            // Reads the family dropdown and that family's number box, loads the family application
            // by its number and, when it is found, copies its general application key onto the
            // transaction. isValid ends true only for None or a number that was found. A number
            // that is not found puts a localized message on the box, and a null component or null
            // box value gives a Severe result with isValid false.
            Result rtn = Result.Success;
            isValid = false;
            string cdrFamily = (string)GetControlValueContaining("ddbCDRFam");
            if (cdrFamily.Equals("None")) 
            {
                isValid = true;
                // None stores key 1. OnSaveTransaction's greater-than-1 test then treats the
                // transaction as having no application.
                transaction.Application.ApplicationKey = 1;
            }
            else if (cdrFamily.Equals("Building")) 
            {
                BuildingApplication bldg = (BuildingApplication)NewComponent("Welririx.CDR.Building.BuildingApplication");
                object applNumber = GetControlValueContaining("ebBldgNo");
                if (bldg != null && applNumber != null) 
                {
                    // The box value is cast to string; the family component is looked up by this
                    // number rather than by a key.
                    bldg.ApplicationNumber = (string)applNumber;
                    // Load the Application Key
                    rtn = bldg.Load();
                    // Only the no-data outcome marks the number invalid and shows ApplNumInvalid
                    // on the building box; every other outcome takes the branch below.
                    if (rtn.IsNoDataFound)
                    {
                        isValid = false;
                        string message = "";
                        rtn += LoadLocalString(ref message, "ApplNumInvalid");
                        if (rtn.IsSuccess) 
                        {
                            rtn += SetValidationMessage(GetDecoratedName("ebBldgNo"), message);
                        }
                    }
                    else 
                    {
                        // Copies the general application key, not the building-specific one, so
                        // the transaction and the bond application rows compare on the same key.
                        transaction.Application.ApplicationKey = bldg.Application.ApplicationKey;
                        isValid = true;
                    }
                }
                else 
                {
                    // Reached when NewComponent returned null or the building box had no value;
                    // isValid stays false.
                    rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Severe, "Component or control value was null.");
                }

            }
            else if (cdrFamily.Equals("Planning")) 
            {
                // Planning branch, with the same steps as the building branch but using the
                // planning component and the planning number box.
                PlanningApplication plan = (PlanningApplication)NewComponent("Welririx.CDR.Planning.PlanningApplication");
                object applNumber = GetControlValueContaining("ebPlanNo");
                if (plan != null && applNumber != null) 
                {
                    plan.ApplicationNumber = (string)applNumber;
                    // Load the Application Key
                    rtn = plan.Load();
                    // A planning number that is not found shows ApplNumInvalid on the planning box
                    // and leaves isValid false.
                    if (rtn.IsNoDataFound)
                    {
                        isValid = false;
                        string message = "";
                        rtn += LoadLocalString(ref message, "ApplNumInvalid");
                        if (rtn.IsSuccess) 
                        {
                            rtn += SetValidationMessage(GetDecoratedName("ebPlanNo"), message);
                        }
                    }
                    else 
                    {
                        // The general application key of the found planning application goes onto
                        // the transaction.
                        transaction.Application.ApplicationKey = plan.Application.ApplicationKey;
                        isValid = true;
                    }
                }
                else 
                {
                    rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Severe, "Component or control value was null.");
                }
            }
            else if (cdrFamily.Equals("Project")) 
            {
                // Project branch, with the same steps, using the project component and the project
                // number box.
                ProjectApplication proj = (ProjectApplication)NewComponent("Welririx.CDR.Project.ProjectApplication");
                object applNumber = GetControlValueContaining("ebProjNo");
                if (proj != null && applNumber != null) 
                {
                    proj.ApplicationNumber = (string)applNumber;
                    // Load the Application Key
                    rtn = proj.Load();
                    // A project number that is not found shows ApplNumInvalid on the project box
                    // and leaves isValid false.
                    if (rtn.IsNoDataFound)
                    {
                        isValid = false;
                        string message = "";
                        rtn += LoadLocalString(ref message, "ApplNumInvalid");
                        if (rtn.IsSuccess) 
                        {
                            rtn += SetValidationMessage(GetDecoratedName("ebProjNo"), message);
                        }
                    }
                    else 
                    {
                        // The general application key of the found project application goes onto
                        // the transaction.
                        transaction.Application.ApplicationKey = proj.Application.ApplicationKey;
                        isValid = true;
                    }
                }
                else 
                {
                    rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Severe, "Component or control value was null.");
                }
            }
            else if (cdrFamily.Equals("Use")) 
            {
                // Use branch, with the same steps, using the use component and the use number box.
                UseApplication use = (UseApplication)NewComponent("Welririx.CDR.Use.UseApplication");
                object applNumber = GetControlValueContaining("ebUseNo");
                if (use != null && applNumber != null) 
                {
                    use.ApplicationNumber = (string)applNumber;
                    // Load the Application Key
                    rtn = use.Load();
                    // A use number that is not found shows ApplNumInvalid on the use box and
                    // leaves isValid false.
                    if (rtn.IsNoDataFound)
                    {
                        isValid = false;
                        string message = "";
                        rtn += LoadLocalString(ref message, "ApplNumInvalid");
                        if (rtn.IsSuccess) 
                        {
							rtn += SetValidationMessage(GetDecoratedName("ebUseNo"), message);
                        }
                    }
                    else 
                    {
                        // The general application key of the found use application goes onto the
                        // transaction.
                        transaction.Application.ApplicationKey = use.Application.ApplicationKey;
                        isValid = true;
                    }
                }
                else 
                {
                    rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Severe, "Component or control value was null.");
                }
            }
            return rtn;
        }
        /// <summary>
        /// Validate the CDR Application for the application
        /// </summary>
        /// <param name="isValid">Application Number is valid, true.</param>
        /// <param name="application"></param>
        /// <returns></returns>
        private Result ValidateCDRApplication(out bool isValid, IBondApplication application)
        {
            // Same resolution as the transaction overload, plus a duplicate check against the
            // bond's existing application rows. A found application already linked to the bond
            // sets isValid false and shows AlreadyAssociation, and the key is written only when it
            // is unique. If the bond already holds a row with application key 57 and the typed
            // number resolves to 57, the association is refused.
            Result rtn = Result.Success;
            isValid = false;
            // Unlike the transaction overload, this one needs the bond, which its duplicate loops
            // walk.
            IBond bond = (IBond)CompList.GetByID(m_COMPID_Bond);
            string cdrFamily = (string)GetControlValueContaining("ddbCDRFam");
            if (cdrFamily.Equals("None"))
            {
                isValid = true;
                // OnSaveApplication refuses None for new associations before calling this method,
                // so this branch sets key 1 only for other callers.
                application.Application.ApplicationKey = 1;
            }
            else if (cdrFamily.Equals("Building"))
            {
                BuildingApplication bldg = (BuildingApplication)NewComponent("Welririx.CDR.Building.BuildingApplication");
                object applNumber = GetControlValueContaining("ebBldgNo");
                if (bldg != null && applNumber != null)
                {
                    bldg.ApplicationNumber = (string)applNumber;
                    // Load the Application Key
                    rtn = bldg.Load();
                    if (rtn.IsNoDataFound)
                    {
                        isValid = false;
                        string message = "";
                        rtn += LoadLocalString(ref message, "ApplNumInvalid");
                        if (rtn.IsSuccess)
                        {
                            rtn += SetValidationMessage(GetDecoratedName("ebBldgNo"), message);
                        }
                    }
                    else
                    {
                        isValid = true;
                        // isValid is first assumed true and then cleared by the first row whose
                        // application key matches the found building application.
                        foreach (IBondApplication appl in bond.BondApplications)
                        {
                            if (appl.Application.ApplicationKey == bldg.Application.ApplicationKey)
                            {
                                isValid = false;
                                string message = "";
                                rtn += LoadLocalString(ref message, "AlreadyAssociation");
                                if (rtn.IsSuccess)
                                {
                                    rtn += SetValidationMessage(GetDecoratedName("ebBldgNo"), message);
                                }
                                // The first match is enough; breaking avoids adding the same
                                // message once for each duplicate.
                                break;
                            }
                        }
                        if (isValid)
                        {
                            // Only a unique key is written to the working application, so a
                            // refused attempt leaves its previous key untouched.
                            application.Application.ApplicationKey = bldg.Application.ApplicationKey;
                        }
                    }
                }
                else
                {
                    rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Severe, "Component or control value was null.");
                }

            }
            else if (cdrFamily.Equals("Planning"))
            {
                PlanningApplication plan = (PlanningApplication)NewComponent("Welririx.CDR.Planning.PlanningApplication");
                object applNumber = GetControlValueContaining("ebPlanNo");
                if (plan != null && applNumber != null)
                {
                    plan.ApplicationNumber = (string)applNumber;
                    // Load the Application Key
                    rtn = plan.Load();
                    if (rtn.IsNoDataFound)
                    {
                        isValid = false;
                        string message = "";
                        rtn += LoadLocalString(ref message, "ApplNumInvalid");
                        if (rtn.IsSuccess)
                        {
                            rtn += SetValidationMessage(GetDecoratedName("ebPlanNo"), message);
                        }
                    }
                    else
                    {
                        // Planning duplicate check, the same as for building, with the message
                        // placed on the planning box.
                        isValid = true;
                        foreach (IBondApplication appl in bond.BondApplications)
                        {
                            if (appl.Application.ApplicationKey == plan.Application.ApplicationKey)
                            {
                                isValid = false;
                                string message = "";
                                rtn += LoadLocalString(ref message, "AlreadyAssociation");
                                if (rtn.IsSuccess)
                                {
                                    rtn += SetValidationMessage(GetDecoratedName("ebPlanNo"), message);
                                }
                                break;
                            }
                        }
                        if (isValid)
                        {
                            // The planning key is written only when no existing row matched.
                            application.Application.ApplicationKey = plan.Application.ApplicationKey;
                        }
                    }
                }
                else
                {
                    rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Severe, "Component or control value was null.");
                }
            }
            else if (cdrFamily.Equals("Project"))
            {
                ProjectApplication proj = (ProjectApplication)NewComponent("Welririx.CDR.Project.ProjectApplication");
                object applNumber = GetControlValueContaining("ebProjNo");
                if (proj != null && applNumber != null)
                {
                    proj.ApplicationNumber = (string)applNumber;
                    // Load the Application Key
                    rtn = proj.Load();
                    if (rtn.IsNoDataFound)
                    {
                        isValid = false;
                        string message = "";
                        rtn += LoadLocalString(ref message, "ApplNumInvalid");
                        if (rtn.IsSuccess)
                        {
                            rtn += SetValidationMessage(GetDecoratedName("ebProjNo"), message);
                        }
                    }
                    else
                    {
                        // Project duplicate check, the same as for building, with the message
                        // placed on the project box.
                        isValid = true;
                        foreach (IBondApplication appl in bond.BondApplications)
                        {
                            if (appl.Application.ApplicationKey == proj.Application.ApplicationKey)
                            {
                                isValid = false;
                                string message = "";
                                rtn += LoadLocalString(ref message, "AlreadyAssociation");
                                if (rtn.IsSuccess)
                                {
                                    rtn += SetValidationMessage(GetDecoratedName("ebProjNo"), message);
                                }
                                break;
                            }
                        }
                        if (isValid)
                        {
                            // The project key is written only when no existing row matched.
                            application.Application.ApplicationKey = proj.Application.ApplicationKey;
                        }
                    }
                }
                else
                {
                    rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Severe, "Component or control value was null.");
                }
            }
            else if (cdrFamily.Equals("Use"))
            {
                UseApplication use = (UseApplication)NewComponent("Welririx.CDR.Use.UseApplication");
                object applNumber = GetControlValueContaining("ebUseNo");
                if (use != null && applNumber != null)
                {
                    use.ApplicationNumber = (string)applNumber;
                    // Load the Application Key
                    rtn = use.Load();
                    if (rtn.IsNoDataFound)
                    {
                        isValid = false;
                        string message = "";
                        rtn += LoadLocalString(ref message, "ApplNumInvalid");
                        if (rtn.IsSuccess)
                        {
                            rtn += SetValidationMessage(GetDecoratedName("ebUseNo"), message);
                        }
                    }
                    else
                    {
                        // Use duplicate check, the same as for building, with the message placed
                        // on the use box.
                        isValid = true;
                        foreach (IBondApplication appl in bond.BondApplications)
                        {
                            if (appl.Application.ApplicationKey == use.Application.ApplicationKey)
                            {
                                isValid = false;
                                string message = "";
                                rtn += LoadLocalString(ref message, "AlreadyAssociation");
                                if (rtn.IsSuccess)
                                {
                                    rtn += SetValidationMessage(GetDecoratedName("ebUseNo"), message);
                                }
                                break;
                            }
                        }
                        if (isValid)
                        {
                            // The use key is written only when no existing row matched.
                            application.Application.ApplicationKey = use.Application.ApplicationKey;
                        }
                    }
                }
                else
                {
                    rtn = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Severe, "Component or control value was null.");
                }
            }
            return rtn;
        }
        /// <summary>
        /// Clears all Bond Applications
        /// </summary>
        /// <returns></returns>
        private Result ClearCDRApplications()
        {
            // Resets the four family components so that values loaded for one item do not show in
            // the next editor. Each Clear result is added to the returned Result, and a missing
            // component is skipped.
            Result rtn = Result.Success;
            IComponent appl = CompList.GetByID("BuildingApplication");
            if (appl != null) 
            {
                rtn += appl.Clear();
            }
            appl = CompList.GetByID("PlanningApplication");
            if (appl != null) 
            {
                rtn += appl.Clear();
            }
            appl = CompList.GetByID("ProjectApplication");
            if (appl != null) 
            {
                rtn += appl.Clear();
            }
            appl = CompList.GetByID("UseApplication");
            if (appl != null) 
            {
                rtn += appl.Clear();
            }
            return rtn;
        }
        /// <summary>
        /// Copies bond information from source bond to target bond for creating
        /// a Bond with same basic information.
        /// </summary>
        /// <returns></returns>
        private Result CopyBond(IBond srcBond, IBond destBond)
        {
            // Copies the bond's descriptive fields and rebuilds each child collection from new
            // components, each taking a fresh temporary key from the counters, so the copies never
            // carry the source's row keys. BondKey itself is not copied. With no earlier state, a
            // source with two contacts gives the copies contact keys 2 and 3.
            Result rtn = Result.Success;
            // The lookup fields copy only their Code, and the receiving employee copies only its
            // EmployeeID.
            destBond.BondClass.Code = srcBond.BondClass.Code;
            destBond.BondType.Code = srcBond.BondType.Code;
            destBond.ReceivedBy.EmployeeID = srcBond.ReceivedBy.EmployeeID;
            destBond.ReceivedDateTime = srcBond.ReceivedDateTime;
            destBond.BondNumber = srcBond.BondNumber;
            destBond.PolicyBond = srcBond.PolicyBond;
            destBond.Comments = srcBond.Comments;
            destBond.ExpireDate = srcBond.ExpireDate;
            foreach (IBondContact srcBondPt in srcBond.BondContacts)
            {
                IBondContact destBondPt = (IBondContact)NewComponent("Welririx.CDR.BondContact");
                if (destBondPt != null)
                {
                    // The copy points at the same contact by ContactKey and keeps its capacity
                    // code and comments.
                    destBondPt.Contact.ContactKey = srcBondPt.Contact.ContactKey;
                    destBondPt.Capacity.Code = srcBondPt.Capacity.Code;
                    destBondPt.Comments = srcBondPt.Comments;
                    destBondPt.BondContactKey = BondContactKey++;
                    destBond.BondContacts.Add(destBondPt);
                }
            }
            foreach (IBondTransaction srcTrans in srcBond.BondTransactions)
            {
                IBondTransaction destTrans =
                    (IBondTransaction)NewComponent("Welririx.CDR.BondTransaction");
                if (destTrans != null)
                {
                    destTrans.Amount = srcTrans.Amount;
                    destTrans.Application.ApplicationKey = srcTrans.Application.ApplicationKey;
                    // AppliedBy is assigned as a whole here, while the other lookups copy only
                    // their Code.
                    destTrans.AppliedBy = srcTrans.AppliedBy;
                    destTrans.AppliedDateTime = srcTrans.AppliedDateTime;
                    destTrans.TransactionType.Code = srcTrans.TransactionType.Code;
                    destTrans.CloseDate = srcTrans.CloseDate;
                    destTrans.Comments = srcTrans.Comments;
                    destTrans.ItemType = srcTrans.ItemType;
                    // Copied transactions use the same counter as OnSaveTransaction, so later new
                    // transactions continue the sequence.
                    destTrans.BondTransactionKey = BondTransactionKey++;
                    destBond.BondTransactions.Add(destTrans);
                }
            }
            foreach (IBondApplication srcAppl in srcBond.BondApplications)
            {
                IBondApplication destAppl =
                    (IBondApplication)NewComponent("Welririx.CDR.BondApplication");
                if (destAppl != null)
                {
                    // Copied application rows keep their application keys. This lets the duplicate
                    // checks in OnSaveTransaction and ValidateCDRApplication see them.
                    destAppl.Application.ApplicationKey = srcAppl.Application.ApplicationKey;
                    destAppl.Comments = srcAppl.Comments;
                    destAppl.BondApplicationKey = BondApplicationKey++;
                    destBond.BondApplications.Add(destAppl);
                }
            }
            return rtn;
        }
        #endregion Private Methods
    }
}
