/*
 * Holds a reservation reply whose Resa entries keep the start, end and duration as text. Two
 * computed properties parse debut on every read to give a French weekday and a clock time. If
 * debut is null or not in the expected pattern, reading either property throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BelbeVo.Class
{
	public class Reservation
	{
		public string status { get; set; }
		public int idErreur { get; set; }
		public object idSite { get; set; }
		public string idSession { get; set; }
		public int idClient { get; set; }
		public int type { get; set; }
		public List<Resa> reservation { get; set; }
	}

	public class Resa
	{
		public int id { get; set; }
		public int idTache { get; set; }
		public string libelle { get; set; }
		public string debut { get; set; }
		public string fin { get; set; }
		public string duree { get; set; }
		public int nombre { get; set; }
		public int idPlanning { get; set; }
		public int idCentre { get; set; }
		public bool active { get; set; }
		public bool validation { get; set; }
		public bool annulation { get; set; }
		public string centreLibelle { get; set; }

		/// <summary>
		/// Parses debut exactly as day-month-year hours:minutes:seconds and returns the French
		/// weekday name in capitals; a start on a Tuesday gives "MARDI".
		/// </summary>
		public string dateFormat
		{
			get
			{
				string format = "dd-MM-yyyy HH:mm:ss";
				DateTime start = DateTime.ParseExact(debut, format, CultureInfo.InvariantCulture);
				return new CultureInfo("fr-FR").DateTimeFormat.GetDayName(start.DayOfWeek).ToUpper();
			}
		}

		/// <summary>
		/// Parses debut the same way but keeps only hours and minutes, so a start of 18:30:00 gives
		/// "18:30". When DefaultThreadCurrentCulture is null, formatting falls back to the current
		/// culture.
		/// </summary>
		public string heureFormat
		{
			get
			{
				string format = "dd-MM-yyyy HH:mm:ss";
				return DateTime.ParseExact(debut, format, CultureInfo.InvariantCulture).ToString("HH:mm", CultureInfo.DefaultThreadCurrentCulture);
			}
		}
	}
}
