using System;
using System.Collections.Generic;
using System.Web;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.AssetManagement;
using Welririx.Core.Data;
using Welririx.Core.AccessControl;
using Welririx.Core.ConfigurationNew;
using Welririx.Core.Attachments;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.AssetManagement;

namespace Welririx.AssetManagement.AgencyDefined
{
	/// <summary>
	/// Represents an applet used to configure and create agency defined asset types.
	/// </summary>
	public class CreateConfiguredAssetTypeApplet : ChildVisualApplet
	{
        /// <summary>
        /// A dictionary of menu path to menu names that lists all the menus that this asset type should appear in.
        /// </summary>
        protected Dictionary<string, string> MenuList = new Dictionary<string, string>();

        /// <summary>
        /// The name of the business object for the agency defined asset type being created.
        /// </summary>
        private const string BO_AssetType = "AssetType";

        /// <summary>
        /// The name of the business object for the collection of parents of the asset type being created.
        /// </summary>
        private const string BO_AssetTypeParentCollection = "ParentsOfAssetType";

        /// <summary>
        /// The name of the business object for the collection of children of the asset type being created.
        /// </summary>
        private const string BO_AssetTypeChildCollection = "ChildrenOfAssetType";

        /// <summary>
        /// The name of the business object for the collection of endpoints of the asset type being created.
        /// </summary>
        private const string BO_AssetTypeEndPointCollection = "EndPointList";

        /// <summary>
        /// The name of the business object for the collection of network endpoints of the asset type being created.
        /// </summary>
        private const string BO_AssetTypeNetworkEndPointCollection = "NetworkEndPointList";

        /// <summary>
        /// ID of the access grouping assigned to the browser node. 0 is assigned to the Agency group.
        /// </summary>
        private const int AgencyAccessGroupKey = 0;

        /// <summary>
        /// The name of the business object for the collection of selected attributes for this asset type.
        /// </summary>
        private const string BO_SelectedAttributeCollection = "SelectedAttributes";

        /// <summary>
        /// The name of the business object for the collection of available attributes for this asset type.
        /// </summary>
        private const string BO_AvailableAttributeCollection = "AvailableAttributes";

        
        /// <summary>
        /// The url of the applet wizard components.
        /// </summary>
        protected override string PageUrl
        {
            get { return base.PagePath  + "/CreateConfiguredAssetType.aspx"; }
        }

        /// <summary>
        /// Save the dictionary holding the menu path and menu names before navigation to attributes list applet.
        /// </summary>
        protected override void SaveStateSettings()
        {
            base.SaveStateSettings();

            // The menu selections are saved here so they survive a trip to another applet and
            // back.
            SaveStateValue("MenuList", MenuList);
        }

        /// <summary>
        /// Retrieve the dictionary holding the menu path and menu names after navigation to attributes list applet.
        /// </summary>
        /// <returns></returns>
        protected override Result RetrieveStateSettings()
        {
            // Depends on SaveStateSettings having stored the dictionary under the same "MenuList"
            // key. If no value was stored, the cast yields null.
            MenuList = (Dictionary<string, string>)GetStateValue("MenuList");
            return base.RetrieveStateSettings();
        }

        /// <summary>
        /// Clean up the dictionary holding the menu path and menu names after attribute selection.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            // The key is removed so a later run of the applet does not start with old menu paths.
            ClearStateValue("MenuList");
        }

        /// <summary>
        /// Initializes default values and loads the business object components used in the applet.
        /// </summary>
        /// <returns>Welririx.Core.Result</returns>
        protected override Result SetDefaultValues()
        {
            Result r = Result.Success;

            r += base.SetDefaultValues();

            // The list is cleared before components are added, so repeated initialization does not
            // leave stale components. The ids given to Add are the keys every GetByID call in this
            // class uses.
            r += CompList.Clear();

            AssetManagementConfig config = AssetType.CreateAssetConfiguration();

            config = config.CreateWritableClone();
            
            // Define the business objects used in this applet.
            IAssetType oAT = NewComponent<IAssetType>();
            IAssetTypeCollection oAssetTypeParentCollection = NewComponent<IAssetTypeCollection>();
            IAssetTypeCollection oAssetTypeChildCollection = NewComponent<IAssetTypeCollection>();
            IAssetTypeCollection oAssetTypeEndPointCollection = NewComponent<IAssetTypeCollection>();
            IAssetTypeCollection oAssetTypeNetworkEndPointCollection = NewComponent<IAssetTypeCollection>();


            // All five components receive the same writable config instance.
            oAT.SetConfiguration(config);
            oAssetTypeParentCollection.SetConfiguration(config);
            oAssetTypeChildCollection.SetConfiguration(config);
            oAssetTypeEndPointCollection.SetConfiguration(config);
            oAssetTypeNetworkEndPointCollection.SetConfiguration(config);

            CompList.Add(oAT, BO_AssetType);
            CompList.Add(oAssetTypeParentCollection, BO_AssetTypeParentCollection);
            CompList.Add(oAssetTypeChildCollection, BO_AssetTypeChildCollection);
            CompList.Add(oAssetTypeEndPointCollection, BO_AssetTypeEndPointCollection);
            CompList.Add(oAssetTypeNetworkEndPointCollection, BO_AssetTypeNetworkEndPointCollection);
            // The two attribute collections are registered by type name rather than as instances,
            // under separate ids.
            CompList.Add("Welririx.AssetManagement.AttributeTypeCollection", BO_AvailableAttributeCollection);
            CompList.Add("Welririx.AssetManagement.AttributeTypeCollection", BO_SelectedAttributeCollection);



            return r;
        }

