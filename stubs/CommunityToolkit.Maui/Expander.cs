// Stand-in for the CommunityToolkit.Maui package (not served here): Expander, which shows its Header
// and, while IsExpanded, its content below; tapping the header toggles it.
namespace CommunityToolkit.Maui.Views
{
    [ContentProperty(nameof(Content))]
    public class Expander : ContentView
    {
        // Content is the part shown under the header; the view's own content is the header-and-body layout.
        public static new readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander),
            propertyChanged: (b, _, n) => ((Expander)b)._body.Content = (View)n);
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander),
            propertyChanged: (b, _, n) => ((Expander)b)._header.Content = (View)n);
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander),
            false, BindingMode.TwoWay, propertyChanged: (b, _, n) => ((Expander)b)._body.IsVisible = (bool)n);

        private readonly ContentView _header = new();
        private readonly ContentView _body = new() { IsVisible = false };

        public Expander()
        {
            _header.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsExpanded = !IsExpanded) });
            base.Content = new VerticalStackLayout { _header, _body };
        }

        public new View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }
    }
}
