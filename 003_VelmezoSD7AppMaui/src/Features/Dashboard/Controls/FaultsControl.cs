/*
 * Rebuilds all its child buttons whenever the bound provider raises PropertyChanged, whatever
 * property changed. Swapping providers moves the subscription from the old provider to the new one
 * and refreshes at once, so the strip listens to one provider at a time.
 */
using System.ComponentModel;
using Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;

namespace Velmezo.SD7.App.Maui.Features.Dashboard.Controls;

/// <summary>
/// The title bar's fault strip: one FaultButton per active fault, coloured by its level, or the
/// no-fault button when there is none; pressing one runs the provider's FaultButtonClickedCommand.
/// </summary>
public class FaultsControl : HorizontalStackLayout
{
    private static readonly FaultLevelColorConverter LevelColor = new();

    public static readonly BindableProperty FaultCollectionProviderProperty = BindableProperty.Create(
        nameof(FaultCollectionProvider), typeof(IFaultCollectionProvider), typeof(FaultsControl),
        propertyChanged: (bindable, oldValue, newValue) =>
        {
            var control = (FaultsControl)bindable;
            // Unhooking the old provider stops it from rebuilding this control after it has been
            // replaced.
            if (oldValue is IFaultCollectionProvider old)
                old.PropertyChanged -= control.ProviderPropertyChanged;
            if (newValue is IFaultCollectionProvider provider)
                provider.PropertyChanged += control.ProviderPropertyChanged;
            control.Refresh();
        });

    public FaultsControl()
    {
        Spacing = 4;
    }

    public IFaultCollectionProvider FaultCollectionProvider
    {
        get => (IFaultCollectionProvider)GetValue(FaultCollectionProviderProperty);
        set => SetValue(FaultCollectionProviderProperty, value);
    }

    private void ProviderPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // The provider evaluates on whichever thread a parameter changed on.
        if (Dispatcher.IsDispatchRequired)
            Dispatcher.Dispatch(Refresh);
        else
            Refresh();
    }

    private void Refresh()
    {
        // Clearing first means a null provider leaves the strip empty.
        Children.Clear();
        var provider = FaultCollectionProvider;
        if (provider == null)
            return;
        // With no active faults, the single NoFaultsData entry stands in, so the strip shows a
        // button instead of nothing.
        var faults = provider.ActiveFaults.Count > 0 ? provider.ActiveFaults : new List<IFault> { provider.NoFaultsData };
        // Only entries of the concrete Fault type become buttons, and other IFault implementations
        // are skipped. Each button passes its own fault as the command parameter.
        foreach (var fault in faults.OfType<Fault>())
        {
            Children.Add(new FaultButton
            {
                Text = fault.Message,
                BackgroundColor = (Color)LevelColor.Convert(fault.Level, typeof(Color), null, null),
                Command = provider.FaultButtonClickedCommand,
                CommandParameter = fault,
            });
        }
    }
}