        /// <summary>
        /// Method used for custom display. This should not be changed. Modifying this method signature and behaviour can result in unexpected behaviour.
        /// </summary>
        /// <returns></returns>
        public override Result InitView()
        {
            Result r = Result.Success;

            r += SetViewPage(PageUrl);
            
            return r;
        }

        /// <summary>
        /// Set the business objects with default values if the applet has just start.
        /// </summary>
        /// <returns></returns>
        protected override Result InitialLoad()
        {
            Result r = Result.Success;
            // The attribute lists are rebuilt only while the wizard is not on its finished page.
            if (!Page.ViewPage.Contains("CreateConfiguredAssetType_finished"))
            {
                r += BuildAttributeList();
            }
            
            // The class is forced after BuildAttributeList, which reads the class from the
            // ddbClass dropdown rather than from this component.
            IAssetType oExistingAT = this.CompList.GetByID(BO_AssetType) as IAssetType;
            oExistingAT.Class = AssetTypeClass.Network;
            
            return r;
        }

        /// <summary>
        /// Subrule executed when the selection of attributes table is inited and shown.
        /// </summary>
        /// <param name="keys">SelectedTabVisible.</param>
        /// <returns></returns>
        public Result Rule_swpAttributes(params object[] keys)
        {
            Result r = Result.Success;
            // keys[0] must be the string id of the tab. The tab is filled before its grids are
            // refreshed.
            r = FillTab(VContext.SourceID, (string)keys[0], PagePath + "/CreateConfiguredAssetType_Attributes.ascx");
            r += RefreshAttributesGrid();
            return r;
        }

        /// <summary>
        /// Subrule executed when the Asset Type Associations table is inited and shown.
        /// </summary>
        /// <param name="keys">SelectedTabVisible.</param>
        /// <returns></returns>
        public Result Rule_swpAssociations(params object[] keys)
        {
            Result r = Result.Success;

            // The viewer name is fixed rather than taken from VContext.SourceID, so this still
            // fills the same viewer when OnAssetTypeClassChange calls it instead of the tab
            // itself.
            r = FillTab("TPViewer", (string)keys[0], PagePath + "/CreateConfiguredAssetType_Associations.ascx");
            RefreshParentTypeDDB();

            RefreshEndPointGridVisibility();

            return r;
        }

        /// <summary>
        /// Subrule executed when the Menus table is inited and shown.
        /// </summary>
        /// <param name="keys">SelectedTabVisible.</param>
        /// <returns></returns>
        public Result Rule_swpMenu(params object[] keys)
        {
            Result r = Result.Success;

            r = FillTab(VContext.SourceID, (string)keys[0], PagePath + "/CreateConfiguredAssetType_Menu.ascx");
            return r;
        }

        /// <summary>
        /// Subrule executed when the UnitType table is inited and shown.
        /// </summary>
        /// <param name="keys">SelectedTabVisible.</param>
        /// <returns></returns>
        public Result Rule_swpUnitTypes(params object[] keys)
        {
            Result r = Result.Success;

            r = FillTab(VContext.SourceID, (string)keys[0], PagePath + "/CreateConfiguredAssetType_UnitType.ascx");
            return r;
        }

        /// <summary>
        /// Subrule executed when the ComponentType table is inited and shown.
        /// </summary>
        /// <param name="keys">SelectedTabVisible.</param>
        /// <returns></returns>
        public Result Rule_swpComponentTypes(params object[] keys)
        {
            Result r = Result.Success;

            r = FillTab(VContext.SourceID, (string)keys[0], PagePath + "/CreateConfiguredAssetType_ComponentType.ascx");
            return r;
        } 

        /// <summary>
        /// Build the list of selected and available attributes for the selected asset type class.
        /// </summary>
        /// <returns></returns>
        public Result BuildAttributeList()
        {
            Result r = Result.Success;

            IAttributeTypeCollection oSelectedAttributesCollection = this.CompList.GetByID(BO_SelectedAttributeCollection) as IAttributeTypeCollection;
            // Both lists are emptied first, so any earlier selection is lost whenever this runs.
            oSelectedAttributesCollection.Clear();

            IAttributeTypeCollection oAvailableAttributesCollection = this.CompList.GetByID(BO_AvailableAttributeCollection) as IAttributeTypeCollection;
            oAvailableAttributesCollection.Clear();

            IAttributeCollection attributes = NewComponent<IAttributeCollection>();
            DBOperativeCollection filters = new DBOperativeCollection();
            // Attributes are filtered by the class in the ddbClass dropdown, using a
            // case-sensitive comparison.
            filters.Add(new IDOperativeByCommonID("AssetManagement", "Attribute.AssetTypeClass", ComparisonOperator.EqualCaseSensitive, GetCurrentAssetTypeClass()));

            r += attributes.Load(filters);

            // When no attributes are found, both lists stay empty and r carries NoDataFound. Each
            // loaded attribute adds its AttributeType without a duplicate check.
            if (r.IsSuccess && !r.IsNoDataFound)
            {
                foreach (IAttribute attr in attributes)
                {
                    oAvailableAttributesCollection.Add(attr.AttributeType);
                }
            }

            return r;
        }

