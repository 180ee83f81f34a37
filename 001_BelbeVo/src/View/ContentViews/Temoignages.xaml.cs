/*
 * Code-behind for a page whose constructor only loads its XAML-defined layout.
 */
using System.Xml.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVo.View.ContentViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Temoignages : ContentPage
	{
		public Temoignages()
		{
			InitializeComponent();
		}
	}
}
