/*
 * One device registration row, stored by the SQLite library.
 */
using System;

using SQLite;

namespace EmergencyAlert
{
	public class Installation
	{
		[PrimaryKey]
		public int id { get; set; }
		public DateTime created { get; set; }
		public string deviceToken { get; set; }
		public string deviceType { get; set; }
	}
}
