/*
 * Drives a bond search screen on top of SearchApplet, opening the BondLookup user control in
 * either a popup selection mode or a direct management mode. The mode is kept in applet state
 * under "IsPopupSearch": InitView(modal, isPopupSearch) saves it, InitialLoad reads it to rebuild
 * the navigation bar or to switch off grid double-click, and CleanUpStateSettings clears it.
 * PerformSearch turns an application number typed for a chosen product family into a list of
 * application keys and filters bonds on them through the base search. Deleting goes through a
 * Yes/No message box whose answer reaches ConfirmBondInput, which removes contacts, transactions
 * and applications before the bond and then re-runs the search.
 */
namespace Welririx.CDR
{
	using System;
	using System.Data;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.Data;
	using Welririx.Core.Data.Paging;
	using Welririx.Search;
	using Welririx.UI.Web.ClientScript;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;

	/// <summary>
	/// Summary description for BondLookupApplet.
	/// </summary>
	public class BondLookupApplet : SearchApplet
	{
        public BondLookupApplet()
		{
		}

        /// <summary>
        /// Remove any properties taht are stored as part of the applet
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // The base cleanup runs first, then the popup flag is dropped, so a later InitView
            // without an isPopupSearch argument reads false and opens in management mode.
            base.CleanUpStateSettings();
            this.ClearStateValue("IsPopupSearch");
        }

        #region Accessors

        /// <summary>
        /// Store the value that will determine whether this is used from the bond search Popup
        /// </summary>
        private bool IsPopupSearch
        {
            get
            {
                // The null test has to come first because an unset state value cannot be unboxed
                // to bool; a missing value therefore counts as false.
                if ((this.GetStateValue("IsPopupSearch") != null) && (bool) this.GetStateValue("IsPopupSearch"))
                {
                    return true;
                }

                return false;
            }
            set { this.SaveStateValue("IsPopupSearch", value); }
        }

        #endregion Accessors


        #region Public Methods and Operators
        /// <summary>
        /// 	InitView opens the initial view with the provided user control.
        /// </summary>
        public override Result InitView()
		{
                              // This overload does not touch the IsPopupSearch flag, so the screen
                              // mode comes from whatever is already stored in state.
                              return this.InitView(false, PagePath + "/BondLookup.ascx");
		}

		/// <summary>
		/// 	InitView opens the initial view with the provided user control.
		/// </summary>
		public Result InitView(bool modal)
		{
             return this.InitView(modal, true, PagePath + "/BondLookup.ascx");
		}

        /// <summary>
        /// This will open the search applet for use in the best search window
        /// </summary>
        /// <param name="modal">
        /// whether this is modeless or modal
        /// </param>
        /// <param name="isPopupSearch">
        /// whether this is to be opened in the popup search client script code
        /// </param>
        /// <returns>
        /// 
        /// </returns>
        public Result InitView(bool modal, bool isPopupSearch)
        {
            // InitialLoad chooses the screen mode from this flag, so it is saved before the view
            // is opened.
            this.IsPopupSearch = isPopupSearch;
            return this.InitView(modal);
        }


        #endregion Public Methods and Operators

        #region Methods

