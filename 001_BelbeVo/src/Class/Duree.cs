/*
 * Data holder for a duration entry: identifier, title, tagline and day count, all as strings.
 */
namespace BelbeVo.Class
{
    public class Duree
    {
        public string id { get; set; }
        public string bio_title { get; set; }
        public string accroche_duree { get; set; }
        public string nbrJour { get; set; }

    }
}
