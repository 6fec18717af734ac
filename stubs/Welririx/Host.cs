// Stand-in of the Welririx platform: the host that opens applets, loads their views and runs their events, one request at a time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Welririx.AssetManagement;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
	internal class AppletSession
	{
		internal Host Host;
		internal Type Type;
		internal AppletSession Parent;
		internal EventDelegate Callback;
		internal object[] CloseValues;
		internal bool PageOpened;
		internal readonly ComponentList CompList = new ComponentList();
		internal readonly AppletPage Page = new AppletPage();
		internal readonly Dictionary<string, object> State = new Dictionary<string, object>();
	}

	public class Host
	{
		private readonly List<AppletSession> applets = new List<AppletSession>();
		private readonly Queue<Action> requests = new Queue<Action>();
		private AppletSession boxOwner, popupOwner;
		private EventDelegate boxCallback, popupCallback;

		public Host(TextWriter output)
		{
			Out = output;
			LicenseFamily.Reset();
		}

		public TextWriter Out { get; private set; }

		private AppletSession Top { get { return applets.LastOrDefault(); } }

		public void Open(string appletClass, params object[] args)
		{
			Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
				.First(t => t.Name == appletClass && typeof(VisualApplet).IsAssignableFrom(t));
			Request(() => OpenApplet(type, null, null, args));
		}

		public void Fire(string method, params object[] args)
		{
			AppletSession session = Top;
			Request(() => Run(session, true, applet => Invoke(applet, method, args)));
		}

		public void Answer(string button)
		{
			AppletSession owner = boxOwner;
			EventDelegate callback = boxCallback;
			boxOwner = null;
			boxCallback = null;
			Deliver(owner, callback, new object[] { button });
		}

		public void Return(params object[] values)
		{
			AppletSession owner = popupOwner;
			EventDelegate callback = popupCallback;
			popupOwner = null;
			popupCallback = null;
			Deliver(owner, callback, values);
		}

		public void Close()
		{
			AppletSession session = Top;
			session.Callback = null;
			Request(() => Run(session, true, applet => { session.CloseValues = new object[0]; return Result.Success; }));
		}

		private void Deliver(AppletSession owner, EventDelegate callback, object[] values)
		{
			if (owner != null && callback != null) Request(() => Run(owner, true, applet => (Result)callback.Method.Invoke(applet, new object[] { values })));
		}

		private static GridState.GridRow Row(IDictionary<string, string> cells)
		{
			GridState.GridRow row = new GridState.GridRow();
			foreach (var cell in cells) row.Cells.Add(new Cell(cell.Key, cell.Value));
			return row;
		}

		public void Set(string control, string value)
		{
			Top.Page.FindContaining(control).Value = value;
		}

		public void Post(string verb, string grid, IDictionary<string, string> cells)
		{
			GridState state = ((Grid)Top.Page.FindContaining(grid)).State;
			if (verb == "select")
			{
				GridState.GridRow row = state.Rows.FirstOrDefault(r => cells.All(c => { Cell cell = r.Cells.GetByInternalColumnID(c.Key); return cell != null && string.Equals(Database.Format(cell.Value), c.Value, StringComparison.OrdinalIgnoreCase); }));
				if (row == null) Out.WriteLine("no such row in " + grid);
				else if (!state.SelectedRows.Contains(row)) state.SelectedRows.Add(row);
				return;
			}
			(verb == "add" ? state.AddedRows : state.UpdatedRows).Add(Row(cells));
		}

		public void Delete(string grid, string key)
		{
			((Grid)Top.Page.FindContaining(grid)).State.DeletedKeys.Add(key);
		}

		public static GridState Rows(IEnumerable<IDictionary<string, string>> rows)
		{
			GridState state = new GridState();
			foreach (var cells in rows) state.SelectedRows.Add(Row(cells));
			return state;
		}

		public void Show()
		{
			foreach (var item in Top.CompList.Items) Out.WriteLine(item.Key + ": " + item.Value);
		}

		private void Request(Action request)
		{
			requests.Enqueue(request);
			if (requests.Count > 1) return;
			while (requests.Count > 0)
			{
				try { requests.Peek()(); }
				catch (Exception e)
				{
					while (e is TargetInvocationException) e = e.InnerException;
					Out.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
				}
				requests.Dequeue();
			}
		}

		private void OpenApplet(Type type, AppletSession parent, EventDelegate callback, object[] args)
		{
			AppletSession session = new AppletSession { Host = this, Type = type, Parent = parent, Callback = callback };
			session.Page.Session = session;
			applets.Add(session);
			Run(session, false, applet => applet.SetDefaultValues() + Invoke(applet, "InitView", args));
		}

		private void Run(AppletSession session, bool retrieve, Func<VisualApplet, Result> request)
		{
			VisualApplet applet = (VisualApplet)Activator.CreateInstance(session.Type);
			applet.Session = session;
			if (retrieve) applet.RetrieveStateSettings();
			foreach (ControlBase control in session.Page.Controls.Where(c => c.Bind != null && !(c is Grid)))
			{
				SetProperty(session, control.Bind, control.Value);
			}
			var before = session.Page.Controls.ToDictionary(c => c, c => Database.Format(c.Value));
			Result result = request(applet);
			while (session.PageOpened && session.CloseValues == null)
			{
				session.PageOpened = false;
				result += applet.InitialLoad();
			}
			if (!result.IsSuccess) Out.WriteLine("result: failed " + result.Code);
			foreach (Grid grid in session.Page.Controls.OfType<Grid>()) grid.State.ClearPosted();
			if (session.CloseValues == null)
			{
				applet.SaveStateSettings();
				Render(session);
				foreach (ControlBase control in session.Page.Controls.Where(c => !(c is Grid)))
				{
					string value = Database.Format(control.Value), old;
					if (value != (before.TryGetValue(control, out old) ? old : "")) Out.WriteLine("value " + control.ID + " = " + value);
				}
				return;
			}
			applet.CleanUpStateSettings();
			applets.Remove(session);
			Out.WriteLine("applet closed " + session.Type.Name + ": " + string.Join(", ", session.CloseValues.Select(Describe)));
			Deliver(session.Parent, session.Callback, session.CloseValues);
		}

		private static string Describe(object value)
		{
			GridState grid = value as GridState;
			return grid == null ? Database.Format(value) : "[" + string.Join("; ", grid.SelectedRows) + "]";
		}

		internal Result CallChild(AppletSession session, string appletName, EventDelegate callback, object[] args)
		{
			Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(appletName)).FirstOrDefault(t => t != null);
			if (type != null)
			{
				Request(() => OpenApplet(type, session, callback, args));
				return Result.Success;
			}
			Out.WriteLine("applet called " + appletName + " (" + string.Join(", ", args.Select(Describe)) + ")");
			popupOwner = session;
			popupCallback = callback;
			return Result.Success;
		}

		internal void MessageBox(AppletSession session, EventDelegate callback)
		{
			boxOwner = session;
			boxCallback = callback;
		}

		private static Result Invoke(VisualApplet applet, string name, object[] args)
		{
			foreach (MethodInfo method in applet.GetType().GetMethods().Where(m => m.Name == name))
			{
				ParameterInfo[] parameters = method.GetParameters();
				object[] values;
				if (parameters.Length == 1 && parameters[0].ParameterType == typeof(object[])) values = new object[] { args };
				else if (parameters.Length != args.Length || !TryConvert(parameters, args, out values)) continue;
				return (Result)method.Invoke(applet, values);
			}
			throw new MissingMethodException(applet.GetType().Name, name);
		}

		private static bool TryConvert(ParameterInfo[] parameters, object[] args, out object[] values)
		{
			values = new object[args.Length];
			try
			{
				for (int i = 0; i < args.Length; i++)
				{
					Type type = parameters[i].ParameterType;
					values[i] = type == typeof(object) || type.IsInstanceOfType(args[i]) ? args[i]
						: type.IsEnum ? Enum.Parse(type, args[i].ToString(), true) : Convert.ChangeType(args[i], type);
				}
				return true;
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException)
			{
				return false;
			}
		}

		internal Result LoadView(AppletSession session, string url, string kind, string details)
		{
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Source", url.Substring(2));
			Out.WriteLine(kind + " " + Path.GetFileName(url) + (details.Length > 0 ? " " + details : ""));
			AppletPage page = session.Page;
			if (kind != "tab")
			{
				page.Controls.Clear();
				page.ViewPage = url;
				session.PageOpened = true;
			}
			Grid grid = null;
			List<Grid> loaded = new List<Grid>();
			foreach (Match tag in Regex.Matches(File.ReadAllText(path), @"<wx:(\w+)((?:\s+\w+=""[^""]*"")*)"))
			{
				Type type = typeof(ControlBase).Assembly.GetType("Welririx.UI.Web.Controls." + tag.Groups[1].Value);
				ControlBase control = (ControlBase)Activator.CreateInstance(type);
				control.Page = page;
				foreach (Match attribute in Regex.Matches(tag.Groups[2].Value, @"(\w+)=""([^""]*)"""))
				{
					string name = attribute.Groups[1].Value, value = attribute.Groups[2].Value;
					if (name == "Items") ((DropDownBox)control).Items.AddRange(value.Split(','));
					if (name == "Items" || name == "Value") control.Value = value.Split(',')[0];
					else if (name != "runat") type.GetProperty(name).SetValue(control, name == "Required" ? (object)bool.Parse(value) : value, null);
				}
				if (control is GridColumn && grid != null) grid.Columns.Add((GridColumn)control);
				else
				{
					page.Controls.RemoveAll(c => c.ID == control.ID);
					page.Controls.Add(control);
					grid = control as Grid;
					if (grid != null) loaded.Add(grid);
				}
			}
			foreach (Grid bound in loaded.Where(g => g.Bind != null)) bound.State.Refresh(true);
			Render(session);
			return Result.Success;
		}

		private static void Render(AppletSession session)
		{
			foreach (ControlBase control in session.Page.Controls.Where(c => c.Bind != null && !(c is Grid)))
			{
				control.Value = session.Page.Resolve(control.Bind);
			}
		}

		private static void SetProperty(AppletSession session, string binding, object value)
		{
			int dot = binding.LastIndexOf('.');
			object owner = session.Page.Resolve(binding.Substring(0, dot));
			PropertyInfo property = owner.GetType().GetProperty(binding.Substring(dot + 1));
			property.SetValue(owner, Convert.ChangeType(value, property.PropertyType), null);
		}
	}
}
