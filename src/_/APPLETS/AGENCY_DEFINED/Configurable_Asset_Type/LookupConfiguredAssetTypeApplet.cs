/*
 * Lists configured asset types for lookup, filtered by class and status, and lets the user expire,
 * reactivate or delete the selected rows. PerformSearch builds query conditions from the ddbClass
 * and ddbStatus controls and hands them to the base search. Expire and delete take two steps:
 * OnExpireSelected and OnDeleteSelected collect keys into _selectedAssetTypes and open a Yes/No
 * message box, and its callback, OnExpireAssetTypes or OnDeleteAssetType, acts on that list,
 * clears it and searches again. The list has to outlive the request that opens the box, so it is
 * saved to and restored from applet state.
 */
namespace Welririx.AssetManagement.AgencyDefined
{
	using System;
	using System.Collections.Generic;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.Data;
	using Welririx.UI.Web.Controls;
	using Welririx.Search;
	using Welririx.UI.Web.Events;

	public class LookupConfiguredAssetTypeApplet : SearchApplet
	{
        /// <summary>
        /// Keys of asset types awaiting confirmation. The select handlers fill it, the confirm
        /// callbacks use and empty it, and the state settings methods persist it between requests.
        /// </summary>
        List<int> _selectedAssetTypes = new List<int>();
      
        /// <summary>
        /// Internal grid column ID that holds the asset type key. It is also the alias the asset
        /// type component is registered under in SetDefaultValues.
        /// </summary>
        private const String BO_AssetType = "AssetType";
        private const int AgencyAccessGroupKey = 0;

        #region Applet overridable
        protected override string PageUrl
        {
            get
            {
                return PagePath + "/ConfiguredAssetTypeLookup.aspx";
            }
        }

        protected override void SaveStateSettings()
        {
            base.SaveStateSettings();
            // Stores the pending key list so that a later request answering the message box can
            // still read it.
            SaveStateValue("SelectedAssetTypes", this._selectedAssetTypes);
        }

        protected override Result RetrieveStateSettings()
        {
            Result res = base.RetrieveStateSettings();
            // Restores the list saved by SaveStateSettings; the cast expects the stored value to
            // be a List<int>.
            _selectedAssetTypes = (List<int>)GetStateValue("SelectedAssetTypes");
            return res;
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue("SelectedAssetTypes");
        }

        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;
            result += base.SetDefaultValues();
            // Clears the inherited components so that the asset type business object is the only
            // entry, registered under the BO_AssetType alias.
            result += CompList.Clear();

            CompList.Add("Welririx.AssetManagement.AssetType", BO_AssetType);

            return result;
        }
		#endregion

		#region Event Handler

		/// <summary>
		/// Initialize the view
		/// </summary>
        public override Result InitView()
        {
            return InitView(false, PagePath + "/ConfiguredAssetTypeLookup.ascx");
        }

		/// <summary>
		/// Performs a search
		/// </summary>
		public override Result PerformSearch()
		{
			// our result is pessimistic Success
			Result res = Result.Success;

            // make the collections of query conditions
			DBOperativeCollection queryConditions = new DBOperativeCollection();

            String SchemaClass = "AssetManagement";
            String ItemName = "AssetType.Class";

            String ddbClassValue = GetControlValueContaining("ddbClass").ToString();
            // Upper-casing makes the match case-insensitive, so "Simple" matches "SIMPLE". A value
            // that matches no case adds no class condition, so types of every class, None
            // included, are searched. "ALL" instead excludes only AssetTypeClass.None.
            switch (ddbClassValue.ToUpper())
            {
                case "ALL":
                    queryConditions.Add(new IDOperativeByCommonID(SchemaClass, ItemName,
                        ComparisonOperator.NotEqualTo, AssetTypeClass.None));
                    break;
                case "SIMPLE":
                    queryConditions.Add(new IDOperativeByCommonID(SchemaClass, ItemName,
                        ComparisonOperator.EqualTo, AssetTypeClass.SimpleAsset));
                    break;
                case "NETWORK":
                    queryConditions.Add(new IDOperativeByCommonID(SchemaClass, ItemName,
                        ComparisonOperator.EqualTo, AssetTypeClass.FixedNode));
                    break;
                case "SEGMENT":
                    queryConditions.Add(new IDOperativeByCommonID(SchemaClass, ItemName,
                        ComparisonOperator.EqualTo, AssetTypeClass.Segment));
                    break;
            }

            ItemName = "AssetType.AssetType";
            // Every search is limited to asset type keys of 1000 or more, whatever the other
            // filters say.
            queryConditions.Add(new IDOperativeByCommonID(SchemaClass, ItemName,
                ComparisonOperator.GreaterThanOrEqualTo, 1000));

            String ddbStatusValue = GetControlValueContaining("ddbStatus").ToString();
            ItemName = "AssetType.ExpireDate";
            // "ACTIVE" keeps rows with no expire date and "EXPIRED" keeps rows that have one. Any
            // other status adds no condition, so both kinds are listed.
            switch (ddbStatusValue.ToUpper())
            {
                case "ACTIVE":
                    queryConditions.Add(new IDOperativeByCommonID(SchemaClass, ItemName,
                        ComparisonOperator.IsNull, null));
                    break;
                case "EXPIRED":
                    queryConditions.Add(new IDOperativeByCommonID(SchemaClass, ItemName,
                        ComparisonOperator.IsNotNull, null));
                    break;
            }

            // call base search to do the search
            res += PerformSearch(queryConditions, false);

			return res;
		}
        #endregion

