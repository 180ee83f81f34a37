/*
 * A name and value string pair with no logic or checks.
 */
namespace BelbeVo.Class
{
    public class DayNameValue
    {
        public string name { get; set; }
        public string value { get; set; }
    }
}