        /// <summary>
        /// Refreshes the grids that contain the selected attributes and those available to be associated with the asset type.
        /// </summary>
        /// <returns></returns>
        public Result RefreshAttributesGrid()
        {
            Result r = Result.Success;

            // Each grid exists only once its tab has been filled, so a missing grid is skipped.
            GridState availableGrid = GetControlValueContaining("gAvailableAttributes") as GridState;
            if (availableGrid != null)
            {
                r += availableGrid.Refresh(true);
                // Selections are cleared after the refresh, so a second click does not act on rows
                // that have already moved.
                r += availableGrid.ClearSelections();
            }

            GridState selectedGrid = GetControlValueContaining("gSelectedAttributes") as GridState;
            if (selectedGrid != null)
            {
                r += selectedGrid.Refresh(true);
                r += selectedGrid.ClearSelections();
            }

            return r;
        }

        /// <summary>
        /// Moves an attribute type from one collection to another.
        /// </summary>
        /// <param name="srcBOAttribute"></param>
        /// <param name="dstBOAttribute"></param>
        /// <param name="attributeName"></param>
        /// <returns></returns>
        public Result MoveAttribute(string srcBOAttribute, string dstBOAttribute, string attributeName)
        {
            Result r = Result.Success;

            // The ids must name AttributeTypeCollection components. An unknown id gives null
            // through the as cast.
            AttributeTypeCollection oDstAttributesCollection = this.CompList.GetByID(dstBOAttribute) as AttributeTypeCollection;
            AttributeTypeCollection oSrcAttributesCollection = this.CompList.GetByID(srcBOAttribute) as AttributeTypeCollection;

            IComponent comp;
            oSrcAttributesCollection.FindByKey(attributeName, out comp); 
        
            // An unknown key changes nothing and still returns Success. The item is added to the
            // target before it is removed from the source.
            if (comp != null)
            {
                oDstAttributesCollection.Add(comp);
                oSrcAttributesCollection.Remove(comp);
            }

            return r;
        }

        /// <summary>
        /// Moves the selected attribute in the availableAttributes grid to the selectedAttribute collection.
        /// </summary>
        /// <returns></returns>
        public Result RuleAddToSelectedAttributes()
        {
            Result r = Result.Success;

            GridState availableGrid = GetControlValueContaining("gAvailableAttributes") as GridState;
            if (availableGrid != null)
            {
                string attributeName;
                foreach (GridState.GridRow gr in availableGrid.SelectedRows)
                {
                    // The code cell's value is the key that FindByKey looks up in the source
                    // collection.
                    attributeName = gr.Cells["gcAvailableCode"].Value.ToString();

                    r += MoveAttribute(BO_AvailableAttributeCollection, BO_SelectedAttributeCollection, attributeName); 
                }
            }
            r += RefreshAttributesGrid();
            return r;
        }

        /// <summary>
        /// Clears all attributes associated with the asset type to AttributeTypeCollection
        /// </summary>
        /// <returns></returns>
        public Result RuleClearSelectedAttributes()
        {
            Result r = Result.Success;

            r += BuildAttributeList();
            r += RefreshAttributesGrid();
            return r;
        }

        /// <summary>
        /// Moves the selected attribute in the selectedAttribute grid to the availableAttributes collection.
        /// </summary>
        /// <returns></returns>
        public Result RuleRemoveFromSelectedAttributes()
        {
            Result r = Result.Success;

            GridState selectedGrid = GetControlValueContaining("gSelectedAttributes") as GridState;
            if (selectedGrid != null)
            {
                string attributeName;
                foreach (GridState.GridRow gr in selectedGrid.SelectedRows)
                {
                    attributeName = gr.Cells["gcSelectedCode"].Value.ToString();
                    r += MoveAttribute(BO_SelectedAttributeCollection, BO_AvailableAttributeCollection,  attributeName);
                }
            }
            r += RefreshAttributesGrid();
            return r;
        }

        /// <summary>
        /// Initializes the Add to Menu Popup.
        /// </summary>
        /// <returns></returns>
        public Result OnAddToMenu()
        {
            Result r = Result.Success;

            r += CallChildApplet("Welririx.AssetManagement.AgencyDefined.AssetMenuItemPopupApplet", new EventDelegate(OnReturnFromMenuPopup), null);

            return r;
        }

        /// <summary>
        /// Adds the selected menu in the popup into the grid showing available menu options.
        /// </summary>
        /// <param name="parameters">An array of objects returned from the child applet. This is expected to be the path to the newly selected menu.</param>
        /// <returns></returns>
        public Result OnReturnFromMenuPopup(object[] parameters)
        {
            Result r = Result.Success;
            // Exactly one value is required, and it is the menu path. The path is both key and
            // display text, and a duplicate path is ignored. Both menu popups return here.
            if ((parameters != null) && (parameters.Length == 1))
            {
                String menuPath = parameters[0].ToString();
                if (!MenuList.ContainsKey(menuPath))
                {
                    MenuList.Add(menuPath, menuPath);
                }
                r += RefreshMenuGrid();
            }

            return r;
        }

