namespace Welririx.AssetManagement.AgencyDefined
{
	using System;
	using Welririx.Core;
	using Welririx.Core.Data;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;
	using Welririx.AssetManagement;

	/// <summary>
	/// Child applet that shows the message for updating configuration.
	/// </summary>
	public class RepairConfiguredAssetApplet : ChildVisualApplet
	{
		//Variables
		private const string BO_AssetType = "AssetType";
		private RepairType m_RepairType;

		//Methods
		/// <summary>
		/// Override to save the ChildVisualApplet's stateful data.
		/// Typically, this involves calling SaveStateValue() with
		/// whichever attributes that need restoring after a PostBack.
		/// </summary>
		protected override void SaveStateSettings()
		{
			base.SaveStateSettings();
			SaveStateValue("RepairType", m_RepairType);
		}

		/// <summary>
		/// Override to restore the ChildVisualApplet's stateful data.
		/// Typically, this involves restoring the attributes that were
		/// saved in SaveStateSettings().
		/// </summary>
		protected override Result RetrieveStateSettings()
		{
			m_RepairType = (RepairType)GetStateValue("RepairType");
			return base.RetrieveStateSettings();
		}

		/// <summary>
		/// This method is called when the applet closes and when
		/// the applet cancels restoring state.  Override this to clean up the state.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue("RepairType");
		}

		/// <summary>
		/// This method is called automatically after the CompList has been
		/// initialized with NewComponent.
		/// </summary>
		/// <returns></returns>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			result += base.SetDefaultValues();

			//Clear the component list first.
			result += CompList.Clear();

			//Create the new instance in the new module.
			IAssetType assetType = NewComponent<IAssetType>();
			//Add the BO to the list of BO's contained in this applet instance and
			//label it with a name we can use to identify it across requests.
			CompList.Add(assetType, BO_AssetType);

			return result;
		}

		/// <summary>
		/// Loads the asset type and asks the user whether to repair its configuration.
		/// </summary>
		/// <returns></returns>
		public Result InitView(RepairType repair, int AssetTypeKey)
		{
			Result result = Result.Success;
			string msg = "";
			m_RepairType = repair;

			// This relies on SetDefaultValues having added the component under BO_AssetType.
			// Otherwise the cast yields null and the next line throws.
			IAssetType assetType = (CompList.GetByID(BO_AssetType) as IAssetType);
			assetType.AssetType = AssetTypeKey;
			// This replaces rather than adds to result. The message box is opened whatever the
			// load returned.
			result = assetType.LoadByKey();

			// Any other RepairType leaves msg empty.
			switch (m_RepairType)
			{
				//Case 1 - Config Tool Not Present
				case RepairType.MissingConfig:
					msg = "The Configuration Settings for this Asset Type do not exist. These settings must exist to continue.  \n\nDo you want to create these configuration settings?";
					break;
				//Case 2 - Config Tool Has Mismatch Names
				case RepairType.NameMisMatch:
					msg = "The Configuration Settings for this Asset Type do not match. These settings must match to continue.  \n\nDo you want to update the settings?";
					break;
			}

			// The user's answer arrives in ReturnFromMessageBox, possibly after a postback.
			// m_RepairType is kept in state so the callback knows which repair to run.
			result += OpenMessageBox(msg, new EventDelegate(this.ReturnFromMessageBox),
				CmdShowMessageBox.MessageBoxButton.YES_NO);

			return result;
		}

		/// <summary>
		/// Handles sending the message box to the browser. Handles the browser response
		/// to the message box as well.
		/// </summary>
		/// <param name="parameters">The button clicked by the user.</param>
		/// <returns>Success or Failure.</returns>
		public Result ReturnFromMessageBox(params object[] parameters)
		{
			Result result = Result.Success;

			// Only a first parameter reading "YES" in any case runs a repair. A null or empty
			// array, or any other answer, closes the applet without success.
			if ((parameters != null) && (parameters.Length > 0) && (parameters[0].ToString().ToUpper().Equals("YES")))
			{
				switch (m_RepairType)
				{
					//Case 1 - Config Tool Not Present
					case RepairType.MissingConfig:
						result = CreateMissingConfiguration();
						break;
					//Case 2 - Config Tool Has Mismatch Names
					case RepairType.NameMisMatch:
						result = FixNameInConfiguration();
						break;
				}

				// A failed repair leaves the applet open and returns the failure to the caller.
				if (result.IsSuccess)
				{
					//Close this applet and any open child with a true for success.
					CloseApplet(true, true);
				}
			}
			else
			{
				CloseApplet(true, false);
			}

			return result;
		}

		/// <summary>
		/// Creates the missing configuration for the asset type.
		/// </summary>
		/// <returns></returns>
		private Result CreateMissingConfiguration()
		{
			Result result = Result.Success;
			IAssetType assetType = (CompList.GetByID(BO_AssetType) as IAssetType);

			// If no component is registered, Success is returned without any repair.
			// FixNameInConfiguration behaves the same way.
			if (assetType != null)
			{
				result = assetType.RepairMissingConfiguration();
			}

			return result;
		}

		/// <summary>
		/// Updates the asset type name in the configuration.
		/// </summary>
		/// <returns></returns>
		private Result FixNameInConfiguration()
		{
			Result result = Result.Success;
			IAssetType assetType = (CompList.GetByID(BO_AssetType) as IAssetType);

			if (assetType != null)
			{
				result = assetType.RepairAssetTypeNameInConfiguration();
			}

			return result;
		}
	}
}