        /// <summary>
        /// Adjusts the controls for the current mode first and calls the base load last. The
        /// Success set at the start is always replaced by the base result.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;
            if (this.IsPopupSearch)
            {
                // Build up a new navigation bar for the popup search
			    NavigationBar navigationBar = (NavigationBar)this.FindControl("navBar");
                if (navigationBar != null)
                {
                    // The bar is emptied so that it holds only the five buttons added below, in
                    // this order: search, select, recent, clear, cancel.
                    navigationBar.Items.Clear();
                    
                    Button btnSearch = new Button();
                    btnSearch.PredefinedType = Button.PredefinedButtons.QuickSearch;
                    // The rule ids "PerformSearch" and "SelectBond" match the names of public
                    // methods in this class. Recent and Cancel below get no rule id.
                    btnSearch.ClickRuleId = "PerformSearch";
                    navigationBar.Items.Add(btnSearch);

                    Button btnSelect = new Button();
                    btnSelect.PredefinedType = Button.PredefinedButtons.Select;
                    btnSelect.ClickRuleId = "SelectBond";
                    navigationBar.Items.Add(btnSelect);

                  

                    Button btnRecent = new Button();
                    btnRecent.PredefinedType = Button.PredefinedButtons.Recent;
                    navigationBar.Items.Add(btnRecent);

                    Button btnClear = new Button();
                    btnClear.PredefinedType = Button.PredefinedButtons.ClearForm;
                    btnClear.ClickRuleId = "ClearForm";
                    navigationBar.Items.Add(btnClear);

                    Button btnCancel = new Button();
                    btnCancel.PredefinedType = Button.PredefinedButtons.Cancel;
                    navigationBar.Items.Add(btnCancel);

                }

            }
            else // used for managing bonds directly
            {
                // Only reached when the flag is false or unset.
                Grid gdSearch = (Grid)this.FindControl("gdSearch");
                if (gdSearch != null)
                {
                    // Remove the edit click event
                    gdSearch.OnDoubleClickRuleId = "";
                }
            }

            // Runs in both modes, after the mode-specific changes.
            result = base.InitialLoad();
		
