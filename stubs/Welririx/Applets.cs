// Stand-in of the Welririx platform (Welririx.UI.Web, Welririx.UI.Web.Events, Welririx.Search): the applet base classes, their page and the browser commands.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Resources;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
	public class AppletPage
	{
		internal AppletSession Session;
		internal readonly List<ControlBase> Controls = new List<ControlBase>();

		public string ViewPage { get; internal set; } = "";

		public Result AddCommand(BrowserCommand command)
		{
			command.Apply(this);
			return Result.Success;
		}

		internal void Print(string line) { Session.Host.Out.WriteLine(line); }

		internal ControlBase Find(string id) { return Controls.FirstOrDefault(c => c.ID == id); }

		internal ControlBase FindContaining(string name)
		{
			return name == null ? null : Find(name) ?? Controls.FirstOrDefault(c => c.ID.Contains(name));
		}

		internal object Resolve(string binding)
		{
			int dot = binding.IndexOf('.');
			object component = Session.CompList.GetByID(dot < 0 ? binding : binding.Substring(0, dot));
			return dot < 0 ? component : Property(component, binding.Substring(dot + 1));
		}

		internal static object Property(object item, string path)
		{
			foreach (string name in path.Split('.'))
			{
				var property = new[] { item.GetType() }.Concat(item.GetType().GetInterfaces()).Select(t => t.GetProperty(name)).First(p => p != null);
				item = property.GetValue(item, null);
			}
			return item;
		}
	}

	public class ViewContext
	{
		internal AppletPage Page;

		public string SourceID { get { return Page.Controls.OfType<TabViewer>().Select(t => t.ID).FirstOrDefault(); } }
	}

	public abstract class VisualApplet
	{
		internal AppletSession Session;

		protected virtual string PageUrl { get { return null; } }
		protected string PagePath { get { return "~/AssetManagement/AgencyDefined"; } }
		protected ComponentList CompList { get { return Session.CompList; } }
		protected AppletPage Page { get { return Session.Page; } }
		protected ViewContext VContext { get { return new ViewContext { Page = Page }; } }
		protected UserInfo CurrentUser { get; } = new UserInfo();

		public virtual Result InitView() { return Result.Success; }
		protected internal virtual Result InitialLoad() { return Result.Success; }
		protected internal virtual Result SetDefaultValues() { return Result.Success; }
		protected internal virtual void SaveStateSettings() { }
		protected internal virtual Result RetrieveStateSettings() { return Result.Success; }
		protected internal virtual void CleanUpStateSettings() { }

		protected void SaveStateValue(string name, object value) { Session.State[name] = value; }
		protected object GetStateValue(string name) { object value; return Session.State.TryGetValue(name, out value) ? value : null; }
		protected void ClearStateValue(string name) { Session.State.Remove(name); }

		protected T NewComponent<T>() { return (T)ComponentFactory.Create(typeof(T)); }
		protected IComponent NewComponent(string typeName) { return ComponentFactory.Create(typeName); }

		protected Result OpenWindow(string url, int width, int height) { return Session.Host.LoadView(Session, url, "window", width + "x" + height); }
		protected Result OpenModalWindow(string url, int width, int height, string title) { return Session.Host.LoadView(Session, url, "modal window", "\"" + title + "\" " + width + "x" + height); }
		protected Result SetViewPage(string url) { return Session.Host.LoadView(Session, url, "view", ""); }
		protected Result FillTab(string tabViewer, string tabKey, string url) { return Session.Host.LoadView(Session, url, "tab", tabViewer + "/" + tabKey); }

		protected ControlBase FindControl(string id) { return Page.Find(id); }
		protected T FindControl<T>(string id) where T : ControlBase { return Page.Find(id) as T; }
		protected object GetControlValueContaining(string name) { ControlBase control = Page.FindContaining(name); return control == null ? null : control.Value; }
		protected T GetControlValueContaining<T>(string name) { return (T)GetControlValueContaining(name); }
		protected string GetDecoratedName(string name) { ControlBase control = Page.FindContaining(name); return control == null ? null : control.ID; }

		protected Result SetControlValueContaining(string name, object value)
		{
			Page.FindContaining(name).Value = value;
			return Result.Success;
		}

		protected void SetControlValue(string name, object value) { SetControlValueContaining(name, value); }

		protected Result SetValidationMessage(string target, string message)
		{
			Page.Print("validation " + target + ": " + message);
			return Result.Success;
		}

		protected bool ValidatePageControls()
		{
			bool valid = true;
			foreach (ControlBase control in Page.Controls.Where(c => c.Required && Database.Format(c.Value).Length == 0))
			{
				valid = false;
				SetValidationMessage(control.ID, "required");
			}
			return valid;
		}

		protected string LoadLocalString(string key, params object[] args)
		{
			string name = GetType().Assembly.GetManifestResourceNames().First(n => n.EndsWith("Strings.resources"));
			string text = new ResourceManager(name.Substring(0, name.Length - 10), GetType().Assembly).GetString(key);
			return args == null ? text : string.Format(text, args);
		}

		protected Result OpenMessageBox(string text) { return OpenMessageBox(text, null, CmdShowMessageBox.MessageBoxButton.OK); }

		protected Result OpenMessageBox(string text, EventDelegate callback, CmdShowMessageBox.MessageBoxButton buttons)
		{
			Session.Host.MessageBox(Session, callback);
			return Page.AddCommand(new CmdShowMessageBox(text, buttons));
		}

		protected Result CallChildApplet(string appletName, EventDelegate callback, params object[] args)
		{
			return Session.Host.CallChild(Session, appletName, callback, args ?? new object[0]);
		}

		protected Result CloseModalView(params object[] values) { return CloseApplet(true, values); }

		protected Result CloseApplet(bool closeChildren, params object[] values)
		{
			Session.CloseValues = values;
			return Result.Success;
		}
	}

	public abstract class ChildVisualApplet : VisualApplet { }

	public abstract class InfoViewerApplet : VisualApplet
	{
		protected Result InitInfoViewer(int key, string businessObject) { return Result.Success; }
		public virtual Result InfoNextButtonClicked(object val, bool windowClosed) { return Result.Success; }
		public virtual Result InfoPreviousButtonClicked(object val, bool windowClosed) { return Result.Success; }
		public virtual Result DefaultUpdateRule() { return Result.Success; }
	}
}