        /// <summary>
        /// Called when the Delete From Menu button is pressed. Removes the selected menu path from the grid.
        /// </summary>
        /// <returns></returns>
        public Result OnDeleteFromMenu()
        {
            Result r = Result.Success;
            GridState menuState = (GridState)GetControlValueContaining("gMenu");
            // Only the first deleted key is removed. Dictionary.Remove simply returns false for a
            // path that is not in the list, and the grid is rebuilt either way.
            if (menuState != null && menuState.DeletedKeys.Count > 0)
            {
                MenuList.Remove(menuState.DeletedKeys[0].ToString());
            }
            r += RefreshMenuGrid();

            return r;
        }

        /// <summary>
        /// Refresh the grid holding available menu paths for the new asset type.
        /// </summary>
        /// <returns></returns>
        public Result RefreshMenuGrid()
        {
            Result r = Result.Success;

            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("gcItem", typeof(String));

            // The table is rebuilt in full from MenuList each time. Rows follow the dictionary's
            // enumeration order. The column name must match the grid's column id.
            foreach (string gridItem in MenuList.Values)
            {
                dt.Rows.Add(new object[] { gridItem});
            }

            GridState gs = (GridState)GetControlValueContaining("gMenu");
            if (gs != null)
            {
                r += gs.AddData(dt);
            }

            return r;
        }

        /// <summary>
        /// Add the new asset type to the list of asset types that this applet will launch when the menu item is selected.
        /// </summary>
        /// <param name="newType">Configuration of the asset type that was created in the applet.</param>
        /// <returns></returns>
        public Result CreateAssetTypeChoicePageMenu(IAssetType newType)
        {
            Result r = Result.Success;

            foreach (string path in MenuList.Keys)
            {
                // One menu entry is made for each path. A failure is added to r and the remaining
                // paths are still processed.
                r += AssetMenuConfigService.AddAssetTypeToMenuConfig(newType, path, CurrentUser.UserName);
            }

            return r;
        }

        /// <summary>
        /// Initializes the New Menu Choice Popup.
        /// </summary>
        /// <returns></returns>
        public Result RuleCreateNewMenuItem()
        {
            Result r = Result.Success;

            r += CallChildApplet("Welririx.AssetManagement.CreateNewAssetProductFamilyPopupApplet", new EventDelegate(OnReturnFromMenuPopup), null);

            return r;
        }

        /// <summary>
        /// Opens the icon selection popup.
        /// </summary>
        /// <returns></returns>
        public Result OnIconPopup()
        {
            Result r = Result.Success;

            r += CallChildApplet("Welririx.Core.Attachments.ExistingCatalogsPopupApplet", new EventDelegate(OnReturnFromIconPopup));
            
            return r;
        }

        /// <summary>
        /// Called when the icon popup returns selected attachment key.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public Result OnReturnFromIconPopup(object[] parameters)
        {
            Result r = Result.Success;
            IAssetType oAT = this.CompList.GetByID(BO_AssetType) as IAssetType;

            // Only a boxed int key is accepted. Any other return leaves the icon unchanged.
            if (parameters != null && parameters.Length > 0 && parameters[0] is int)
            {
                IAttachment atch = NewComponent<IAttachment>();
                atch.AttachmentKey = Core.Converter.CastToInt(parameters[0]);

                r += atch.LoadByKey();
                if (r.IsSuccess && !r.IsNoDataFound)
                {
                    string localPath = "/" + Welririx.Core.Web.HttpUtility.UrlCombine(atch.Catalog.ThumbnailPath, atch.ThumbFile);
                    
                    string url = "/" + Welririx.Core.Web.HttpUtility.UrlCombine(atch.Catalog.URIPath, atch.AttachmentID);

                    // When URIPath already ends in a slash or backslash, it is joined by plain
                    // concatenation instead of UrlCombine, and "/" is added only if it is missing.
                    // For example, "images/" and "a.png" give "/images/a.png".
                    if (atch.Catalog.URIPath.EndsWith("/") | atch.Catalog.URIPath.EndsWith("\\"))
                    {
                        url = atch.Catalog.URIPath + atch.AttachmentID;
                        if (!atch.Catalog.URIPath.StartsWith("/"))
                        {
                            url = '/' + url;
                        }
                    }
                    // A thumbnail file containing "_tng." makes the full attachment URL the icon.
                    // Otherwise the thumbnail path is used.
                    if (atch.ThumbFile.Contains("_tng."))
                    {
                        oAT.AssetTypeConfiguration.BrowserNode.TreeIcon = url;
                    }
                    else
                    {
                        oAT.AssetTypeConfiguration.BrowserNode.TreeIcon = localPath;   
                    }
                    // The chosen icon is copied back into the text box, so the box and the browser
                    // node stay the same.
                    r += SetControlValueContaining("ebIcon", oAT.AssetTypeConfiguration.BrowserNode.TreeIcon);
                }
            }

            return r;
        }

        /// <summary>
        /// Handles the icon URL changed event, and updates the tree node icon.
        /// </summary>
        /// <returns></returns>
        public Result OnIconChanged()
        {
            Result r = Result.Success;
            
            string icon = this.GetControlValueContaining("ebIcon") as string;
            // An empty or non-string value is ignored, so clearing the box keeps the existing
            // icon.
            if (!String.IsNullOrEmpty(icon))
            {
                IAssetType oAT = this.CompList.GetByID(BO_AssetType) as IAssetType;
                oAT.AssetTypeConfiguration.BrowserNode.TreeIcon = icon;
            }

            return r;
        }

