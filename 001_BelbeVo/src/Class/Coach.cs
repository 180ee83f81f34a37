/*
 * Plain data holder for a coach profile: identifier, biography title and text, image reference and
 * tagline, all stored as strings.
 */
namespace BelbeVo.Class
{
    public class Coach
    {
        public string id { get; set; }
        public string bio_title { get; set; }
        public string image { get; set; }
        public string accroche_coach { get; set; }
        public string bio_content { get; set; }
        public Coach()
        {
        }
    }
}
