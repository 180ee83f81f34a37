/*
 * Pairs an idCentre string with its centreLibelle string, with no logic.
 */
using BelbeVo.Class;

namespace BelbeVo.Class
{
	public class CorresCentre
	{
		public string idCentre { get; set; }
		public string centreLibelle { get; set; }

	}
}
