
/*
 * Four string fields with no logic; nothing here parses or checks the values.
 */
namespace BelbeVo.Class
{
	public class GPSInfos
	{
		public string lat { get; set; }
		public string longi { get; set; }
		public string dateTimeUTC { get; set; }
		public string idFirebase { get; set; }
	}
}
