/*
 * Pairs a page that only loads its XAML layout with a plain item class that holds one
 * testimonial's image, grade, gender and text.
 */
using System.Xml.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVo.View.ContentViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TemoignagesData : ContentPage
	{
		public TemoignagesData()
		{
			InitializeComponent();
		}
	}

    /// <summary>
    /// All four properties are strings and start as null.
    /// </summary>
    public class TemoignageData {

        public TemoignageData()
        {

        }

        public string ImgSource { get; set; }
        public string Grade { get; set; }
        public string Gender { get; set; }
        public string Paragraph { get; set; }

    }
}
