/*
 * Holds one news item as string fields and works out display values each time they are read. The
 * photo address is actualites_photo appended to a fixed site root. The date is the publication
 * date in upper case. The text is the HTML content reduced to plain text through HtmlAgilityPack
 * and DataHelper.Htmlt_to_Accent.
 */
using System;

namespace BelbeVo.Class
{
	[Newtonsoft.Json.JsonObject]
	public class Actualite
    {		
		public string id { get; set; }
		public string actualites_publication { get; set; }
		public string actualites_publication_fin { get; set; }
		public string actualites_titre_fr { get; set; }
		public string actualites_resume_fr { get; set; }
		public string actualites_contenu_fr { get; set; }
		public string actualites_photo { get; set; }
		public string actualites_permalinks_fr { get; set; }

		public string URL_Photo
		{
			get {
				return String.Format("https://www.belbevo.example{0}", this.actualites_photo);
			}
		}

		public string dateFormat
		{
			get
			{
				// If actualites_publication is null or cannot be read, result stays at
				// DateTime.MinValue, so the label shows year 0001 instead of failing.
				var result = DateTime.MinValue;
				DateTime.TryParse(this.actualites_publication, out result);
				return result.ToString("dd MMMM yyyy", System.Globalization.CultureInfo.DefaultThreadCurrentCulture).ToUpper();
			}
		}

		public string actualites_contenu_fr_convert
		{
			get {
				HtmlAgilityPack.HtmlDocument html = new HtmlAgilityPack.HtmlDocument();
				html.LoadHtml(actualites_contenu_fr);
				return DataHelper.Htmlt_to_Accent(html.DocumentNode.InnerText);
			}
		}
	}
}
