using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.CDR;
using Welririx.CDR.Building;
using Welririx.CDR.Planning;
using Welririx.CDR.Project;
using Welririx.CDR.Use;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR
{
    /// <summary>
    /// Editor applet for one bond and its contacts, transactions and linked applications. Each
    /// child editor works on a single component kept in CompList under a fixed ID. The IsNew* state
    /// flags decide whether a save adds a record or updates one.
    /// </summary>
    public class BondEditorApplet : Welririx.UI.Web.InfoViewerApplet
    {
        public struct ResultCodesApplet
        {
            public static long ComponentIsNull;
        }

        #region Constants

        /// <summary>
        /// These IDs are the CompList keys shared by every method below. Renaming one means
        /// changing each GetByID, RemoveByID and Add that uses it.
        /// </summary>
        private const string m_COMPID_Bond = "Bond";
        private const string m_COMPID_BondContact = "BondContact";
        private const string m_COMPID_BondTransaction = "BondTransaction";
        private const string m_COMPID_BondApplication = "BondApplication";

        #endregion Constants

        #region Protected Properties

        protected override string PageUrl
        {
            get 
            {
                return (this.PagePath + "/BondEditor.aspx");
            }
        }

        #endregion Protected Properties

        #region Private Properties

        /// <summary>
        /// The state property for whether it's a new Bond Contact
        /// </summary>
        private bool IsNewBondContact
        {
            get
            {
                // A missing state value counts as new, so an editor opened before any On* method
                // has stored the flag behaves as an add, not an update.
                return (GetStateValue("IsNewBondContact") == null
                            || (bool)GetStateValue("IsNewBondContact"));
            }
            set
            {
                SaveStateValue("IsNewBondContact", value);
            }
        }

        /// <summary>
        /// The state property for whether it's a new Bond Transaction
        /// </summary>
        private bool IsNewBondTransaction
        {
            get
            {
                return (GetStateValue("IsNewBondTransaction") == null
                            || (bool)GetStateValue("IsNewBondTransaction"));
            }
            set
            {
                SaveStateValue("IsNewBondTransaction", value);
            }
        }

        /// <summary>
        /// The state property for whether it's a new Bond Application
        /// </summary>
        private bool IsNewBondApplication
        {
            get
            {
                return (GetStateValue("IsNewBondApplication") == null
                            || (bool)GetStateValue("IsNewBondApplication"));
            }
            set
            {
                SaveStateValue("IsNewBondApplication", value);
            }
        }

        #endregion Private Properties

        #region Initialization Methods

        /// <summary>
        /// Registers the components used by the applet.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = base.SetDefaultValues();

            // The four application IDs registered here are the ones InitialLoad,
            // ValidateCDRApplication's callers and ClearCDRApplications look up. A family left out
            // of this list would give null from GetByID and fail the casts in InitialLoad.
            CompList.Add("Welririx.CDR.Bond", m_COMPID_Bond);
            CompList.Add("Welririx.CDR.Building.BuildingApplication", "BuildingApplication");
            CompList.Add("Welririx.CDR.Project.ProjectApplication", "ProjectApplication");
            CompList.Add("Welririx.CDR.Planning.PlanningApplication", "PlanningApplication");
            CompList.Add("Welririx.CDR.Use.UseApplication", "UseApplication");

            return result;
        }

        /// <summary>
        /// Clean For Cancellation
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // The base state is cleared first. Removing the three flags afterwards means the next
            // editor opened in this session falls back to "new" until an On* method sets the flag
            // again.
            base.CleanUpStateSettings();

            // Clean up keys set in the state.
            ClearStateValue("IsNewBondContact");
            ClearStateValue("IsNewBondTransaction");
            ClearStateValue("IsNewBondApplication");
        }

        #endregion Initialization Methods

        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public BondEditorApplet()
            : base()
        {
        }

        #endregion Constructors

        #region Behaviour Rules

        /// <summary>
        /// Behavior rule.  Invokes the updateStateRequest behaviour.
        /// </summary>
        public override Result DefaultUpdateRule()
        {
            return base.DefaultUpdateRule();
        }

        /// <summary>
        /// Behaviour rule which opens the Bond Editor modal browser, opens the Info Viewer Editor, and
        /// retrieves the data for the Bond with the primary key passed in.
        /// </summary>
        /// <param name="oKey"></param>
        /// <returns></returns>
        public override Result InitView(object oKey)
        {
            // The window opens before the info viewer is set up, and the result of each step is
            // added to one Result.
            Result result = OpenWindow(this.PageUrl, 750, 686);

            // call IVA method for standard IVA behaviour
            result += InitInfoViewer(oKey, m_COMPID_Bond);

            // Only an int key loads a bond. Any other key leaves the Bond component as
            // InitInfoViewer left it.
            if (oKey is int)
            {
                int iBondKey = (int)oKey;
                IBond oBond = (IBond)CompList.GetByID(m_COMPID_Bond);
                oBond.BondKey = iBondKey;
                oBond.LoadByKey();
            }

            return result;
        }

        #endregion Behaviour Rules

        #region Public Applet Business Processing Services

        /// <summary>
        /// Called when the behavior method "InitialLoad" is invoked. Initializes
        /// child applet values that are web page specific.
        /// </summary>
        /// <returns>A success result.</returns>
        protected override Result InitialLoad()
        {
            // Each branch matches the child page by substring of its name. The contact editor is
            // tested first, then the transaction editor, then the application editor. Only a page
            // matching none of them runs the base initial load.
            Result result = Result.Success;

            // The BondContactEditor
            if (VContext.Page.ViewPage.IndexOf("BondContactEditor") != -1)
            {
                string childMoniker = "Welririx.Resources.ContactControlApplet";
                string childBind = "BondContact.Contact.ContactKey";

                // Any contact applet left from an earlier open is removed before a new one is
                // added. That keeps one contact child bound to BondContact.Contact.ContactKey,
                // which CheckContinue and SaveBondContact depend on.
                VisualDelegate vdChild = FindChild(childMoniker);
                if (vdChild != null) RemoveChild(vdChild.AppletID);

                result = AddChildAppletEx(null, childMoniker, "uccContact", childBind, 
                    new Object[] { true, false });
            }
            // The BondTransactionEditor
            else if (VContext.Page.ViewPage.IndexOf("BondTransactionEditor") != -1)
            {
                // A new transaction has no application yet, so the family view is left as the page
                // sets it. An existing one has its family's application loaded so the swapped view
                // shows its number.
                if (!IsNewBondTransaction)
                {
                    IBondTransaction oTransaction = (IBondTransaction)CompList.GetByID(m_COMPID_BondTransaction);

                    if (oTransaction != null)
                    {
                        // The dropdown value and the swap view must match the family.
                        // OnTransactionCDRChange and ValidateCDRApplication read the dropdown
                        // text, not the component. A family outside these four cases leaves both
                        // unchanged.
                        switch (oTransaction.Application.CDRProductFamily)
                        {
                            case CDRProductFamily.Building:

                                IBuildingApplication bldgApplication = (IBuildingApplication)CompList.GetByID("BuildingApplication");
                                // CDRProductFamilyApplicationKey is the key within the family's
                                // own table, not ApplicationKey.
                                bldgApplication.BuildingApplicationKey = oTransaction.Application.CDRProductFamilyApplicationKey;
                                bldgApplication.LoadByKey();

                                result += SetControlValue(GetDecoratedName("ddbCDRFam"), "Building");
                                result += this.SwapView("uccTransAppl", this.PagePath + "/BondTransactionEditorBldgSwap.ascx");

                                break;

                            case CDRProductFamily.Planning:

                                IPlanningApplication planApplication = (IPlanningApplication)CompList.GetByID("PlanningApplication");
                                planApplication.PlanningApplicationKey = oTransaction.Application.CDRProductFamilyApplicationKey;
                                planApplication.LoadByKey();

                                result += SetControlValue(GetDecoratedName("ddbCDRFam"), "Planning");
                                result += this.SwapView("uccTransAppl", this.PagePath + "/BondTransactionEditorPlanSwap.ascx");

                                break;

                            case CDRProductFamily.Project:

                                IProjectApplication projApplication = (IProjectApplication)CompList.GetByID("ProjectApplication");
                                projApplication.ProjectApplicationKey = oTransaction.Application.CDRProductFamilyApplicationKey;
                                projApplication.LoadByKey();

                                result += SetControlValue(GetDecoratedName("ddbCDRFam"), "Project");
                                result += this.SwapView("uccTransAppl", this.PagePath + "/BondTransactionEditorProjSwap.ascx");

                                break;

                            case CDRProductFamily.Use:

                                IUseApplication useApplication = (IUseApplication)CompList.GetByID("UseApplication");
                                useApplication.UseApplicationKey = oTransaction.Application.CDRProductFamilyApplicationKey;
                                useApplication.LoadByKey();

                                result += SetControlValue(GetDecoratedName("ddbCDRFam"), "Use");
                                result += SwapView("uccTransAppl", this.PagePath + "/BondTransactionEditorUseSwap.ascx");

                                break;
                        }
                    }
                }
            }
            // The BondApplicationEditor
            else if (VContext.Page.ViewPage.IndexOf("BondApplicationEditor") != -1)
            {
                // An existing link has its family dropdown disabled, so the family of a saved
                // association cannot be switched in this editor.
                if (!IsNewBondApplication)
                {
                    DropDownBox oDBox = (DropDownBox)FindControl("ddbCDRFam");

                    if (oDBox != null)
                    {
                        oDBox.Enabled = false;
                    }

                    IBondApplication oApplication = (IBondApplication)CompList.GetByID(m_COMPID_BondApplication);

                    if (oApplication != null)
                    {
                        switch (oApplication.Application.CDRProductFamily)
                        {
                            case CDRProductFamily.Building:

                                IBuildingApplication bldgApplication = (IBuildingApplication)CompList.GetByID("BuildingApplication");
                                bldgApplication.BuildingApplicationKey = oApplication.Application.CDRProductFamilyApplicationKey;
                                bldgApplication.LoadByKey();

                                result += SetControlValue(GetDecoratedName("ddbCDRFam"), "Building");
                                // The application editor reuses the transaction editor's swap
                                // controls, loaded into its own "uccApplications" container.
                                result += this.SwapView("uccApplications", this.PagePath + "/BondTransactionEditorBldgSwap.ascx");

                                break;

                            case CDRProductFamily.Planning:

                                IPlanningApplication planApplication = (IPlanningApplication)CompList.GetByID("PlanningApplication");
                                planApplication.PlanningApplicationKey = oApplication.Application.CDRProductFamilyApplicationKey;
                                planApplication.LoadByKey();

                                result += SetControlValue(GetDecoratedName("ddbCDRFam"), "Planning");
                                result += this.SwapView("uccApplications", this.PagePath + "/BondTransactionEditorPlanSwap.ascx");

                                break;

                            case CDRProductFamily.Project:

                                IProjectApplication projApplication = (IProjectApplication)CompList.GetByID("ProjectApplication");
                                projApplication.ProjectApplicationKey = oApplication.Application.CDRProductFamilyApplicationKey;
                                projApplication.LoadByKey();

                                result += SetControlValue(GetDecoratedName("ddbCDRFam"), "Project");
                                result += this.SwapView("uccApplications", this.PagePath + "/BondTransactionEditorProjSwap.ascx");

                                break;

                            case CDRProductFamily.Use:

                                IUseApplication useApplication = (IUseApplication)CompList.GetByID("UseApplication");
                                useApplication.UseApplicationKey = oApplication.Application.CDRProductFamilyApplicationKey;
                                useApplication.LoadByKey();

                                result += SetControlValue(GetDecoratedName("ddbCDRFam"), "Use");
                                result += this.SwapView("uccApplications", this.PagePath + "/BondTransactionEditorUseSwap.ascx");

                                break;
                        }
                    }
                }
            }
            else
            {
                result += base.InitialLoad();
            }

            return result;
        }


        /// <summary>
        /// InitialLoad Overload
        /// </summary>
        /// <param name="id">IVA Child Moniker</param>
        /// <returns>Result</returns>
        protected override Result InitialLoad(string id)
        {
            Result result = base.InitialLoad(id);

            // After the base load of the "uccApplications" child, every application number box is
            // disabled for an existing link. Only the box of the shown family is found; the others
            // return null and are skipped.
            if (id != null && id.IndexOf("uccApplications") != -1 && !this.IsNewBondApplication)
            {
                EditBox oEditBox;

                oEditBox = (EditBox)FindControl("ebBldgNo");

                if (oEditBox != null)
                {
                    oEditBox.Enabled = false;
                }

                oEditBox = (EditBox)FindControl("ebProjNo");

                if (oEditBox != null)
                {
                    oEditBox.Enabled = false;
                }

                oEditBox = (EditBox)FindControl("ebPlanNo");

                if (oEditBox != null)
                {
                    oEditBox.Enabled = false;
                }

                oEditBox = (EditBox)FindControl("ebUseNo");

                if (oEditBox != null)
                {
                    oEditBox.Enabled = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Checks that all of the validations are passed before saving the object to the database.
        /// </summary>
        /// <returns>A success/failure result of the continue check.</returns>
        protected override Result CheckContinue()
        {
            Result result = Result.Success;

            // Retrieve a ref to the Contact Applet.
            VisualDelegate adContact = FindChild("Welririx.Resources.ContactControlApplet");

            // Check to see if the Contact Applet is there and it was used.
            if (adContact != null 
                && adContact.Moniker.CompareTo("Welririx.Resources.ContactControlApplet") == 0
                && GetDelegateProperty(adContact, "PrimaryKey") is int)
            {
                // We have a match for the Contact Moniker so we need to update the primary key to the bind variable.
                if ((int)GetDelegateProperty(adContact, "PrimaryKey") > 1
                    && adContact.Bind != null && adContact.Bind.Length > 0)
                {
                    // The bind must be set before SaveBondContact, which reloads Contact by the
                    // key set here.
                    SetComponentProperty(adContact.Bind, (int)GetDelegateProperty(adContact, "PrimaryKey"));
                    result += SaveBondContact();
                }
            }

            return result;
        }

        #endregion Public Applet Business Processing Services

        #region BondContact Applet Business Processing Services

        /// <summary>
        /// Behavior method that takes the results from the eventing framework for a new BondContact
        /// and uses them to open the modal browser that allows the user to edit the BondContact.
        /// </summary>
        /// <returns>A success/failure result for the behavior method is returned.</returns>
        public Result OnNewBondContact()
        {
            Result result = Result.Success;
            // The new contact replaces whatever component was under the contact ID. The flag is
            // set after the window opens, so SaveBondContact then takes the add branch.
            IBondContact oBondContact = (IBondContact)NewComponent("Welririx.CDR.BondContact");

            if (oBondContact != null)
            {
                CompList.RemoveByID(m_COMPID_BondContact);
                CompList.Add(oBondContact, m_COMPID_BondContact);
                result += OpenModalWindow(this.PagePath + "/BondContactEditor.aspx", 1000, 536, "Bond Contact");
                IsNewBondContact = true;
            }
            else
            {
                result = new Result(this,
                    ResultCodesApplet.ComponentIsNull,
                    ResultSeverity.Error,
                    "New Bond Contact was null.");
            }

            return result;
        }

        /// <summary>
        /// Behavior method that takes the results from the eventing framework from a selected BondContact
        /// and uses them to open the modal browser that allows the user to edit the BondContact.
        /// </summary>
        /// <returns>A success/failure result for the behavior method is returned.</returns>
        public Result OnUpdateBondContact(params object[] obj)
        {
            Result result = Result.Success;
            IBondContact oBondContact = null;
            IBond oBond = (IBond)CompList.GetByID(m_COMPID_Bond);

            if (oBond != null)
            {
                // The grid is read only to confirm it is on the page. The key comes from obj[0],
                // which must be a boxed int or the cast throws.
                GridState gridState = (GridState)GetControlValueContaining("gdContacts");
                int iBondContactKey;

                if (gridState != null)
                {
                    iBondContactKey = (int)obj[0];

                    oBondContact = NewComponent<IBondContact>();
                    oBondContact.BondContactKey = iBondContactKey;
                    result += oBondContact.LoadByKey();

                    // The CompList entry is swapped only when a row was found. On no data the
                    // earlier contact component stays under the ID, while the window still opens
                    // if the result counts as success.
                    if (result.IsSuccess && !result.IsNoDataFound)
                    {
                        CompList.RemoveByID(m_COMPID_BondContact);
                        CompList.Add(oBondContact, m_COMPID_BondContact);
                    }

                    if (result.IsSuccess)
                    {
                        result += OpenModalWindow(this.PagePath + "/BondContactEditor.aspx", 1000, 500, "Bond Contact");
                        // Marked as existing, so the save calls Update instead of AddBondContact.
                        IsNewBondContact = false;
                    }
                }
            }
            else
            {
                result = new Result(this,
                    ResultCodesApplet.ComponentIsNull,
                    ResultSeverity.Error,
                    "Bond Contact or Bond was null in CompList.");
            }

            return result;
        }

        /// <summary>
        /// Behaviour method that saves the BondContact that is currently being edited.
        /// </summary>
        /// <returns>A success/failure result for the behaviour method is returned.</returns>
        public Result OnSaveBondContact()
        {
            Result result = Result.Success;

            // Page validation failing returns Success without saving, leaving the modal open with
            // its messages. A child applet warning blocks the save just as an error does.
            if (ValidatePageControls())
            {
                result = ValidateChildApplets();

                if (result.IsSuccess && result.Severity != ResultSeverity.Warning)
                {
                    result += SaveBondContact();
                }
            }

            return result;
        }

        /// <summary>
        /// Method to save the BondContact that is currently being edited.
        /// </summary>
        /// <returns>A success/failure result for the behaviour method is returned.</returns>
        private Result SaveBondContact()
        {
            Result result = Result.Success;
            IBondContact oBondContact = (IBondContact)CompList.GetByID(m_COMPID_BondContact);
            IBond oBond = (IBond)CompList.GetByID(m_COMPID_Bond);

            if (oBondContact != null && oBond != null)
            {
                // A new contact has its Contact reloaded by the key CheckContinue set, and its
                // bond key stamped, before the add.
                if (IsNewBondContact)
                {
                    oBondContact.Contact.LoadByKey();
                    oBondContact.Bond.BondKey = oBond.BondKey;
                    result += oBondContact.AddBondContact();
                }
                else
                {
                    result += oBondContact.Update();
                }

                // The contacts collection is cleared, rebound to this bond's key and reloaded, so
                // the grid refreshed by UpdateContactsGrid shows the saved row.
                result += oBond.BondContacts.Clear();
                oBond.BondContacts.Bond = oBond.BondKey;
                result += oBond.BondContacts.Load();

                // Closing the modal triggers UpdateContactsGrid on this applet.
                this.CloseModalView("UpdateContactsGrid");

                // Clean up the Contact Control Applet
                string strChildID = null;

                // Only the first contact child found is removed. InitialLoad adds a fresh one on
                // the next open.
                foreach (VisualDelegate oDelegate in ChildDelegates)
                {
                    if (oDelegate.Moniker.IndexOf("Welririx.Resources.ContactControlApplet") != -1)
                    {
                        strChildID = oDelegate.AppletID;
                        break;
                    }
                }

                if (strChildID != null)
                {
                    base.RemoveChild(strChildID);
                }
            }
            else
            {
                result = new Result(this,
                    ResultCodesApplet.ComponentIsNull,
                    ResultSeverity.Error,
                    "Bond Contact or Bond was null in CompList.");
            }

            return result;
        }

        /// <summary>
        /// Behavior method that is used to refresh the Bond Contact Grid.
        /// </summary>
        /// <returns>A success/failure result for the behaviour method is returned.</returns>
        public Result UpdateContactsGrid()
        {
            Result result = Result.Success;

            GridState gridState = (GridState)GetControlValueContaining("gdContacts");

            if (gridState != null)
            {
                // Refresh(true) rebuilds the grid from the reloaded collection. With no contacts
                // grid on the page the result stays Success.
                result = gridState.Refresh(true);
            }

            return result;
        }

        #endregion BondContact Applet Business Processing Services

        #region BondTransaction Applet Business Processing Services

        /// <summary>
        /// Behavior method that takes the results from the eventing framework
        /// for a new BondTransaction and uses them to open the modal browser
        /// that allows the user to edit the BondTransaction.
        /// </summary>
        /// <returns>A success/failure result for the behavior method is returned.</returns>
        public Result OnNewTransaction()
        {
            Result result = Result.Success;
            IBondTransaction oBondTran = (IBondTransaction)NewComponent("Welririx.CDR.BondTransaction");

            if (oBondTran != null)
            {
                // Clear the swapping child delegates on the applet.
                result += ClearCDRApplications();

                // Manage the components needed for the Page.
                CompList.RemoveByID(m_COMPID_BondTransaction);
                CompList.Add(oBondTran, m_COMPID_BondTransaction);

                // Manage the state of the page.
                result += OpenModalWindow(this.PagePath + "/BondTransactionEditor.aspx", 1000, 536, "Bond Transaction");
                IsNewBondTransaction = true;
            }
            else
            {
                result = new Result(this,
                    ResultCodesApplet.ComponentIsNull,
                    ResultSeverity.Error,
                    "New Bond Transaction was null.");
            }

            return result;
        }

        /// <summary>
        /// Behavior method that takes the results from the eventing framework from a selected BondTransaction
        /// and uses them to open the modal browser that allows the user to edit the BondTransaction.
        /// </summary>
        /// <returns>A success/failure result for the behavior method is returned.</returns>
        public Result OnUpdateTransaction(params object[] obj)
        {
            Result result = Result.Success;
            IBondTransaction oBondTran = null;
            IBond oBond = (IBond)CompList.GetByID(m_COMPID_Bond);

            if (oBond != null)
            {
                GridState gridState = (GridState)GetControlValueContaining("gdTransactions");
                int iBondTranKey;

                if (gridState != null)
                {
                    // obj[0] must be a boxed int transaction key. The cast throws on any other
                    // type or an empty array.
                    iBondTranKey = (int)obj[0];

                    oBondTran = NewComponent<IBondTransaction>();
                    oBondTran.BondTransactionKey = iBondTranKey;
                    result += oBondTran.LoadByKey();

                    if (result.IsSuccess && !result.IsNoDataFound)
                    {
                        CompList.RemoveByID(m_COMPID_BondTransaction);
                        CompList.Add(oBondTran, m_COMPID_BondTransaction);
                    }

                    if (result.IsSuccess)
                    {
                        // The lookup components are cleared only after a successful load.
                        // InitialLoad then refills the one matching this transaction's family.
                        result += ClearCDRApplications();
                    }

                    if (result.IsSuccess)
                    {
                        result += OpenModalWindow(this.PagePath + "/BondTransactionEditor.aspx", 1000, 500, "Bond Transaction");
                        IsNewBondTransaction = false;
                    }
                }
            }
            else
            {
                result = new Result(this,
                    ResultCodesApplet.ComponentIsNull,
                    ResultSeverity.Error,
                    "Bond Contact or Bond was null in CompList.");
            }

            return result;
        }

        /// <summary>
        /// Behaviour method that saves the BondTransaction that is currently being edited.
        /// </summary>
        /// <returns>A success/failure result for the behaviour method is returned.</returns>
        public Result OnSaveTransaction()
        {
            Result result = Result.Success;

            if (ValidatePageControls())
            {
                bool isValid = false;
                IBondTransaction oBondTran = (IBondTransaction)CompList.GetByID(m_COMPID_BondTransaction);
                
                if (oBondTran != null)
                {
                    // Validate the CDR product family and application "type" and number first.
                    result = ValidateCDRApplication(out isValid, oBondTran);

                    if (isValid)
                    {
                        IBond oBond = (IBond)CompList.GetByID(m_COMPID_Bond);

                        if (oBond != null)
                        {
                            if (IsNewBondTransaction)
                            {
                                // Validate that the release amount does not exceed the bond balance.
                                if (((string)GetControlValue("DropDownBox1") == "Release")
                                    && ((decimal)GetControlValue("ebAmount") > oBond.Balance))
                                {
                                    // Display a message to the user since the release amount will be greater than the bond balance.
                                    result = OpenMessageBox(LoadLocalString("NewBondTranReleaseGreaterThanBalance"));

                                    // Don't continue with the update.
                                    return result;
                                }

                                // Bond key, applying employee and server time are stamped only on
                                // add. An update keeps the values stored with the transaction.
                                oBondTran.Bond.BondKey = oBond.BondKey;
                                oBondTran.AppliedBy.PrimaryKey = CurrentUser.Employee.PrimaryKey;
                                oBondTran.AppliedDateTime = ServerApplication.GetDateNow();
                                result += oBondTran.AddBondTransaction();
                                // The new transaction is appended in memory and then dropped by
                                // the Clear and reload below.
                                oBond.BondTransactions.Add(oBondTran);                                
                            }
                            else
                            {
                                // Validate that the balance is not less than zero.
                                if (((string)GetControlValue("DropDownBox1") == "Release")
                                    && (oBond.Balance < 0))
                                {
                                    // Display a message to the user since the release amount will cause the bond to release below zero on the balance.
                                    result = OpenMessageBox(LoadLocalString("BondTranReleaseGreaterThanBalance"));

                                    // Don't continue with the update.
                                    return result;
                                }

                                result += oBondTran.UpdateBondTransaction();
                            }

                            // Add the application to the bond if it's not an UNKNOWN application.
                            if (oBondTran.Application.ApplicationKey > 1)
                            {
                                bool isNew = true;

                                // The loop does not break early; any match clears isNew.
                                foreach (IBondApplication oBondAppl in oBond.BondApplications)
                                {
                                    if (oBondAppl.Application.ApplicationKey == oBondTran.Application.ApplicationKey)
                                    {
                                        isNew = false;
                                    }
                                }

                                if (isNew == true)
                                {
                                    IBondApplication oBondApp = (IBondApplication)NewComponent("Welririx.CDR.BondApplication");

                                    if (oBondApp != null)
                                    {
                                        oBondApp.Bond.BondKey = oBond.BondKey;
                                        oBondApp.Application.ApplicationKey = oBondTran.Application.ApplicationKey;
                                        // The link is written directly. The BondApplications
                                        // collection is reloaded below instead of being appended
                                        // to.
                                        result += oBondApp.AddBondApplication();
                                    }
                                }
                            }                            

                            // Update the UI.
                            oBond.BondApplications.Clear();
                            oBond.BondTransactions.Clear();

                            oBond.BondApplications.Bond = oBond.BondKey;
                            oBond.BondTransactions.Bond = oBond.BondKey;
                            oBond.BondApplications.Load();
                            oBond.BondTransactions.Load();

                            // Closing the modal calls UpdateTransactionGrids, which refreshes both
                            // grids.
                            result += CloseModalView("UpdateTransactionGrids");
                        }
                        else
                        {
                            result = new Result(this,
                                ResultCodesApplet.ComponentIsNull,
                                ResultSeverity.Error,
                                "Bond was null from New Component.");
                        }
                    }
                }
                else
                {
                    result = new Result(this,
                        ResultCodesApplet.ComponentIsNull,
                        ResultSeverity.Error,
                        "Bond Transaction was null from CompList.");
                }
            }

            return result;
        }

        /// <summary>
        /// Behavior method that is used to refresh the Bond Transaction Grids.
        /// </summary>
        /// <returns>A success/failure result for the behaviour method is returned.</returns>
        public Result UpdateTransactionGrids()
        {
            Result result = Result.Success;

            GridState gridState = (GridState)GetControlValueContaining("gdTransactions");

            if (gridState != null)
            {
                // When both grids exist, the result of the applications refresh replaces the
                // transactions result.
                result = gridState.Refresh(true);
            }

            gridState = (GridState)GetControlValueContaining("gdApplications");

            if (gridState != null)
            {
                result = gridState.Refresh(true);
            }

            return result;
        }

        /// <summary>
        /// Behavior method that allow the changing of the CDR View on the fly.
        /// </summary>
        /// <returns>A success/failure result for the behaviour method is returned.</returns>
        public Result OnTransactionCDRChange()
        {
            Result result = Result.Success;
            // The dropdown value must be a non-null string or Equals throws. A value other than
            // the five listed leaves the current view in place.
            string strSelectedDDB = (string)GetControlValueContaining("ddbCDRFam");

            if (strSelectedDDB.Equals("None"))
            {
                // "None" shows a blank control, so no number box is on the page.
                // ValidateCDRApplication then stores key 1.
                result += SwapView("uccTransAppl", this.PagePath + "/BondBlank.ascx");
            }
            else if (strSelectedDDB.Equals("Building"))
            {
                result += SwapView("uccTransAppl", this.PagePath + "/BondTransactionEditorBldgSwap.ascx");
            }
            else if (strSelectedDDB.Equals("Planning"))
            {
                result += SwapView("uccTransAppl", this.PagePath + "/BondTransactionEditorPlanSwap.ascx");
            }
            else if (strSelectedDDB.Equals("Project"))
            {
                result += SwapView("uccTransAppl", this.PagePath + "/BondTransactionEditorProjSwap.ascx");
            }
            else if (strSelectedDDB.Equals("Use"))
            {
                result += SwapView("uccTransAppl", this.PagePath + "/BondTransactionEditorUseSwap.ascx");
            }

            return result;
        }

        #endregion BondTransaction Applet Business Processing Services

        #region BondApplication Applet Business Processing Services

        /// <summary>
        /// Behavior method that handles the creation of a new Bond Application on a Bond.
        /// </summary>
        /// <returns>A success/failure result for the behavior method is returned.</returns>
        public Result OnNewApplication()
        {
            Result result = Result.Success;
            IBondApplication oBondAppl = (IBondApplication)NewComponent("Welririx.CDR.BondApplication");

            if (oBondAppl != null)
            {
                // Clear the swapping child delegates on the applet.
                result += ClearCDRApplications();

                // Manage the components needed for the Page.
                CompList.RemoveByID(m_COMPID_BondApplication);
                CompList.Add(oBondAppl, m_COMPID_BondApplication);

                // Manage the state of the page.
                result += OpenModalWindow(this.PagePath + "/BondApplicationEditor.aspx", 1000, 536, "Associate Application");
                // The flag is set after opening; OnSaveApplication uses it to run validation and
                // add, or to update directly.
                IsNewBondApplication = true;
            }
            else
            {
                result = new Result(this,
                    ResultCodesApplet.ComponentIsNull,
                    ResultSeverity.Error,
                    "New Bond Application was null.");
            }

            return result;
        }

        /// <summary>
        /// Behavior method that handles the updating of an existing BondApplication.
        /// </summary>
        /// <returns>A success/failure result for the behavior method is returned.</returns>
        public Result OnUpdateApplication(params object[] obj)
        {
            Result result = Result.Success;
            IBondApplication oBondAppl = null;
            IBond oBond = (IBond)CompList.GetByID(m_COMPID_Bond);

            if (oBond != null)
            {
                GridState gridState = (GridState)GetControlValueContaining("gdApplications");
                int iBondApplKey;

                if (gridState != null)
                {
                    // obj[0] must be a boxed int bond application key.
                    iBondApplKey = (int)obj[0];

                    oBondAppl = NewComponent<IBondApplication>();
                    oBondAppl.BondApplicationKey = iBondApplKey;
                    result += oBondAppl.LoadByKey();

                    // On no data the previous component stays under the application ID.
                    if (result.IsSuccess && !result.IsNoDataFound)
                    {
                        CompList.RemoveByID(m_COMPID_BondApplication);
                        CompList.Add(oBondAppl, m_COMPID_BondApplication);
                    }

                    if (result.IsSuccess)
                    {
                        result += ClearCDRApplications();
                    }

                    if (result.IsSuccess)
                    {
                        result += OpenModalWindow(this.PagePath + "/BondApplicationEditor.aspx", 1000, 500, "Associate Application");
                        IsNewBondApplication = false;
                    }
                }
            }
            else
            {
                result = new Result(this,
                    ResultCodesApplet.ComponentIsNull,
                    ResultSeverity.Error,
                    "Bond Transaction or Bond was null in CompList.");
            }

            return result;
        }

        /// <summary>
        /// Behavior method that handles the saving of a Bond Application on a Bond.
        /// </summary>
        /// <returns>A success/failure result for the behavior method is returned.</returns>
        public Result OnSaveApplication()
        {
            Result result = Result.Success;

            if (ValidatePageControls())
            {
                IBondApplication oBondAppl = (IBondApplication)CompList.GetByID(m_COMPID_BondApplication);
                IBond oBond = (IBond)CompList.GetByID(m_COMPID_Bond);
                
                if (oBondAppl != null)
                {
                    // Only a new link is validated for family, number and duplicates. An existing
                    // link, whose number boxes are disabled, is updated as it stands.
                    if (IsNewBondApplication)
                    {
                        bool isValid = false;

                        // Validate the CDR product family and application "type" and number first.
                        result = ValidateCDRApplication(out isValid, oBondAppl);

                        if (isValid)
                        {
                            // Retrieve the current CDR family for the application and display an error if one was not selected.
                            // Note that we use the UI thinking here and check the value from the screen not the component.
                            string strSelectedDDB = (string)GetControlValueContaining("ddbCDRFam");

                            // "None" passes validation as the unknown application. Here it is
                            // turned into a validation message on the dropdown instead of being
                            // linked.
                            if (strSelectedDDB.Equals("None"))
                            {
                                string errorMessage = "";
                                result += LoadLocalString(ref errorMessage, "SelectProductFamily");

                                if (result.IsSuccess)
                                {
                                    result += SetValidationMessage(GetDecoratedName("ddbCDRFam"), errorMessage);
                                }

                                // Keep the editor open with its message.
                                return result;
                            }
                            else
                            {
                                if (oBond != null)
                                {
                                    oBondAppl.Bond.BondKey = oBond.BondKey;

                                    result += oBondAppl.AddBondApplication();
                                }
                            }

                            // Update the UI.
                            oBond.BondApplications.Clear();

                            oBond.BondApplications.Bond = oBond.BondKey;
                            oBond.BondApplications.Load();

                            result += CloseModalView("UpdateApplicationsGrids");
                        }
                    }
                    else
                    {
                        result += oBondAppl.UpdateBondApplication();

                        // Update the UI.
                        oBond.BondApplications.Clear();

                        oBond.BondApplications.Bond = oBond.BondKey;
                        oBond.BondApplications.Load();

                        result += CloseModalView("UpdateApplicationsGrids");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Behavior method that handles the deletion of a Bond Application on a Bond.
        /// </summary>
        /// <returns>A success/failure result for the behavior method is returned.</returns>
        public Result OnDeleteApplication()
        {
            Result result = Result.Success;
            // Each key in DeletedKeys is handled on its own. One refused delete does not stop the
            // others.
            GridState oGrid = (GridState)GetControlValueContaining("gdApplications");

            if (oGrid != null)
            {
                IBond oBond = (IBond)CompList.GetByID(m_COMPID_Bond);

                foreach (int iBondApplKey in oGrid.DeletedKeys)
                {
                    IComponent component = null;

                    // Get reference to the bond application component to be deleted.
                    // Need to get this in order to be able to get a ref to the component that has the application number key value.
                    oBond.BondApplications.FindByKey(iBondApplKey, ref component);

                    if (component != null)
                    {
                        IBondApplication oBondAppl = (IBondApplication)component;
                        bool isDeleteValid = true;

                        #region Check For Active Transactions

                        // Check if there any open bond transactions for IBondApplication about to be deleted.
                        foreach (IBondTransaction oBondTran in oBond.BondTransactions)
                        {
                            if (oBondTran.Application.ApplicationKey == oBondAppl.Application.ApplicationKey)
                            {
                                isDeleteValid = false;
                                break;
                            }
                        }

                        #endregion Check For Active Transactions

                        if (isDeleteValid)
                        {
                            // A fresh component is loaded by key so the delete runs on a record
                            // read from storage, not on the collection entry.
                            IBondApplication oApplication = (IBondApplication)NewComponent("Welririx.CDR.BondApplication");

                            if (oApplication != null)
                            {
                                oApplication.BondApplicationKey = iBondApplKey;
                                oApplication.LoadByKey();
                                // The entry leaves the in-memory collection only once the stored
                                // record is deleted.
                                Result deleteResult = oApplication.DeleteBondApplication();
                                result += deleteResult;
                                if (deleteResult.IsSuccess)
                                {
                                    result += oBond.BondApplications.RemoveByKey(iBondApplKey);
                                }
                            }
                            else
                            {
                                result += new Result(this,
                                    ResultCodesApplet.ComponentIsNull,
                                    ResultSeverity.Error,
                                    "New Bond Application was null.");
                            }
                        }
                        else
                        {
                            // Set an error if we are unable to delete the BondApplication because of an existing transaction.
                            string errorMessage = null;
                            Result messageResult = LoadLocalString(ref errorMessage, "ApplicationUsedByTransaction");
                            result += messageResult;

                            if (messageResult.IsSuccess)
                            {
                                OpenMessageBox(errorMessage);
                            }
                        }
                    }

                    // Refresh the gridstate.
                    oGrid.Refresh(true);
                }
            }

            return result;
        }

        /// <summary>
        /// Behavior method that allow the changing of the CDR View on the fly.
        /// </summary>
        /// <returns>A success/failure result for the behaviour method is returned.</returns>
        public Result OnApplicationCDRChange()
        {
            Result result = Result.Success;
            string strSelectedDDB = (string)GetControlValueContaining("ddbCDRFam");

            if (strSelectedDDB.Equals("None"))
            {
                result += SwapView("uccApplications", this.PagePath + "/BondBlank.ascx");
            }
            else if (strSelectedDDB.Equals("Building"))
            {
                result += SwapView("uccApplications", this.PagePath + "/BondTransactionEditorBldgSwap.ascx");
            }
            else if (strSelectedDDB.Equals("Planning"))
            {
                result += SwapView("uccApplications", this.PagePath + "/BondTransactionEditorPlanSwap.ascx");
            }
            else if (strSelectedDDB.Equals("Project"))
            {
                result += SwapView("uccApplications", this.PagePath + "/BondTransactionEditorProjSwap.ascx");
            }
            else if (strSelectedDDB.Equals("Use"))
            {
                result += SwapView("uccApplications", this.PagePath + "/BondTransactionEditorUseSwap.ascx");
            }

            return result;
        }

        /// <summary>
        /// Behavior method that is used to refresh the Bond Applications Grid.
        /// </summary>
        /// <returns>A success/failure result for the behaviour method is returned.</returns>
        public Result UpdateApplicationsGrids()
        {
            Result result = Result.Success;
            
            GridState gridState = (GridState)GetControlValueContaining("gdApplications");

            if (gridState != null)
            {
                result = gridState.Refresh(true);
            }

            return result;
        }

        #endregion BondApplication Applet Business Processing Services

        #region Application Number Zoom Applet Business Processing Services

        /// <summary>
        /// Behaviour Method to handle the zooming of an Application record.
        /// </summary>
        /// <returns>Result</returns>
        public Result OnApNumberZoom(params object[] obj)
        {
            Result result = Result.Success;
            IApplication oApplication = (IApplication)NewComponent("Welririx.CDR.Application");
            string strAppletMoniker = null;

            // obj[0] must be a boxed int ApplicationKey. The application is loaded to learn which
            // family viewer to open.
            oApplication.ApplicationKey = (int)obj[0];
            oApplication.LoadByKey();

            // Each family has its own viewer applet. A family outside these four, such as the
            // unknown application, opens nothing and returns Success.
            switch(oApplication.CDRProductFamily)
            {
                case CDRProductFamily.Building:
                    strAppletMoniker = "Welririx.CDR.Building.BldgApplicationViewerApplet";
                    break;
                case CDRProductFamily.Planning:
                    strAppletMoniker = "Welririx.CDR.Planning.PlanApplicationViewerApplet";
                    break;
                case CDRProductFamily.Project:
                    strAppletMoniker = "Welririx.CDR.Project.ProjApplicationViewerApplet";
                    break;
                case CDRProductFamily.Use:
                    strAppletMoniker = "Welririx.CDR.Use.UseApplicationViewerApplet";
                    break;
            }

            if (strAppletMoniker != null)
            {
                // The viewer gets the family-specific key, not the shared ApplicationKey.
                result += CallChildApplet(strAppletMoniker, null, new object[] { oApplication.CDRProductFamilyApplicationKey });
            }

            return result;
        }

        #endregion Application Number Zoom Applet Business Processing Services

        #region Building Applications Popup Applet

        /// <summary>
        /// Behavior method that handles the invocation of the down arrow
        /// for the Building Application Number Box.
        /// </summary>
        /// <returns>A success/failure result for the behavior method is returned.</returns>
        public Result OnBldgApNo()
        {
            Result result = Result.Success;
            // The popup receives true and the current number text as its two arguments.
            // GetControlValueContaining must not return null here or ToString throws.
            result = CallChildApplet("Welririx.CDR.Building.BldgApplicationsPopupApplet", new EventDelegate(this.OnBldgApNoClosed),
                    new object[] { true, GetControlValueContaining("ebBldgNo").ToString() });
            return result;
        }

        /// <summary>
        /// CallBack Method:  Method gets invoked when the building applications popup applet closes.
        /// Sets control "ebBldgNo" to Application Number.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Result</returns>
        public Result OnBldgApNoClosed(params object[] obj)
        {
            Result result = Result.Success;

            // Set and Update Application Number from the selected grid row.
            if (obj.Length > 0 && obj[0] is GridState)
            {
                GridState gridState = (GridState)obj[0];

                // The grid's SelectedKey is written into the number box. ValidateCDRApplication
                // later looks the application up by that value as its number.
                result += SetControlValue(GetDecoratedName("ebBldgNo"), gridState.SelectedKey);
            }

            return result;
        }

        #endregion Building Applications Popup Applet

        #region Planning Applications Popup Applet

        /// <summary>
        /// Behavior method that handles the invocation of the down arrow
        /// for the Planning Application Number Box.
        /// </summary>
        /// <returns>A success/failure result for the behavior method is returned.</returns>
        public Result OnPlanApNo()
        {
            Result result = Result.Success;
            result = CallChildApplet("Welririx.CDR.Planning.PlanApplicationsPopupApplet", new EventDelegate(this.OnPlanApNoClosed),
                    new object[] { true, GetControlValueContaining("ebPlanNo").ToString() });
            return result;
        }

        /// <summary>
        /// CallBack Method:  Method gets invoked when the planning applications popup applet closes.
        /// Sets control "ebPlanNo" to Application Number.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Result</returns>
        public Result OnPlanApNoClosed(params object[] obj)
        {
            Result result = Result.Success;

            // Set and Update Application Number from the selected grid row.
            if (obj.Length > 0 && obj[0] is GridState)
            {
                GridState gridState = (GridState)obj[0];

                result += SetControlValue(GetDecoratedName("ebPlanNo"), gridState.SelectedKey);
            }

            return result;
        }

        #endregion Planning Applications Popup Applet

        #region Project Applications Popup Applet

        /// <summary>
        /// Behavior method that handles the invocation of the down arrow
        /// for the Project Application Number Box.
        /// </summary>
        /// <returns>A success/failure result for the behavior method is returned.</returns>
        public Result OnProjApNo()
        {
            Result result = Result.Success;
            result = CallChildApplet("Welririx.CDR.Project.ProjApplicationsPopupApplet", new EventDelegate(this.OnProjApNoClosed),
                    new object[] { true, GetControlValueContaining("ebProjNo").ToString() });
            return result;
        }

        /// <summary>
        /// CallBack Method:  Method gets invoked when the project applications popup applet closes.
        /// Sets control "ebProjNo" to Application Number.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Result</returns>
        public Result OnProjApNoClosed(params object[] obj)
        {
            Result result = Result.Success;

            // Set and Update Application Number from the selected grid row.
            if (obj.Length > 0 && obj[0] is GridState)
            {
                GridState gridState = (GridState)obj[0];

                result += SetControlValue(GetDecoratedName("ebProjNo"), gridState.SelectedKey);
            }

            return result;
        }

        #endregion Project Applications Popup Applet

        #region Use Applications Popup Applet

        /// <summary>
        /// Behavior method that handles the invocation of the down arrow
        /// for the Use Application Number Box.
        /// </summary>
        /// <returns>A success/failure result for the behavior method is returned.</returns>
        public Result OnUseApNo()
        {
            Result result = Result.Success;
            result = CallChildApplet("Welririx.CDR.Use.UseApplicationsPopupApplet", new EventDelegate(this.OnUseApNoClosed),
                    new object[] { true, GetControlValueContaining("ebUseNo").ToString() });
            return result;
        }

        /// <summary>
        /// CallBack Method:  Method gets invoked when the use applications popup applet closes.
        /// Sets control "ebUseNo" to Application Number.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Result</returns>
        public Result OnUseApNoClosed(params object[] obj)
        {
            Result result = Result.Success;

            // Set and Update Application Number from the selected grid row.
            if (obj.Length > 0 && obj[0] is GridState)
            {
                GridState gridState = (GridState)obj[0];

                result += SetControlValue(GetDecoratedName("ebUseNo"), gridState.SelectedKey);
            }

            return result;
        }

        #endregion Use Applications Popup Applet

        #region Private Methods

        /// <summary>
        /// Handles the validation of the CDR Product Family values on the BondTransactionEditor.
        /// </summary>
        /// <param name="isValid">Application should be valid.</param>
        /// <param name="transaction">Bond transaction</param>
        /// <returns>The Result of the validity check.</returns>
        private Result ValidateCDRApplication(out bool isValid, IBondTransaction transaction)
        {
            Result result = Result.Success;
            
            // Start out assuming the validity is an error on the CDR Application on the tran page.
            isValid = false;

            // Retrieve the current CDR family for the applicaiton and set it accordingly.
            // Note that we use the UI thinking here and check the value from the screen not the component.
            string strSelectedDDB = (string)GetControlValueContaining("ddbCDRFam");

            // Unknown Application since we chose none.
            if (strSelectedDDB.Equals("None"))
            {
                isValid = true;
                // Key 1 marks the unknown application. OnSaveTransaction skips linking for keys of
                // 1 or less.
                transaction.Application.ApplicationKey = 1;
            }
            // Find Building Application
            else if (strSelectedDDB.Equals("Building"))
            {
                IBuildingApplication oBuildingApp = (IBuildingApplication)NewComponent("Welririx.CDR.Building.BuildingApplication");
				// The box value must be a string, or the cast below throws.
				object obj = GetControlValueContaining("ebBldgNo");

                if (oBuildingApp != null && obj != null)
                {
                    oBuildingApp.ApplicationNumber = (string)obj;
                    // Load finds the application by its number. No data means the number typed or
                    // picked does not exist.
                    result = oBuildingApp.Load();

					if (result.IsNoDataFound)
					{
						isValid = false;

						string errorMessage = "";
						// The validation message is shown only if the text loads. isValid stays
						// false either way, so the save stops.
						result += LoadLocalString(ref errorMessage, "ApplNumInvalid");

						if (result.IsSuccess)
						{
							result += SetValidationMessage(GetDecoratedName("ebBldgNo"), errorMessage);
						}
					}
                    else
                    {
						// The shared ApplicationKey, not the family key, is stored on the
						// transaction.
						transaction.Application.ApplicationKey = oBuildingApp.Application.ApplicationKey;
						isValid = true;
                    }
                }
                else
                {
                    // A missing component or number box is reported as Critical with isValid
                    // false, so the transaction is not saved.
                    result = new Result(this,
                        ResultCodesApplet.ComponentIsNull,
                        ResultSeverity.Critical,
                        "Component or control value was null.");
                } 
            }
            // Find Planning Application
            else if (strSelectedDDB.Equals("Planning"))
            {
                IPlanningApplication oPlanningApp = (IPlanningApplication)NewComponent("Welririx.CDR.Planning.PlanningApplication");
				object obj = GetControlValueContaining("ebPlanNo");

                if (oPlanningApp != null && obj != null)
                {
                    oPlanningApp.ApplicationNumber = (string)obj;
                    result = oPlanningApp.Load();

					if (result.IsNoDataFound)
					{
						isValid = false;

						string errorMessage = "";
						result += LoadLocalString(ref errorMessage, "ApplNumInvalid");

						if (result.IsSuccess)
						{
							result += SetValidationMessage(GetDecoratedName("ebPlanNo"), errorMessage);
						}
					}
					else
					{
						transaction.Application.ApplicationKey = oPlanningApp.Application.ApplicationKey;
						isValid = true;
					}
                }
                else
                {
                    result = new Result(this,
                        ResultCodesApplet.ComponentIsNull,
                        ResultSeverity.Critical,
                        "Component or control value was null.");
                }
            }
            // Find Project Application
            else if (strSelectedDDB.Equals("Project"))
            {
                IProjectApplication oProjectApp = (IProjectApplication)NewComponent("Welririx.CDR.Project.ProjectApplication");
                object obj = GetControlValueContaining("ebProjNo");

				if (oProjectApp != null && obj != null)
                {
                    oProjectApp.ApplicationNumber = (string)obj;
                    result = oProjectApp.Load();

					if (result.IsNoDataFound)
					{
						isValid = false;

						string errorMessage = "";
						result += LoadLocalString(ref errorMessage, "ApplNumInvalid");

						if (result.IsSuccess)
						{
							result += SetValidationMessage(GetDecoratedName("ebProjNo"), errorMessage);
						}
					}
					else
					{
						transaction.Application.ApplicationKey = oProjectApp.Application.ApplicationKey;
						isValid = true;
					}
                }
                else
                {
                    result = new Result(this,
                        ResultCodesApplet.ComponentIsNull,
                        ResultSeverity.Critical,
                        "Component or control value was null.");
                }
            }
            // Find Use Application
            else if (strSelectedDDB.Equals("Use"))
            {
                IUseApplication oUseApp = (IUseApplication)NewComponent("Welririx.CDR.Use.UseApplication");
				object obj = GetControlValueContaining("ebUseNo");

                if (oUseApp != null && obj != null)
                {
                    oUseApp.ApplicationNumber = (string)obj;
                    result = oUseApp.Load();
					
					if (result.IsNoDataFound)
					{
						isValid = false;

						string errorMessage = "";
						result += LoadLocalString(ref errorMessage, "ApplNumInvalid");

						if (result.IsSuccess)
						{
							result += SetValidationMessage(GetDecoratedName("ebUseNo"), errorMessage);
						}
					}
					else
					{
						transaction.Application.ApplicationKey = oUseApp.Application.ApplicationKey;
						isValid = true;
					}
                }
                else
                {
                    result = new Result(this,
                        ResultCodesApplet.ComponentIsNull,
                        ResultSeverity.Critical,
                        "Component or control value was null.");
                }
            }

            return result;
        }

        /// <summary>
        /// Handles the validation of the CDR Product Family values on the BondApplicationEditor.
        /// </summary>
        /// <param name="isValid">Application should be valid.</param>
        /// <param name="application">Bond Application.</param>
        /// <returns>The Result of the validity check.</returns>
        private Result ValidateCDRApplication(out bool isValid, IBondApplication application)
        {
            // Same lookup rules as the transaction overload, plus a refusal when the application
            // is already linked to this bond.
            Result result = Result.Success;
            isValid = false;

            // The bond is read up front for the duplicate check. It must be in CompList whenever a
            // real number is found.
            IBond oBond = (IBond)CompList.GetByID(m_COMPID_Bond);

            // Retrieve the current CDR family for the application and display an error if one was not selected.
            // Note that we use the UI thinking here and check the value from the screen not the component.
            string strSelectedDDB = (string)GetControlValueContaining("ddbCDRFam");

            // Unknown Application since we chose none.
            if (strSelectedDDB.Equals("None"))
            {
                isValid = true;
                // Key 1 stands for "None". OnSaveApplication refuses "None" after this returns
                // valid.
                application.Application.ApplicationKey = 1;
            }
            // Find Building Application
            else if (strSelectedDDB.Equals("Building"))
            {
                IBuildingApplication oBuildingApp = (IBuildingApplication)NewComponent("Welririx.CDR.Building.BuildingApplication");
                object obj = GetControlValueContaining("ebBldgNo");

                if (oBuildingApp != null && obj != null)
                {
                    oBuildingApp.ApplicationNumber = (string)obj;
                    result = oBuildingApp.Load();

                    if (result.IsNoDataFound)
                    {
                        isValid = false;

                        // Display an error message that the application was not found.
                        string errorMessage = "";
                        result += LoadLocalString(ref errorMessage, "ApplNumInvalid");

                        if (result.IsSuccess)
                        {
                            result += SetValidationMessage(GetDecoratedName("ebBldgNo"), errorMessage);
                        }
                    }
                    else
                    {
                        isValid = true;

                        // Make sure the application is not already associated with the bond.
                        foreach (IBondApplication oBondAppl in oBond.BondApplications)
                        {
                            if (oBondAppl.Application.ApplicationKey == oBuildingApp.Application.ApplicationKey)
                            {
                                isValid = false;

                                // Display an error message that the application is already associated.
                                string errorMessage = "";
                                result += LoadLocalString(ref errorMessage, "AlreadyAssociation");

                                if (result.IsSuccess)
                                {
                                    result += SetValidationMessage(GetDecoratedName("ebBldgNo"), errorMessage);
                                }

                                break;
                            }
                        }

                        // The key is written only when no duplicate was found, so a refused save
                        // leaves the component's key unchanged.
                        if (isValid)
                        {
                            application.Application.ApplicationKey = oBuildingApp.Application.ApplicationKey;
                        }                        
                    }
                }
                else
                {
                    result = new Result(this,
                        ResultCodesApplet.ComponentIsNull,
                        ResultSeverity.Critical,
                        "Component or control value was null.");
                }
            }
            // Find Planning Application
            else if (strSelectedDDB.Equals("Planning"))
            {
                IPlanningApplication oPlanningApp = (IPlanningApplication)NewComponent("Welririx.CDR.Planning.PlanningApplication");
                object obj = GetControlValueContaining("ebPlanNo");

                if (oPlanningApp != null && obj != null)
                {
                    oPlanningApp.ApplicationNumber = (string)obj;
                    result = oPlanningApp.Load();

                    if (result.IsNoDataFound)
                    {
                        isValid = false;

                        // Display an error message that the application was not found.
                        string errorMessage = "";
                        result += LoadLocalString(ref errorMessage, "ApplNumInvalid");

                        if (result.IsSuccess)
                        {
                            result += SetValidationMessage(GetDecoratedName("ebPlanNo"), errorMessage);
                        }
                    }
                    else
                    {
                        isValid = true;

                        // Make sure the application is not already associated with the bond.
                        foreach (IBondApplication oBondAppl in oBond.BondApplications)
                        {
                            if (oBondAppl.Application.ApplicationKey == oPlanningApp.Application.ApplicationKey)
                            {
                                isValid = false;

                                // Display an error message that the application is already associated.
                                string errorMessage = "";
                                result += LoadLocalString(ref errorMessage, "AlreadyAssociation");

                                if (result.IsSuccess)
                                {
                                    result += SetValidationMessage(GetDecoratedName("ebPlanNo"), errorMessage);
                                }

                                break;
                            }
                        }

                        if (isValid)
                        {
                            application.Application.ApplicationKey = oPlanningApp.Application.ApplicationKey;
                        }                        
                    }
                }
                else
                {
                    result = new Result(this,
                        ResultCodesApplet.ComponentIsNull,
                        ResultSeverity.Critical,
                        "Component or control value was null.");
                }
            }
            // Find Project Application
            else if (strSelectedDDB.Equals("Project"))
            {
                IProjectApplication oProjectApp = (IProjectApplication)NewComponent("Welririx.CDR.Project.ProjectApplication");
                object obj = GetControlValueContaining("ebProjNo");

                if (oProjectApp != null && obj != null)
                {
                    oProjectApp.ApplicationNumber = (string)obj;
                    result = oProjectApp.Load();

                    if (result.IsNoDataFound)
                    {
                        isValid = false;

                        // Display an error message that the application was not found.
                        string errorMessage = "";
                        result += LoadLocalString(ref errorMessage, "ApplNumInvalid");

                        if (result.IsSuccess)
                        {
                            result += SetValidationMessage(GetDecoratedName("ebProjNo"), errorMessage);
                        }
                    }
                    else
                    {
                        isValid = true;

                        // Make sure the application is not already associated with the bond.
                        foreach (IBondApplication oBondAppl in oBond.BondApplications)
                        {
                            if (oBondAppl.Application.ApplicationKey == oProjectApp.Application.ApplicationKey)
                            {
                                isValid = false;

                                // Display an error message that the application is already associated.
                                string errorMessage = "";
                                result += LoadLocalString(ref errorMessage, "AlreadyAssociation");

                                if (result.IsSuccess)
                                {
                                    result += SetValidationMessage(GetDecoratedName("ebProjNo"), errorMessage);
                                }

                                break;
                            }
                        }

                        if (isValid)
                        {
                            application.Application.ApplicationKey = oProjectApp.Application.ApplicationKey;
                        }

                    }
                }
                else
                {
                    result = new Result(this,
                        ResultCodesApplet.ComponentIsNull,
                        ResultSeverity.Critical,
                        "Component or control value was null.");
                }
            }
            // Find Use Application
            else if (strSelectedDDB.Equals("Use"))
            {
                IUseApplication oUseApp = (IUseApplication)NewComponent("Welririx.CDR.Use.UseApplication");
                object obj = GetControlValueContaining("ebUseNo");

                if (oUseApp != null && obj != null)
                {
                    oUseApp.ApplicationNumber = (string)obj;
                    result = oUseApp.Load();

                    if (result.IsNoDataFound)
                    {
                        isValid = false;

                        // Display an error message that the application was not found.
                        string errorMessage = "";
                        result += LoadLocalString(ref errorMessage, "ApplNumInvalid");

                        if (result.IsSuccess)
                        {
                            result += SetValidationMessage(GetDecoratedName("ebUseNo"), errorMessage);
                        }
                    }
                    else
                    {
                        isValid = true;

                        // Make sure the application is not already associated with the bond.
                        foreach (IBondApplication oBondAppl in oBond.BondApplications)
                        {
                            if (oBondAppl.Application.ApplicationKey == oUseApp.Application.ApplicationKey)
                            {
                                isValid = false;

                                // Display an error message that the application is already associated.
                                string errorMessage = "";
                                result += LoadLocalString(ref errorMessage, "AlreadyAssociation");

                                if (result.IsSuccess)
                                {
                                    result += SetValidationMessage(GetDecoratedName("ebUseNo"), errorMessage);
                                }

                                break;
                            }
                        }

                        if (isValid)
                        {
                            application.Application.ApplicationKey = oUseApp.Application.ApplicationKey;
                        }                        
                    }
                }
                else
                {
                    result = new Result(this,
                        ResultCodesApplet.ComponentIsNull,
                        ResultSeverity.Critical,
                        "Component or control value was null.");
                }
            }

            return result;
        }

        /// <summary>
        /// Does the clean-up in the applet for the cdr application number when decorating.
        /// </summary>
        /// <returns>A success/failure result for the behaviour method is returned.</returns>
        private Result ClearCDRApplications()
        {
            Result result = Result.Success;
            IComponent component = null;

            // Clear the first component.
            component = CompList.GetByID("BuildingApplication");

            if (component != null)
            {
                result += component.Clear();
            }

            // Clear the second component.
            component = CompList.GetByID("PlanningApplication");

            if (component != null)
            {
                result += component.Clear();
            }

            // Clear the third component.
            component = CompList.GetByID("ProjectApplication");

            if (component != null)
            {
                result += component.Clear();
            }

            // Clear the fourth component.
            component = CompList.GetByID("UseApplication");

            if (component != null)
            {
                result += component.Clear();
            }

            return result;
        }

        #endregion Private Methods
    }
}
