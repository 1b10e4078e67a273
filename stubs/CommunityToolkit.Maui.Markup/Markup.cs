// Stand-in for the CommunityToolkit.Maui.Markup package (not served here): the fluent helpers that
// 002's SelectFieldPage builds its layout with (Bind, Row, Column, ColumnSpan, BackgroundColor,
// Color, ItemTemplate) and GridRowsColumns, in the package's own namespace.
using System.Linq.Expressions;
using System.Reflection;

namespace CommunityToolkit.Maui.Markup
{
    public static class ElementExtensions
    {
        public static TBindable Bind<TBindable>(this TBindable bindable, BindableProperty targetProperty, string path = ".")
            where TBindable : BindableObject
        {
            // Only the path is bound here, so the binding keeps the property's default mode and
            // has no converter, source, string format or fallback value, all of which the
            // toolkit's Bind also takes as further arguments.
            bindable.SetBinding(targetProperty, path);
            return bindable;
        }

        /// <summary>Binds the property that <paramref name="target"/> names (e.g. label => label.Text) to <paramref name="path"/>.</summary>
        public static TBindable Bind<TBindable, TProperty>(this TBindable bindable, Expression<Func<TBindable, TProperty>> target, string path)
            where TBindable : BindableObject
        {
            var name = ((MemberExpression)target.Body).Member.Name + "Property";
            var field = typeof(TBindable).GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                ?? throw new ArgumentException($"{typeof(TBindable).Name} has no bindable property {name}", nameof(target));
            return bindable.Bind((BindableProperty)field.GetValue(null)!, path);
        }

        public static TBindable Row<TBindable>(this TBindable bindable, int row) where TBindable : BindableObject
        {
            Grid.SetRow(bindable, row);
            return bindable;
        }

        public static TBindable Column<TBindable>(this TBindable bindable, int column) where TBindable : BindableObject
        {
            Grid.SetColumn(bindable, column);
            return bindable;
        }

        public static TBindable ColumnSpan<TBindable>(this TBindable bindable, int span) where TBindable : BindableObject
        {
            Grid.SetColumnSpan(bindable, span);
            return bindable;
        }

        public static TElement BackgroundColor<TElement>(this TElement element, Color color) where TElement : VisualElement
        {
            element.BackgroundColor = color;
            return element;
        }

        public static TBoxView Color<TBoxView>(this TBoxView boxView, Color color) where TBoxView : BoxView
        {
            boxView.Color = color;
            return boxView;
        }

        public static TItemsView ItemTemplate<TItemsView>(this TItemsView itemsView, DataTemplate template) where TItemsView : ItemsView
        {
            itemsView.ItemTemplate = template;
            return itemsView;
        }
    }

    public static class GridRowsColumns
    {
        public static GridLength Star => GridLength.Star;

        public static GridLength Stars(double value) => new(value, GridUnitType.Star);

        public static class Rows
        {
            public static RowDefinitionCollection Define(params GridLength[] heights) => [.. heights.Select(h => new RowDefinition(h))];
        }

        public static class Columns
        {
            public static ColumnDefinitionCollection Define(params GridLength[] widths) => [.. widths.Select(w => new ColumnDefinition(w))];
        }
    }
}
