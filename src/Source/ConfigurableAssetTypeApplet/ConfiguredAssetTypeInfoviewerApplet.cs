/*
 * Shows and edits one configured asset type: its attributes, parent and child associations, end
 * points, menu groupings, tree icon and unit types. CompList holds the asset type and six
 * collections under the BO_ names. SetCompList must rebuild it before InitView or the next and
 * previous buttons load a key, and RefreshAssetTypeInfo then loads the asset and fills each
 * collection and tab. Popup handlers return through EventDelegates. Association changes are saved
 * with Update straight away; attribute, icon and detail-page changes are not followed by Update
 * here, and DefaultUpdateRule saves the asset type. MenuList is carried between requests by the
 * state methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.AssetManagement;
using Welririx.Core.Data;
using Welririx.Core.AccessControl;
using Welririx.Core.Attachments;
using Welririx.Core.Web;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.AssetManagement.AgencyDefined
{
	public class ConfiguredAssetTypeInfoviewerApplet : InfoViewerApplet
	{
		/// <summary>
		/// IDs under which components are registered in CompList and looked up again. BO_AssetType
		/// also names the internal column that the popup grids use to hand back asset type keys.
		/// </summary>
		private const string BO_AssetType = "AssetType";
		private const string BO_SelectedAttributeCollection = "SelectedAttributes";
		private const string BO_AvailableAttributeCollection = "AvailableAttributes";
		private const string BO_AssetTypeParentCollection = "ParentsOfAssetType";
		private const string BO_AssetTypeChildCollection = "ChildrenOfAssetType";
		private const string BO_AssetTypeEndPointCollection = "EndPointList";
		private const string BO_AssetTypeNetworkEndPointCollection = "NetworkEndPointList";

		/// <summary>
		/// Page opened at 900 by 736 by both InitView and ReturnFromCreateConfig.
		/// </summary>
		protected override string PageUrl
		{
			get { return PagePath + "/ConfiguredAssetTypeInfoviewer.aspx"; }
		}

		//Track the StateSettings.
		protected IDictionary<string, string> MenuList = new Dictionary<string, string>();
		
		//##################################################################################################
		// State Retention Methods

		/// <summary>
		/// Saves every variable that has to be retained between requests.
		/// </summary>
		protected override void SaveStateSettings()
		{
			base.SaveStateSettings();
			// RetrieveStateSettings casts this value back to Dictionary<string,string>, so
			// whatever is assigned to MenuList, including the service result in
			// LoadAssetTypeMenuList, must be of that concrete type.
			this.SaveStateValue( "MenuList", MenuList );
		}

		/// <summary>
		/// Called at the beginning of every event from the client, this method should restore any 
		/// State variables that were saved in the SaveStateSettings() method.
		/// </summary>
		/// <returns></returns>
		protected override Welririx.Core.Result RetrieveStateSettings()
		{
			// The cast needs the stored value to be a Dictionary<string,string> as saved by
			// SaveStateSettings.
			this.MenuList = (Dictionary<string,string>)this.GetStateValue( "MenuList" );
			return base.RetrieveStateSettings();
		}

		/// <summary>
		/// Clean up State variables stored in the SaveStateSettings() method.
		/// </summary>
		/// <returns></returns>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			this.ClearStateValue( "MenuList" );
		}

		#region Initialization Methods
		protected override Result SetDefaultValues()
		{
			Result rtnResult = Result.Success;
			rtnResult += base.SetDefaultValues();

			// Runs after the base defaults so the component list always starts from the components
			// built here.
			SetCompList();

			return rtnResult;
		}

		/// <summary>
		/// Clears CompList and registers a fresh asset type and four asset type collections. All
		/// five share one writable clone of a newly created asset configuration, so their edits go
		/// to that clone. Callers rely on this reset to drop every collection and edit left from
		/// the previously shown asset type.
		/// </summary>
		private void SetCompList()
		{
			CompList.Clear();
			AssetManagementConfig config = AssetType.CreateAssetConfiguration();
			// The clone is made once and the same instance is handed to each SetConfiguration call
			// below.
			config = config.CreateWritableClone();

			IAssetType assetType = NewComponent<IAssetType>();
			assetType.SetConfiguration(config);

			IAssetTypeCollection parentsOfAssetType = NewComponent<IAssetTypeCollection>();
			parentsOfAssetType.SetConfiguration(config);
			IAssetTypeCollection childrenOfAssetType = NewComponent<IAssetTypeCollection>();
			childrenOfAssetType.SetConfiguration(config);
			IAssetTypeCollection endPointList = NewComponent<IAssetTypeCollection>();
			endPointList.SetConfiguration(config);
			IAssetTypeCollection networkEndPointList = NewComponent<IAssetTypeCollection>();
			networkEndPointList.SetConfiguration(config);

			CompList.Add(assetType, BO_AssetType);
			CompList.Add(parentsOfAssetType, BO_AssetTypeParentCollection);
			CompList.Add(childrenOfAssetType, BO_AssetTypeChildCollection);
			CompList.Add(endPointList, BO_AssetTypeEndPointCollection);
			CompList.Add(networkEndPointList, BO_AssetTypeNetworkEndPointCollection);

			// The two attribute collections are registered by full type name and get no
			// configuration. BuildAttributeList later fetches them back by
			// BO_AvailableAttributeCollection and BO_SelectedAttributeCollection.
			CompList.Add("Welririx.AssetManagement.AttributeTypeCollection", BO_AvailableAttributeCollection);
			CompList.Add("Welririx.AssetManagement.AttributeTypeCollection", BO_SelectedAttributeCollection);

		}

		/// <summary>
		/// Loads the asset type by key, then checks its configuration file before opening the page.
		/// For code 2656999 the repair applet is called with RepairType.MissingConfig, and for
		/// 2656998 with RepairType.NameMisMatch; both return to ReturnFromCreateConfig. Any other
		/// code opens the viewer window.
		/// </summary>
		public Result InitView(int AssetTypeKey)
		{
			Result rtnResult = Result.Success;
			rtnResult += base.InitInfoViewer(AssetTypeKey, BO_AssetType);

			IAssetType assetType = CompList.GetByID( BO_AssetType ) as IAssetType;
			assetType.AssetType = AssetTypeKey;
			rtnResult += assetType.LoadByKey();
			Result checkConfig = assetType.CheckConfigFileForAssetType();
			if ( checkConfig.Code == 2656999L )
			{
				// Assigning here replaces the result built up from InitInfoViewer and LoadByKey
				// with the result of the child applet call.
				rtnResult = CallChildApplet("Welririx.AssetManagement.AgencyDefined.RepairConfiguredAssetApplet",
					new EventDelegate(ReturnFromCreateConfig), new Object[]{RepairType.MissingConfig, AssetTypeKey}); 	
			}
			else if ( checkConfig.Code == 2656998L)
			{
				rtnResult = CallChildApplet("Welririx.AssetManagement.AgencyDefined.RepairConfiguredAssetApplet",
					new EventDelegate(ReturnFromCreateConfig), new Object[]{RepairType.NameMisMatch, AssetTypeKey});
			}
			else
			{
				rtnResult += OpenWindow(PageUrl, 900, 736);
			}

			return rtnResult;
		}

		/// <summary>
		/// keys[0] is read as a boolean. When it is true, the key is kept and CompList is rebuilt,
		/// which creates a new configuration clone after the repair. The asset type is then
		/// reloaded and the window opened. When it is false, or no key is passed, the applet
		/// closes.
		/// </summary>
		public Result ReturnFromCreateConfig(params Object[] keys)
		{
			Result rtnResult = Result.Success;

			if(keys.Length > 0 && Converter.StringToBoolean(keys[0].ToString()))
			{
				IAssetType assetType = CompList.GetByID( BO_AssetType ) as IAssetType;
				// The key must be read before SetCompList, because that call discards the loaded
				// asset type object.
				int AssetTypeKey = assetType.AssetType;
				
				SetCompList();
				
 				assetType = CompList.GetByID( BO_AssetType ) as IAssetType;
 				assetType.AssetType = AssetTypeKey;
				rtnResult = assetType.LoadByKey();

				rtnResult += OpenWindow(PageUrl, 900, 736);
				
			}
			else
			{
				rtnResult = CloseApplet(true);		
			}
			return rtnResult;
		}

		/// <summary>
		/// Uses the asset type key that InitView placed on the BO_AssetType component to fill the
		/// whole page.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result rtnResult = base.InitialLoad();

			IAssetType assetType = CompList.GetByID(BO_AssetType) as IAssetType;
			rtnResult += RefreshAssetTypeInfo(assetType.AssetType);
		
			return rtnResult;
		}

		#endregion

		#region Tabpage Methods

		/// <summary>
		/// keys[0] is the tab page ID. The attributes control is loaded into the TPViewer tab, and
		/// the detail page edit box, when present, stops showing its popup while disabled.
		/// </summary>
		public Result Rule_swpAttributes( params Object[] keys )
		{
			Result rtnResult = Result.Success;
			rtnResult = FillTab( "TPViewer", keys[0].ToString(), PagePath + "/ConfiguredAssetType_Attributes.ascx");

			EditBox ebDetailPage = (EditBox)FindControl( "ebDetailPage" );
			if(ebDetailPage != null)
			{
				ebDetailPage.ShowPopupWhenDisabled = false;
			}
			
			return rtnResult;
		}

		public Result Rule_swpAssociations( params Object[] keys )
		{
			Result rtnResult = Result.Success;
			rtnResult = FillTab( "TPViewer", keys[0].ToString(), PagePath + "/ConfiguredAssetType_Associations.ascx");

			// The parent drop-down is filled and then disabled, so the parent type is shown but
			// cannot be picked on this tab.
			RefreshParentTypeDDB();

			DropDownBox ddbParentType = ( DropDownBox )FindControl( "ddbParentType" );
			if(ddbParentType != null)
			{
				ddbParentType.Enabled = false;
			}

			// Which end point grids get their view access ID set depends on the current asset type
			// class.
			RefreshEndPointGridVisibility();

			return rtnResult;
		}

		public Result Rule_swpMenu( params Object[] keys )
		{
			Result rtnResult = Result.Success;
			// Loads the menu control and binds it to the current MenuList values.
			rtnResult = FillTab( "TPViewer", keys[0].ToString(), PagePath + "/ConfiguredAssetType_Menu.ascx");

			rtnResult += RefreshMenuGrid();

			return rtnResult;
		}

		public Result Rule_swpUnitTypes( params Object[] keys )
		{
			Result rtnResult = Result.Success;
			rtnResult = FillTab( "TPViewer", keys[0].ToString(), PagePath + "/ConfiguredAssetType_UnitType.ascx");

			return rtnResult;
		}

		public Result Rule_swpComponentTypes( params Object[] keys )
		{
			Result rtnResult = Result.Success;
			rtnResult = FillTab( "TPViewer", keys[0].ToString(), PagePath + "/ConfiguredAssetType_ComponentType.ascx");

			return rtnResult;
		}

		#endregion

		#region AssetType Methods
		/// <summary>
		/// Runs only for keys above zero; a zero or negative key changes nothing and returns
		/// Success. The asset type is loaded first because the later steps depend on it.
		/// BuildAttributeList filters by its class, and LoadAssetTypeMenuList reads its
		/// description. RefreshMenuGrid needs the MenuList that LoadAssetTypeMenuList produces. The
		/// four tab rules run last, and the menu tab is not refilled here.
		/// </summary>
		private Result RefreshAssetTypeInfo(int assetType)
		{
			Result rtnResult = Result.Success;

			IAssetType assetTypeObj = CompList.GetByID(BO_AssetType) as IAssetType;
			
			if(assetType > 0)
			{
				assetTypeObj.AssetType = assetType;
				rtnResult += assetTypeObj.Load();
				rtnResult += BuildAssetAssociationsLists();
				rtnResult += LoadAssetTypeMenuList();
				rtnResult += BuildAttributeList();
				rtnResult += RefreshMenuGrid();
				rtnResult += RefreshAttributesGrid();
				RefreshParentTypeDDB();
				RefreshAssetTypeClass();
				
				rtnResult += Rule_swpAssociations( "tpAssociations" );
				rtnResult += Rule_swpAttributes( "tpAttributes" );
				rtnResult += Rule_swpComponentTypes( "tpComponentTypes" );
				rtnResult += Rule_swpUnitTypes( "tpUnitTypes" );
			}
			
			return rtnResult;
		}

		/// <summary>
		/// val carries the key of the next asset type. An empty string leaves the page as it is.
		/// Otherwise CompList is rebuilt first, so the collections from the previous asset type are
		/// not carried over.
		/// </summary>
		public override Result InfoNextButtonClicked(object val, bool windowClosed)
		{
			Result rtnResult = base.InfoNextButtonClicked( val, windowClosed );
			if(!String.IsNullOrEmpty( val.ToString() ))
			{
				SetCompList();
				rtnResult += RefreshAssetTypeInfo( Converter.CastToInt( val ) );
			}
			return rtnResult;
		}

		/// <summary>
		/// Same flow as InfoNextButtonClicked, for the previous asset type.
		/// </summary>
		public override Result InfoPreviousButtonClicked(object val, bool windowClosed)
		{
			Result rtnResult = base.InfoPreviousButtonClicked( val, windowClosed );
			if(!String.IsNullOrEmpty( val.ToString() ))
			{
				SetCompList();
				rtnResult += RefreshAssetTypeInfo( Converter.CastToInt( val ) );
			}
			return rtnResult;
		}

		/// <summary>
		/// Writes the class enum name into the decorated ebClass control, and only when that name
		/// resolves to a non-empty string.
		/// </summary>
		private void RefreshAssetTypeClass()
		{
		    string ebClass = GetDecoratedName( "ebClass" );
			if(!String.IsNullOrEmpty( ebClass ))
			{
				IAssetType assetType = CompList.GetById<IAssetType>( BO_AssetType );
				SetControlValue( ebClass, assetType.Class.ToString() );
			}
		}

		private AssetTypeClass GetCurrentAssetTypeClass()
		{
			IAssetType assetType = (IAssetType)CompList.GetByID(BO_AssetType);
			return assetType.Class;
		}

		#endregion

		#region Association Methods

		/// <summary>
		/// Sends page commands that clear the parent drop-down and add one entry per key and value
		/// pair from GetAvailableParentTypes. It then selects the current
		/// AssetTypeConfiguration.Key when that key is non-empty.
		/// </summary>
		public void RefreshParentTypeDDB()
		{
			IAssetType assetType = CompList.GetByID(BO_AssetType) as IAssetType;

			Dictionary<string,string> availableAssetTypes = assetType.GetAvailableParentTypes();

			string ddcParentAssetType = GetDecoratedName( "ddbParentType" );
			if(ddcParentAssetType != null)
			{
				Page.AddCommand(new CmdClearDropDownBox( ddcParentAssetType ));

				foreach(KeyValuePair<string,string> assetTypeDescription in availableAssetTypes)
				{
					Page.AddCommand(new CmdAddDropDownSelection(ddcParentAssetType, assetTypeDescription.Value, assetTypeDescription.Key));
				}

				if(!String.IsNullOrEmpty( assetType.AssetTypeConfiguration.Key ))
				{
					Page.AddCommand( new CmdSetDropDownBoxSelectedValue( ddcParentAssetType, assetType.AssetTypeConfiguration.Key ) );
				}
			}
		}

		/// <summary>
		/// Returns the drop-down value only when it is a string, otherwise an empty string.
		/// DefaultUpdateRule stores this value in AssetTypeConfiguration.Key.
		/// </summary>
		private string GetCurrentParentType()
		{
			String rtnStr = "";
			Object obj = GetControlValueContaining( "ddbParentType" );
			if(obj is String)
			{
				rtnStr = obj.ToString();
			}
				return rtnStr;
		}
		#endregion

		#region DetailPage Methods
		/// <summary>
		/// Passes the detail page class, the asset type key and the component moniker to the popup,
		/// in that order.
		/// </summary>
		public Result OnOpenStructuralDetailPage()
		{
			Result rtnResult = Result.Success;
			IAssetType assetType = CompList.GetById<IAssetType>( BO_AssetType );
			rtnResult = CallChildApplet( "Welririx.AssetManagement.AssetDetailPagePopupApplet",
				new EventDelegate( OnReturnFromStructuralDetailPage ),
				new object[]{ assetType.DetailPageClass, assetType.AssetType, assetType.ComponentMoniker } );

			return rtnResult;
		}

		/// <summary>
		/// parameters[0] is the chosen class and parameters[1] the status. UserChanged and
		/// UserChangedSameAsSchedule both adopt the returned class. ReturnFromLaunch resets it to
		/// an empty string. Any other status, fewer than two parameters or a non-string first
		/// parameter leaves DetailPageClass unchanged.
		/// </summary>
		public Result OnReturnFromStructuralDetailPage(object[] parameters)
		{
			Result rtnResult = Result.Success;
			if(parameters.Length > 1 && parameters[0] is String)
			{
				int status = Converter.CastToInt(parameters[1]);
				IAssetType assetType = CompList.GetById<IAssetType>( BO_AssetType );
				if(status == (int)AssetDetailPageStatus.UserChanged) // Structural
				{
					assetType.DetailPageClass = (String)parameters[0]; 
				}

				if(status == (int)AssetDetailPageStatus.UserChangedSameAsSchedule) //Custom
				{
					assetType.DetailPageClass = (String)parameters[0]; 
				}

				if(status == (int)AssetDetailPageStatus.ReturnFromLaunch) //DefaultPage
				{
					assetType.DetailPageClass = ""; 
				}
			}

			return rtnResult;
		}
		#endregion

		#region Attribute Methods
		/// <summary>
		/// Splits every attribute whose AssetTypeClass equals the asset type's class into the two
		/// collections. Those whose key appears in assetType.Attributes go to selected, and all
		/// others go to available. For example, class attributes A, B and C on an asset holding B
		/// give selected {B} and available {A, C}. If the load fails or finds no data, both
		/// collections stay empty after the Clear calls.
		/// </summary>
		public Result BuildAttributeList()
		{
			Result rtnResult = Result.Success;
            
			// Get the selected and available collections and clear them
			IAttributeTypeCollection selectedAttributeCollection = CompList.GetByID(BO_SelectedAttributeCollection) as IAttributeTypeCollection;
			selectedAttributeCollection.Clear();
			IAttributeTypeCollection availableAttributeCollection = CompList.GetByID(BO_AvailableAttributeCollection) as IAttributeTypeCollection;
			availableAttributeCollection.Clear();
            
			//Get the current AssetType Object...
			IAssetType assetType = CompList.GetByID(BO_AssetType) as IAssetType;

			IAttributeCollection AttributeCollection = NewComponent<IAttributeCollection>();
			DBOperativeCollection attributeOps = new DBOperativeCollection();
			attributeOps.Add(new IDOperativeByCommonID("AssetManagement", "Attribute.AssetTypeClass",
				ComparisonOperator.Equal, GetCurrentAssetTypeClass()));
			
			rtnResult += AttributeCollection.Load( attributeOps );

			if(rtnResult.IsSuccess && !rtnResult.IsNoDataFound)
			{
				// if in assetType Attributes, add it to the SelectedAttribes collection
				foreach(IAttribute attrib in AttributeCollection)
				{
					bool foundIt = false;
					foreach(IAssetTypeAttribute assetAttr in assetType.Attributes)
					{
						if(assetAttr.Attribute.AttributeKey == attrib.AttributeKey)
						{
							foundIt = true;
							break;
						}
					}

					if(foundIt)
					{
						// Add to selectedAttributeCollection
						selectedAttributeCollection.Add(attrib.AttributeType);
					}
					else
					{
						// Add to availableAttributeCollection
						availableAttributeCollection.Add(attrib.AttributeType);
					}
				}
			}

			return rtnResult;
		}
		
		/// <summary>
		/// Rebinds both attribute grids and clears their row selections. A grid that is not on the
		/// current page is skipped.
		/// </summary>
		public Result RefreshAttributesGrid()
		{
			Result rtnResult = Result.Success;
			
			GridState avail_Attributes = GetControlValueContaining( "gAvailableAttributes" ) as GridState;
			if(avail_Attributes != null )
			{
				rtnResult += avail_Attributes.Refresh( true );
				rtnResult += avail_Attributes.ClearSelections();
			}
			
			GridState sel_Attributes = GetControlValueContaining( "gSelectedAttributes" ) as GridState;
			if(sel_Attributes != null )
			{
				rtnResult += sel_Attributes.Refresh( true );
				rtnResult += sel_Attributes.ClearSelections();
			}

			return rtnResult;
		}

		/// <summary>
		/// Moves the entry keyed by attributeName between the two CompList collections. The asset
		/// type is then changed through a new IAttributeType that carries only that code.
		/// </summary>
		public Result MoveAttribute(string srcBOAttribute, string dstBOAttribute, string attributeName)
		{
			Result rtnResult = Result.Success;

			IAttributeTypeCollection destination = CompList.GetByID(dstBOAttribute) as IAttributeTypeCollection;
			IAttributeTypeCollection source = CompList.GetByID(srcBOAttribute) as IAttributeTypeCollection;

			IComponent attribute = null;
			source.FindByKey(attributeName, out attribute);
			if(attribute != null)
			{
				destination.Add(attribute);
				source.Remove(attribute);
			}

			IAttributeType newAssetTypeAttrib = NewComponent<IAttributeType>();
			newAssetTypeAttrib.Code = attributeName;
			if(rtnResult.IsSuccess && !rtnResult.IsNoDataFound)
			{
				IAssetType assetType = CompList.GetById<IAssetType>( BO_AssetType );
				// The destination name alone chooses the direction: BO_SelectedAttributeCollection
				// adds the attribute, and any other name removes it.
				if(dstBOAttribute.Equals(BO_SelectedAttributeCollection))
				{
					// Moved from AvailableAttributeCollection to SelectedAttributeCollection
					assetType.AddAssetTypeAttribute(newAssetTypeAttrib);
				}
				else
				{	// Moved from SelectedAttributeCollection to AvailableAttributeCollection
					assetType.RemoveAssetTypeAttribute(newAssetTypeAttrib);				
				}
			}

			return rtnResult;
		}
		
		/// <summary>
		/// Each selected row's gcAvailableCode cell is moved separately. The grids are refreshed
		/// once after the loop, even when no row is selected.
		/// </summary>
		public Result RuleAddToSelectedAttributes()
		{
			Result rlt = Result.Success;
			
			GridState gAvailableAttributes = GetControlValueContaining( "gAvailableAttributes" ) as GridState;
			if(gAvailableAttributes != null)
			{
				foreach(GridState.GridRow rw in gAvailableAttributes.SelectedRows)
				{
					string attrName = rw.Cells["gcAvailableCode"].Value.ToString();
					rlt += MoveAttribute( BO_AvailableAttributeCollection, BO_SelectedAttributeCollection, attrName );
				}
			}
 			rlt += RefreshAttributesGrid();
			
			return rlt;
		}

		/// <summary>
		/// Removes every attribute in the selected collection from the asset type, then clears
		/// assetType.Attributes. The lists are rebuilt afterwards, so every attribute of the class
		/// ends up in the available collection.
		/// </summary>
		public Result RuleClearSelectedAttributes()
		{
			Result res = Result.Success;
			IAttributeTypeCollection attribColl = CompList.GetByID(BO_SelectedAttributeCollection) as IAttributeTypeCollection;
			IAssetType assetType = CompList.GetById<IAssetType>( BO_AssetType );

			foreach(IAttributeType attrib in attribColl)
			{
				res += assetType.RemoveAssetTypeAttribute(attrib);
			}
			res += assetType.Attributes.Clear();
			res += BuildAttributeList();
			res += RefreshAttributesGrid();
			return res;
		}


		/// <summary>
		/// Mirror of RuleAddToSelectedAttributes, reading the gcSelectedCode cell and moving
		/// entries back to the available collection.
		/// </summary>
		public Result RuleRemoveFromSelectedAttributes()
		{
			Result res = Result.Success;
			
			GridState gSelectedAttributes = GetControlValueContaining( "gSelectedAttributes" ) as GridState;
			if(gSelectedAttributes != null)
			{
				foreach(GridState.GridRow rw in gSelectedAttributes.SelectedRows)
				{
					string attrName = rw.Cells["gcSelectedCode"].Value.ToString();
					res += MoveAttribute( BO_SelectedAttributeCollection, BO_AvailableAttributeCollection, attrName );
				}
			}
			res += RefreshAttributesGrid();

			return res;
		}
		#endregion

		#region AssetAssociations
		/// <summary>
		/// Clears each association collection and refills it from the current asset type. Parents
		/// and children come from their own calls, GetParentsOfEndPoint fills the end point list,
		/// and GetEndPointsOf fills the network end point list. Only the Clear results are added to
		/// the returned result.
		/// </summary>
		public Result BuildAssetAssociationsLists()
		{
			Result rtnResult = Result.Success;
            
			//Get the current AssetType Object...
			IAssetType assetType = CompList.GetByID(BO_AssetType) as IAssetType;
			
			// Parents of Asset Type
			IAssetTypeCollection parentsOfCollection = CompList.GetByID(BO_AssetTypeParentCollection) as IAssetTypeCollection;
			rtnResult += parentsOfCollection.Clear();
			parentsOfCollection.GetAssetTypeParents( assetType );
			
			// Children of Asset Type
			IAssetTypeCollection childrenOfCollection = CompList.GetByID(BO_AssetTypeChildCollection) as IAssetTypeCollection;
			rtnResult += childrenOfCollection.Clear();
			childrenOfCollection.GetAssetTypeChildren( assetType );
			
			// EndPoints Of Asset Type
			IAssetTypeCollection endPointsOfCollection = CompList.GetByID(BO_AssetTypeEndPointCollection) as IAssetTypeCollection;
			rtnResult += endPointsOfCollection.Clear();
			endPointsOfCollection.GetParentsOfEndPoint( assetType );

			// NetworkEndPoints Of Asset Type
			IAssetTypeCollection networkEndPointsOfCollection = CompList.GetByID(BO_AssetTypeNetworkEndPointCollection) as IAssetTypeCollection;
			rtnResult += networkEndPointsOfCollection.Clear();
			networkEndPointsOfCollection.GetEndPointsOf( assetType );

			return rtnResult;
		}

		public Result OnChildAssetTypePopup()
		{
			Result rtnResult = Result.Success;
			
			// The popup's selection comes back to OnReturnFromChildAssetTypePopup.
			rtnResult += CallChildApplet( "Welririx.AssetManagement.AssetTypePopupApplet", new EventDelegate( OnReturnFromChildAssetTypePopup ) );
			return rtnResult;
		}

		/// <summary>
		/// Acts only when the first parameter is a GridState. For each selected row, the key read
		/// from the AssetType column is added to the child collection, with no duplicates. A bare
		/// asset type carrying only that key is also added as a child of the current asset type.
		/// One Update then saves all the added children.
		/// </summary>
		public Result OnReturnFromChildAssetTypePopup(object[] parameters)
		{
			Result rtnResult = Result.Success;

			if(parameters != null && parameters.Length > 0 && parameters[0] is GridState)
			{
				GridState gridState = (GridState)parameters[0];
				IAssetType parentAssetType = CompList.GetByID(BO_AssetType) as IAssetType;
				
				foreach(GridState.GridRow gridRow in gridState.SelectedRows)
				{
					// Add to the Comp List
					int theAssetType = Converter.CastToInt(gridRow.Cells.GetByInternalColumnID(BO_AssetType).Value);
					rtnResult += AddAssetTypeToCollection(theAssetType, BO_AssetTypeChildCollection);

					// Build a child asset object
					IAssetType childAssetType = NewComponent<IAssetType>();
					childAssetType.AssetType = theAssetType;
					// Add it to the Parent Asset Object
					parentAssetType.AddChild( childAssetType );
				}
				
				// Update the parent asset type object to ensure saving of the new child assets
				rtnResult += parentAssetType.Update();
				
				// Rebinds the child grid so it shows the collection as changed above.
				rtnResult += RefreshChildList();
			}

			return rtnResult;
		}

		/// <summary>
		/// Handles a row deleted from the child grid. The key is removed from the child collection
		/// and from the current asset type, which is then saved with Update.
		/// </summary>
		public Result OnRemoveAssetTypeFromChildList()
		{
			Result rtnResult = Result.Success;

			GridState grid = GetControlValueContaining( "gChildOfAssetType" ) as GridState;
			if(grid != null && grid.DeletedKeys.Count > 0)
			{
				// Only the first deleted key is processed, even when the grid reports several.
				int childAssetType = Converter.CastToInt(grid.DeletedKeys[0]);
				//Remove it from the Child Collection
				IAssetTypeCollection childAssetTypeCollection = CompList.GetByID(BO_AssetTypeChildCollection) as IAssetTypeCollection;
				childAssetTypeCollection.RemoveByKey( childAssetType );
				
				// Remove it from the current asset object
				IAssetType parentAssetType = CompList.GetByID(BO_AssetType) as IAssetType;

				IAssetType removeAsset = NewComponent<IAssetType>();
				removeAsset.AssetType = childAssetType;
				parentAssetType.RemoveChild( removeAsset );
				rtnResult += parentAssetType.Update();
				rtnResult += RefreshChildList();
			}

			return rtnResult;
		}

		/// <summary>
		/// Rebinds the child grid when it is on the page.
		/// </summary>
		public Result RefreshChildList()
		{
			Result rtnResult = Result.Success;
			GridState gridState = GetControlValueContaining( "gChildOfAssetType" ) as GridState;
			if (gridState != null)
			{
				gridState.Refresh(true);
			}
			return rtnResult;
		}

		public Result OnParentAssetTypePopup()
		{
			Result rtnResult = Result.Success;
			
			rtnResult += CallChildApplet( "Welririx.AssetManagement.AssetTypePopupApplet", new EventDelegate( OnReturnFromParentAssetTypePopup ) );
			return rtnResult;
		}

		/// <summary>
		/// The parent collection gains each picked asset type, with no duplicates. For each picked
		/// row it is asked to add the current asset type as a child. Update is called on the parent
		/// collection, not on the current asset type.
		/// </summary>
		public Result OnReturnFromParentAssetTypePopup(object[] parameters)
		{
			Result rtnResult = Result.Success;

			if(parameters != null && parameters.Length > 0 && parameters[0] is GridState)
			{
				GridState gridState = (GridState)parameters[0];
				IAssetType childAssetType = CompList.GetByID(BO_AssetType) as IAssetType;
				IAssetTypeCollection parentAssetTypeCollection = CompList.GetByID(BO_AssetTypeParentCollection) as IAssetTypeCollection;
				
				foreach(GridState.GridRow gridRow in gridState.SelectedRows)
				{
					// Add to the Comp List
					int theAssetType = Converter.CastToInt(gridRow.Cells.GetByInternalColumnID(BO_AssetType).Value);
					rtnResult += AddAssetTypeToCollection(theAssetType, BO_AssetTypeParentCollection);
					
					parentAssetTypeCollection.AddChildAssetTypeToParents(childAssetType);
				}

				// Update the parent asset type object to ensure saving of the new child assets
				rtnResult += parentAssetTypeCollection.Update();
				rtnResult += RefreshParentList();
			}
			return rtnResult;
		}

		/// <summary>
		/// Handles only the first deleted parent row. It is removed from the parent collection and
		/// from the current asset type, which is then saved.
		/// </summary>
		public Result OnRemoveAssetTypeFromParentList()
		{
			Result rtnResult = Result.Success;
			
			GridState grid = GetControlValueContaining( "gParentOfAssetType" ) as GridState;
			if(grid != null && grid.DeletedKeys.Count > 0)
			{
				int parentAssetType = Converter.CastToInt(grid.DeletedKeys[0]);
				
				//Remove it from the Parent Collection
				IAssetTypeCollection parentAssetTypeCollection = CompList.GetByID(BO_AssetTypeParentCollection) as IAssetTypeCollection;
				parentAssetTypeCollection.RemoveByKey( parentAssetType );
				
				// Remove it from the current asset object
				IAssetType currentAsset = CompList.GetByID(BO_AssetType) as IAssetType;

				IAssetType removeAsset = NewComponent<IAssetType>();
				removeAsset.AssetType = parentAssetType;
				currentAsset.RemoveParentFromAssetType( removeAsset );
				rtnResult += currentAsset.Update();
				rtnResult += RefreshParentList();
			}

			return rtnResult;
		}

		public Result RefreshParentList()
		{
			Result rtnResult = Result.Success;
			GridState gridState = GetControlValueContaining( "gParentOfAssetType" ) as GridState;
			if(gridState != null)
			{
				gridState.Refresh(true);
			}
			return rtnResult;
		}

		/// <summary>
		/// The true argument tells the shared end point popup which list it serves;
		/// OnNetworkAssetTypeEndPointPopup passes false.
		/// </summary>
		public Result OnAssetTypeEndPointPopup()
		{
			Result rtnResult = Result.Success;
			rtnResult += CallChildApplet( "Welririx.AssetManagement.AgencyDefined.AssetEndPointPopupApplet", 
				new EventDelegate( OnReturnFromEndPointPopup ), new Object[]{true});
			return rtnResult;
		}
		
		/// <summary>
		/// Each picked key is added to the end point collection, and the collection then links the
		/// current asset type through AddToAssetTypeLists. The current asset type is saved once
		/// after the loop.
		/// </summary>
		public Result OnReturnFromEndPointPopup(object[] parameters)
		{
			Result rtnResult = Result.Success;

			if(parameters != null && parameters.Length > 0)
			{
				GridState gridState = (GridState)parameters[0];
				IAssetType sourceAssetType = CompList.GetByID(BO_AssetType) as IAssetType;
				IAssetTypeCollection endPointCollection = CompList.GetByID(BO_AssetTypeEndPointCollection) as IAssetTypeCollection;
				
				foreach(GridState.GridRow gridRow in gridState.SelectedRows)
				{
					// Add to the Comp List
					int assetTypeKey = Converter.CastToInt(gridRow.Cells.GetByInternalColumnID(BO_AssetType).Value);
					rtnResult += AddAssetTypeToCollection(assetTypeKey, BO_AssetTypeEndPointCollection);
					
					endPointCollection.AddToAssetTypeLists( sourceAssetType );
				}
				rtnResult += sourceAssetType.Update();
				rtnResult += RefreshEndPointList();
			}
			return rtnResult;
		}

		/// <summary>
		/// Only the first deleted key is removed from the end point collection and the asset type
		/// before saving.
		/// </summary>
		public Result OnRemoveAssetTypeFromEndPoint()
		{
			Result rtnResult = Result.Success;
			
			GridState grid = GetControlValueContaining( "gEndPointOf" ) as GridState;
			if(grid != null && grid.DeletedKeys.Count > 0)
			{
				int assetTypeKey = Converter.CastToInt(grid.DeletedKeys[0]);
				IAssetTypeCollection endPointCollection = CompList.GetByID(BO_AssetTypeEndPointCollection) as IAssetTypeCollection;
				endPointCollection.RemoveByKey( assetTypeKey );

				IAssetType currentAsset = CompList.GetByID(BO_AssetType) as IAssetType;

				IAssetType removeAsset = NewComponent<IAssetType>();
				removeAsset.AssetType = assetTypeKey;
				currentAsset.RemoveFromEndPointList( removeAsset );
				rtnResult += currentAsset.Update();
				rtnResult += RefreshEndPointList();
			}

			return rtnResult;
		}

		public Result OnNetworkAssetTypeEndPointPopup()
		{
			Result rtnResult = Result.Success;
			rtnResult += CallChildApplet( "Welririx.AssetManagement.AgencyDefined.AssetEndPointPopupApplet", 
				new EventDelegate( OnReturnFromNetworkEndPointPopup ), new Object[]{false});
			return rtnResult;
		}
		
		/// <summary>
		/// Unlike the plain end point handler, each picked key is wrapped in a bare asset type and
		/// added to the current asset type's network end point list. One Update follows the loop.
		/// </summary>
		public Result OnReturnFromNetworkEndPointPopup(object[] parameters)
		{
			Result rtnResult = Result.Success;

			if(parameters != null && parameters.Length > 0)
			{
				GridState gridState = (GridState)parameters[0];
				IAssetType sourceAssetType = CompList.GetByID(BO_AssetType) as IAssetType;
				
				foreach(GridState.GridRow gridRow in gridState.SelectedRows)
				{
					// Add to the Comp List
					int assetTypeKey = Converter.CastToInt(gridRow.Cells.GetByInternalColumnID(BO_AssetType).Value);
					rtnResult += AddAssetTypeToCollection(assetTypeKey, BO_AssetTypeNetworkEndPointCollection);
					
					IAssetType targetAssetType = NewComponent<IAssetType>();
					targetAssetType.AssetType = assetTypeKey;
					sourceAssetType.AddToNetworkEndPointList( targetAssetType );
				}
				
				rtnResult += sourceAssetType.Update();
				rtnResult += RefreshEndPointList();
			}
			return rtnResult;
		}

		/// <summary>
		/// Handles only the first deleted network end point row; it is removed, then the asset type
		/// is saved and both end point grids are refreshed.
		/// </summary>
		public Result OnRemoveAssetTypeFromNetworkEndPoint()
		{
			Result rtnResult = Result.Success;
			
			GridState grid = GetControlValueContaining( "gNetworkEndPoints" ) as GridState;
			if(grid != null && grid.DeletedKeys.Count > 0)
			{
				int networkEndPoint = Converter.CastToInt(grid.DeletedKeys[0]);
				IAssetTypeCollection networkEndPointCollection = CompList.GetByID(BO_AssetTypeNetworkEndPointCollection) as IAssetTypeCollection;
				networkEndPointCollection.RemoveByKey( networkEndPoint );

				IAssetType currentAsset = CompList.GetByID(BO_AssetType) as IAssetType;

				IAssetType removeAsset = NewComponent<IAssetType>();
				removeAsset.AssetType = networkEndPoint;
				currentAsset.RemoveFromNetworkEndPointList( removeAsset );
				rtnResult += currentAsset.Update();
				rtnResult += RefreshEndPointList();
			}

			return rtnResult;
		}

		/// <summary>
		/// Rebinds both end point grids; either one may be missing from the page.
		/// </summary>
		public Result RefreshEndPointList()
		{
			Result rtnResult = Result.Success;
			
			GridState gridState = GetControlValueContaining( "gEndPointOf" ) as GridState;
			if(gridState != null)
			{
				rtnResult += gridState.Refresh(true);
			}
			
			gridState = GetControlValueContaining( "gNetworkEndPoints" ) as GridState;
			if(gridState != null)
			{
				rtnResult += gridState.Refresh(true);
			}
			
			return rtnResult;
		}

		/// <summary>
		/// Loads the asset type by key and adds it to the named collection only when the load found
		/// data and the key is not already there. So picking key 12 twice adds it once. A failed
		/// load is returned, and the callers keep looping over the remaining rows.
		/// </summary>
		private Result AddAssetTypeToCollection( int assetTypeKey, string collectionName )
		{
			Result rtnResult = Result.Success;
			IAssetType addedAssetType = NewComponent<IAssetType>();
			addedAssetType.AssetType = assetTypeKey;
			rtnResult += addedAssetType.LoadByKey();
			
			if(rtnResult.IsSuccess && !rtnResult.IsNoDataFound)
			{
				IAssetTypeCollection assetTypeCollection = CompList.GetByID( collectionName ) as IAssetTypeCollection;
				IComponent foundAssetType = null;
				assetTypeCollection.FindByKey( addedAssetType.AssetType, out foundAssetType );
				if(foundAssetType == null)
				{
					assetTypeCollection.Add( addedAssetType );
				}
			}
			return rtnResult;
		}

		private void RefreshEndPointGridVisibility()
		{
			RefreshSimpleEndPointGridVisibility();
			RefreshNetworkEndPointGridVisibility();
		}

		/// <summary>
		/// The grid's ViewAccessID is set to 0 only for the Simple class. For other classes its
		/// ViewAccessID is left as it was.
		/// </summary>
		private void RefreshSimpleEndPointGridVisibility()
		{
			AssetTypeClass assetClass = GetCurrentAssetTypeClass();
			Grid gridEndPointOf = FindControl( "gEndPointOf" ) as Grid;
			if(gridEndPointOf != null)
			{
				if(assetClass == AssetTypeClass.Simple)
				{
					gridEndPointOf.ViewAccessID = 0;
				}
			}
		}
		
		/// <summary>
		/// Same rule for the network grid, applied only when the class is Network.
		/// </summary>
		private void RefreshNetworkEndPointGridVisibility()
		{
			AssetTypeClass assetClass = GetCurrentAssetTypeClass();
			Grid gridNetworkEndPoints = FindControl( "gNetworkEndPoints" ) as Grid;
			if(gridNetworkEndPoints != null)
			{
				if(assetClass == AssetTypeClass.Network)
				{
					gridNetworkEndPoints.ViewAccessID = 0;
				}
			}
		}
		#endregion

		#region Menu Methods
		/// <summary>
		/// Replaces MenuList with the groupings stored for this asset type's description.
		/// </summary>
		public Result LoadAssetTypeMenuList()
		{
			Result rtnResult = Result.Success;
			IAssetType assetType = CompList.GetByID(BO_AssetType) as IAssetType;

			MenuList = AssetMenuConfigService.GetAssetTypeGroupings( assetType.Description );

			return rtnResult;
		}

		/// <summary>
		/// Builds a one-column table (gcItem) holding each MenuList value; the keys are not used.
		/// The table goes to the grid state if one exists, otherwise to the Grid control. If
		/// neither is found, nothing is bound.
		/// </summary>
		public Result RefreshMenuGrid()
		{
			Result rtnResult = Result.Success;
			DataTable dtMenu = new DataTable();
			dtMenu.Columns.Add("gcItem", typeof( String ));

			foreach(string menuValue in MenuList.Values)
			{
				dtMenu.Rows.Add(menuValue);
			}

			GridState gridState = GetControlValueContaining( "gMenu" ) as GridState;
			if(gridState != null)
			{
				rtnResult += gridState.AddData(dtMenu, false);
			}
			else
			{
				Grid theGrid = FindControl( "gMenu" ) as Grid;
				if(theGrid != null)
				{
					rtnResult += theGrid.AddData( dtMenu );
				}
			}

			return rtnResult;
		}

		/// <summary>
		/// Rules to launch the search popup and add to menu
		/// </summary>
		/// <returns></returns>
		public Result OnAddToMenu()
		{
			Result rtnResult = Result.Success;

            rtnResult += CallChildApplet("Welririx.AssetManagement.AgencyDefined.AssetMenuItemPopupApplet", 
												new EventDelegate(OnReturnFromMenuPopup), null);
			return rtnResult;
		}

		public Result OnReturnFromMenuPopup(object[] parameters)
		{
			Result rtnResult = Result.Success;

			// Expects exactly one parameter, which is used as both key and value. A value already
			// in MenuList is not added again or sent to the menu configuration, but the grid is
			// still refreshed.
			if(parameters != null && parameters.Length == 1)
			{
				string menuValue = parameters[0].ToString();
				if(!MenuList.ContainsKey( menuValue ))
				{
					MenuList.Add(menuValue, menuValue);

					IAssetType assetType = CompList.GetByID( BO_AssetType ) as IAssetType;

                    rtnResult += AssetMenuConfigService.AddAssetTypeToMenuConfig(assetType, menuValue, CurrentUser.UserName);
				}
				rtnResult += RefreshMenuGrid();
			}

			return rtnResult;
		}

		/// <summary>
		/// Rule to call Create New Menu Item Popup
		/// </summary>
		/// <returns></returns>
		public Result RuleCreateNewMenuItem()
		{
			Result rtnResult = Result.Success;
			
            // Reuses OnReturnFromMenuPopup, so a newly created item is added to MenuList and the
            // configuration just like a picked one.
            rtnResult += CallChildApplet("Welririx.AssetManagement.CreateNewAssetProductFamilyPopupApplet", 
                                                new EventDelegate(OnReturnFromMenuPopup), null);
	
			return rtnResult;
		}

		/// <summary>
		/// Only the first deleted key is removed, from MenuList and from the stored configuration
		/// for this description. The grid is refreshed whether or not a row was deleted.
		/// </summary>
		public Result OnDeleteFromMenu()
		{
			Result rtnResult = Result.Success;
			GridState gMenu = GetControlValueContaining( "gMenu" ) as GridState;
			if(gMenu != null && gMenu.DeletedKeys.Count > 0)
			{
				string deletedMenuItem = gMenu.DeletedKeys[0].ToString();
				MenuList.Remove( deletedMenuItem );
				IAssetType assetType = CompList.GetByID( BO_AssetType ) as IAssetType;

				AssetMenuConfigService.DeleteAssetType( deletedMenuItem, assetType.Description );
			}
			rtnResult += RefreshMenuGrid();

			return rtnResult;
		}
		#endregion

		#region Icon Methods
		public Result OnIconPopup()
		{
			Result rtnResult = Result.Success;
			// The popup returns through OnReturnFromIconPopup.
			rtnResult += CallChildApplet("Welririx.Core.Attachments.ExistingCatalogsPopupApplet",
								new EventDelegate(OnReturnFromIconPopup));
			return rtnResult;
		}

		/// <summary>
		/// Acts only when the first parameter is an Int32 attachment key whose attachment loads
		/// with data. It builds a thumbnail path and a base path, each prefixed with "/". If
		/// URIPath ends in a slash or backslash, the base path is plain concatenation, and "/" is
		/// added only when URIPath lacks one. For example, "files/" and "a.png" give
		/// "/files/a.png". A ThumbFile containing "_tng." selects the base path as the tree icon;
		/// otherwise the thumbnail path is used.
		/// </summary>
		public Result OnReturnFromIconPopup(object[] parameters)
		{
			Result rtnResult = Result.Success;
			IAssetType assetType = CompList.GetByID( BO_AssetType ) as IAssetType;
			
			if(parameters != null && parameters.Length > 0 && parameters[0] is Int32)
			{
				IAttachment newAttachment = NewComponent<IAttachment>();
                newAttachment.AttachmentKey = Converter.CastToInt(parameters[0]);
                rtnResult += newAttachment.LoadByKey();
				
				if(rtnResult.IsSuccess && !rtnResult.IsNoDataFound)
				{
					string thumbPath = "/" + HttpUtility.UrlCombine(newAttachment.Catalog.ThumbnailPath, 
													newAttachment.ThumbFile);

					string basePath = "/" + HttpUtility.UrlCombine(newAttachment.Catalog.URIPath, newAttachment.AttachmentID);
					if(newAttachment.Catalog.URIPath.EndsWith("/") | newAttachment.Catalog.URIPath.EndsWith("\\"))
					{
						basePath = newAttachment.Catalog.URIPath + newAttachment.AttachmentID;
						if (!newAttachment.Catalog.URIPath.StartsWith("/"))
						{
							basePath = "/" + basePath;
						}
					}

					if(newAttachment.ThumbFile.Contains("_tng."))
					{
						assetType.AssetTypeConfiguration.BrowserNode.TreeIcon = basePath;
					}
					else
					{
						assetType.AssetTypeConfiguration.BrowserNode.TreeIcon = thumbPath;
					}
				}
			}
			return rtnResult;
		}

		/// <summary>
		/// If the ebIcon control object is found, it is disabled and given the tree icon. Otherwise
		/// the value is set through the decorated control name, when that name resolves.
		/// </summary>
		public Result RefreshIcon()
		{
			Result rtnResult = Result.Success;
			IAssetType assetType = CompList.GetByID( BO_AssetType ) as IAssetType;
			EditBox ebIcon = (EditBox)FindControl( "ebIcon" );
			if(ebIcon != null)
			{
				ebIcon.Enabled = false;
				ebIcon.Text = assetType.AssetTypeConfiguration.BrowserNode.TreeIcon;
			}
			else
			{
				string cName = GetDecoratedName( "ebIcon" );
				if(!String.IsNullOrEmpty( cName ))
				{
					rtnResult += SetControlValueContaining( cName, assetType.AssetTypeConfiguration.BrowserNode.TreeIcon );
				}
			}

			return rtnResult;
		}

		/// <summary>
		/// Copies the edit box text into the tree icon only when the control value is a string.
		/// Saving is left to DefaultUpdateRule.
		/// </summary>
		public Result OnIconChanged()
		{
			Result rtnResult = Result.Success;

			string icon = GetControlValueContaining( "ebIcon" ) as string;
			if(icon != null)
			{
				IAssetType assetType = CompList.GetByID( BO_AssetType ) as IAssetType;
				assetType.AssetTypeConfiguration.BrowserNode.TreeIcon = icon;
			}

			return rtnResult;
		}
		#endregion

		#region UnitTypes Methods

		/// <summary>
		/// Only the first added row of the unit type grid is used. Effective and expire dates are
		/// set only when their cells are non-empty, and they are parsed with DateTime.Parse in the
		/// current culture. Edits are accepted and the unit types reloaded only when both the
		/// result and addSuccess report success. Otherwise the row stays pending and
		/// AddUpdateUnitType shows the message.
		/// </summary>
		public Result OnAddUnitType()
		{
			Result rtnResult = Result.Success;

			string cName = GetDecoratedName("gUnitType");
			GridState gridState = GetControlValueContaining<GridState>(cName);
			IAssetType assetType = CompList.GetById<IAssetType>( BO_AssetType );
			
			if(gridState != null && gridState.AddedRows.Count > 0)
			{
				IAssetTypeUnitType assetTypeUnitType = NewComponent<IAssetTypeUnitType>();
				assetTypeUnitType.UnitType.Code = gridState.AddedRows[0].Cells["gcUnitType"].Value.ToString();
				assetTypeUnitType.AssetType.AssetType = assetType.AssetType;
				assetTypeUnitType.UnitOfWork.Code = gridState.AddedRows[0].Cells["gcUnitOfWork"].Value.ToString();
				if(!String.IsNullOrEmpty(gridState.AddedRows[0].Cells["gcUnitEffective"].Value.ToString()))
				{
					assetTypeUnitType.EffectiveDate = DateTime.Parse( gridState.AddedRows[0].Cells["gcUnitEffective"].Value.ToString() );
				}
				
				if(!String.IsNullOrEmpty(gridState.AddedRows[0].Cells["gcUnitExpire"].Value.ToString()))
				{
					assetTypeUnitType.ExpireDate = DateTime.Parse( gridState.AddedRows[0].Cells["gcUnitExpire"].Value.ToString() );
				}

				bool addSuccess;
				rtnResult += AddUpdateUnitType( assetTypeUnitType, true, "", out addSuccess);
				if(rtnResult.IsSuccess)
				{
					if(addSuccess)
					{
						rtnResult += gridState.AcceptEdits();
						rtnResult += assetType.UnitTypes.Load();
						rtnResult += gridState.Refresh( true );
					}
				}
			}
			return rtnResult;
		}

		/// <summary>
		/// Only the first updated row is used. Empty date cells become NullDefault.DateTimeDefault
		/// instead of keeping any earlier date.
		/// </summary>
		public Result OnEditUnitType()
		{
			Result rtnResult = Result.Success;

			string cName = GetDecoratedName("gUnitType");
			GridState gridState = GetControlValueContaining<GridState>(cName);
			IAssetType assetType = CompList.GetById<IAssetType>( BO_AssetType );
			
			if(gridState != null && gridState.UpdatedRows.Count > 0)
			{
				GridState.GridRow gridRow = gridState.UpdatedRows[0];
				IAssetTypeUnitType assetTypeUnitType = NewComponent<IAssetTypeUnitType>();
				string unitTypeCode = gridRow.Cells["gcUnitType"].Value.ToString();
				string unitOfWork = gridRow.Cells["gcUnitOfWork"].Value.ToString();
				// The unit type code before the edit, which AddUpdateUnitType passes to Update
				// along with the new values.
				string oldUnitTypeCode = gridRow.Cells["gcOriginalUnitType"].Value.ToString();
				DateTime effectiveDate = NullDefault.DateTimeDefault;
				DateTime expireDate = NullDefault.DateTimeDefault;

				if(!String.IsNullOrEmpty(gridRow.Cells["gcUnitEffective"].Value.ToString()))
				{
					effectiveDate = DateTime.Parse( gridRow.Cells["gcUnitEffective"].Value.ToString() );
				}
				
				if(!String.IsNullOrEmpty(gridRow.Cells["gcUnitExpire"].Value.ToString()))
				{
					expireDate = DateTime.Parse( gridRow.Cells["gcUnitExpire"].Value.ToString() );
				}

				assetTypeUnitType.AssetType.AssetType = assetType.AssetType;
				assetTypeUnitType.UnitType.Code = unitTypeCode;
				assetTypeUnitType.UnitOfWork.Code = unitOfWork;
				assetTypeUnitType.EffectiveDate = effectiveDate;
				assetTypeUnitType.ExpireDate = expireDate;

				bool updateSuccess;
				rtnResult += AddUpdateUnitType( assetTypeUnitType, false, oldUnitTypeCode, out updateSuccess);
				if(rtnResult.IsSuccess)
				{
					if(updateSuccess)
					{
						rtnResult += gridState.AcceptEdits();
						rtnResult += assetType.UnitTypes.Load();
						rtnResult += gridState.Refresh( true );
					}
				}
			}
			return rtnResult;
		}

		/// <summary>
		/// Calls Add or Update(oldUnitTypeCode) depending on Add. On failure, noErrors becomes
		/// false and three known codes map to a localized message and a grid column. For example,
		/// 1081002 gives "InvalidUOW" on gcUnitOfWork. When a message is found, the result is
		/// replaced by the SetValidationMessage result. Any other failure code is returned
		/// unchanged, with no message.
		/// </summary>
		protected Result AddUpdateUnitType(IAssetTypeUnitType unitType, bool Add, string oldUnitTypeCode, out bool noErrors)
		{
			Result rtnResult = Result.Success;
			noErrors = true;

			if(Add)
			{
				rtnResult += unitType.Add();
			}
			else
			{
				rtnResult += unitType.Update(oldUnitTypeCode);
			}

			if(!rtnResult.IsSuccess)
			{
				noErrors = false;
				string msg = "";
				string unitColumn = "";

				switch (rtnResult.Code)
				{
						//Duplicate Unit Type
					case 6011:
						msg = LoadLocalString("DuplicateUnitType");
						unitColumn = "gcUnitType";
						break;

						//Invalid Unit Of Work
					case 1081002:
						msg = LoadLocalString( "InvalidUOW" );
						unitColumn = "gcUnitOfWork";
						break;

						//Invalid Unit Type
					case 1081004:
						msg = LoadLocalString("InvalidUnitType");
						unitColumn = "gcUnitType";
						break;
				}
				if(!String.IsNullOrEmpty( msg ))
				{
					string cName = GetDecoratedName("gUnitType");
					// The target is written as grid name, "!", column name, which ties the message
					// to one column of the unit type grid.
					rtnResult = SetValidationMessage( String.Concat( cName, "!", unitColumn ), msg );
				}
			}

			return rtnResult;
		}

		/// <summary>
		/// Loads every asset type whose description equals the current one. Any match with a
		/// different key makes the name invalid, and so does a failed load; no data means valid.
		/// For example, editing key 5 named "Pole" is valid if only key 5 is found and invalid if
		/// keys 5 and 9 are found.
		/// </summary>
		private bool AssetTypeNameValid()
		{
			bool success = true;
			IAssetType assetType = CompList.GetByID(BO_AssetType) as IAssetType;
			IAssetTypeCollection assetTypeCollection = 
					NewComponent("Welririx.AssetManagement.AssetTypeCollection") as IAssetTypeCollection;
			DBOperativeCollection dbOps = new DBOperativeCollection();
			dbOps.Add(new IDOperativeByCommonID("AssetManagement", "AssetType.Description", 
								ComparisonOperator.Equal, assetType.Description));
			
			Result rlt = assetTypeCollection.Load(dbOps);
			if(rlt.IsSuccess)
			{
				if(!rlt.IsNoDataFound)
				{
					foreach(IAssetType tmpAssetType in assetTypeCollection)
					{
						if(tmpAssetType.AssetType != assetType.AssetType)
						{
							success = false;
						}
					}
				}
			}
			else
			{
				success = false;
			}

			return success;
		}

		/// <summary>
		/// When page controls fail validation, nothing is saved and Success is returned. With a
		/// unique name, the parent drop-down value becomes the configuration key and collections
		/// are saved recursively by Update. A duplicate name puts NameAlreadyExists on ebName and
		/// replaces the result.
		/// </summary>
		public override Result DefaultUpdateRule()
		{
            Result result = Result.Success;
            IAssetType assetType = CompList.GetById<IAssetType>( BO_AssetType );

            if (ValidatePageControls())
			{
				if(AssetTypeNameValid())
				{
                    assetType.AssetTypeConfiguration.Key = GetCurrentParentType();
                    assetType.ProcessCollectionsRecursively = true;
                    result += assetType.Update();
                    string groupName = "Asset Management/Configured Assets/" + assetType.Description;
                    
					Result success = Result.Success;
					// The group path is split on '/'. So "Pole" gives three segments, and a
					// description that itself contains '/' gives more. A zero group ID with code
					// 2934001 leads to RepairMissingAccessControl.
					int groupId = assetType.UserInfo.GetGroupId(ref success, groupName.Split( '/' ));
					if(groupId == 0 && success.Code == 2934001L)
					{
                        result += assetType.RepairMissingAccessControl();
                    }

                    if (result.IsSuccess)
                    {
                        // The success command is sent only when every step, including any repair,
                        // succeeded.
                        result += Page.AddCommand(new CmdUpdateRecordSuccess());
                    }
                }
				else
				{
					string validationMsg = LoadLocalString("NameAlreadyExists");
					result = SetValidationMessage("ebName", validationMsg);
				}
			}
			return result;
		}
		#endregion
	}
}
