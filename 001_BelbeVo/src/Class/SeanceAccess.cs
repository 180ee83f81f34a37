/*
 * Holds an access reply: a status, an error id, session and client values, and a list of Acce
 * entries. Each Acce has a label, start and end text and counters. The Acce display properties
 * only swap hyphens for slashes in the stored start and end strings.
 */
using System;
using System.Collections.Generic;

namespace BelbeVo.Class
{
	public class Acces
	{
		public string status { get; set; }
		public int idErreur { get; set; }
		public object idSite { get; set; }
		public string idSession { get; set; }
		public int idClient { get; set; }
		public int type { get; set; }
		public List<Acce> acces { get; set; }
	}

	public class Acce
	{
		public int id { get; set; }
		public string libelle { get; set; }
		public string debut { get; set; }
		public string fin { get; set; }
		public int passage { get; set; }
		public int tempsRestant { get; set; }
		public int tempsConsomme { get; set; }
		public int seanceRestante { get; set; }
		public int seanceConsommee { get; set; }

		public string debutFormat
		{
			// Replace swaps every hyphen in the text, not just separators. A null debut throws
			// NullReferenceException, and finFormat and periode do the same for a null field.
			get { return debut.Replace('-', '/'); }
		}

		public string finFormat
		{
			get { return fin.Replace('-', '/'); }
		}

		public string periode
		{
			get { return "du " + debut.Replace('-', '/') + " au " + fin.Replace('-', '/'); }
		}
	}

}
