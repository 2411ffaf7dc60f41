/*
 * A stored emergency alert, saved as a row by the SQLite library: its attributes mark the key, an
 * indexed column and a property left out of the table.
 */
using System;

using SQLite;

namespace EmergencyAlert
{
	public class Alert
	{
		[PrimaryKey]
		public int id { get; set; }
		public string headline { get; set; }
		public string sender { get; set; }
		public DateTime sent { get; set; }
		public string msgType { get; set; }
		public string status { get; set; }
		public string note { get; set; } // can be null
		public string category { get; set; }
		/// <summary>
		/// Capitalised because lower-case event is a C# keyword and can't be a property name.
		/// </summary>
		public string Event { get; set; }
		public string urgency { get; set; }
		public string severity { get; set; }
		public string certainty { get; set; }
		public string description { get; set; } // can be null
		public string instruction { get; set; } // can be null
		public DateTime? onsetDateTime { get; set; } // can be null
		public DateTime? expires { get; set; } // can be null
		public DateTime lastUpdated { get; set; }

		public bool statusbool { get; set; }
		public bool isDeleted { get; set; }
		public bool isRead { get; set; }
		/// <summary>
		/// Indexed so that lookups on this column avoid scanning the whole table.
		/// </summary>
		[Indexed]
		public int reference { get; set; }

		/// <summary>
		/// Excluded from the table, so a loaded alert has this unset until code assigns it.
		/// </summary>
		[Ignore]
		public Alert previousAlert { get; set; }

	}
}
