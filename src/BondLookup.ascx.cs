namespace Welririx.CDR
{
    using System;
    using System.Web.UI;
    using Welririx.Core;
    using Welririx.Core.Data;
    using Welririx.Core.Data.Paging;
    using Welririx.UI.Web.Controls;
    
    /// <summary>
    ///	Search form for bonds.
    /// </summary>
    public class BondLookup:System.Web.UI.UserControl
    {
    
		/// <summary>
		/// Empty handler. The control's behaviour comes from the applet that hosts it.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the Load handler is attached before the
		/// control's Load event can fire.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}

		#region  Private Attributes

		/// <summary>
		/// The applet finds these controls by ID ("gdSearch", "navBar", "ddCDRType",
		/// "ebCDRNumber"). Renaming them in the markup stops the applet from finding them.
		/// </summary>
		protected Grid gdSearch;
		protected SearchGridLayout cvDiv;
		protected EditBox ebBondType;
		protected EditBox ebBondClass;
		protected SearchRange srRecievedDate;
		protected EditBox ebReceivedBy;
		protected EditBox ebContCapacity;
		protected EditBox ebLastName;
		protected EditBox ebFirstName;
		protected GroupBox GroupBox1;
		protected DropDownBox ddCDRType;
		protected EditBox ebCDRNumber;
		protected DropDownItem Use;
		protected MenuCommand menuCommand1;
		protected NavigationBar navBar;
		protected SearchRange srBondTrackingNumber;
		#endregion

		#endregion Web Form Designer generated code
    
    }
}