        /// <summary>
        /// Opens the Asset Type Popup in Select Many Mode, so that Child Asset Type(s) can be chosen.
        /// </summary>
        /// <returns></returns>
        public Result OnChildAssetTypePopup()
        {
            Result r = Result.Success;

            r += CallChildApplet("Welririx.AssetManagement.AssetTypePopupApplet", new EventDelegate(OnReturnFromChildAssetTypePopup));

            return r;
        }

        /// <summary>
        /// Called when the Child Asset Type Popup returns.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public Result OnReturnFromChildAssetTypePopup(object[] parameters)
        {
            Result r = Result.Success;

            if (parameters != null && parameters.Length > 0 && parameters[0] is GridState)
            {
                GridState gridState = (GridState)parameters[0];

                foreach (GridState.GridRow gr in gridState.SelectedRows)
                {
                    // The key is read from the column whose internal id is "AssetType", the same
                    // string as BO_AssetType.
                    int assetTypeKey = Core.Converter.CastToInt(gr.Cells.GetByInternalColumnID(BO_AssetType).Value);

                    r += AddAssetTypeToCollection(assetTypeKey, BO_AssetTypeChildCollection);
                }

                // The grid is refreshed once, after every selected row has been added.
                r += RefreshChildList();
            }

            return r;
        }

        /// <summary>
        /// Removes the selected child asset type from the child list.
        /// </summary>
        /// <returns></returns>
        public Result OnRemoveAssetTypeFromChildList()
        {
            Result r = Result.Success;

            GridState gs = (GridState)GetControlValueContaining("gChildOfAssetType");
            if (gs != null && gs.DeletedKeys.Count > 0)
            {
                // Only the first deleted key is handled, so each call removes one row at most.
                int assetTypeKey = Core.Converter.CastToInt(gs.DeletedKeys[0]);
                IAssetTypeCollection otype = this.CompList.GetByID(BO_AssetTypeChildCollection) as IAssetTypeCollection;
                otype.RemoveByKey(assetTypeKey);

                r += RefreshChildList();
            }

            return r;
        }

        /// <summary>
        /// Refreshes the grid that contains the child AssetTypes.
        /// </summary>
        /// <returns></returns>
        public Result RefreshChildList()
        {
            Result r = Result.Success;

            GridState gs = (GridState)GetControlValueContaining("gChildOfAssetType");
            if (gs != null)
            {
                gs.Refresh(true);
            }

            return r;
        }

        /// <summary>
        /// Opens the Asset Type Popup in Select Many Mode, so that parent Asset Type(s) can be chosen.
        /// </summary>
        /// <returns></returns>
        public Result OnParentAssetTypePopup()
        {
            Result r = Result.Success;

            r += CallChildApplet("Welririx.AssetManagement.AssetTypePopupApplet", new EventDelegate(OnReturnFromParentAssetTypePopup));

            return r;
        }

        /// <summary>
        /// Copies the selected parent asset types into the defined components collection.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public Result OnReturnFromParentAssetTypePopup(object[] parameters)
        {
            Result r = Result.Success;

            if (parameters != null && parameters.Length > 0 && parameters[0] is GridState)
            {
                GridState gridState = (GridState)parameters[0];

                foreach (GridState.GridRow gr in gridState.SelectedRows)
                {
                    int assetTypeKey = Core.Converter.CastToInt(gr.Cells.GetByInternalColumnID(BO_AssetType).Value);

                    r += AddAssetTypeToCollection(assetTypeKey, BO_AssetTypeParentCollection);
                }

                r += RefreshParentList();
            }

            return r;
        }

        /// <summary>
        /// Called when the Remove Assettype From Parentlist button was pressed.  Removes the associated asset type from the parent list.
        /// </summary>
        /// <returns></returns>
        public Result OnRemoveAssetTypeFromParentList()
        {
            Result r = Result.Success;

            GridState gs = (GridState)GetControlValueContaining("gParentOfAssetType");
            if (gs != null && gs.DeletedKeys.Count > 0)
            {
                int assetTypeKey = Core.Converter.CastToInt(gs.DeletedKeys[0]);
                IAssetTypeCollection otype = this.CompList.GetByID(BO_AssetTypeParentCollection) as IAssetTypeCollection;
                otype.RemoveByKey(assetTypeKey);

                r += RefreshParentList();
            }

            return r;
        }

        /// <summary>
        /// Refreshes the grid with the parent AssetTypes associated with this asset type.
        /// </summary>
        /// <returns></returns>
        public Result RefreshParentList()
        {
            Result r = Result.Success;

            GridState gs = (GridState)GetControlValueContaining("gParentOfAssetType");
            if (gs != null)
            {
                gs.Refresh(true);
            }

            return r;
        }

        /// <summary>
        /// Opens the Asset Type - End Points Popup in Select Many Mode, so that AssetType EndPoints can be chosen.
        /// </summary>
        /// <returns></returns>
        public Result OnAssetTypeEndPointPopup()
        {
            Result r = Result.Success;
			
            // The boolean argument is the only difference from the network endpoint popup. This
            // call passes true and that one passes false.
            r += CallChildApplet("Welririx.AssetManagement.AgencyDefined.AssetEndPointPopupApplet", new EventDelegate(OnReturnFromEndPointPopup), true);

            return r;
        }

