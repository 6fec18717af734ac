using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.AssetManagement;

namespace Welririx.AssetManagement.AgencyDefined
{
    /// <summary>
    /// Popup listing the asset menu items that open a choice page and that the current user may
    /// reach. On OK it hands the chosen item back to the caller.
    /// </summary>
    public class AssetMenuItemPopupApplet : ChildVisualApplet
    {
        /// <summary>
        ///Retrieves the path to the applet's primary ASPX page.
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                return PagePath + "/ChoicePagePopupPage.aspx";
            }
        }

        /// <summary>
        /// Performs initialization activity not associated with any particular command.
        /// </summary>
        /// <returns>
        /// A Result representing one of the following outcomes:
        ///<list>
        ///<item><term></term><description>Returns Operation Status.</description></item>
        ///</list></returns>
        public override Welririx.Core.Result InitView()
        {
            Result result = Result.Success;

            // The modal window is 536 by 536 and loads PageUrl. Its result is added to the running
            // Result, so a failure to open is reported to the caller.
            result += OpenModalWindow(PageUrl, 536, 536, "Asset Type Menu");
            return result;
        }

        /// <summary>
        /// Performs initial loading activity for the applet.
        /// </summary>
        /// <returns>
        /// A Result representing one of the following outcomes:
        ///<list>
        ///<item><term></term><description>Returns Operation Status.</description></item>
        ///</list></returns>
        protected override Welririx.Core.Result InitialLoad()
        {
            Result result = Result.Success;

            // One list is passed by ref for every menu item. It is only read right after each
            // GetAccessPath call.
            IList<string> iAccessScope = null;
            var dTbl = new System.Data.DataTable();

            dTbl.Columns.Add("gcItem", typeof(string));
            dTbl.Columns.Add("gcDisplayName", typeof(string));
            Welririx.Core.ConfigurationNew.Derived.Menu.SectionConfigElement config = AssetMenuConfigService.GetAssetsSection();
            if (config != null)
            {
                foreach (Welririx.Core.ConfigurationNew.Derived.Menu.ItemConfigElement cItemConfig in config.Items)
                {
                    //Add only if menu is pointing to a choice page
                    if (cItemConfig.ChoicePageMenu != null)
                    {
                        CurrentUser.GetAccessPath(cItemConfig.AccessId, ref iAccessScope);
                        // An AccessId of 0 lists the item with no access check. Any other id needs
                        // a non-null, non-empty access path.
                        if (cItemConfig.AccessId == 0 || (iAccessScope != null && iAccessScope.Count > 0))
                        {
                            // Both columns hold DisplayText, so the value returned on OK is the
                            // display text itself.
                            var type = cItemConfig.DisplayText;
                            var value = cItemConfig.DisplayText;
                            dTbl.Rows.Add(new object[] { type, value });
                        }
                    }
                }
            }
            var grid = (Grid)FindControl("gMenu");
            if (grid != null )result += grid.AddData(dTbl);
            return result;
        }

        #region grid events
        /// <summary>
        ///Respond to the Search button being pressed.
        /// </summary>
        /// <returns>
        /// A Result representing one of the following outcomes:
        ///<list>
        ///<item><term></term><description>Returns Operation Status.</description></item>
        ///</list></returns>
        public Result OnSearchMenu()
        {
            Result result = Result.Success;
            string searchName = GetControlValueContaining("ebName").ToString();
            IList<string> iAccessScope = null;
            //Convert all percents into .* for regular exressions to work.
            searchName = searchName.PercentWildcardToRegex();

            var dTbl = new System.Data.DataTable();


            dTbl.Columns.Add("gcItem", typeof(string));
            dTbl.Columns.Add("gcDisplayName", typeof(string));
            Welririx.Core.ConfigurationNew.Derived.Menu.SectionConfigElement config = AssetMenuConfigService.GetAssetsSection();
            if (config != null)
            {
                foreach (Welririx.Core.ConfigurationNew.Derived.Menu.ItemConfigElement cItemConfig in config.Items)
                {
                    //Add only if menu is pointing to a choice page
                    if (cItemConfig.ChoicePageMenu != null)
                    {
                        CurrentUser.GetAccessPath(cItemConfig.AccessId, ref iAccessScope);
                        if (cItemConfig.AccessId == 0 || (iAccessScope != null && iAccessScope.Count > 0))
                        {
                            var type = cItemConfig.DisplayText;
                            var value = cItemConfig.DisplayText;
                            // An empty search lists every permitted item. Upper-casing both sides
                            // makes the match ignore case. IsMatch is unanchored, so the pattern
                            // may match anywhere in the text. Search text that is not a valid
                            // pattern makes Regex.IsMatch throw.
                            if (searchName.Length == 0 || Regex.IsMatch(type.ToUpper(), searchName.ToUpper()))
                            {
                                dTbl.Rows.Add(new object[] { type, value });
                            }
                        }
                    }
                }
            }
            // The grid state is read from the posted control values, unlike InitialLoad, which
            // uses FindControl.
            var grid = (GridState)GetControlValueContaining("gMenu");
            if (grid != null) result += grid.AddData(dTbl, false);
            return result;
        }

        /// <summary>
        ///Respond to the Ok button being pressed.
        /// </summary>
        /// <returns>
        /// A Result representing one of the following outcomes:
        ///<list>
        ///<item><term></term><description>Returns Operation Status.</description></item>
        ///</list></returns>
        public Result OnSelectMenu()
        {
            Result result = Result.Success;
            GridState grid = (GridState)GetControlValueContaining("gMenu");

            // With no selected row the popup stays open, and Success is still returned.
            if (grid != null && grid.SelectedRows.Count > 0)
            {
                object[] returnValues = new object[1];
                // Only the first selected row is used. The caller receives a one-element array
                // holding its Item cell.
                returnValues[0] = grid.SelectedRows[0].Cells.GetByInternalColumnID("Item").Value;

                CloseModalView(returnValues);
            }
            return result;
        }

        #endregion 
    }
}
