namespace Welririx.AssetManagement.AgencyDefined
{
	using System;
	using System.Data;
	using Welririx.Core;
	using Welririx.Core.Data;
	using Welririx.Core.Data.Paging;
	using Welririx.Search;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;
	using Welririx.AssetManagement;

	/// <summary>
	/// Applet to handle Asset End Point Popup
	/// </summary>
	public class AssetEndPointPopupApplet : SearchApplet
	{
		#region CONSTANTS
		private const string BO_NetworkAssetTypes = "NetworkAssetTypes";
		#endregion CONSTANTS

		#region VARIABLES
		private bool _showNetworkAssetTypesOnly;
		#endregion VARIABLES

		#region PROPERTIES
		/// <summary>
		/// Gets the URL of the applet.
		/// </summary>
		protected override string PageUrl
		{
			get { return base.PagePath + @"/AssetEndPointPopupPage.ascx"; }
		}

		/// <summary>
		/// Gets the default title of the applet.
		/// </summary>
		protected override string DefaultTitle
		{
			get { return LoadLocalString("EndPointPopupTitle"); }
		}
		#endregion PROPERTIES

		#region METHODS

		/// <summary>
		/// Override to save the VisualApplet's stateful data.
		/// </summary>
		protected override void SaveStateSettings()
		{
			base.SaveStateSettings();
			SaveStateValue("ShowNetworkAssetTypesOnly", _showNetworkAssetTypesOnly);
		}

		/// <summary>
		/// Override to restore the VisualApplet's stateful data.
		/// </summary>
		protected override Result RetrieveStateSettings()
		{
			// The cast assumes SaveStateSettings stored this value earlier in the session; a
			// missing entry cannot become a bool.
			_showNetworkAssetTypesOnly = (bool)GetStateValue("ShowNetworkAssetTypesOnly");
			return base.RetrieveStateSettings();
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue("ShowNetworkAssetTypesOnly");
		}	
	
		/// <summary>
		/// Calls InitView.
		/// </summary>
		/// <returns></returns>
		public Result InitView(bool showNetworkAssetTypesOnly)
		{
			Result result = Result.Success;
			// PerformSearch reads this flag to choose which asset type class to search for.
			_showNetworkAssetTypesOnly = showNetworkAssetTypesOnly;
			result += base.InitView(true, true, PageUrl);
			return result;
		}

		public override Result PerformSearch()
		{
			DBOperativeCollection criteria = new DBOperativeCollection();
			string module = "AssetManagement";
			string commonIdFieldName = "AssetType.Class";

			// The filter is exclusive: network types only when set, otherwise non-network types
			// only, never both.
			if (_showNetworkAssetTypesOnly)
			{
				criteria.Add(new IDOperativeByCommonID(module, commonIdFieldName, ComparisonOperator.IS, AssetTypeClass.NETWORK));
			}
			else
			{
				criteria.Add(new IDOperativeByCommonID(module, commonIdFieldName, ComparisonOperator.IS, AssetTypeClass.NONNETWORK));
			}

			//No limit to the number of records returned.
			MaxRecords = 0;
			return base.PerformSearch(criteria, false);
		}

		protected override Result LoadGridData(DataTablePager table, GridState gridState)
		{
			Result result = Result.Success;

			DataTable viewTable = new DataTable();
			// Only these two columns reach the grid. COMPTYPE and COMPDESC from the search rows
			// are copied into them.
			viewTable.Columns.Add("AssetType.AssetType", typeof(int));
			viewTable.Columns.Add("AssetType.Description", typeof(string));

			//Go through returned assetTypes, for the purchased ones, add them to viewTable.
			int assetTypeKey;
			foreach (DataRow orow in table.Rows)
			{
				assetTypeKey = Converter.CastToInt(orow["COMPTYPE"]);
				IAssetType assetType = NewComponent<IAssetType>();
				assetType.AssetType = assetTypeKey;
				result += assetType.LoadByKey();
				// The loop stops at the first type that fails to load or has no data. Rows added
				// before that stay in the grid and the failing result is returned.
				if (!result.IsSuccess || result.IsNoDataFound)
				{
					break;
				}
				// Types without a purchased license family are left out of the popup.
				if (assetType.HasPurchasedLicenseFamily())
				{
					viewTable.Rows.Add(assetTypeKey, orow["COMPDESC"].ToString());
				}
			}
			gridState.AddData(viewTable);

			return result;
		}

		#endregion METHODS
	}
}
