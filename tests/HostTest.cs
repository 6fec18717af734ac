/*
 * Serves as the base for every test class. Each instance reloads the static Database from data.txt
 * and builds a new command interpreter that writes into one buffer, so every test starts from the
 * same data. Run clears that buffer before replaying commands and fails on any "error:" line.
 */
using System;
using System.IO;
using System.Linq;
using Welririx.Core.Data;
using Welririx.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.AssetManagement.AgencyDefined.Tests
{
	public abstract class HostTest
	{
		private readonly StringWriter output = new StringWriter();
		private readonly Commands commands;

		protected HostTest()
		{
			Database.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.txt"));
			commands = new Commands(output);
		}

		protected string Run(params string[] lines)
		{
			output.GetStringBuilder().Clear();
			foreach (string line in lines) commands.Run(line);
			Assert.DoesNotContain("error:", output.ToString());
			return output.ToString();
		}

		protected static string[] Column(string table, string column, Func<System.Data.DataRow, bool> where)
		{
			// The predicate sees whole rows, and the chosen column is cast to string, so every
			// compared column must hold strings.
			return Database.Rows(table).Where(where).Select(r => (string)r[column]).ToArray();
		}
	}
}
