/*
 * Provides the Associated Bonds page and the applet that drives it. InitView opens the page
 * window, keeps the access-path prefix in applet state and loads the application by key.
 * InitialLoad then uses that prefix to decide whether the bonds grid allows adding and deleting.
 * Removing bonds deletes each bond application whose key the grid reports as deleted, then reloads
 * the application and refreshes the grid. Adding goes through a bond lookup child applet: the
 * requesting control's ID stays in state until the lookup returns a key to put into that control.
 */
using System;
using Welririx.CDB;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR
{
    public class AssociatedBonds : Page
    {
        protected Grid grBonds;
        protected GridColumn gcBalance, gcKey;
        protected NavigationBar navBar;

        private void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// InitializeComponent runs first, so the title and the Load handler are in place before
        /// base initialization.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.HeaderTitle = "Associated Bonds";
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }


    public class AssociatedBondsApplet : VisualApplet
    {
        protected override string PageUrl
        {
            get { return (PagePath + "/AssociatedBonds.aspx"); }
        }

        public struct ResultCodesApplet
        {
            public static long ComponentIsNull;
        }

        public const string m_COMPID_Application = "Application";
        public const string m_COMPID_BondApplication = "BondApplication";

        /// <summary>
        /// Missing state reads as an empty string, so with no prefix the rights checks ask for
        /// plain "View Bonds/Add" and "View Bonds/Delete".
        /// </summary>
        private string AccessPath
        {
            get { return GetStateValue("AccessPath") != null ? (string)GetStateValue("AccessPath") : ""; }
            set { SaveStateValue("AccessPath", value); }
        }

        private string SourceId
        {
            get { return GetStateValue("SourceId") != null ? (string)GetStateValue("SourceId") : ""; }
            set
            {
                // An empty value removes the state entry instead of storing an empty string; in
                // both cases the getter then returns "".
                if (value.Length > 0)
                    SaveStateValue("SourceId", value);
                else
                    ClearStateValue("SourceId");
            }
        }

        public AssociatedBondsApplet()
        {

        }

        protected override Result SetDefaultValues()
        {
            Result result = base.SetDefaultValues();
            // InitView and OnRemoveBond pass these IDs to CompList.GetByID to find the registered
            // components.
            CompList.Add("Welririx.CDR.Application", m_COMPID_Application);
            CompList.Add("Welririx.CDR.BondApplication", m_COMPID_BondApplication);

            return result;
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            ClearStateValue("AccessPath");
            ClearStateValue("SourceId");
        }

        public Result InitView(int apKey, string accessPath)
        {
            string localValue = "ModalTitle";
            LoadLocalString(ref localValue, "ModalTitle");

            // If no application component is registered, the OpenWindow result is replaced below,
            // so the caller sees only the error result.
            Result result = OpenWindow(PageUrl, 950, 296);
            AccessPath = accessPath;

            IApplication application = (IApplication)CompList.GetByID(m_COMPID_Application);
            if (application != null)
            {
                application.ApplicationKey = apKey;
                application.LoadByKey();
            }
            else
                result = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Application was null from CompList.");

            return result;
        }

        protected override Result InitialLoad()
        {
            Result result = base.InitialLoad();
            Grid grBonds =
                (Grid)FindControl("grBonds");

            if (grBonds != null)
            {
                // Rights are checked under the stored AccessPath, so InitView must have set it
                // before this load for the prefix to take effect.
                grBonds.CanAdd = CurrentUser.HaveAccRight(AccessPath + "View Bonds/Add");
                grBonds.CanDelete = CurrentUser.HaveAccRight(AccessPath + "View Bonds/Delete");
            }

            return result;
        }

        public Result OnRemoveBond()
        {
            Result result = Result.Success;
            GridState gsBonds = (GridState)GetControlValueContaining("grBonds");

            if (gsBonds != null)
            {
                IBondApplication bondApplication = (IBondApplication)NewComponent("Welririx.CDR.BondApplication");
                IApplication app = (IApplication)CompList.GetByID(m_COMPID_Application);

                if (bondApplication != null)
                {
                    // One component instance is reused for every deleted key and is reloaded by
                    // that key before each delete.
                    foreach (int key in gsBonds.DeletedKeys)
                    {
                        bondApplication.BondApplicationKey = key;
                        bondApplication.LoadByKey();
                        Result deleteResult = bondApplication.DeleteBondApplication();
                        if (deleteResult.Code == BondApplication.ApplicationUsedByTransaction)
                        {
                            string message = "ApplicationUsedByTransaction";
                            // A blocked delete gives the outcome of loading the message text, not
                            // the delete failure; other results add up over the keys.
                            deleteResult = LoadLocalString(ref message, "ApplicationUsedByTransaction");
                            if (deleteResult.IsSuccess)
                                OpenMessageBox(message);
                        }
                        result += deleteResult;
                    }
                }

                // The application is reloaded and the grid is refreshed so that both show data
                // from after the deletes.
                if (app != null)
                    app.LoadByKey();

                gsBonds.Refresh(true);
            }

            return result;
        }

        public Result OnBondPopup()
        {
            Result result = Result.Success;
            // The ID of the control that raised the popup is kept in state because the return
            // handler runs later and must know which control to fill.
            SourceId = VContext.SourceID;

            result = CallChildApplet("Welririx.CDR.BondLookupApplet", new EventDelegate(OnBondPopupReturn), new object[] { true, true });
            return result;
        }

        public Result OnBondPopupReturn(params object[] obj)
        {
            Result result = Result.Success;

            // Only an int first argument is accepted. An empty array or any other type leaves the
            // control unchanged and keeps SourceId in state.
            if ((obj.Length > 0) && (obj[0] is int))
            {
                int key = (int)obj[0];
                SetControlValue(SourceId, key);
                SourceId = "";
            }

            return result;
        }
    }
}
