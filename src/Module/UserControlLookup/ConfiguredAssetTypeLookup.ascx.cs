/*
 * Code-behind base for a lookup user control. It declares protected fields for edit boxes, a
 * search range, labels, grid columns, a grid, a drop-down and other layout controls. During Init
 * it attaches an empty Page_Load handler to the Load event, so loading does no work of its own.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;

namespace Welririx.AssetManagement.AgencyDefined
{
    public abstract class ConfiguredAssetTypeLookup : System.Web.UI.UserControl
    {
        /// <summary>
        /// These are protected, not private, so a derived class can reach them. None is read or set
        /// in this class.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox EBServiceStatus;
        protected Welririx.UI.Web.Controls.EditBox EBMapNo;
        protected Welririx.UI.Web.Controls.EditBox EBLocation;
        protected Welririx.UI.Web.Controls.EditBox EBDistrict;
        protected Welririx.UI.Web.Controls.SearchRange SearchRange1;
        protected Welririx.UI.Web.Controls.Label Label1;
        protected Welririx.UI.Web.Controls.EditBox EBSubArea;
        protected Welririx.UI.Web.Controls.EditBox EBArea;
        protected Welririx.UI.Web.Controls.EditBox ebDescription;
        protected Welririx.UI.Web.Controls.UserControlContainer UserControlContainer2;
        protected Welririx.UI.Web.Controls.Label lblAddress;
        protected Welririx.UI.Web.Controls.GridColumn gridColumn1;
        protected Welririx.UI.Web.Controls.GridColumn gridColumn2;
        protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
        protected Welririx.UI.Web.Controls.SearchGridLayout SearchGridLayout1;
        protected Welririx.UI.Web.Controls.EditBox EBBuildingID;
        protected Welririx.UI.Web.Controls.EditBox EBBuildingType;
        protected Welririx.UI.Web.Controls.GroupBox GBBuildingLookup;
        protected Welririx.UI.Web.Controls.GridMapCoordinatorControl GridMapCoordinatorControl1;
        protected Welririx.UI.Web.Controls.DropDownBox ddbStatus;
        protected Welririx.UI.Web.Controls.Grid gdSearch;

        private void Page_Load(object sender, EventArgs e)
        {

        }

        protected override void OnInit(EventArgs e)
        {
            // The Load handler has to be attached during Init, before Load fires. Otherwise
            // Page_Load would never run for the request.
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

        /// <summary>
        /// The constructor is protected and the class is abstract, so only a derived type can
        /// create an instance.
        /// </summary>
        protected ConfiguredAssetTypeLookup()
        {
        }
    }
}