        /// <summary>
        /// Called when the Asset Type EndPoints Popup returns.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public Result OnReturnFromEndPointPopup(object[] parameters)
        {
            Result r = Result.Success;

            if (parameters != null && parameters.Length > 0)
            {
                // parameters[0] must be a GridState. Unlike the child and parent callbacks, there
                // is no type check, so any other value throws here.
                GridState gridState = (GridState)parameters[0];

                foreach (GridState.GridRow gr in gridState.SelectedRows)
                {
                    int assetTypeKey = Core.Converter.CastToInt(gr.Cells.GetByInternalColumnID(BO_AssetType).Value);

                    r += AddAssetTypeToCollection(assetTypeKey, BO_AssetTypeEndPointCollection);
                }

                r += RefreshEndPointList();
            }

            return r;
        }

        /// <summary>
        /// Removes the selected asset type from the end point list.
        /// </summary>
        /// <returns></returns>
        public Result OnRemoveAssetTypeFromEndPoint()
        {
            Result r = Result.Success;

            GridState gs = (GridState)GetControlValueContaining("gEndPointOf");
            if (gs != null && gs.DeletedKeys.Count > 0)
            {
                int assetTypeKey = Core.Converter.CastToInt(gs.DeletedKeys[0]);
                IAssetTypeCollection endpointTypes = this.CompList.GetByID(BO_AssetTypeEndPointCollection) as IAssetTypeCollection;
                endpointTypes.RemoveByKey(assetTypeKey);

                r += RefreshEndPointList();
            }

            return r;
        }


                /// <summary>
        /// Opens the Asset Type - Network End Points Popup in Select Many Mode, so that AssetType Network EndPoints can be chosen.
        /// </summary>
        /// <returns></returns>
        public Result OnNetworkAssetTypeEndPointPopup()
        {
            Result r = Result.Success;

            r += CallChildApplet("Welririx.AssetManagement.AgencyDefined.AssetEndPointPopupApplet", new EventDelegate(OnReturnFromNetworkEndPointPopup), false);

            return r;
        }

        /// <summary>
        /// Called when the Asset Type NetworkEndPoints Popup returns.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public Result OnReturnFromNetworkEndPointPopup(object[] parameters)
        {
            Result r = Result.Success;

            if (parameters != null && parameters.Length > 0)
            {
                GridState gridState = (GridState)parameters[0];

                foreach (GridState.GridRow gr in gridState.SelectedRows)
                {
                    int assetTypeKey = Core.Converter.CastToInt(gr.Cells.GetByInternalColumnID(BO_AssetType).Value);

                    r += AddAssetTypeToCollection(assetTypeKey, BO_AssetTypeNetworkEndPointCollection);
                }

                // The shared refresh redraws both endpoint grids. Either grid can be missing.
                r += RefreshEndPointList();
            }

            return r;
        }

        /// <summary>
        /// Removes the selected asset type from the network end point list.
        /// </summary>
        /// <returns></returns>
        public Result OnRemoveAssetTypeFromNetworkEndPoint()
        {
            Result r = Result.Success;

            GridState gs = (GridState)GetControlValueContaining("gNetworkEndPoints");
            if (gs != null && gs.DeletedKeys.Count > 0)
            {
                int assetTypeKey = Core.Converter.CastToInt(gs.DeletedKeys[0]);
                IAssetTypeCollection networkEndpointTypes = this.CompList.GetByID(BO_AssetTypeNetworkEndPointCollection) as IAssetTypeCollection;
                networkEndpointTypes.RemoveByKey(assetTypeKey);

                r += RefreshEndPointList();
            }

            return r;
        }

        /// <summary>
        /// Refreshes the grid with EndPoints associated with this asset type.
        /// </summary>
        /// <returns></returns>
        public Result RefreshEndPointList()
        {
            Result r = Result.Success;

            GridState gs = (GridState)GetControlValueContaining("gEndPointOf");
            if (gs != null)
            {
                r += gs.Refresh(true);
            }

            gs = (GridState)GetControlValueContaining("gNetworkEndPoints");
            if (gs != null)
            {
                r += gs.Refresh(true);
            }


            return r;
        }

        /// <summary>
        /// Tries to add a selected AssetType to the BO Collection given.
        /// </summary>
        /// <param name="assetTypeKey">The key of the row to add.</param>
        /// <param name="collectionName">The Business Object Collection to add the results to.</param>
        /// <returns></returns>
        private Result AddAssetTypeToCollection(int assetTypeKey, string collectionName)
        {
            Result r = Result.Success;

            IAssetType oNewType = NewComponent<IAssetType>();
            oNewType.AssetType = assetTypeKey;

            // The type is loaded by key so the collection holds a full record. If the load fails
            // or finds no data, nothing is added and r carries that result.
            r += oNewType.LoadByKey();

            if (r.IsSuccess && !r.IsNoDataFound)
            {
                IAssetTypeCollection otypeCollection = this.CompList.GetByID(collectionName) as IAssetTypeCollection;
                IComponent oAT;

                //Find if it is already in the collection
                otypeCollection.FindByKey(oNewType.AssetType, out oAT);

                // The duplicate check means choosing a type that is already listed leaves a single
                // entry.
                if (oAT == null)
                {
                    otypeCollection.Add(oNewType);
                }
            }
            return r;
        }