        public Result OnExpireSelected()
        {
            Result result = Result.Success;

            GridState gdSearch = (GridState)GetControlValueContaining("gdSearch");
            // Starts from an empty list so that rows selected in an earlier, unconfirmed pass are
            // not expired.
            _selectedAssetTypes.Clear();

            if (gdSearch != null)
            {
                int totalAssetCount = 0;

                foreach (GridState.GridRow row in gdSearch.SelectedRows)
                {
                    int assetTypeKey = Converter.CastToInt(row.Cells.GetByInternalColumnID(BO_AssetType).Value);

                    IAssetCollection assets = (IAssetCollection)NewComponent("Welririx.AssetManagement.AssetCollection");
                    DBOperativeCollection assetConditions = new DBOperativeCollection();
                    DBOperativeCollection assetExpireConditions = new DBOperativeCollection();
                    //If there are assets belong to this asset type which are not expired,
                    //notify the user and do not expire this asset type.
                    String SchemaAsset = "AssetManagement";
                    String ItemNameAsset = "Asset.AssetType";
                    assetConditions.Add(new IDOperativeByCommonID(SchemaAsset, ItemNameAsset,
                        ComparisonOperator.EqualTo, assetTypeKey));
                    ItemNameAsset = "Asset.ExpireDate";
                    assetExpireConditions.Add(new IDOperativeByCommonID(SchemaAsset, ItemNameAsset,
                        ComparisonOperator.IsNull, null));
                    assetExpireConditions.Add(new IDOperativeByCommonID(SchemaAsset, ItemNameAsset,
                        ComparisonOperator.GreaterThan, ServerApplication.GetDateNow()));
                    assetConditions.Add(new IDOpNestCollection(assetExpireConditions, Concatinator.And, Concatinator.None));
                    // Loads the assets of this type that meet the nested expire-date group. Their
                    // count is shown in the confirmation prompt.
                    result += assets.Load(assetConditions);

                    if (result.IsSuccess && !result.IsNoDataFound)
                    {
                        // Counted only when the load succeeded and found data. For example, two
                        // selected types with 3 and 0 matching assets give a total of 3.
                        totalAssetCount += assets.Count;
                    }

                    //Expire the asset type
                    _selectedAssetTypes.Add(assetTypeKey);                   
                    // By this point the key is already in the list, before its own expire date has
                    // been checked.
                    if (result.IsSuccess)
                    {
                        IAssetType assetType = NewComponent<IAssetType>();
                        assetType.AssetType = assetTypeKey;
                        // This is an assignment, not +=, so the load result replaces whatever the
                        // asset load returned.
                        result = assetType.LoadByKey();

                        // An expire date other than NullDefault.DateTimeDefault marks the type as
                        // already expired. A message then names it, the whole pending list is
                        // emptied and the loop stops, so no confirmation is asked for any selected
                        // row.
                        if (result.IsSuccess && !result.IsNoDataFound && assetType.ExpireDate != NullDefault.DateTimeDefault)
                        {
                            String loMessageWithTag = LoadLocalString("AssetTypeAlreadyExpired",
                                new[] { assetType.Description });
                            result += OpenMessageBox(loMessageWithTag);
                            _selectedAssetTypes.Clear();
                            break;
                        }
                    }     
                }
                //Prompt a message box to ask the user
                if (_selectedAssetTypes.Count > 0)
                {
                    // The prompt shows the total asset count across all selected types. The Yes or
                    // No answer is passed to OnExpireAssetTypes.
                    String loMessageWithTag = LoadLocalString("ExpireAssetType",
                    new[] { totalAssetCount.ToString() });
                    result += OpenMessageBox(loMessageWithTag, OnExpireAssetTypes,
                    CmdShowMessageBox.MessageBoxButton.YesNo);
                }                
            }
            return result;
        }
        
