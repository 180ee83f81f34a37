/*
 * Models one course record, with nested types for its fr text and its permalink, plus computed
 * image addresses. The two _adapt properties put the site root in front of the stored relative
 * path and pass it, with a size, to DataHelper.Thumbnailizer. cours_image_menu returns the
 * prefixed address without that step. The nested Fr type turns its HTML description and summary
 * into text by loading them into HtmlAgilityPack, taking InnerText and passing it to
 * DataHelper.Htmlt_to_Accent.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelbeVo.Class
{
	public class Cours
	{
		public int last_id { get; set; }
		public string cours_id { get; set; }
		public string cours_active { get; set; }
		public string permalinks_id { get; set; }
		public string cours_image { get; set; }
		public string cours_logo { get; set; }
		public string agendas_type { get; set; }
		public string cours_duree { get; set; }
		public string cours_calories { get; set; }
		public string cours_objectifs { get; set; }
		public string cours_instance { get; set; }
		public CoursTranslation cours_translation { get; set; }		
		public Permalinks permalinks { get; set; }


		/// <summary>
		/// The only difference between the two _adapt properties is the size passed: 100 for the
		/// logo and 480 for the image. A null path leaves just the root in the argument.
		/// </summary>
		public string cours_logo_adapt {
			get
			{
				return DataHelper.Thumbnailizer("https://www.belbevo.example"+cours_logo, 100);
			}
		}
		public string cours_image_adapt
		{
			get
			{
				return DataHelper.Thumbnailizer("https://www.belbevo.example" + cours_image, 480);
			}
		}

        public string cours_image_menu
        {
            get
            {
                return String.Format("https://www.belbevo.example{0}", cours_image);
            }
        }


        public class CoursTranslation
		{
			public Fr fr { get; set; }
		}

		/// <summary>
		/// Inside Cours, this nested Fr2 hides the Fr2 declared at namespace level.
		/// PermalinksTranslation.fr therefore gets these permalink fields, not the agenda ones.
		/// </summary>
		public class Fr2
		{
			public int last_id { get; set; }
			public string permalinks_id { get; set; }
			public string lang { get; set; }
			public string permalinks_lien { get; set; }
		}

		public class PermalinksTranslation
		{
			public Fr2 fr { get; set; }
		}

		public class Permalinks
		{
			public int last_id { get; set; }
			public string permalinks_id { get; set; }
			public string permalinks_active { get; set; }
			public string permalinks_type { get; set; }
			public object permalinks_301 { get; set; }
			public PermalinksTranslation permalinks_translation { get; set; }
		}

		public class Fr
		{
			public object last_id { get; set; }
			public string cours_id { get; set; }
			public string lang { get; set; }
			public string cours_libelle { get; set; }
			public string cours_resume { get; set; }
			public string cours_description { get; set; }
			public object cours_complement1 { get; set; }
			public object cours_complement2 { get; set; }
			public object cours_complement3 { get; set; }

			/// <summary>
			/// The HTML is parsed again on every read, so a view that reads this often repeats the
			/// parsing each time.
			/// </summary>
			public string cours_description_convert
			{
				get {
					HtmlAgilityPack.HtmlDocument html = new HtmlAgilityPack.HtmlDocument();
					html.LoadHtml(cours_description);
					return DataHelper.Htmlt_to_Accent(html.DocumentNode.InnerText);
				}
			}

			public string cours_resume_convert
			{
				get
				{
					HtmlAgilityPack.HtmlDocument html = new HtmlAgilityPack.HtmlDocument();
					html.LoadHtml(cours_resume);
					return DataHelper.Htmlt_to_Accent(html.DocumentNode.InnerText);
				}
			}
		}
	}



}
