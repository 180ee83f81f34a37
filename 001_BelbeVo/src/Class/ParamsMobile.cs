/*
 * Parameter bag for a request: a function name, device and login text, and message-sending fields,
 * plus one int.
 */
namespace BelbeVo.Class
{
	public class ParamsMobile
	{
		public string fonction { get; set; }
		public string device { get; set; }
		public string version { get; set; }
		public string os { get; set; }
		public string username { get; set; }
		public string password { get; set; }
		#region RecoveryPass
		public string SendMess_Email { get; set; }
		#endregion

		#region SendMess
		public string SendMess_Name { get; set; }
		public string SendMess_Subject { get; set; }
		public string SendMess_Message { get; set; }
		#endregion
		/// <summary>
		/// A public field rather than a property, unlike every other member here.
		/// </summary>
		public int id_commercant;
	}
}
