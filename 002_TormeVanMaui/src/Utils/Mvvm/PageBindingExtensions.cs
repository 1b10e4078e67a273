using System.ComponentModel;
using System.Windows.Input;
using TormeVan.Common;
using TormeVan.Common.Enums;

namespace TormeVan.Maui.Utils.Mvvm;

/// <summary>
/// Bindings written as getters on the page's view model. A binding reads its getter again whenever
/// the view model, or one of the objects its sources name, raises a property change, and writes the
/// result to the target on the UI thread.
/// </summary>
public static class PageBindingExtensions
{
    public static void BindingWithUnitConversion<TViewModel>(this BasePage page, Func<TViewModel, double?> getter, Action<TViewModel, double> setter,
        Func<TViewModel, object> source, Label target)
        => BindUnitConversion(page, getter, new[] { source }, target);

    public static void BindingWithUnitConversion<TViewModel>(this BasePage page, Func<TViewModel, double?> getter, Action<TViewModel, double> setter,
        Func<TViewModel, object> source1, Func<TViewModel, object> source2, Func<TViewModel, object> source3, Label target)
        => BindUnitConversion(page, getter, new[] { source1, source2, source3 }, target);

    /// <summary>
    /// Shows the unit of the unit type the getter gives (its weight or volume unit); the fallback
    /// gives the text for any other unit type.
    /// </summary>
    public static void BindLabelWithUnits<TViewModel>(this BasePage page, Func<TViewModel, object> source, Func<TViewModel, object> unitSettingsSource,
        Func<TViewModel, UnitType> unitTypeGetter, Label target, int maxLines, Func<UnitType, string> fallback)
    {
        target.MaxLines = maxLines;
        Watch<TViewModel>(page, new[] { source, unitSettingsSource }, vm =>
        {
            var settings = UnitSettings.Current;
            var unitType = unitTypeGetter(vm);
            target.Text = settings == null ? fallback(unitType) : unitType switch
            {
                UnitType.Weight => settings.GetFriendlyString(settings.WeightUnit),
                UnitType.Volume => settings.GetFriendlyString(settings.VolumeUnit),
                _ => fallback(unitType)
            };
        });
    }

    public static void BindingsWithConversion<TViewModel, TValue>(this BasePage page, Func<TViewModel, TValue> getter, BindableObject target, string targetProperty)
        => target.Bind(targetProperty, getter);

    public static TTarget Bind<TTarget, TViewModel, TValue>(this TTarget target, BindableProperty targetProperty, Func<TViewModel, TValue> getter) where TTarget : BindableObject
    {
        Watch<TViewModel>(target, Array.Empty<Func<TViewModel, object>>(), vm => target.SetValue(targetProperty, getter(vm)));
        return target;
    }

    public static TTarget Bind<TTarget, TViewModel, TValue>(this TTarget target, string targetProperty, Func<TViewModel, TValue> getter) where TTarget : BindableObject
        => target.Bind(PropertyNamed(target, targetProperty), getter);

    public static TTarget BindCommand<TTarget, TViewModel>(this TTarget target, string targetProperty = nameof(Button.Command), Func<TViewModel, ICommand> sourcePath = null) where TTarget : BindableObject
        => target.Bind(PropertyNamed(target, targetProperty), sourcePath);

    public static TTarget BindIsVisible<TTarget, TViewModel>(this TTarget target, Func<TViewModel, bool> getter) where TTarget : VisualElement
        => target.Bind(VisualElement.IsVisibleProperty, getter);

    public static TTarget BindIsVisible<TTarget, TViewModel, T1, T2>(this TTarget target, Func<TViewModel, T1> getter1, Func<TViewModel, T2> getter2, Func<T1, T2, bool> combine) where TTarget : VisualElement
        => target.Bind(VisualElement.IsVisibleProperty, (TViewModel vm) => combine(getter1(vm), getter2(vm)));

    public static TTarget BindIsEnabled<TTarget, TViewModel>(this TTarget target, Func<TViewModel, bool> getter) where TTarget : VisualElement
        => target.Bind(VisualElement.IsEnabledProperty, getter);

    private static void BindUnitConversion<TViewModel>(BasePage page, Func<TViewModel, double?> getter, Func<TViewModel, object>[] sources, Label target)
    {
        Watch<TViewModel>(page, sources, vm =>
        {
            var settings = UnitSettings.Current;
            var kg = getter(vm);
            // Converted as ConvertingWeightLabel converts a weight: from kg to the chosen weight unit.
            target.Text = kg is double value && settings != null
                ? string.Format("{0:#,##0}", (double)settings.WeightConverter.Convert(value, typeof(double), settings.WeightUnit, null))
                : string.Empty;
        });
    }

    private static BindableProperty PropertyNamed(BindableObject target, string name)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            if (type.GetField(name + "Property", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)?.GetValue(null) is BindableProperty property)
                return property;
        }
        throw new ArgumentException($"{target.GetType().Name} has no bindable property {name}.", nameof(name));
    }

    /// <summary>
    /// Runs the update with the target's view model now and after each change of the view model, of
    /// the objects the sources give (found again after each change), and of the unit settings.
    /// </summary>
    private static void Watch<TViewModel>(BindableObject target, Func<TViewModel, object>[] sources, Action<TViewModel> update)
    {
        var watched = new List<INotifyPropertyChanged>();
        PropertyChangedEventHandler changed = null;

        void Refresh()
        {
            foreach (var item in watched) item.PropertyChanged -= changed;
            watched.Clear();
            if (target.BindingContext is not TViewModel vm) return;

            var items = new List<object> { vm, UnitSettings.Current };
            foreach (var source in sources)
            {
                try { items.Add(source(vm)); }
                catch (NullReferenceException) { }
            }
            foreach (var item in items.OfType<INotifyPropertyChanged>().Distinct())
            {
                item.PropertyChanged += changed;
                watched.Add(item);
            }
            try { update(vm); }
            catch (NullReferenceException) { }
        }

        changed = (_, _) =>
        {
            if (target.Dispatcher?.IsDispatchRequired == true)
                target.Dispatcher.Dispatch(Refresh);
            else
                Refresh();
        };
        target.BindingContextChanged += (_, _) => Refresh();
        Refresh();
    }
}
