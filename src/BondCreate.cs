/*
 * Defines the Create Bond web page. It declares the edit boxes, group boxes, grids, grid columns
 * and navigation bar tied to the page's markup, and on load it only sets the header title.
 */
using System;
using Welririx.UI.Web.Controls;
using Welririx.CDB;
using Welririx.Bizpartner.CDB;
using Welririx.Core.Business;
using Welririx.Core;

namespace Welririx.CDR
{
	public class BondCreate : Page
	{
		protected Welririx.UI.Web.Controls.EditBox ebBondType;
		protected Welririx.UI.Web.Controls.EditBox ebBondClass;
		protected Welririx.UI.Web.Controls.EditBox ebReceivedBy;
		protected Welririx.UI.Web.Controls.EditBox ebReceivedDateTime;
		protected Welririx.UI.Web.Controls.EditBox ebExpireDate;
		protected Welririx.UI.Web.Controls.EditBox ebBondNumber;
		protected Welririx.UI.Web.Controls.EditBox ebPolicyBond;
		protected Welririx.UI.Web.Controls.GroupBox gbInformation;
		protected Welririx.UI.Web.Controls.HTMLComments Comments;
		protected Welririx.UI.Web.Controls.GroupBox gbComments;
        protected GridColumn gcFirstName, gcMiddleName, gcComments;
        protected Grid gdTransactions;
		protected GridColumn gcItemType;
		protected GridColumn gcAmount;
        protected Grid gdApplications;
        protected Grid gdContacts;
		protected GridColumn gcApplComments;
        protected NavigationBar navBar;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// The title is set on every load, postbacks included, because Page_Load does not check
			// for them.
			HeaderTitle = "Create Bond";
		}

		#region Web Form Designer generated code
		/// <summary>
		/// The Load handler is wired before the base OnInit runs, so Page_Load is attached in time
		/// to handle the page's Load event.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
