/*
 * Maps an order: Commande holds the header with two address blocks, price and payment fields, one
 * Comgroupes, a list of Comligne lines and one Domaines record. Nearly every value is a string,
 * including amounts, weights and dates, so any arithmetic, comparison or sorting needs explicit
 * parsing first. The only logic is Comligne.totalTTCFormat, which turns a line total into a label.
 */
using System.Collections.Generic;

namespace BelbeVo.Class
{
	/// <summary>
	/// The id strings comgroupes_id and domaines_id sit beside the nested comgroupes and domaines
	/// objects, and nothing in this class checks that they agree with the ids inside those objects.
	/// </summary>
	public class Commande
	{
		/// <summary>
		/// Fields typed object keep whatever JSON value arrives, whether a number, text or null, so
		/// readers must test the runtime type before casting.
		/// </summary>
		public object last_id { get; set; }
		public string commandes_id { get; set; }
		public string domaines_id { get; set; }
		public string lang { get; set; }
		public string comgroupes_id { get; set; }
		public object marchands_id { get; set; }
		public string users_id { get; set; }
		public string commandes_statut { get; set; }
		public string commandes_date { get; set; }
		public string commandes_reference { get; set; }
		/// <summary>
		/// The _fact_ and _livr_ groups repeat the same name and address fields. Comgroupes repeats
		/// most of the _fact_ set under its own prefix.
		/// </summary>
		public string commandes_fact_civilite { get; set; }
		public string commandes_fact_nom { get; set; }
		public string commandes_fact_prenom { get; set; }
		public string commandes_fact_numero { get; set; }
		public string commandes_fact_email { get; set; }
		public object commandes_fact_societe { get; set; }
		public object commandes_fact_siret { get; set; }
		public string commandes_fact_adresse { get; set; }
		public object commandes_fact_complement { get; set; }
		public string commandes_fact_codepostal { get; set; }
		public object commandes_fact_ville { get; set; }
		public string commandes_fact_pays { get; set; }
		public string pays_fact_id { get; set; }
		public object commandes_fact_telephone { get; set; }
		public string commandes_fact_portable { get; set; }
		public string commandes_livr_civilite { get; set; }
		public string commandes_livr_nom { get; set; }
		public string commandes_livr_prenom { get; set; }
		public object commandes_livr_societe { get; set; }
		public string commandes_livr_adresse { get; set; }
		public object commandes_livr_complement { get; set; }
		public string commandes_livr_codepostal { get; set; }
		public object commandes_livr_ville { get; set; }
		public string commandes_livr_pays { get; set; }
		public string pays_livr_id { get; set; }
		public object commandes_livr_telephone { get; set; }
		public string commandes_livr_portable { get; set; }
		public string commandes_commentaire { get; set; }
		public string transporteurs_id { get; set; }
		public string commandes_transporteur { get; set; }
		public object commandes_url_tracking { get; set; }
		public object commandes_colis { get; set; }
		public string commandes_poids { get; set; }
		/// <summary>
		/// Amounts are kept as text in whatever notation the source uses. Domaines carries
		/// domaines_sepdecimal and domaines_sepmilliers, but nothing in this file applies them, so
		/// any parsing must choose the separators itself.
		/// </summary>
		public string commandes_prix_horsport_ht { get; set; }
		public string commandes_prix_port_ht { get; set; }
		public string commandes_remise_port_ht { get; set; }
		public string commandes_prix_avecport_ht { get; set; }
		public string commandes_tva_produits { get; set; }
		public object commandes_tva_port { get; set; }
		public string commandes_tva_detail { get; set; }
		public string commandes_prix_horsport_ttc { get; set; }
		public string commandes_prix_port_ttc { get; set; }
		public string commandes_remise_port_ttc { get; set; }
		public string commandes_prix_avecport_ttc { get; set; }
		public string commandes_remise_ht { get; set; }
		public string commandes_remise_ttc { get; set; }
		public string commandes_prix_total_ht { get; set; }
		public string commandes_prix_total_ttc { get; set; }
		public string commandes_paiement { get; set; }
		public object commandes_paiement_comment { get; set; }
		public object commandes_paiement_transac { get; set; }
		public object commandes_facture { get; set; }
		public object commandes_facture_date { get; set; }
		public object commandes_facture_pdf { get; set; }
		public string commandes_facture_lettrage { get; set; }
		public string commandes_cadeau { get; set; }
		public object commandes_cadeau_nom { get; set; }
		public object commandes_cadeau_prenom { get; set; }
		public object commandes_cadeau_email { get; set; }
		public string commandes_options { get; set; }
		public Comgroupes comgroupes { get; set; }
		/// <summary>
		/// Stays null unless the data supplies lines, so code that loops over comlignes needs a
		/// null check first.
		/// </summary>
		public List<Comligne> comlignes { get; set; }
		public Domaines domaines { get; set; }
	}

