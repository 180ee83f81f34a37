/*
 * These classes only carry data for a branch record and have no behaviour. Filiale holds identity,
 * an active flag, address, contact and position values, almost all as strings. Its per-language
 * texts sit apart in FilialesTranslation, which has one English and one French entry. Members
 * typed object have no fixed runtime type, so readers must check for null and for the type before
 * converting.
 */
namespace BelbeVo.Class
{
	/// <summary>
	/// The ids, the active flag, the postal code and the coordinates are text, so callers parse
	/// them before any numeric use or comparison.
	/// </summary>
	public class Filiale
	{
		public object last_id { get; set; }
		public string filiales_id { get; set; }
		public string filiales_active { get; set; }
		public object agences_id { get; set; }
		public string filiales_nom { get; set; }
		public string filiales_adresse { get; set; }
		public object filiales_complement { get; set; }
		public string filiales_codepostal { get; set; }
		public string filiales_ville { get; set; }
		public object pays_id { get; set; }
		public string filiales_email { get; set; }
		public string filiales_telephone { get; set; }
		public object filiales_fax { get; set; }
		public object filiales_siteweb { get; set; }
		/// <summary>
		/// Latitude and longitude must be parsed before they can be used as numbers for mapping or
		/// distance.
		/// </summary>
		public string filiales_latitude { get; set; }
		public string filiales_longitude { get; set; }
		public object filiales_image { get; set; }
		public string filiales_services { get; set; }
		public string filiales_emailclub { get; set; }
		public string filiales_instance { get; set; }
		public FilialesTranslation filiales_translation { get; set; }
	}

	/// <summary>
	/// En and Fr have the same members but are separate types, so code that treats both languages
	/// alike has to handle each type on its own.
	/// </summary>
	public class En
	{
		public object last_id { get; set; }
		public string filiales_id { get; set; }
		public string lang { get; set; }
		public string filiales_description { get; set; }
		public string filiales_complement1 { get; set; }
		public string filiales_complement2 { get; set; }
		public string filiales_complement3 { get; set; }
		public string filiales_horaires { get; set; }
	}

	public class Fr
	{
		public object last_id { get; set; }
		public string filiales_id { get; set; }
		public string lang { get; set; }
		public string filiales_description { get; set; }
		public string filiales_complement1 { get; set; }
		public string filiales_complement2 { get; set; }
		public string filiales_complement3 { get; set; }
		public string filiales_horaires { get; set; }
	}

	/// <summary>
	/// Offers only English and French, and either one may be null.
	/// </summary>
	public class FilialesTranslation
	{
		public En en { get; set; }
		public Fr fr { get; set; }
	}

}
