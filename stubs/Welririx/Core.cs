// Stand-in of the Welririx platform (Welririx.Core): results, conversions, configuration and access control.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Welririx.Core.Data;

namespace Welririx.Core
{
	public class Result
	{
		public long Code { get; private set; }
		public bool IsSuccess { get; private set; }
		public bool IsNoDataFound { get; private set; }

		public static Result Success { get { return new Result { IsSuccess = true }; } }
		public static Result NoDataFound { get { return new Result { IsSuccess = true, IsNoDataFound = true }; } }
		public static Result Failure(long code) { return new Result { Code = code }; }

		public static Result operator +(Result a, Result b)
		{
			if (!a.IsSuccess) return a;
			if (!b.IsSuccess) return b;
			return a.IsNoDataFound ? a : b.IsNoDataFound ? b : Success;
		}
	}

	public static class Converter
	{
		public static int CastToInt(object value)
		{
			int i;
			return value == null ? 0 : int.TryParse(value.ToString(), out i) ? i : 0;
		}

		public static bool StringToBoolean(string value)
		{
			return value != null && (value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "1" || value.Equals("yes", StringComparison.OrdinalIgnoreCase));
		}
	}

	public static class NullDefault
	{
		public static readonly DateTime DateTimeDefault = DateTime.MinValue;
	}

	public static class ServerApplication
	{
		public static DateTime GetDateToday() { return DateTime.Today; }
		public static DateTime GetDateNow() { return DateTime.Now; }
	}

	public static class StringExtensions
	{
		public static string PercentWildcardToRegex(this string value)
		{
			return value.Length == 0 ? value : "^" + string.Join(".*", value.Split('%').Select(Regex.Escape)) + "$";
		}
	}
}

namespace Welririx.Core.Configuration
{
	public static class EnumerationUtil
	{
		public static T GetValue<T>(string name)
		{
			return (T)Enum.Parse(typeof(T), name, true);
		}
	}
}

namespace Welririx.Core.Web
{
	public static class HttpUtility
	{
		public static string UrlCombine(string basePath, string relativePath)
		{
			return basePath.Trim('/', '\\') + "/" + relativePath.TrimStart('/', '\\');
		}
	}
}

namespace Welririx.Core.Business
{
	public interface IComponent { }

	public class ComponentList
	{
		private readonly Dictionary<string, IComponent> items = new Dictionary<string, IComponent>();

		public IEnumerable<KeyValuePair<string, IComponent>> Items { get { return items; } }

		public Result Clear() { items.Clear(); return Result.Success; }
		public void Add(IComponent component, string id) { items[id] = component; }
		public void Add(string typeName, string id) { items[id] = ComponentFactory.Create(typeName); }
		public IComponent GetByID(string id) { IComponent c; return items.TryGetValue(id, out c) ? c : null; }
		public T GetById<T>(string id) { return (T)GetByID(id); }
	}

	public static class ComponentFactory
	{
		public static IComponent Create(string typeName)
		{
			Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).First(t => t != null);
			return (IComponent)Activator.CreateInstance(type);
		}

		public static IComponent Create(Type type)
		{
			return type.IsInterface ? Create(type.Namespace + "." + type.Name.Substring(1)) : (IComponent)Activator.CreateInstance(type);
		}
	}

	public interface IComponentCollection<T> : IComponent, IEnumerable<T> where T : IComponent
	{
		int Count { get; }
		void Add(IComponent component);
		void Remove(IComponent component);
		Result Clear();
		void FindByKey(object key, out IComponent component);
		void RemoveByKey(object key);
	}

	public abstract class ComponentCollection<T> : IComponentCollection<T> where T : class, IComponent
	{
		protected readonly List<T> Items = new List<T>();

		protected abstract object KeyOf(T item);

		public int Count { get { return Items.Count; } }
		public void Add(IComponent component) { Items.Add((T)component); }
		public void Remove(IComponent component) { Items.Remove((T)component); }
		public Result Clear() { Items.Clear(); return Result.Success; }

		public void FindByKey(object key, out IComponent component)
		{
			component = Items.FirstOrDefault(i => string.Equals(KeyOf(i).ToString(), key.ToString(), StringComparison.OrdinalIgnoreCase));
		}

		public void RemoveByKey(object key)
		{
			IComponent found;
			FindByKey(key, out found);
			if (found != null) Items.Remove((T)found);
		}

		public IEnumerator<T> GetEnumerator() { return Items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return Items.GetEnumerator(); }

		public override string ToString() { return "[" + string.Join(", ", Items.Select(KeyOf)) + "]"; }
	}
}

namespace Welririx.Core.AccessControl
{
	public class UserInfo
	{
		public string UserName { get { return Environment.UserName; } }

		public void GetAccessPath(int accessId, ref IList<string> accessScope)
		{
			accessScope = Database.Rows("AccessPath").Where(r => Converter.CastToInt(r["AccessId"]) == accessId).Select(r => (string)r["Path"]).ToList();
		}

		public int GetGroupId(ref Result result, params string[] groupPath)
		{
			string path = string.Join("/", groupPath);
			var rows = Database.Table("AccessGroup").Rows;
			for (int i = 0; i < rows.Count; i++)
			{
				if (string.Equals((string)rows[i]["Path"], path, StringComparison.OrdinalIgnoreCase)) return i + 1;
			}
			result = Result.Failure(2934001);
			return 0;
		}
	}
}

namespace Welririx.Core.ConfigurationNew.Derived.AssetManagement
{
	public class AssetManagementConfig
	{
		public AssetManagementConfig CreateWritableClone() { return new AssetManagementConfig(); }
	}

	public class AssetTypeConfigElement
	{
		public string Key { get; set; } = "";
		public BrowserNodeConfigElement BrowserNode { get; } = new BrowserNodeConfigElement();
	}

	public class BrowserNodeConfigElement
	{
		public string TreeIcon { get; set; } = "";
	}
}

namespace Welririx.Core.ConfigurationNew.Derived.Menu
{
	public class SectionConfigElement
	{
		public List<ItemConfigElement> Items { get; } = new List<ItemConfigElement>();
	}

	public class ItemConfigElement
	{
		public string DisplayText { get; set; }
		public int AccessId { get; set; }
		public string ChoicePageMenu { get; set; }
	}
}
