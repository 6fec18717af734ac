/*
 * Drives a popup that lists and maintains the component types linked to one asset type. InitView
 * stores the asset type key and a starting component type, and the three state overrides carry
 * both across requests. Each search is limited to that asset type and, unless the cbEffective box
 * is cleared, to rows whose dates are in effect today. Rows added, edited or deleted in the
 * gdSearch grid become IAssetTypeComponentType components that are validated, written and then
 * re-searched. SelectRecord returns the chosen row's ItemCode to the caller through
 * CloseModalView.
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
    public class AgencyComponentTypePopupApplet : SearchApplet {
        override protected string PageUrl { 
            get {
                return PagePath + "/AgencyComponentTypePopupPage.ascx";
             }
         }

		/// <summary>
		/// Asset type whose links are shown and edited; every search and every add, edit and delete
		/// uses it as part of the key.
		/// </summary>
		private int _AssetTypeKey;

        /// <summary>
        /// Writes both fields to state so that RetrieveStateSettings can restore them on the next
        /// request; the same two key names are used by all three state methods.
        /// </summary>
        override  protected void SaveStateSettings()
		{
			SaveStateValue("AssetTypeKey", _AssetTypeKey);
			SaveStateValue("ComponentType", _ComponentType);
			base.SaveStateSettings();
		}

        override  protected Result RetrieveStateSettings()
		{
			// The unboxing cast needs a value already stored under "AssetTypeKey", so
			// SaveStateSettings must have run on an earlier request.
			_AssetTypeKey = (int)GetStateValue("AssetTypeKey");
			_ComponentType = (string)GetStateValue("ComponentType");
			return base.RetrieveStateSettings();
		}
		
        /// <summary>
        /// Clears the same two keys that SaveStateSettings writes, then lets the base clear its
        /// own.
        /// </summary>
        override protected void CleanUpStateSettings() {
			ClearStateValue("AssetTypeKey");
			ClearStateValue("ComponentType");
			base.CleanUpStateSettings();
		}
		
        /// <summary>
        /// Entry point for the caller: the fields must be set before the base InitView runs,
        /// because the page load and the first search read them.
        /// </summary>
        public Result InitView(int AssetTypeKey, string componentType)
        {
            Result result = Result.Success;
			_AssetTypeKey = AssetTypeKey;
			_ComponentType = componentType;
			
            DefaultTitle = LoadLocalString("AgencyComponentTypePopupTitle");
            result += InitView(true, true, PageUrl);

            return result;
		}

        override  protected Result InitialLoad() {
			// Copies the starting component type into the search edit box; if the control is not
			// on the page, the prefill is skipped and loading goes on.
			EditBox editComponentType = FindControl<EditBox>("SearchEdit_ebComponentType");
			if (editComponentType != null) {
				editComponentType.Text = _ComponentType;
			}
            
            return base.InitialLoad();
        }

        /// <summary>
        /// Adds this popup's conditions to whatever filter the caller passes in; a null filter is
        /// replaced with an empty collection, so the asset type condition is always applied.
        /// </summary>
        override  protected Result PerformSearch(DBOperativeCollection where, bool substitute) {
            string schemaNspace = "AssetManagement.AgencyDefined";
            string column = "AssetTypeComponentType.AssetType";

            if (where == null)
                where = new DBOperativeCollection();

            where.Add(new IDOperativeByCommonID(schemaNspace, column, ComparisonOperator.Eq, _AssetTypeKey));
            object checkEffective = GetControlValueContaining("cbEffective");
            // The date filter applies when the checkbox value is missing (null) or is true, so it
            // is on by default and is off only when the box returns false.
            if (checkEffective == null || (checkEffective is bool && (bool)checkEffective)) {
                DBOperativeCollection effectiveDateCollection = new DBOperativeCollection();
                column = "AssetTypeComponentType.EffectiveDate";
                // For EffectiveDate, the test "on or before today" and the null test are grouped
                // in one nested collection.
                effectiveDateCollection.Add(new IDOperativeByCommonID(schemaNspace, column, ComparisonOperator.Le, ServerApplication.GetDateToday()));
                effectiveDateCollection.Add(new IDOperativeByCommonID(schemaNspace, column, ComparisonOperator.IsNull, null));

                DBOperativeCollection expireDateCollection = new DBOperativeCollection();
                column = "AssetTypeComponentType.ExpireDate";
                // For ExpireDate, the test "after today" and the null test are grouped the same
                // way; both groups are then joined to the outer filter with And.
                expireDateCollection.Add(new IDOperativeByCommonID(schemaNspace, column, ComparisonOperator.Gt, ServerApplication.GetDateToday()));
                expireDateCollection.Add(new IDOperativeByCommonID(schemaNspace, column, ComparisonOperator.IsNull, null));

                where.Add(new IDOpNestCollection(effectiveDateCollection, Concatinator.And));
                where.Add(new IDOpNestCollection(expireDateCollection, Concatinator.And));
            }

            return base.PerformSearch(where, substitute);
        }

        override public Result SelectRecord() {
            Result result = Result.Success;

            // Uses only the first selected row; with no grid state or no selection, the popup
            // stays open and Success is returned.
            GridState searchResults = GetControlValueContaining<GridState>("gdSearch");

            if (searchResults != null && searchResults.SelectedRows.Count > 0) {
                CloseModalView(true, searchResults.SelectedRows[0].Cells.GetByInternalColumnID("ItemCode").Value.ToString());
            }

            return result;
        }

        /// <summary>
        /// Checks that the component type exists and, when Add is true, that this asset type does
        /// not already link to it. Each failure attaches a localized message to the grid's
        /// component type code column and sets valid to false.
        /// </summary>
        public Result ValidateComponentType(IAssetTypeComponentType assetTypeLink, out bool valid, bool Add)
        {
            Result result = Result.Success;
            valid = true;
            string prefix = GetDecoratedName("gdSearch");

            // A failed load or a load that finds no data both count as an unknown component type,
            // and the duplicate check is then skipped.
            result = assetTypeLink.ComponentType.LoadByID();
            if (!result.IsSuccess || result.IsNoDataFound)
            {
                string validComponentType = LoadLocalString("InvalidComponentType");
                result += SetValidationMessage(prefix + "!AssetTypeComponentType.ComponentType.Code", validComponentType);
                valid = false;
            }
            else
            {
                if (Add)
                {
                    // A separate component is loaded by asset type and code so that assetTypeLink
                    // is not overwritten; finding a record means the pair is already used.
                    IAssetTypeComponentType checkCompType = NewComponent<IAssetTypeComponentType>();
                    checkCompType.AssetType.AssetType = assetTypeLink.AssetType.AssetType;
                    checkCompType.ComponentType.Code = assetTypeLink.ComponentType.Code;
                    result = checkCompType.Load();
                    if (result.IsSuccess && !result.IsNoDataFound)
                    {
                        string componentTypeAlreadyUsed = LoadLocalString("ComponentTypeAlreadyUsed");
                        result += SetValidationMessage(prefix + "!AssetTypeComponentType.ComponentType.Code",componentTypeAlreadyUsed);
                        valid = false;
                    }
                }
            }

            return result;
        }

		public Result OnAddComponentType()
		{
			Result result = Result.Success;
			GridState searchGrid = GetControlValueContaining<GridState>("gdSearch");
			// Only the first added row is processed.
			if (searchGrid != null && searchGrid.AddedRows.Count > 0)
			{
				IAssetTypeComponentType assetTypeComponentType = NewComponent<IAssetTypeComponentType>();
				assetTypeComponentType.AssetType.AssetType = _AssetTypeKey;
				assetTypeComponentType.ComponentType.Code = searchGrid.AddedRows[0].Cells["AssetTypeComponentType.ComponentType.Code"].Value.ToString();
				// An empty grid cell becomes NullDefault.DateTimeDefault; any other text goes
				// through DateTime.Parse, so it must be a parseable date.
				assetTypeComponentType.EffectiveDate = String.IsNullOrEmpty(searchGrid.AddedRows[0].Cells["AssetTypeComponentType.EffectiveDate"].Value.ToString()) ? NullDefault.DateTimeDefault : DateTime.Parse(searchGrid.AddedRows[0].Cells["AssetTypeComponentType.EffectiveDate"].Value.ToString());
				assetTypeComponentType.ExpireDate = String.IsNullOrEmpty(searchGrid.AddedRows[0].Cells["AssetTypeComponentType.ExpireDate"].Value.ToString()) ? NullDefault.DateTimeDefault : DateTime.Parse(searchGrid.AddedRows[0].Cells["AssetTypeComponentType.ExpireDate"].Value.ToString());

                bool valid;
                // Duplicate checking is on (Add = true), so adding a code this asset type already
                // has gives a validation message instead of an insert.
                result += ValidateComponentType(assetTypeComponentType, out valid, true);
                if (valid)
                {
                    result += assetTypeComponentType.Add();

				    // Edits are accepted and the grid is refreshed only after a successful insert,
				    // so a failed add leaves the row pending in the grid.
				    if (result.IsSuccess) {
					    result += searchGrid.AcceptEdits();
					    result += PerformSearch();
			        }
            }
        }

			return result;
		}

        /// <summary>
        /// Handles each updated row on its own. The existing record is found by its original code.
        /// If the code is unchanged, the record is updated in place. If the code changed, the
        /// record's key changes too, so the old record is deleted and a new one is added.
        /// </summary>
        public Result OnEditComponentType()
        {
            Result result = Result.Success;
            GridState searchGrid = GetControlValueContaining<GridState>("gdSearch");
			bool valid = false;
            string prefix = GetDecoratedName("gdSearch");
            if (searchGrid != null)
			{
                foreach (GridState.GridRow row in searchGrid.UpdatedRows)
				{
                    IAssetTypeComponentType assetTypeComponentType = NewComponent<IAssetTypeComponentType>();
					assetTypeComponentType.AssetType.AssetType = _AssetTypeKey;
                    // OriginalCode holds the code with the asset type key appended; removing as
                    // many trailing characters as the key has digits gives the code back, e.g.
                    // "PUMP42" with key 42 loses 2 characters and becomes "PUMP".
                    string originalCode = row.Cells.GetByInternalColumnID("OriginalCode").Value.ToString();
                    originalCode = originalCode.Remove(originalCode.Length - _AssetTypeKey.ToString().Trim().Length);
                    assetTypeComponentType.ComponentType.Code = originalCode;
                    // Rows whose original record cannot be found are skipped without a message.
                    result += assetTypeComponentType.LoadByKey();
                    if (result.IsSuccess && !result.IsNoDataFound)
                    {
                        assetTypeComponentType.ComponentType.Code = row.Cells["AssetTypeComponentType.ComponentType.Code"].Value.ToString();
                        assetTypeComponentType.EffectiveDate = String.IsNullOrEmpty(row.Cells["AssetTypeComponentType.EffectiveDate"].Value.ToString()) ? NullDefault.DateTimeDefault : DateTime.Parse(row.Cells["AssetTypeComponentType.EffectiveDate"].Value.ToString());
                        assetTypeComponentType.ExpireDate = String.IsNullOrEmpty(row.Cells["AssetTypeComponentType.ExpireDate"].Value.ToString()) ? NullDefault.DateTimeDefault : DateTime.Parse(row.Cells["AssetTypeComponentType.ExpireDate"].Value.ToString());

                        // Comparison is exact and case-sensitive, so a change of letter case alone
                        // goes down the delete-and-add branch.
                        if (row.Cells["AssetTypeComponentType.ComponentType.Code"].Value.ToString().Equals(originalCode))
                        {
                            //The primary key will not change
                            result += ValidateComponentType(assetTypeComponentType, out valid, false);
                            if (valid)
                            {
                                result += assetTypeComponentType.Update();
                            }
                        }
                        else
                        {
                            //The primary key will be changed. Delete old and Add new record
                            result += ValidateComponentType(assetTypeComponentType, out valid, true);
                            if (valid)
                            {
                                // Validation has put the new code on the component, so the key is
                                // reset to the original code and reloaded before it is deleted.
                                assetTypeComponentType.AssetType.AssetType = _AssetTypeKey;
                                assetTypeComponentType.ComponentType.Code = originalCode;
                                result = assetTypeComponentType.LoadByKey();
                                if (result.IsSuccess && !result.IsNoDataFound)
                                {
                                    result += assetTypeComponentType.Delete();
                                    if (result.IsSuccess)
                                    {
                                        // After the delete, the row's new code and dates are
                                        // applied again and inserted as a new record.
                                        assetTypeComponentType.AssetType.AssetType = _AssetTypeKey;
                                        assetTypeComponentType.ComponentType.Code = row.Cells["AssetTypeComponentType.ComponentType.Code"].Value.ToString();
                                        assetTypeComponentType.EffectiveDate = String.IsNullOrEmpty(row.Cells["AssetTypeComponentType.EffectiveDate"].Value.ToString()) ? NullDefault.DateTimeDefault : DateTime.Parse(row.Cells["AssetTypeComponentType.EffectiveDate"].Value.ToString());
                                        assetTypeComponentType.ExpireDate = String.IsNullOrEmpty(row.Cells["AssetTypeComponentType.ExpireDate"].Value.ToString()) ? NullDefault.DateTimeDefault : DateTime.Parse(row.Cells["AssetTypeComponentType.ExpireDate"].Value.ToString());
                                        result += assetTypeComponentType.Add();
                                    }
                                }
                            }
                        }

                        // Accepting edits and re-searching happens inside the loop, once for each
                        // row that succeeds and passes validation.
                        if (result.IsSuccess && valid)
                        {
                            result += searchGrid.AcceptEdits();
                            result += PerformSearch();
                        }
                    }
                }
            }

            return result;
        }

		/// <summary>
		/// Deletes only the first key in DeletedKeys, using it as the component type code together
		/// with the current asset type key.
		/// </summary>
		public Result OnDeleteComponentType()
		{
			Result result = Result.Success;
			GridState searchGrid = GetControlValueContaining<GridState>("gdSearch");

            string prefix = GetDecoratedName("gdSearch");
			if (searchGrid != null && searchGrid.DeletedKeys.Count > 0)
			{
				IAssetTypeComponentType assetTypeComponentType = NewComponent<IAssetTypeComponentType>();
				assetTypeComponentType.AssetType.AssetType = _AssetTypeKey;
                assetTypeComponentType.ComponentType.Code = searchGrid.DeletedKeys[0].ToString();
				result += assetTypeComponentType.LoadByKey();

				// The delete runs only if the record loads; the grid is refreshed only after a
				// successful delete.
				if (result.IsSuccess && !result.IsNoDataFound) {
					result += assetTypeComponentType.Delete();
					if (result.IsSuccess) {
						result += PerformSearch();
					}
				}
			}
			return result;
		}

        /// <summary>
        /// Starts empty, so with no starting value the search edit box is filled with an empty
        /// string.
        /// </summary>
        private string _ComponentType = "";

    }
}