        /// <summary>
        /// Reads the current asset type class and loads all AssetType records with
        /// the same asset type class.  Adds each asset type to the ddb.
        /// </summary>
        public void RefreshParentTypeDDB()
        {
            AssetTypeClass atClass = GetCurrentAssetTypeClass();

            IAssetType oAT = this.CompList.GetByID(BO_AssetType) as IAssetType;
            // Class is set from the dropdown before GetAvailableParentTypes, so the parent list
            // matches the class currently chosen.
            oAT.Class = atClass;

            Dictionary<string, string> assetTypeCollection = oAT.GetAvailableParentTypes();

            // set up the parent type dropdown box
            String assetTypeDdbName = GetDecoratedName("ddbParentType");
            // The dropdown is cleared before it is refilled, so entries for a previous class do
            // not remain. The decorated name is the control's id on the client side.
            this.Page.AddCommand(new CmdClearDropDownBox(assetTypeDdbName));
            foreach (KeyValuePair<string, string> pair in assetTypeCollection)
            {
                this.Page.AddCommand(new CmdAddDropDownSelection(assetTypeDdbName, pair.Value, pair.Key));
            }
        }

        /// <summary>
        /// Opens the Asset Detail Popup Applet, called from the CreateConfiguredAssetType_Associations.ascx page.
        /// </summary>
        /// <returns></returns>
        public Result OnOpenStructuralDetailPage()
        {
            Result r = Result.Success;

            IAssetType oNewType = this.CompList.GetById<IAssetType>(BO_AssetType);

            // The popup receives the current detail page class, the type key and the component
            // moniker.
            r = CallChildApplet("Welririx.AssetManagement.AssetDetailPagePopupApplet", new EventDelegate(OnReturnFromStructuralDetailPage), oNewType.DetailPageClass, oNewType.AssetType, oNewType.ComponentMoniker);

            return r;
        }

        /// <summary>
        /// Callback function called when the structural detail page has return a value.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public Result OnReturnFromStructuralDetailPage(object[] parameters)
        {
            Result r = Result.Success;

            // parameters must not be null, because Length is read first. It needs at least two
            // entries: a string page class, then a status that can be converted to int.
            if (parameters.Length > 1 && parameters[0] is string)
            {
                int status = Core.Converter.CastToInt(parameters[1]);

                IAssetType oAT = this.CompList.GetById<IAssetType>(BO_AssetType);
                
                // UserChanged and UserChangedSameAsSchedule both take the returned class.
                // ReturnFromLaunch clears it. Any other status leaves it unchanged.
                if (status == (int)AssetDetailPageStatus.UserChanged)
                {
                    oAT.DetailPageClass = parameters[0].ToString();
                }

                if (status == (int)AssetDetailPageStatus.UserChangedSameAsSchedule)
                {
                    oAT.DetailPageClass = parameters[0].ToString();
                }
                
                if (status == (int)AssetDetailPageStatus.ReturnFromLaunch)
                {
                    oAT.DetailPageClass = "";
                }
            }

            return r;
        }

        /// <summary>
        /// Used to respond to a change in the asset type class property.
        /// </summary>
        /// <returns></returns>
        public Result OnAssetTypeClassChange()
        {
            Result r = Result.Success;

            // Rebuilding the list discards every attribute the user had selected, because the old
            // class's attributes may not apply to the new one.
            r += BuildAttributeList();
            r += RefreshAttributesGrid();

            // clear the detailpageclass so the dropdown refreshs correctly
            IAssetType oAT = this.CompList.GetByID(BO_AssetType) as IAssetType;
            oAT.DetailPageClass = "";

            // This runs last so that the parent dropdown is rebuilt for the new class. It also
            // clears any endpoint collection that does not match the new class.
            r += Rule_swpAssociations("tpAssociations");

            return r;
        }

        /// <summary>
        /// Used to show or hide the simple and netowrk asset type end point grids.
        /// </summary>
        private void RefreshEndPointGridVisibility()
        {
            RefreshSimpleEndPointGridVisibility();
            RefreshNetworkEndPointGridVisibility();
        }

        /// <summary>
        /// Clears the simple endpoint collection if the asset type class is not simple
        /// </summary>
        private void RefreshSimpleEndPointGridVisibility()
        {
            AssetTypeClass atClass = GetCurrentAssetTypeClass();
            Grid endPointGrid = (Grid)this.FindControl("gEndPointOf");

            if (endPointGrid != null)
            {
                // Only the Simple class makes the endpoint grid viewable, using the agency access
                // group 0. Any other class empties the collection, so endpoints picked under an
                // earlier class are not saved. If the grid is absent, nothing happens.
                if (atClass == AssetTypeClass.Simple)
                {
                    endPointGrid.ViewAccessID = AgencyAccessGroupKey;
                }
                else
                {
                    IAssetTypeCollection oAssetTypeEndPointCollection = this.CompList.GetByID(BO_AssetTypeEndPointCollection) as IAssetTypeCollection;
                    oAssetTypeEndPointCollection.Clear();
                }
            }
        }

        /// <summary>
        /// Clears the network endpoint collection if the asset type class is not network
        /// </summary>
        private void RefreshNetworkEndPointGridVisibility()
        {
            AssetTypeClass atClass = GetCurrentAssetTypeClass();
            Grid netEndPointGrid = (Grid)this.FindControl("gNetworkEndPoints");

            if (netEndPointGrid != null)
            {
                // Same rule as the simple grid, for the Network class. Any other class empties the
                // network endpoint collection.
                if (atClass == AssetTypeClass.Network)
                {
                    netEndPointGrid.ViewAccessID = AgencyAccessGroupKey;
                }
                else
                {
                    IAssetTypeCollection oAssetNetworkTypeEndPointCollection = this.CompList.GetByID(BO_AssetTypeNetworkEndPointCollection) as IAssetTypeCollection;
                    oAssetNetworkTypeEndPointCollection.Clear();
                }
            }
        }

