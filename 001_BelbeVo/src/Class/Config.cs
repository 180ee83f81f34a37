/*
 * Plain settings record: text fields, a string array and one int count, with no logic.
 */
namespace BelbeVo.Class
{
	public class Config
	{
		public string Mail { get; set; }
		public string Pass { get; set; }
		public string[] Notifications { get; set; }
		public string IdClubFav { get; set; }
		public int nbNotif { get; set; }
	}
}
