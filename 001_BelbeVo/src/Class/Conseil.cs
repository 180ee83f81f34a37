/*
 * Holds one advice article with fr and en text and works out display values each time they are
 * read. These are actualites_photo appended to the site root, the publication date as day, full
 * month name and year in upper case, and plain text from the fr HTML content. The _en fields are
 * stored, but no property here reads them.
 */
using BelbeVo.Class;
using System;
using System.Globalization;

namespace BelbeVo.Class
{
	public class Conseil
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
				var result = DateTime.MinValue;
				DateTime.TryParse(this.actualites_publication, out result);
				// When DefaultThreadCurrentCulture is null, the current culture formats the date,
				// so month names follow the thread's culture.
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
