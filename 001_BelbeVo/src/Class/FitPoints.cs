/*
 * Holds a points reply: status and session fields plus a list of Point entries, each an id, a
 * category label and an integer balance.
 */
using System.Collections.Generic;

namespace BelbeVo.Class
{
	public class FitPoints
	{
		public string status { get; set; }
		public int idErreur { get; set; }
		public object idSite { get; set; }
		public string idSession { get; set; }
		public int idClient { get; set; }
		public int type { get; set; }
		public List<Point> point { get; set; }
	}

	public class Point
	{
		public int id { get; set; }
		public string categorie { get; set; }
		public int solde { get; set; }
	}
}
