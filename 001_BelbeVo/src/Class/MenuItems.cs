/*
 * Menu data comes in two item shapes. Menuattach links one item to a domain and an instance and
 * gives it a position, and it nests the flat Menuitems. MenuItems is the fuller form: it also
 * nests its translation, its permalink and its parent menu, each with a French entry only. Ids,
 * flags, levels and order values are nearly all strings, so comparisons made without parsing are
 * textual. None of these types has behaviour.
 */
namespace BelbeVo.Class
{
	/// <summary>
	/// Menuitems differs from MenuItems only in letter case. It has no translation, permalink or
	/// menu objects, and its parents_id is a string where MenuItems uses object, so values cannot
	/// be copied between the two without conversion.
	/// </summary>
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
		public string parents_id { get; set; }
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
		/// This order is text, so sort on the parsed number: an ordinal sort puts "10" before "9".
		/// </summary>
		public string menuattachs_ordre { get; set; }
		public Menuitems menuitems { get; set; }
	}

	/// <summary>
	/// The fuller item shape; its nested classes are reached as MenuItems.Permalinks,
	/// MenuItems.Menus and so on.
	/// </summary>
	public class MenuItems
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
		/// <summary>
		/// Typed object here, so check it for null and for its runtime type before comparing it
		/// with menus_id or with a string parents_id.
		/// </summary>
		public object parents_id { get; set; }
		public string menuitems_visible { get; set; }
		public string menuitems_cliquable { get; set; }
		public string menuitems_format { get; set; }
		public object menuitems_ancre { get; set; }
		public string menuitems_infos1 { get; set; }
		public string menuitems_infos2 { get; set; }
		public string menuitems_infos3 { get; set; }
		public MenuitemsTranslation menuitems_translation { get; set; }
		public Permalinks permalinks { get; set; }
		public Menus menus { get; set; }

		/// <summary>
		/// Inside MenuItems, the name Fr means the nested MenuItems.Fr and not the namespace-level
		/// Fr from Filiale.cs. All three translation wrappers here point to that nested type.
		/// </summary>
		public class MenuitemsTranslation
		{
			public Fr fr { get; set; }
		}

		public class Permalinks
		{
			public object last_id { get; set; }
			public string permalinks_id { get; set; }
			public string permalinks_active { get; set; }
			public string permalinks_type { get; set; }
			public object permalinks_301 { get; set; }
			public PermalinksTranslation permalinks_translation { get; set; }
		}

		public class PermalinksTranslation
		{
			public Fr fr { get; set; }
		}

		public class Menus
		{
			public object last_id { get; set; }
			public string menus_id { get; set; }
			public string menus_active { get; set; }
			public string menus_profil { get; set; }
			public object agences_id { get; set; }
			public object univers_id { get; set; }
			public string menus_code { get; set; }
			public string menus_accueil { get; set; }
			public string menus_ordre { get; set; }
			public MenusTranslation menus_translation { get; set; }
		}

		public class MenusTranslation
		{
			public Fr fr { get; set; }
		}

		/// <summary>
		/// One shape is shared by the item, permalink and menu translations, so its members are
		/// named after menu items even when it sits under a permalink or a menu.
		/// </summary>
		public class Fr
		{
			public object last_id { get; set; }
			public string menuitems_id { get; set; }
			public string lang { get; set; }
			public object meta_title { get; set; }
			public object meta_description { get; set; }
			public object meta_keywords { get; set; }
			public object alt_bandeau { get; set; }
			public object alt_image { get; set; }
			public string menuitems_libellemenu { get; set; }
			public string menuitems_libellepage { get; set; }
			public object menuitems_bandeau { get; set; }
			public object menuitems_image { get; set; }
			public object menuitems_accroche { get; set; }
			public object menuitems_complement1 { get; set; }
			public string menuitems_lien { get; set; }
			public string menuitems_target { get; set; }
			/// <summary>
			/// The banner images, links and alt texts come in three numbered slots with no list, so
			/// each added slot needs three new properties.
			/// </summary>
			public object menuitems_banniereimage1 { get; set; }
			public object menuitems_bannierelien1 { get; set; }
			public object alt_banniereimage1 { get; set; }
			public object menuitems_banniereimage2 { get; set; }
			public object menuitems_bannierelien2 { get; set; }
			public object alt_banniereimage2 { get; set; }
			public object menuitems_banniereimage3 { get; set; }
			public object menuitems_bannierelien3 { get; set; }
			public object alt_banniereimage3 { get; set; }
		}
	}
}