        public Result OnExpireAssetTypes(Object[] parameters)
        {
            Result result = Result.Success;
            // parameters[0] carries the button answer. Anything other than "YES", compared
            // case-insensitively, leaves the list untouched and does nothing.
            if (parameters != null && parameters.Length > 0)
            {
                //Expire the asset types
                if (parameters[0].ToString().ToUpper().Equals("YES"))
                {                 
                    foreach (int AssetTypeGlobalKey in _selectedAssetTypes)
                    {
                        IAssetType assetType = NewComponent<IAssetType>();
                        assetType.AssetType = AssetTypeGlobalKey;
                        // Results are added up rather than checked, so the loop goes on past a
                        // type that fails to expire.
                        result += assetType.ExpireAssetType();
                    }
                    _selectedAssetTypes.Clear();
                    // Re-Search
                    result += PerformSearch();
                }
            }
            return result;
        }

        public Result OnActivateSelected()
        {
            Result result = Result.Success;

            GridState gdSearch = (GridState)GetControlValueContaining("gdSearch");
            
            if (gdSearch != null)
            {               
                foreach (GridState.GridRow row in gdSearch.SelectedRows)
                {
                    // Need to load the asset type key
                    int assetTypeKey = Converter.CastToInt(row.Cells.GetByInternalColumnID(BO_AssetType).Value);
                    // Unlike expiry, activation asks for no confirmation and works row by row.
                    // Expired types are activated, and each unexpired type only raises a message
                    // naming it.
                    IAssetType assetType = NewComponent<IAssetType>();
                    assetType.AssetType = assetTypeKey;
                    result += assetType.LoadByKey();
                    if (result.IsSuccess && !result.IsNoDataFound) 
                    {                       
                        if (assetType.ExpireDate != NullDefault.DateTimeDefault)
                        {
                            result += assetType.ActivateAssetType();
                        }
                        else
                        {
                            String loMessageWithTag = LoadLocalString("AssetTypeNotExpired",
                                        new[] { assetType.Description });
                            result += OpenMessageBox(loMessageWithTag);
                        }
                    }
                }
            }
            
            // Re-Search
            result += PerformSearch();

            return result;
        }

        public Result OnDeleteSelected()
        {
            Result result = Result.Success;

            GridState gdSearch = (GridState)GetControlValueContaining("gdSearch");

            if (gdSearch != null)
            {
                _selectedAssetTypes.Clear();
                // Only the first selected row is offered for deletion, so the pending list never
                // holds more than one key here.
                if (gdSearch.SelectedRows.Count > 0)
                {  
                    // Need to load the asset type key
                    int assetTypeKey = Converter.CastToInt(gdSearch.SelectedRows[0].Cells.
                        GetByInternalColumnID(BO_AssetType).Value);
                    String assetTypeDes = gdSearch.SelectedRows[0].Cells.
                        GetByInternalColumnID("Description").Value.ToString();
                    _selectedAssetTypes.Add(assetTypeKey);
                    String loMessageWithTag = LoadLocalString("DeleteAssetType",
                        new[] { assetTypeDes });
                    // Yes/No box; its answer is passed to OnDeleteAssetType.
                    result += OpenMessageBox(loMessageWithTag,                        
                        OnDeleteAssetType, CmdShowMessageBox.MessageBoxButton.YesNo);                  
                }
            }

            return result;
        }
       
        public Result OnDeleteAssetType(Object parameters)
        {
            Result result = Result.Success;
            if (parameters != null)
            {
                // Unlike OnExpireAssetTypes, the answer arrives as a single object and is cast to
                // an object array before its first element is read.
                if(((Object[])parameters)[0].ToString().ToUpper().Equals("YES"))
                {
                    foreach (int AssetTypeGlobalKey in _selectedAssetTypes)
                    {
                        result += DeleteAssetType(AssetTypeGlobalKey);
                    }                    
                    _selectedAssetTypes.Clear();
                    // Re-Search
                    result += PerformSearch();
                }                
            }
            return result;
        }

        public Result DeleteAssetType(int AssetTypeKey)
        {
            // Loads the type by key and deletes it only when the load succeeded and found data. A
            // missing key returns the load result and attempts no delete.
            Result result = Result.Success;
            IAssetType assetType = NewComponent<IAssetType>();
            assetType.AssetType = AssetTypeKey;
            result += assetType.LoadByKey();
            String assetTypeDes =assetType.Description;
            if (result.IsSuccess && !result.IsNoDataFound) 
            {                
                result += assetType.Delete();
                // When Delete returns code 6012, the accumulated result is replaced by the outcome
                // of the message box, so the caller sees that outcome instead of the failure code.
                if (result.Code == 6012L)
                {
                    String loMessageWithTag = LoadLocalString("CannotDeleteAssetType");
                    result = OpenMessageBox(loMessageWithTag);
                }
            }

            return result;
        }     
    }
}
