/*
 * Drives a popup that lists and maintains the unit types linked to one asset type, each with an
 * optional unit of work. The asset type key and a starting unit type arrive through InitView and
 * are kept across requests by the three state overrides. PerformSearch builds its own filter on
 * that asset type and, unless cbEffective is cleared, on the rows in effect today. The initial
 * load runs that search. Grid adds, edits and deletes on sGrid become IAssetTypeUnitType
 * components that are validated, written and re-searched. SelectRecord returns the chosen row's
 * Code through CloseModalView.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.Core; 
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.UI.Web; 
using Welririx.UI.Web.Controls;
using Welririx.Search;

namespace Welririx.AssetManagement.AgencyDefined {
    public class AgencyUnitTypePopupApplet : SearchApplet {
        override protected string PageUrl { 
            get {
                return PagePath + "/AgencyUnitTypePopupPage.ascx";
             }
         }

		/// <summary>
		/// Asset type whose unit type links are shown; it is part of the key for every load, add,
		/// update and delete.
		/// </summary>
		private int _AssetTypeKey;

        /// <summary>
        /// Saves both fields under the names that RetrieveStateSettings and CleanUpStateSettings
        /// also use.
        /// </summary>
        override  protected void SaveStateSettings()
		{
			SaveStateValue("AssetTypeKey", _AssetTypeKey);
			SaveStateValue("UnitType", _UnitType);
			base.SaveStateSettings();
		}

        override  protected Result RetrieveStateSettings()
		{
			// Unboxing to int needs a stored value, so SaveStateSettings must have run on an
			// earlier request.
			_AssetTypeKey = (int)GetStateValue("AssetTypeKey");
			_UnitType = (string)GetStateValue("UnitType");
			return base.RetrieveStateSettings();
		}
		
        override protected void CleanUpStateSettings() {
			ClearStateValue("AssetTypeKey");
			ClearStateValue("UnitType");
			base.CleanUpStateSettings();
		}
		
        /// <summary>
        /// The fields are set before the base InitView, which passes false as its second flag where
        /// the component type popup passes true.
        /// </summary>
        public Result InitView(int AssetTypeKey, string UnitType)
        {
            Result result = Result.Success;
			_AssetTypeKey = AssetTypeKey;
			_UnitType = UnitType;
			
            DefaultTitle = LoadLocalString("AgencyUnitTypePopupTitle");
            result += InitView(true, false, PageUrl);

            return result;
		}

        override  protected Result InitialLoad() {
            Result result = Result.Success;

			// Prefills the search edit box with the starting unit type when the control exists.
			EditBox editUnitType = FindControl<EditBox>("SearchEdit_ebUnitType");
			if (editUnitType != null) {
				editUnitType.Text = _UnitType;
			}

            // The search runs before base.InitialLoad, and the results of both are combined.
            result += PerformSearch();
            
            return result + base.InitialLoad();
        }

        /// <summary>
        /// Builds a new filter on each call, so no conditions from a caller are kept, and always
        /// passes false as the substitute flag.
        /// </summary>
        override public Result PerformSearch()
        {
            DBOperativeCollection where = new DBOperativeCollection();
            string schemaNspace = "AssetManagement.AgencyDefined";
            string column = "AssetTypeUnitType.AssetType";

            where.Add(new IDOperativeByCommonID(schemaNspace, column, ComparisonOperator.Eq, _AssetTypeKey));
            object checkEffective = GetControlValueContaining("cbEffective");
            // With no checkbox value, or a value of true, only today's effective rows are listed;
            // only a false value shows every row.
            if (checkEffective == null || (checkEffective is bool && (bool)checkEffective))
            {
                DBOperativeCollection effectiveDateCollection = new DBOperativeCollection();
                column = "AssetTypeUnitType.EffectiveDate";
                // EffectiveDate on or before today, or null, is grouped in one nested collection.
                effectiveDateCollection.Add(new IDOperativeByCommonID(schemaNspace, column, ComparisonOperator.Le, ServerApplication.GetDateToday()));
                effectiveDateCollection.Add(new IDOperativeByCommonID(schemaNspace, column, ComparisonOperator.IsNull, null));

                DBOperativeCollection expireDateCollection = new DBOperativeCollection();
                column = "AssetTypeUnitType.ExpireDate";
                // ExpireDate after today, or null, is grouped in a second collection; both are
                // joined to the outer filter with And.
                expireDateCollection.Add(new IDOperativeByCommonID(schemaNspace, column, ComparisonOperator.Gt, ServerApplication.GetDateToday()));
                expireDateCollection.Add(new IDOperativeByCommonID(schemaNspace, column, ComparisonOperator.IsNull, null));

                where.Add(new IDOpNestCollection(effectiveDateCollection, Concatinator.And));
                where.Add(new IDOpNestCollection(expireDateCollection, Concatinator.And));
            }

            return base.PerformSearch(where, false);
        }

        override public Result SelectRecord() {
            Result result = Result.Success;

            // Only the first selected row is used; with nothing selected, the popup stays open.
            GridState searchResults = GetControlValueContaining<GridState>("sGrid");
            
            if (searchResults != null && searchResults.SelectedRows.Count > 0) {
                CloseModalView(true, searchResults.SelectedRows[0].Cells.GetByInternalColumnID("Code").Value.ToString());
            }
            
            return result;
        }
        
        /// <summary>
        /// Runs three checks and reports every one that fails, each with its own message on sGrid:
        /// the unit type must exist, the unit of work must exist if one is given, and when Add is
        /// true the link must not already be there.
        /// </summary>
        private Result ValidateUnitType(IAssetTypeUnitType assetTypeUnitType, out bool valid, bool Add) {
            Result result = Result.Success;
            valid = true;
            string prefix = GetDecoratedName("sGrid");

            result = assetTypeUnitType.UnitType.Load();
            if (!result.IsSuccess || result.IsNoDataFound) {
                valid = false;
                string validUnitType = LoadLocalString("InvalidUnitType");
                result += SetValidationMessage(prefix + "!AssetTypeUnitType.UnitType.Code", validUnitType);
            }

            // An empty unit of work code is allowed and is not looked up.
            if (assetTypeUnitType.UnitOfWork.Code.Length > 0) {
                result = assetTypeUnitType.UnitOfWork.Load();
                if (!result.IsSuccess || result.IsNoDataFound) {
                    valid = false;
                    string validUnitOfWork = LoadLocalString("InvalidUnitOfWork");
                    result += SetValidationMessage(prefix + "!AssetTypeUnitType.UnitOfWork.Code", validUnitOfWork);
                }
            }

            if (Add) {
                // Loads the link itself by its filled-in key fields; finding data means this asset
                // type already has this unit type.
                result += assetTypeUnitType.Load();
                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    valid = false;
                    string unitTypeAlreadyUsed = LoadLocalString("UnitTypeAlreadyUsed");
                    result += SetValidationMessage(prefix + "!AssetTypeUnitType.UnitType.Code", unitTypeAlreadyUsed);
                }
            }
            return result;
        }

		public Result OnAddNewUnitType(){
			Result result = Result.Success;
			GridState searchGrid = GetControlValueContaining<GridState>("sGrid");
			// Only the first added row is inserted.
			if (searchGrid != null && searchGrid.AddedRows.Count > 0)
			{
				bool valid = true;
				IAssetTypeUnitType assetTypeUnitType = NewComponent<IAssetTypeUnitType>();
                assetTypeUnitType.UnitType.Code = searchGrid.AddedRows[0].Cells["AssetTypeUnitType.UnitType.Code"].Value.ToString();
				assetTypeUnitType.AssetType.AssetType = _AssetTypeKey;
				assetTypeUnitType.UnitOfWork.Code = searchGrid.AddedRows[0].Cells["AssetTypeUnitType.UnitOfWork.Code"].Value.ToString();
				// An empty date cell becomes NullDefault.DateTimeDefault; other text must parse
				// with DateTime.Parse.
				assetTypeUnitType.EffectiveDate = String.IsNullOrEmpty(searchGrid.AddedRows[0].Cells["AssetTypeUnitType.EffectiveDate"].Value.ToString()) ? NullDefault.DateTimeDefault : DateTime.Parse(searchGrid.AddedRows[0].Cells["AssetTypeUnitType.EffectiveDate"].Value.ToString());
				assetTypeUnitType.ExpireDate = String.IsNullOrEmpty(searchGrid.AddedRows[0].Cells["AssetTypeUnitType.ExpireDate"].Value.ToString()) ? NullDefault.DateTimeDefault : DateTime.Parse(searchGrid.AddedRows[0].Cells["AssetTypeUnitType.ExpireDate"].Value.ToString());

                result += ValidateUnitType(assetTypeUnitType, out valid, true);
                if (valid)
                {
                    result += assetTypeUnitType.Add();

				    // Accepting edits and refreshing happen only after a successful insert.
				    if (result.IsSuccess) {
					    result += searchGrid.AcceptEdits();
					    result += PerformSearch();
				    }
                }
			}
			return result;
		}

        /// <summary>
        /// For each updated row, loads the record by its original code. If the code is unchanged,
        /// it validates without the duplicate check and updates. Otherwise it validates the new
        /// code for duplicates, deletes the old record and adds one with the new values.
        /// </summary>
        public Result OnEditUnitType()
        {
			Result result = Result.Success;
			GridState searchGrid = GetControlValueContaining<GridState>("sGrid");
			bool valid = false;

			if (searchGrid != null)
			{
				foreach (GridState.GridRow row in searchGrid.UpdatedRows)
				{
					IAssetTypeUnitType assetTypeUnitType = NewComponent<IAssetTypeUnitType>();

                    //Existing code without the attachment
                    string originalCode = row.Cells.GetByInternalColumnID("HiddenCode").Value.ToString();
                    // Strips the asset type key digits from the end of the hidden code, e.g. "EA7"
                    // with key 7 becomes "EA".
                    originalCode = originalCode.Remove(originalCode.Length - _AssetTypeKey.ToString().Trim().Length);
                    assetTypeUnitType.UnitType.Code = originalCode;

                    assetTypeUnitType.AssetType.AssetType = _AssetTypeKey;                    
					result += assetTypeUnitType.LoadByKey();
					
					// A row whose original record is not found is skipped.
					if (result.IsSuccess && !result.IsNoDataFound)
					{
                        assetTypeUnitType.UnitType.Code = row.Cells["AssetTypeUnitType.UnitType.Code"].Value.ToString();
						assetTypeUnitType.UnitOfWork.Code = row.Cells["AssetTypeUnitType.UnitOfWork.Code"].Value.ToString();
						assetTypeUnitType.EffectiveDate = String.IsNullOrEmpty(row.Cells["AssetTypeUnitType.EffectiveDate"].Value.ToString()) ? NullDefault.DateTimeDefault : DateTime.Parse(row.Cells["AssetTypeUnitType.EffectiveDate"].Value.ToString());
						assetTypeUnitType.ExpireDate = String.IsNullOrEmpty(row.Cells["AssetTypeUnitType.ExpireDate"].Value.ToString()) ? NullDefault.DateTimeDefault : DateTime.Parse(row.Cells["AssetTypeUnitType.ExpireDate"].Value.ToString());
						
						if (row.Cells["AssetTypeUnitType.UnitType.Code"].Value.ToString().Equals(originalCode))
						{
							//The primary key will not change
							result += ValidateUnitType(assetTypeUnitType, out valid, false);
							if (valid)
							{
								result += assetTypeUnitType.Update();
							}
						}
						else
						{
							//The primary key will be changed. Delete old and Add new record
                            result += ValidateUnitType(assetTypeUnitType, out valid, true);
							if (valid)
							{
								// The component now holds the new code, so it is reset to the
								// original key and reloaded before the delete.
								assetTypeUnitType.UnitType.Code = originalCode;
								assetTypeUnitType.AssetType.AssetType = _AssetTypeKey;
								result = assetTypeUnitType.LoadByKey();
								if (result.IsSuccess && !result.IsNoDataFound)
								{
									result += assetTypeUnitType.Delete();
									if (result.IsSuccess)
									{
										// After the delete, the new code, unit of work and dates
										// from the row are applied again and inserted.
										assetTypeUnitType.AssetType.AssetType = _AssetTypeKey;
										assetTypeUnitType.UnitType.Code = row.Cells["AssetTypeUnitType.UnitType.Code"].Value.ToString();
										assetTypeUnitType.UnitOfWork.Code = row.Cells["AssetTypeUnitType.UnitOfWork.Code"].Value.ToString();
										assetTypeUnitType.EffectiveDate = String.IsNullOrEmpty(row.Cells["AssetTypeUnitType.EffectiveDate"].Value.ToString()) ? NullDefault.DateTimeDefault : DateTime.Parse(row.Cells["AssetTypeUnitType.EffectiveDate"].Value.ToString());
										assetTypeUnitType.ExpireDate = String.IsNullOrEmpty(row.Cells["AssetTypeUnitType.ExpireDate"].Value.ToString()) ? NullDefault.DateTimeDefault : DateTime.Parse(row.Cells["AssetTypeUnitType.ExpireDate"].Value.ToString());
										result += assetTypeUnitType.Add();
									}
                                }
                            }
                        }

                        // Edits are accepted and the grid searched again once per row that
                        // succeeds and passes validation.
                        if (result.IsSuccess) {
							if (valid)
							{
								result += searchGrid.AcceptEdits();
								result += PerformSearch();
							}
                        }
                    }
                }
            }

            return result;
		}

        /// <summary>
        /// Only the first deleted key is handled; it is used as the unit type code as it stands.
        /// </summary>
        public Result OnDeleteUnitType()
        {
			Result result = Result.Success;
			GridState searchGrid = GetControlValueContaining<GridState>("sGrid");
			
			if (searchGrid != null && searchGrid.DeletedKeys.Count > 0)
			{
				String unitTypeCode = searchGrid.DeletedKeys[0].ToString();
				IAssetTypeUnitType assetTypeUnitType = NewComponent<IAssetTypeUnitType>();
				assetTypeUnitType.UnitType.Code = unitTypeCode;
				assetTypeUnitType.AssetType.AssetType = _AssetTypeKey;
				result += assetTypeUnitType.LoadByKey();
				
				// The record is deleted only if it loads, and the grid is refreshed only after the
				// delete succeeds.
				if (result.IsSuccess && !result.IsNoDataFound) {
					result += assetTypeUnitType.Delete();
					if (result.IsSuccess) {
						result += PerformSearch();
					}
				}
			}
			return result;
		}

        /// <summary>
        /// Starts empty so the edit box prefill has a value even when no unit type is passed in.
        /// </summary>
        private string _UnitType="";
    }
}