	public class Comgroupes
	{
		public object last_id { get; set; }
		public string comgroupes_id { get; set; }
		public string domaines_id { get; set; }
		public string lang { get; set; }
		public string users_id { get; set; }
		public string comgroupes_statut { get; set; }
		public string comgroupes_reference { get; set; }
		public string comgroupes_date { get; set; }
		public string comgroupes_fact_nom { get; set; }
		public string comgroupes_fact_prenom { get; set; }
		public string comgroupes_fact_email { get; set; }
		public string comgroupes_fact_adresse { get; set; }
		public object comgroupes_fact_complement { get; set; }
		public string comgroupes_fact_codepostal { get; set; }
		public object comgroupes_fact_ville { get; set; }
		public string comgroupes_fact_pays_id { get; set; }
		public object comgroupes_fact_telephone { get; set; }
		public string comgroupes_prix_global_ht { get; set; }
		public string comgroupes_prix_global_ttc { get; set; }
		public object comgroupes_paiement { get; set; }
		public object comgroupes_paiement_comment { get; set; }
		public object comgroupes_paiement_transac { get; set; }

	}

	/// <summary>
	/// One order line. commandes_id holds the parent order's id, and commandes_date repeats a date
	/// on the line itself.
	/// </summary>
	public class Comligne
	{
		public object last_id { get; set; }
		public string comlignes_id { get; set; }
		public string commandes_id { get; set; }
		public string tva_id { get; set; }
		public string comlignes_catalogue { get; set; }
		public string comlignes_type { get; set; }
		public string produits_id { get; set; }
		public string remises_id { get; set; }
		public object jeuxattributs_id { get; set; }
		public string comlignes_criteres { get; set; }
		public string comlignes_remises_code { get; set; }
		public string comlignes_reference { get; set; }
		public string comlignes_designation { get; set; }
		public string comlignes_qte { get; set; }
		public string comlignes_pu_ht { get; set; }
		public string comlignes_pu_ttc { get; set; }
		public string comlignes_total_ht { get; set; }
		public string comlignes_total_ttc { get; set; }
		public string comlignes_tva_taux { get; set; }
		public string comlignes_tva { get; set; }
		public string comlignes_poids_u { get; set; }
		public string comlignes_poids_tot { get; set; }
		public object comlignes_conditionnement { get; set; }
		public object comlignes_points { get; set; }
		public string commandes_date { get; set; }

		/// <summary>
		/// Null or empty text gives 0.00€. Any other text is used as it is with € appended, so 12.5
		/// becomes 12.5€ with no rounding or separator change.
		/// </summary>
		public string totalTTCFormat
		{
			get {
				if (string.IsNullOrEmpty(comlignes_total_ttc))
				{
					return "0.00€";
				}
				return comlignes_total_ttc + "€";
			}
		}
	}

	/// <summary>
	/// Per-domain settings kept mostly as text. The cotisationmarchand fields come in two numbered
	/// sets, each with a base, ht, tva and ttc variant, all typed object.
	/// </summary>
	public class Domaines
	{
		public object last_id { get; set; }
		public string domaines_id { get; set; }
		public string domaines_active { get; set; }
		public string domaines_genre { get; set; }
		public string domaines_type { get; set; }
		public string pays_id { get; set; }
		public string domaines_univers { get; set; }
		public object domaines_codemenu { get; set; }
		public string domaines_nom { get; set; }
		public string domaines_extension { get; set; }
		public string domaines_devise { get; set; }
		public string domaines_devise_codeiso { get; set; }
		public string domaines_poids { get; set; }
		public string domaines_sepmilliers { get; set; }
		public string domaines_sepdecimal { get; set; }
		public string domaines_googleanalytics { get; set; }
		public object domaines_webmastertool { get; set; }
		public object domaines_cotisationmarchand1 { get; set; }
		public object domaines_cotisationmarchand1ht { get; set; }
		public object domaines_cotisationmarchand1tva { get; set; }
		public object domaines_cotisationmarchand1ttc { get; set; }
		public object domaines_cotisationmarchand2 { get; set; }
		public object domaines_cotisationmarchand2ht { get; set; }
		public object domaines_cotisationmarchand2tva { get; set; }
		public object domaines_cotisationmarchand2ttc { get; set; }
		public string domaines_typeaccueil { get; set; }
	}

}
