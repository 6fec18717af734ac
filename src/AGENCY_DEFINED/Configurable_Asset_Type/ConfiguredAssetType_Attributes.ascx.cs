namespace Welririx.AssetManagement.AgencyDefined
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using Welririx.UI.Web.Controls;
    
    /// <summary>
    /// Abstract code-behind for the attributes user control. The protected grid and column fields
    /// are bound by ID to controls declared in the markup.
    /// </summary>
    public abstract class ConfiguredAssetType_Attributes : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.GridColumn gdTaskKey;
        
        protected Welririx.UI.Web.Controls.GridColumn gridColumn1;
        
        protected Welririx.UI.Web.Controls.GridColumn gridColumn2;
        
        protected Welririx.UI.Web.Controls.GridColumn gridColumn3;
        
        protected Welririx.UI.Web.Controls.GridColumn gcKey;
        
        protected Welririx.UI.Web.Controls.Grid gWarranty;
        
        protected Welririx.UI.Web.Controls.GridColumn gcComments;
        
        private void Page_Load(object sender, System.EventArgs e)
        {
        }
        
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // Runs after InitializeComponent, so the Load handler is attached during Init and is
            // in place before Load fires.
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
    }
}