            return result;
        }


        /// <summary>
        ///		PerformSearch is called to to Search bonds.
        /// </summary>
        /// <remarks>
        /// Modified to enable searching against the cdr application.  
        /// </remarks>
        public override Result PerformSearch()
        {
            Result result = Result.Success;

            // Both values are read as strings. When either is null, the else branch runs the plain
            // base search with no application filter.
            string famKey = (string)GetControlValueContaining("ddCDRType");
            string appNo = (string)GetControlValueContaining("ebCDRNumber");

            if (CurrentUser.GetProvider().PlatformVendor == PlatformVendor.Oracle)
            {
                // Can't search with distinct when using long text fields
                ApplyDistinctIfNeeded = false;
            }


            if (appNo != null && famKey != null)
            {
                // Family key "0" together with a typed number is rejected: the number cannot be
                // looked up without a family, so a localized message is attached to ddCDRType and
                // no search runs.
                if (famKey.Equals("0") && appNo.Length > 0)
                {
                    string szErrorMessage = "SelectProductFamily";
                    LoadLocalString(ref szErrorMessage, "SelectProductFamily");

                    result = SetValidationMessage(GetDecoratedName("ddCDRType"), szErrorMessage);
                }
                else
                {
                    DBOperativeCollection dboWhereCollection = new DBOperativeCollection();

                    string applications = "";
                    DataSetPager pager = null;
                    SqlBuilder sb = new SqlBuilder(CurrentUser.GetProvider());
                    // Family keys "7", "3", "8" and "2" each pick one table: building, planning,
                    // project and use applications. The tests are separate ifs, but famKey holds
                    // one value, so at most one runs, and any other key leaves applications empty.
                    if (famKey.Equals("7"))
                    {
                        sb.InitializeQuery();
                        sb.AddTableToQuery("CDR.Building", "BuildingApplication");
                        // Selects the Application key of each row whose ApplicationNumber matches
                        // appNo under the In comparison.
                        sb.AddSelectOperativeByCommonID(new IDOperativeByCommonID("CDR.Building", "BuildingApplication.Application"));

                        sb.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID("CDR.Building",
                                                                       "BuildingApplication.ApplicationNumber",
                                                                       ComparisonOperator.In, appNo));

                        sb.ExecuteSql(ref pager);
                        // The counter only marks the first row, so commas fall between keys; rows
                        // 12, 15 and 20 give "12,15,20".
                        int i = 0;
                        foreach (DataRow drApplicationRow in pager.Tables[0].Rows)
                        {
                            if (i == 0)
                            {
                                applications += drApplicationRow[0].ToString();
                                i++;
                            }
                            else
                            {
                                applications = applications + "," + drApplicationRow[0].ToString();
                            }
                        }
                    }
                    if (famKey.Equals("3"))
                    {
                        // Same steps as the building branch, against the planning application
                        // table.
                        sb.InitializeQuery();
                        sb.AddTableToQuery("CDR.Planning", "PlanningApplication");
                        sb.AddSelectOperativeByCommonID(new IDOperativeByCommonID("CDR.Planning", "PlanningApplication.Application"));

                        sb.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID("CDR.Planning",
                                                                       "PlanningApplication.ApplicationNumber",

                                                                       ComparisonOperator.In, appNo));

                        sb.ExecuteSql(ref pager);
                        int i = 0;
                        foreach (DataRow drApplicationRow in pager.Tables[0].Rows)
                        {
                            if (i == 0)
                            {
                                applications = applications + drApplicationRow[0].ToString();
                                i++;
                            }
                            else
                            {
                                applications = applications + "," + drApplicationRow[0].ToString();
                            }
                        }
                    }
                    if (famKey.Equals("8"))
                    {
                        // Same steps, against the project application table.
                        sb.InitializeQuery();
                        sb.AddTableToQuery("CDR.Project", "ProjectApplication");
                        sb.AddSelectOperativeByCommonID(new IDOperativeByCommonID("CDR.Project", "ProjectApplication.Application"));

                        sb.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID("CDR.Project",
                                                                       "ProjectApplication.ApplicationNumber",
                                                                       ComparisonOperator.In, appNo));

                        sb.ExecuteSql(ref pager);
                        int i = 0;
                        foreach (DataRow drApplicationRow in pager.Tables[0].Rows)
                        {
                            if (i == 0)
                            {
                                applications = applications + drApplicationRow[0].ToString();
                                i++;
                            }
                            else
                            {
                                applications = applications + "," + drApplicationRow[0].ToString();
                            }
                        }
                    }
                    if (famKey.Equals("2"))
                    {
                        // Same steps, against the use application table.
                        sb.InitializeQuery();
                        sb.AddTableToQuery("CDR.Use", "UseApplication");
                        sb.AddSelectOperativeByCommonID(new IDOperativeByCommonID("CDR.Use", "UseApplication.Application"));

                        sb.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID("CDR.Use",
                                                                       "UseApplication.ApplicationNumber",
                                                                       ComparisonOperator.In, appNo));

                        sb.ExecuteSql(ref pager);
                        int i = 0;
                        foreach (DataRow drApplicationRow in pager.Tables[0].Rows)
                        {
                            if (i == 0)
                            {
                                applications = applications + drApplicationRow[0].ToString();
                                i++;
                            }
                            else
                            {
                                applications = applications + "," + drApplicationRow[0].ToString();
                            }
                        }
                    }
                    // A typed number that matched nothing, or a family with no lookup table, still
                    // gets a key list. Without it the empty string would skip the filter below and
                    // the search would not be narrowed by application.
                    if (applications.Length == 0 && appNo.Length > 0)
                    {
                        applications = "1";
                    }
                    if (applications.Length > 0)
                    {
                        // Builds a raw SQL fragment that starts with "and" and holds the keys as a
                        // comma list; for the rows above it reads "and BondAppl.ApKey in
                        // (12,15,20)".
                        IDOpFreeForm OCFreeForm = new IDOpFreeForm("and BondAppl.ApKey in (" + applications + ")");

                        dboWhereCollection.Add(OCFreeForm);
                    }

                    // With an empty number and a family that has no table the collection stays
                    // empty, so the base search runs without an application filter.
                    result = base.PerformSearch(dboWhereCollection, false);
                }
            }
            else
            {
                
                result = base.PerformSearch();
            }

            // Set on every path, including when validation stopped the search.
            this.IsClean = true;

            return result;
        }

        /// <summary>
        /// Before an attempt to delete the bond a confirmation dialog is displayed
        /// </summary>
        /// <returns>
        /// result
        /// </returns>
        public Result OnConfirmDeleteBond()
        {
            Result result = Result.Success;

            // The grid value carries the selected row's key, which is used as the bond's primary
            // key.
            GridState gData = (GridState) this.GetControlValueContaining("gdSearch");

            if (gData == null)
            {
                // This should never happen but cannot be sure
                return result;
            }

            const string szMessageCode = "ConfirmDelete";

            // check to see if there is a bond selected
            object passingKey = gData.SelectedKey;
            // A null SelectedKey means no row is selected, so the SelectBondDelete message is
            // shown and nothing is queued for deletion.
            if (passingKey != null)
            {
                string szMessage = szMessageCode;
                // The selected key is passed as a format argument so the confirmation text names
                // the bond.
                this.LoadLocalString(ref szMessage, szMessageCode, new string[]
                                                                       {
                                                                           passingKey.ToString(),
                                                                       });

                // The Yes/No box hands its answer to ConfirmBondInput; no deletion happens in this
                // method.
                result = this.OpenMessageBox(
                    szMessage, 
                    new EventDelegate(this.ConfirmBondInput),
                    CmdShowMessageBox.MessageBoxButton.YesNo);
            }
            else
            {
                string szErrorMessage = "SelectBondDelete";
                this.LoadLocalString(ref szErrorMessage, "SelectBondDelete");

                result = this.OpenMessageBox(szErrorMessage);
            }

            return result;
        }

        /// <summary>
        /// Handles the answer to the delete confirmation and deletes the selected bond with its contacts, transactions and applications
        /// </summary>
        /// <param name="obj">
        /// Arguments passed by the validation delegate
        /// </param>
        public Result ConfirmBondInput(params object[] obj)
        {
            Result result = Result.Success;

            // Yes
            if (obj.Length > 0 && (obj[0].ToString().Equals("Yes")))
            {
                GridState gData = (GridState) this.GetControlValueContaining("gdSearch");
                if (gData != null)
                {
                    // The bond component is created by type name and loaded by the selected key;
                    // if the load fails or finds no data, nothing is deleted.
                    IBond writebond = (IBond) this.NewComponent("Welririx.CDR.Bond");
                    writebond.PrimaryKey = gData.SelectedKey;
                    // Every step is added into result, so the IsSuccess checks below reflect all
                    // earlier steps, not just the last one.
                    result += writebond.LoadByKey();

                    if (result.IsSuccess && !result.IsNoDataFound)
                    {
                        // Delete the bond contacts and transactions
                        foreach (IBondContact contact in writebond.BondContacts)
                        {
                            // Contacts and transactions are removed before the bond. A failed
                            // child deletion is recorded in result but does not stop the loop.
                            result += contact.DeleteBondContact();
                        }

                        foreach (IBondTransaction bondTrans in writebond.BondTransactions)
                        {
                            result += bondTrans.DeleteBondTransaction();
                        }

                        writebond.LoadByKey();
                        // DeleteBondApplications
                        foreach (IBondApplication application in writebond.BondApplications)
                        {
                            // Application links are removed after the reload, still before the
                            // bond itself.
                            result += application.DeleteBondApplication();
                        }

                        // delete the bond
                        if (result.IsSuccess)
                        {
                            // The bond is deleted only if every earlier step succeeded, so a
                            // failed child deletion leaves the bond row in place.
                            result += writebond.DeleteBond();
                        }

                        if (result.IsSuccess)
                        {
                            string szMessage = "DeleteSuccess";
                            // The success message names the deleted key, then the search re-runs
                            // with the current form values so the grid no longer shows the deleted
                            // row.
                            this.LoadLocalString(ref szMessage, "DeleteSuccess", gData.SelectedKey.ToString());
                            result += this.OpenMessageBox(szMessage);

                            // refresh the search
                            result += this.PerformSearch();
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the selected grid key to whatever opened this view modally. If the grid value is
        /// missing, it returns Success without closing; a null SelectedKey is passed on unchanged.
        /// </summary>
        public Result SelectBond(params object[] obj)
        {
            Result result = Result.Success;

            GridState gData = (GridState) this.GetControlValueContaining("gdSearch");
            
            if (gData != null)
            {

                result = CloseModalView(gData.SelectedKey);
               
            }

            return result;
        }

        #endregion Methods
    }
}
