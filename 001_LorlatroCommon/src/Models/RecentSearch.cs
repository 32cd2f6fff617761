/*
 * Stored recent search row with upper-case column names; Text1 serves as the display title. Type
 * is ignored by the table, so it is never saved and reads back as 0.
 */
namespace Lorlatro.Common.Models
{
	#region using statements

	using System;
	using Lorlatro.Common.Interfaces;
	using SQLite;

	#endregion using statements

	public class RecentSearch : IItem
	{
		#region Properties

		[Column("_ID")]
		public string Id { get; set; }

		[Column("SUGGEST_COLUMN_TEXT_1")]
		public string Text1 { get; set; }

		[Column("SUGGEST_COLUMN_TEXT_2")]
		public string Text2 { get; set; }

		[Column("SUGGEST_COLUMN_QUERY")]
		public string Query { get; set; }

		[Column("SUGGEST_COLUMN_DATE")]
		public DateTime Date { get; set; }

		[Ignore]
		public int Type { get; set; }

		public string DisplayTitle => Text1;

		#endregion Properties
	}
}
