// The example host: loads the stand-in's database from the data file named on the command line,
// then runs the commands typed on standard input, one a line, and prints what the applets sent to the browser.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Welririx.AssetManagement.AgencyDefined;
using Welririx.Core.Data;
using Welririx.UI.Web;

namespace Welririx.Example
{
	public class Commands
	{
		private readonly Host host;

		public Commands(TextWriter output)
		{
			// Enumerating the types makes the assembly that holds RepairType load before the host
			// is built; the returned array is discarded.
			typeof(RepairType).Assembly.GetTypes();
			host = new Host(output);
			Output = output;
		}

		public TextWriter Output { get; private set; }

		public static void Main(string[] args)
		{
			Database.Load(args[0]);
			Commands commands = new Commands(Console.Out);
			string line;
			while ((line = Console.ReadLine()) != null) commands.Run(line);
		}

		public void Run(string line)
		{
			// A word is a run of non-space characters in which double-quoted parts may hold
			// spaces; the quotes are then dropped, so set name "Pump A" gives set, name and Pump
			// A.
			List<string> words = Regex.Matches(line, @"(?:""[^""]*""|[^\s""])+").Cast<Match>().Select(m => m.Value.Replace("\"", "")).ToList();
			if (words.Count == 0 || words[0].StartsWith("#")) return;
			Output.WriteLine("> " + line.Trim());
			// A missing argument makes words[1] or words[2] throw; the catch prints it as an error
			// line and input continues.
			try
			{
				switch (words[0])
				{
					case "open": host.Open(words[1], Values(words.Skip(2))); break;
					case "set": host.Set(words[1], words[2]); break;
					case "select":
					case "add":
					case "update": host.Post(words[0], words[1], Cells(words.Skip(2))); break;
					case "delete": host.Delete(words[1], words[2]); break;
					case "answer": host.Answer(words[1]); break;
					case "return":
						// When every argument holds '=', each becomes a one-cell row, so return
						// id=3 id=4 passes one value built from two rows.
						host.Return(words.Count > 1 && words.Skip(1).All(w => w.Contains("="))
							? new object[] { Host.Rows(words.Skip(1).Select(w => Cells(new[] { w }))) }
							: Values(words.Skip(1)));
						break;
					case "close": host.Close(); break;
					case "show": host.Show(); break;
					// Any other first word goes to Fire as the name, with the remaining words as
					// values.
					default: host.Fire(words[0], Values(words.Skip(1))); break;
				}
			}
			catch (Exception e)
			{
				Output.WriteLine("error: " + e.Message);
			}
		}

		private static object[] Values(IEnumerable<string> words)
		{
			return words.Select(w =>
			{
				int number;
				bool flag;
				// Integers are tried before booleans: "12" gives 12, "True" gives true, anything
				// else stays a string.
				return int.TryParse(w, out number) ? number : bool.TryParse(w, out flag) ? (object)flag : w;
			}).ToArray();
		}

		private static IDictionary<string, string> Cells(IEnumerable<string> words)
		{
			// Each word splits at its first '=', so a=b=c gives key a and value b=c; a word
			// without '=' or a repeated key throws.
			return words.ToDictionary(w => w.Substring(0, w.IndexOf('=')), w => w.Substring(w.IndexOf('=') + 1));
		}
	}
}
