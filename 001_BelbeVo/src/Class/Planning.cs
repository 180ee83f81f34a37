/*
 * Pairs a single branch record with its list of agenda entries.
 */
using System.Collections.Generic;

namespace BelbeVo.Class
{
	public class Planning
	{
		public Filiale filiale { get; set; }
		public List<Agenda> agenda { get; set; }
	}
}
