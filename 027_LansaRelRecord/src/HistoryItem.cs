/*
 * Holds one history record: its source, category, user, date, type, description and whether it
 * succeeded. Only Description can be set outside the assembly. Index is assigned by the owning
 * collection when an item is added by fields.
 */
using System;

namespace LansaRel.Record
{
	public class HistoryItem
	{
		int index;
		string source;
		/// <summary>
		/// Internal, unlike the other fields, so assembly code can set it directly.
		/// </summary>
		internal string category;
		string user;
		DateTime date;
		string type;
		bool success;
		string description;

		internal HistoryItem()
		{
			
		}

		internal HistoryItem(string source, string category, string user, DateTime date, string type,
			string description, bool success)
		{
			this.source = source;
			this.category = category;
			this.user = user;
			this.date = date;
			this.type = type;
			this.description = description;
			this.success = success;
		}

		public int Index
		{
			get { return index; }
			internal set { index = value; }
		}

		public string Source
		{
			get { return source; }
			internal set { source = value; }
		}

		public string Category
		{
			get { return category; }
			internal set {category = value; }
		}

		public string User
		{
			get { return user; }
			internal set { user = value; }
		}

		public DateTime Date
		{
			get { return date; }
			internal set { date = value; }
		}

		public string Type
		{
			get { return type; }
			internal set { type = value; }
		}

		public bool Success
		{
			get { return success; }
			internal set { success = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}
	}
}
