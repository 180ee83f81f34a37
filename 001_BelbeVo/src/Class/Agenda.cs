/*
 * Models an agenda record with its fr title text, its menu attachments and a list of Horaire
 * slots. Each Horaire keeps its day, start and end as strings and works out its labels each time
 * they are read: a course name looked up in cours.LstCoursAll, an HH:mm start, a length in minutes
 * and an upper-cased French day name. Most of these labels parse text on every access, so bad data
 * throws when a view reads them, not when the record is loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BelbeVo.Class
{
	public class Agenda		
	{		
		public object last_id { get; set; }
		public string agendas_id { get; set; }
		public string agendas_active { get; set; }
		public string filiales_id { get; set; }
		public string agendas_type { get; set; }
		public string agendas_effectif { get; set; }
		public AgendasTranslation agendas_translation { get; set; }
		public List<Menuattach> menuattachs { get; set; }
		public List<Horaire> horaires { get; set; }

	}

	public class Horaire
	{
		public object last_id { get; set; }
		public string horaires_id { get; set; }
		public string agendas_id { get; set; }
		public string cours_id { get; set; }
		public object terrains_id { get; set; }
		public object produits_id { get; set; }
		public string horaires_jour { get; set; }
		public object horaires_date { get; set; }
		public string horaires_debut { get; set; }
		public string horaires_fin { get; set; }
		public string horaires_places { get; set; }
		public string horaires_prof { get; set; }
		public HorairesTranslation horaires_translation { get; set; }
		public string filiales_id { get; set; }
		public string filiales_name { get; set; }
		public string CoursLabel {
			// The checks run in this order. An empty cours_id gives Tous les cours. A null list,
			// no match, or a match with an empty cours_instance gives Cours n° plus the id, e.g.
			// Cours n° 12. Otherwise the result is cours_instance. A null cours_id skips the first
			// test and goes on to the lookup.
			get {
				if (cours_id == "")
				{
					return "Tous les cours";
				}
                string Res;
                try
				{
                    if (cours.LstCoursAll == null)
						return "Cours n° " + cours_id;

					Cours c = cours.LstCoursAll.Find(x => x.cours_id == cours_id);
					
                    if (c == null || String.IsNullOrEmpty(c.cours_instance))
                        Res = "Cours n° " + cours_id;
                    else
						Res =  c.cours_instance  ?? "";
					return Res;
				}
				catch (Exception ex)
				{
					return "Cours n° " + cours_id;
				}
			}
		}

		public string horaires_debutFormat
		{
			get {
				// The sentinel check compares text, so it only matches a value written by
				// DateTime.MinValue.ToString() under the same current culture. Any other value
				// goes on to ParseExact.
				if (horaires_debut == DateTime.MinValue.ToString())
				{
					return "Tous les créneaux";
				}
				// The value must be exactly HH:mm:ss on a 24-hour clock, so 18:05:00 gives 18:05.
				// Any other shape, including one with a date part, throws FormatException.
				return DateTime.ParseExact(horaires_debut, "HH:mm:ss", CultureInfo.InvariantCulture).ToString("HH:mm",System.Globalization.CultureInfo.DefaultThreadCurrentCulture);
			}
		}

		public string Duree
		{
			get
			{
				// Both times are parsed onto the same current date, so only the clock difference
				// counts: 08:30:00 to 09:15:00 gives 45 and the label 45'. An end before the start
				// gives a negative number, and leftover seconds give a fraction.
				var start = DateTime.ParseExact(horaires_debut, "HH:mm:ss", CultureInfo.InvariantCulture);
				return DateTime.ParseExact(horaires_fin, "HH:mm:ss", CultureInfo.InvariantCulture).Subtract(start).TotalMinutes + "'";
			}
		}

		public string JourFormat
		{
			get
			{
				string JourAPI = horaires_jour;
				// DayOfWeek numbers Sunday as 0, so 7 is moved to 0. The values 1 to 6 already
				// match Monday to Saturday, e.g. 1 gives LUNDI.
				if (JourAPI == "7")
					JourAPI = "0";

				// Enum.Parse accepts any integer text, but a number outside 0 to 6 then makes
				// GetDayName throw ArgumentOutOfRangeException. Text that is neither a number nor
				// a DayOfWeek name throws ArgumentException here.
				DayOfWeek day = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), JourAPI);
				var culture = new System.Globalization.CultureInfo("fr-FR");
				return culture.DateTimeFormat.GetDayName(day).ToUpper();					
			}
		}
	}

	public class HorairesTranslation
	{
		public Fr3 fr { get; set; }
	}

	public class Fr3
	{
		public object last_id { get; set; }
		public string horaires_id { get; set; }
		public string lang { get; set; }
		public object horaires_resume { get; set; }
		public object horaires_description { get; set; }
	}

	public class Fr2
	{
		public object last_id { get; set; }
		public string agendas_id { get; set; }
		public string lang { get; set; }
		public string agendas_titre { get; set; }
		public object agendas_resume { get; set; }
		public object agendas_description { get; set; }
		public object agendas_pdf { get; set; }
	}

	public class AgendasTranslation
	{
		public Fr2 fr { get; set; }
	}






}