        /// <summary>
        /// This reads the current value of the asset type class dropdown box
        /// </summary>
        /// <returns>Returns the asset type class that is selected.</returns>
        private AssetTypeClass GetCurrentAssetTypeClass()
        {
            object oClassName = this.GetControlValueContaining("ddbClass");
            // The dropdown value's text must name an AssetTypeClass member. A null control value
            // throws at ToString.
            return Core.Configuration.EnumerationUtil.GetValue<AssetTypeClass>(oClassName.ToString());
        }

      /// <summary>
        /// This reads the current value of the parent asset type dropdown box
        /// </summary>
        /// <returns>Returns a string that is the fully qualified parent asset type name - including the namespace. </returns>
        private string GetCurrentParentType()
        {
            string parentType = "";

            object oParentType = this.GetControlValueContaining("ddbParentType");

            // Returns an empty string when nothing is selected or the value is not a string. That
            // empty string is then written to AssetTypeConfiguration.Key on save.
            if (oParentType is string)
            {
                parentType = oParentType.ToString();
            }

            return parentType;
        }

      /// <summary>
      /// Opens the asset type infoviewer gadget
      /// </summary>
      /// <returns></returns>
      public Result OnOpenInfoviewer()
      {
          Result r = Result.Success;
          IAssetType oNewType = this.CompList.GetByID(BO_AssetType) as IAssetType;

          // No callback is registered, so nothing returned by the infoviewer is applied here.
          r = CallChildApplet("Welririx.AssetManagement.AgencyDefined.ConfiguredAssetTypeInfoviewerApplet", null, oNewType.AssetType);

          return r;
      }

      /// <summary>
      /// Adds every type held in the child collection to oAT as a child. An empty collection adds
      /// nothing, and the result is always Success.
      /// </summary>
      public Result AddChildListAssociations(ref IAssetType oAT)
        {
            Result r = Result.Success;

            IAssetTypeCollection oAssetTypeChildCollection = this.CompList.GetByID(BO_AssetTypeChildCollection) as IAssetTypeCollection;
            foreach (IAssetType oChildAT in oAssetTypeChildCollection)
            {
                oAT.AddChild(oChildAT);
            }

            return r;
        }

        /// <summary>
        /// Validates the component properties and saves the new component to the database.
        /// </summary>
        /// <returns></returns>
        public Result OnSaveAssetType()
        {
            Result r = Result.Success;

            // Fetch the current component.
            IAssetType oAT = (IAssetType)this.CompList.GetByID(BO_AssetType);

            // Class and parent type are read from the dropdowns at save time, so the Network class
            // set in InitialLoad never reaches the database unless the dropdown also holds
            // Network.
            oAT.Class = GetCurrentAssetTypeClass();
            oAT.AssetTypeConfiguration.Key = GetCurrentParentType();

            r += AddChildListAssociations(ref oAT);

            // Attributes must be added to the configuration before adding the component 
            IAttributeTypeCollection oSelectedAttributesCollection = this.CompList.GetByID(BO_SelectedAttributeCollection) as IAttributeTypeCollection;
            r += oAT.AddAttributes(oSelectedAttributesCollection);

            //tell the system to save the Parent and Child collections
            oAT.ProcessCollectionsRecursively = true;
            // Children and attributes are attached before Add, so they are written with the new
            // record; endpoint and parent links are made only after Add succeeds.
            r += oAT.Add();

            if (r.IsSuccess)
            {
                IAssetTypeCollection oAssetTypeEndPointCollection = this.CompList.GetByID(BO_AssetTypeEndPointCollection) as IAssetTypeCollection;
                // Endpoint lists, network endpoint lists and parent links are applied only after
                // Add has succeeded, and the Update below saves those changes to the newly added
                // type.
                oAssetTypeEndPointCollection.AddToAssetTypeLists(oAT);

                IAssetTypeCollection oAssetTypeNetworkEndPointCollection = this.CompList.GetByID(BO_AssetTypeNetworkEndPointCollection) as IAssetTypeCollection;
                oAT.AddToNetworkEndPointList(oAssetTypeNetworkEndPointCollection);
                
                //add the new child to the children of the selected parent component types.
                IAssetTypeCollection oAssetTypeParentCollection = this.CompList.GetByID(BO_AssetTypeParentCollection) as IAssetTypeCollection;
                oAssetTypeParentCollection.AddChildAssetTypeToParents(oAT);
                if (r.IsSuccess)
                {
                    r += oAT.Update();
                }
                // Menu entries are attempted even if Update failed. The finished page is shown
                // only when every step so far succeeded, and InitialLoad checks for that page.
                r += CreateAssetTypeChoicePageMenu(oAT);

                if (r.IsSuccess)
                {
                    r += SetViewPage(PagePath + "/CreateConfiguredAssetType_finished.aspx");
                }
            }
            else if (r.Code == 6011)
            {
                string strMessage = LoadLocalString("NameAlreadyExists");
                r = SetValidationMessage("ebName", strMessage);
            }
            return r;
        }
	}
}
