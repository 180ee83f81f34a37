/*
 * Holds schedule, filter and carousel records read as strings. Planning2 is one timed session
 * whose start and end carry a full date and time. Its derived properties parse those strings on
 * every read, so a malformed value throws when a view reads it, not when the record is loaded.
 * Crenaux and TypeCours are plain id and label pairs. Accueil is one carousel entry with its fr
 * text and the menu items it is attached to through Menuattach.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BelbeVo.Class	
{
    public class Planning2
    {

        public string last_id { get; set; }
        public string horaires_id { get; set; }
        public string agendas_id { get; set; }
        public string cours_id { get; set; }
        public string terrains_id { get; set; }
        public string produits_id { get; set; }
        public string filiales_id { get; set; }
        public string horaires_jour { get; set; }
        public string horaires_date { get; set; }
        public string horaires_debut { get; set; }
        /// <summary>
        /// Parses horaires_debut again on every read using the current culture. Null text throws
        /// ArgumentNullException and unreadable text throws FormatException, so every value must be
        /// valid before sorting or comparing by this property.
        /// </summary>
        public DateTime horaires_debut_DateTime { get { return DateTime.Parse(horaires_debut); } }

        public string horaires_fin { get; set; }
        public string horaires_places { get; set; }
        public string horaires_prof { get; set; }
        public string horaires_idHeitz { get; set; }
        public HorairesTranslation horaires_translation { get; set; }
        /// <summary>
        /// Inside Planning2, the names Cours, HorairesTranslation, Fr and Fr2 refer to the nested
        /// types declared below, not the namespace-level types of the same names. This Cours
        /// therefore has only plain fields and none of the computed image or text properties.
        /// </summary>
        public Cours cours { get; set; }
        public string filiales_name { get; set; }

        public class Fr
        {
            public string last_id { get; set; }
            public string horaires_id { get; set; }
            public string lang { get; set; }
            public string horaires_resume { get; set; }
            public string horaires_description { get; set; }
        }

        public class HorairesTranslation
        {
            public Fr fr { get; set; }
        }

        public class Fr2
        {
            public string last_id { get; set; }
            public string cours_id { get; set; }
            public string lang { get; set; }
            public string cours_libelle { get; set; }
            public string cours_resume { get; set; }
            public string cours_description { get; set; }
            public string cours_complement1 { get; set; }
            public string cours_complement2 { get; set; }
            public string cours_complement3 { get; set; }
        }

        public class CoursTranslation
        {
            public Fr2 fr { get; set; }
        }

        public class Cours
        {
            public string last_id { get; set; }
            public string cours_id { get; set; }
            public string cours_active { get; set; }
            public string permalinks_id { get; set; }
            public string cours_image { get; set; }
            public string cours_logo { get; set; }
            public string agendas_type { get; set; }
            public string cours_duree { get; set; }
            public string cours_calories { get; set; }
            public string cours_objectifs { get; set; }
            public string cours_idHeitz { get; set; }
            public CoursTranslation cours_translation { get; set; }
        }

        public string horaires_debutFormat
        {
            get {
                // This uses the same text sentinel as the Horaire version. Otherwise the value
                // must match yyyy-MM-dd HH:mm:ss exactly, and only HH:mm is kept. A time-only
                // value throws FormatException here, while horaires_debut_DateTime and Duree
                // accept it through DateTime.Parse.
                if (horaires_debut == DateTime.MinValue.ToString())
                {
                    return "Tous les créneaux";
                }
                return DateTime.ParseExact(horaires_debut, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture).ToString("HH:mm", System.Globalization.CultureInfo.DefaultThreadCurrentCulture);
            }
        }

        public string Duree
        {
            get
            {
                // Uses DateTime.Parse with the current culture and subtracts full date-times. An
                // end on the next day therefore counts the span across midnight: 23:30 to 00:15
                // the following day gives 45'. Two values with no date part are both placed on the
                // current date.
                var start = DateTime.Parse(horaires_debut);
                return DateTime.Parse(horaires_fin).Subtract(start).TotalMinutes + "'";
            }
        }

        public string JourFormat
        {
            get
            {
                // The day name comes from horaires_date, not from horaires_jour, so the two can
                // disagree without any check. A null or unreadable date throws when the label is
                // read.
                DateTime day = System.DateTime.Parse(horaires_date);
                var culture = new System.Globalization.CultureInfo("fr-FR");
                return culture.DateTimeFormat.GetDayName(day.DayOfWeek).ToUpper();
            }
        }
    }


    public class Crenaux
		{
		public string id { get; set; }
		public string libelle { get; set; }
	}

		public class TypeCours
		{
		public string id { get; set; }
		public string libelle { get; set; }
	}


	/// <summary>
	/// Carousel fields with their fr text and the menu attachments of this entry.
	/// </summary>
	public class Accueil
	{
        public object last_id { get; set; }
        public string caroussels_id { get; set; }
        public string caroussels_active { get; set; }
        public string caroussels_profil { get; set; }
        public object agences_id { get; set; }
        public object caroussels_type { get; set; }
        public string caroussels_instance { get; set; }
        public CarousselsTranslation caroussels_translation { get; set; }
        public List<Menuattach> menuattachs { get; set; }

        public class Fr
        {
            public object last_id { get; set; }
            public string caroussels_id { get; set; }
            public string lang { get; set; }
            public string caroussels_libelle { get; set; }
            public object caroussels_fond { get; set; }
            public string caroussels_image { get; set; }
            public object alt_image { get; set; }
            public string caroussels_lien { get; set; }
            public string caroussels_destination { get; set; }
            public object caroussels_lien_video { get; set; }
            public object caroussels_description { get; set; }
        }

        public class CarousselsTranslation
        {
            public Fr fr { get; set; }
        }

        public class Menuitems
        {
            public object last_id { get; set; }
            public string menuitems_id { get; set; }
            public string menus_id { get; set; }
            public string menuitems_active { get; set; }
            public string permalinks_id { get; set; }
            public string menuitems_gabarit { get; set; }
            public object jeuxattributs_id { get; set; }
            public string menuitems_profil { get; set; }
            public object agences_id { get; set; }
            public object menuitems_code { get; set; }
            public object menuitems_catalogue { get; set; }
            public object menuitems_importflux { get; set; }
            public string menuitems_bg { get; set; }
            public string menuitems_bd { get; set; }
            public string menuitems_niveau { get; set; }
            public object parents_id { get; set; }
            public string menuitems_visible { get; set; }
            public string menuitems_cliquable { get; set; }
            public string menuitems_format { get; set; }
            public object menuitems_ancre { get; set; }
            public string menuitems_infos1 { get; set; }
            public string menuitems_infos2 { get; set; }
            public string menuitems_infos3 { get; set; }
        }

        public class Menuattach
        {
            public object last_id { get; set; }
            public string menuattachs_id { get; set; }
            public string menuitems_id { get; set; }
            public string domaines_id { get; set; }
            public string instances_id { get; set; }
            public string instances_type { get; set; }
            public object liaisons_id { get; set; }
            /// <summary>
            /// The order value is kept as text, so sorting on it directly compares characters: 10
            /// comes before 9 unless it is parsed to a number first.
            /// </summary>
            public string menuattachs_ordre { get; set; }
            public Menuitems menuitems { get; set; }
        }
    }



}
