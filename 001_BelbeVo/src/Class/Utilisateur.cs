/*
 * Holds a user account reply: a status header, the personal record in Fiche, and nested points,
 * reservations and orders objects. FitPoints and Reservation repeat the same header fields, so
 * each nested object carries its own status and error id next to the outer ones.
 */
namespace BelbeVo.Class
{
	public class Utilisateur
	{
		public string status { get; set; }
		public int idErreur { get; set; }
		public object idSite { get; set; }
		public string idSession { get; set; }
		public int idClient { get; set; }
		public int type { get; set; }
		public Fiche fiche { get; set; }
		public FitPoints fitPoints { get; set; }
		/// <summary>
		/// The property name contains the accented letter é, so every reference has to use that
		/// exact spelling.
		/// </summary>
		public Reservation réservations { get; set; }
		public Commande commandes { get; set; }
	}

	/// <summary>
	/// Contact preferences are ints rather than bools. Birth and creation dates are unparsed
	/// strings whose format these types do not fix.
	/// </summary>
	public class Fiche
	{
		public string photo { get; set; }
		public string nom { get; set; }
		public string prenom { get; set; }
		public string civilite { get; set; }
		public int idCivilite { get; set; }
		public string naissance { get; set; }
		public object telephone { get; set; }
		public string portable { get; set; }
		public string adresse1 { get; set; }
		public object adresse2 { get; set; }
		public object adresse3 { get; set; }
		public object adresse4 { get; set; }
		public string cpVille { get; set; }
		public int idVille { get; set; }
		public string email { get; set; }
		public int contactSMS { get; set; }
		public int contactEmail { get; set; }
		public int contactCourrier { get; set; }
		public int contactTelephone { get; set; }
		public string codeReservation { get; set; }
		public int sexe { get; set; }
		public object numeroIdentite { get; set; }
		public object numeroTVA { get; set; }
		public int idCentre { get; set; }
		public string numeroComptable { get; set; }
		public string creation { get; set; }
		public string hash { get; set; }
		public int typeFiche { get; set; }
		public object profession { get; set; }
		public int idProfession { get; set; }
		public object situation { get; set; }
		public int idSituation { get; set; }
		public object groupeClient { get; set; }
		public int idGroupeClient { get; set; }
		public string moyen { get; set; }
		public int idMoyen { get; set; }
		public object passTokenId { get; set; }
	}
}
