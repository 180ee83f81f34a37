/*
 * Holds one event entry with fr and en titles, summaries, content and permalinks. It builds its
 * display values each time they are read, the same way as the other article types: photo address,
 * upper-cased publication date and plain text from the fr HTML. None of the computed properties
 * reads the _en fields.
 */
using BelbeVo.Class;
using System;
using System.Globalization;

namespace BelbeVo.Class
{
	public class Evenement
	{
		public string actualites_publication { get; set; }
		public string actualites_publication_fin { get; set; }
		public string actualites_titre_fr { get; set; }
		public string actualites_titre_en { get; set; }
		public string actualites_resume_fr { get; set; }
		public string actualites_resume_en { get; set; }
		public string actualites_contenu_fr { get; set; }
		public string actualites_contenu_en { get; set; }
		public string actualites_photo { get; set; }
		public string actualites_permalinks_fr { get; set; }
		public string actualites_permalinks_en { get; set; }


		public string URL_Photo
		{
			get {
				return String.Format("https://www.belbevo.example{0}",  this.actualites_photo);
			}
		}

		public string dateFormat
		{
            get
            {
				var result = DateTime.MinValue;
				// TryParse leaves result at DateTime.MinValue when actualites_publication is null
				// or cannot be read, so the label then shows year 0001.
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
