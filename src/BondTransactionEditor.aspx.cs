namespace Welririx.CDR
{
    using System;
    using Welririx.Core;
    using Welririx.UI.Web.Controls;

    /// <summary>
    /// Summary description for BondTransactionEditor.
    /// </summary>
    public class BondTransactionEditor : Page
    {
        #region Constructors and Destructors

        /// <summary>
        /// No setup here. The controls are declared below and filled from the page markup.
        /// </summary>
        public BondTransactionEditor()
        {
        }

        #endregion Constructors and Destructors

        #region Methods

        /// <summary>
        /// 	CODEGEN: This method call is required by the ASP.NET Web
        /// 	Form Designer. 
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // InitializeComponent runs first so the Load handler is attached before base.OnInit
            // continues the page lifecycle.
            this.InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// 	Required method for Designer support - do not modify
        /// 	the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new EventHandler(this.Page_Load);
        }

        private void Page_Load(object sender, EventArgs e)
        {
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// Field names have to match the control IDs in the page markup, or the fields stay null at
        /// runtime.
        /// </summary>
        protected GroupBox gcCDRAppl;
        protected DropDownBox ddbCDRFam;
        protected UserControlContainer uccTransAppl;
        protected GroupBox gbTrans;
        protected DropDownBox DropDownBox1;
        protected EditBox ebAmount;
        protected EditBox edTransType;
        protected EditBox EditBox1;
        protected GroupBox gbComments;
        protected HTMLComments HTMLComments1;
        protected NavigationBar navBar;

        #endregion Fields
    }
}
