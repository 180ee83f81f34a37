// Stand-in for the CarouselView.FormsPlugin package (not served): a carousel that makes one
// view per item of ItemsSource from its ItemTemplate. The stand-in phone shows the views
// one after the other; it does not swipe or draw indicators.
using System.Collections;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum IndicatorsShape
    {
        Circle,
        Square
    }

    public class CarouselViewControl : StackLayout
    {
        IEnumerable itemsSource;

        public bool AnimateTransition { get; set; }
        public IndicatorsShape IndicatorsShape { get; set; }
        public bool IsSwipeEnabled { get; set; }
        public bool ShowIndicators { get; set; }
        public int InterPageSpacing { get; set; }
        public DataTemplate ItemTemplate { get; set; }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                Children.Clear();
                if (value == null || ItemTemplate == null) return;
                foreach (var item in value)
                {
                    var view = (View)ItemTemplate.CreateContent();
                    view.BindingContext = item;
                    Children.Add(view);
                }
            }
        }
    }
}