namespace Welririx.UI.Web.Events
{
	public delegate Result EventDelegate(params object[] parameters);

	public abstract class BrowserCommand
	{
		internal abstract void Apply(AppletPage page);
	}

	public class CmdShowMessageBox : BrowserCommand
	{
		public enum MessageBoxButton { OK, YesNo, YES_NO = YesNo }

		private readonly string text;
		private readonly MessageBoxButton buttons;

		public CmdShowMessageBox(string text, MessageBoxButton buttons)
		{
			this.text = text;
			this.buttons = buttons;
		}

		internal override void Apply(AppletPage page) { page.Print("message box: " + text + (buttons == MessageBoxButton.OK ? " [OK]" : " [YES NO]")); }
	}

	public class CmdClearDropDownBox : BrowserCommand
	{
		private readonly string name;

		public CmdClearDropDownBox(string name) { this.name = name; }

		internal override void Apply(AppletPage page)
		{
			DropDownBox box = (DropDownBox)page.Find(name);
			box.Items.Clear();
			box.SelectedValue = "";
			page.Print("dropdown " + name + " cleared");
		}
	}

	public class CmdAddDropDownSelection : BrowserCommand
	{
		private readonly string name, text, value;

		public CmdAddDropDownSelection(string name, string text, string value)
		{
			this.name = name;
			this.text = text;
			this.value = value;
		}

		internal override void Apply(AppletPage page)
		{
			((DropDownBox)page.Find(name)).Items.Add(value);
			page.Print("dropdown " + name + " add " + value + " " + text);
		}
	}

	public class CmdSetDropDownBoxSelectedValue : BrowserCommand
	{
		private readonly string name, value;

		public CmdSetDropDownBoxSelectedValue(string name, string value)
		{
			this.name = name;
			this.value = value;
		}

		internal override void Apply(AppletPage page)
		{
			((DropDownBox)page.Find(name)).SelectedValue = value;
			page.Print("dropdown " + name + " select " + value);
		}
	}

	public class CmdUpdateRecordSuccess : BrowserCommand
	{
		internal override void Apply(AppletPage page) { page.Print("record updated"); }
	}
}

namespace Welririx.Search
{
	public abstract class SearchApplet : Welririx.UI.Web.VisualApplet
	{
		private bool searchOnLoad;

		protected virtual string DefaultTitle { get; set; } = "";
		protected int MaxRecords { get; set; } = 100;

		protected internal override void SaveStateSettings()
		{
			SaveStateValue("Search.OnLoad", searchOnLoad);
			SaveStateValue("Search.MaxRecords", MaxRecords);
		}

		protected internal override Result RetrieveStateSettings()
		{
			searchOnLoad = (bool)GetStateValue("Search.OnLoad");
			MaxRecords = (int)GetStateValue("Search.MaxRecords");
			return Result.Success;
		}

		protected internal override void CleanUpStateSettings()
		{
			ClearStateValue("Search.OnLoad");
			ClearStateValue("Search.MaxRecords");
		}

		protected Result InitView(bool popup, string url) { return InitView(popup, false, url); }

		protected Result InitView(bool popup, bool searchOnLoad, string url)
		{
			this.searchOnLoad = searchOnLoad;
			return popup ? OpenModalWindow(url, 600, 500, DefaultTitle) : SetViewPage(url);
		}

		protected internal override Result InitialLoad() { return searchOnLoad ? PerformSearch() : Result.Success; }

		public virtual Result PerformSearch() { return PerformSearch(null, false); }

		protected virtual Result PerformSearch(DBOperativeCollection where, bool substitute)
		{
			if (where == null) return Result.NoDataFound;
			DataTable table = Database.Select(where);
			while (MaxRecords > 0 && table.Rows.Count > MaxRecords) table.Rows.RemoveAt(MaxRecords);
			Result result = LoadGridData(new DataTablePager(table), SearchGrid());
			return table.Rows.Count == 0 ? result + Result.NoDataFound : result;
		}

		protected virtual Result LoadGridData(DataTablePager table, GridState gridState)
		{
			DataTable view = table.Table.Copy();
			foreach (DataColumn column in view.Columns) column.ColumnName = table.Table.TableName + "." + column.ColumnName;
			return gridState.AddData(view);
		}

		public virtual Result SelectRecord()
		{
			GridState grid = SearchGrid();
			return grid.SelectedRows.Count > 0 ? CloseModalView(grid) : Result.Success;
		}

		private GridState SearchGrid() { return Page.Controls.OfType<Grid>().First().State; }
	}
}
