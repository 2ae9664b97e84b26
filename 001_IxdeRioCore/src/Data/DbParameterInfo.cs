using System;
using System.Data;

namespace IxdeRio.Core.Data
{
	/// <summary>
	/// Represents a database object parameter, used when generating SQL statements
	/// for a database with parameter support of INSERT INTO and UPDATE operations.
	/// </summary>
	public class DbParameterInfo
	{
		public string Name { get; set; }
		public DbType Type { get; set; }
		/// <summary>
		/// Value is an untyped object; Type carries its intended database type.
		/// </summary>
		public Object Value { get; set; }
	}
}
