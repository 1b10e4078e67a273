// Stand-in for the phone OS: what the screen shows, as numbered text, and the touches and keys a person gives it.
// No handlers exist here, so it walks the elements themselves and makes list rows from their item templates.
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Acr.UserDialogs.Infrastructure;
using CommunityToolkit.Maui.Alerts;

namespace PhoneOs;

/// <summary>
/// Builds a text picture of the current page and lets commands act on its numbered elements. Of
/// starts from the top modal page, or the page shown inside Shell, navigation, flyout and tabbed
/// pages, and numbers each described element from 1 in _items; Act then takes that number on the
/// same Screen. List rows are numbered under their list: a list shown as [4] has rows 4.1, 4.2 and
/// so on, and picking 2 on element 4 selects the second item. Unlike a real screen, nothing is
/// hit-tested or drawn. A tap climbs from the numbered element through its parents to the first one
/// that takes it. Hidden elements and everything inside them are left out.
/// </summary>
sealed class Screen
{
    static readonly ConditionalWeakTable<Element, Dictionary<object, Element>> Rows = new();
    readonly List<Element> _items = new();
    readonly StringBuilder _text = new();

    public string Text => _text.ToString();

    public static Screen Of(Phone phone, IReadOnlyList<OpenDialog> dialogs)
    {
        phone.HookPageDialogs();
        var screen = new Screen();
        var window = phone.Window;
        var modals = window.Navigation.ModalStack;
        var page = Visible(modals.Count > 0 ? modals[^1] : window.Page);
        string route = window.Page is Shell shell && modals.Count == 0 ? $" ({shell.CurrentState?.Location})" : "";
        screen._text.AppendLine($"== {(modals.Count > 0 ? "popup: " : "")}{page?.Title}{route} ==");
        if (page != null)
        {
            foreach (var item in page.ToolbarItems) screen.Add(item, "", "Toolbar: " + item.Text);
            if ((Shell.GetTitleView(page) ?? (window.Page is Shell s ? Shell.GetTitleView(s) : null)) is View title) screen.Walk(title, "");
            screen.Walk(page, "");
        }
        foreach (var d in dialogs) screen._text.AppendLine("-- " + Describe(d));
        foreach (var t in Toast.Shown) screen._text.AppendLine("-- Toast: " + t.Text);
        return screen;
    }

    static string Describe(OpenDialog d) =>
        $"{d.Kind}{(d.Title != null ? $" '{d.Title}'" : "")}{(d.Message != null ? ": " + d.Message : "")}{(d.TakesText ? $" [text: {d.Text}]" : "")}{string.Concat(d.Buttons.Select((b, i) => $" | {i + 1} {b}"))}";

    /// <summary>The page a person sees: Shell creates its current content when shown, as its platform renderer does.</summary>
    static Page Visible(Page page) => page switch
    {
        Shell s => Visible(s.CurrentPage ?? (s.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController)?.GetOrCreateContent()),
        NavigationPage n => Visible(n.CurrentPage),
        FlyoutPage f => Visible(f.Detail),
        TabbedPage t => Visible(t.CurrentPage),
        _ => page,
    };

    public static List<Element> FlyoutItems(Shell shell) => ((IShellController)shell).GenerateFlyoutGrouping().SelectMany(g => g).ToList();

    public static string Flyout(Shell shell) => string.Join("\n", FlyoutItems(shell).Select((e, i) =>
        $"[{i + 1}] {(e is MenuItem m ? m.Text : ((BaseShellItem)e).Title)}{(e == shell.CurrentItem || e == shell.CurrentItem?.CurrentItem ? " (current)" : "")}"));

    void Add(Element e, string indent, string line)
    {
        _items.Add(e);
        _text.AppendLine($"{indent}[{_items.Count}] {line}{(e is VisualElement { IsEnabled: false } ? " (disabled)" : "")}");
    }

    void Walk(Element e, string indent, bool labels = true)
    {
        if (e is VisualElement { IsVisible: false }) return;
        if (Describe(e) is string line && (labels || e is not Label || Tappable(e))) Add(e, indent, line);
        if (e is ItemsView or ListView) { ShowRows(e, indent); return; }
        foreach (var child in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>()) Walk(child, indent, labels);
    }

    static string Describe(Element e) => e switch
    {
        Label l => "Label: " + (l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text),
        Button b => "Button: " + b.Text,
        ImageButton b => "ImageButton: " + (b.AutomationId ?? b.Source?.ToString()),
        Entry x => $"Entry '{x.Placeholder}': {(x.IsPassword ? new string('*', x.Text?.Length ?? 0) : x.Text)}",
        InputView x => $"{x.GetType().Name} '{x.Placeholder}': {x.Text}",
        Switch s => "Switch: " + (s.IsToggled ? "on" : "off"),
        CheckBox c => "CheckBox: " + (c.IsChecked ? "checked" : "unchecked"),
        RadioButton r => $"RadioButton {r.Content}: {(r.IsChecked ? "selected" : "-")}",
        Picker p => $"Picker '{p.Title}': {(p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "")} [{string.Join(" | ", p.Items.Select((x, i) => $"{i + 1} {x}"))}]",
        DatePicker d => "DatePicker: " + d.Date,
        TimePicker t => "TimePicker: " + t.Time,
        Slider s => $"Slider: {s.Value} ({s.Minimum}..{s.Maximum})",
        Stepper s => $"Stepper: {s.Value} ({s.Minimum}..{s.Maximum})",
        ProgressBar p => $"Progress: {p.Progress:P0}",
        ActivityIndicator { IsRunning: true } => "Busy",
        ItemsView or ListView => $"List: {Items(e).Count} rows",
        _ when e.GetType().GetProperties().FirstOrDefault(p => p.Name == "Text")?.GetValue(e) is string text => $"{e.GetType().Name}: {text}",
        _ when Tappable(e) => $"Tap area ({e.GetType().Name})",
        _ => null,
    };

    static bool Tappable(Element e) => e is View v && (v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() || Touches(e, "OnDown") != null);

    /// <summary>MR.Gestures views take touches through their OnDown/OnUp methods (their events and commands follow).</summary>
    static MethodInfo Touches(Element e, string name) =>
        e.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance) is { } m && m.DeclaringType.Namespace?.StartsWith("MR.Gestures") == true && m.GetParameters().Length == 1 ? m : null;

    static bool Touch(Element e, string name, Point at = default)
    {
        if (Touches(e, name) is not { } method) return false;
        var ctor = method.GetParameters()[0].ParameterType.GetConstructors()[0];
        // The gesture argument comes from its first constructor with only the touch point filled
        // in: each Point parameter gets that point, other value types get their default, and the
        // rest get null, where a device would supply real touch data.
        method.Invoke(e, new[] { ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType == typeof(Point) ? at : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray()) });
        return true;
    }

    /// <summary>A finger put down on the element's centre and moved by dx,dy in five steps a frame (16 ms) apart; it stays down until
    /// `release`. Nothing is drawn here, so a pad with no size yet gets a 360 square and lays out its views. The MR.Gestures
    /// views under the finger get Down; the nearest one that pans (the element or a parent) gets each step, each
    /// point in the view's own coordinates.</summary>
    static object Pan(Element target, string arg)
    {
        var d = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        var chain = new List<Element>();
        for (var e = target; e != null && e is not Page; e = e.Parent) chain.Add(e);
        var panned = chain.FirstOrDefault(e => Touches(e, "OnPanning") != null);
        if (panned == null) return "nothing there pans";
        if (panned is VisualElement { Width: <= 0 } and ICrossPlatformLayout pad)
        {
            ((IView)panned).Frame = new Rect(0, 0, 360, 360);
            pad.CrossPlatformMeasure(360, 360);
            pad.CrossPlatformArrange(new Rect(0, 0, 360, 360));
        }
        Point At(Element view)
        {
            var v = (VisualElement)target;
            var at = new Point(v.Width / 2, v.Height / 2);
            for (var e = target; e != view; e = e.Parent) at = at.Offset(((VisualElement)e).X, ((VisualElement)e).Y);
            return at;
        }
        // Views inside the element under the finger (a knob on a pad) are touched too, innermost first.
        IEnumerable<(Element, Point)> Under(Element e, Point at) =>
            ((IVisualTreeElement)e).GetVisualChildren().OfType<VisualElement>().Where(c => c.IsVisible && c.Bounds.Contains(at))
                .SelectMany(c => Under(c, at.Offset(-c.X, -c.Y)).Append((c, at.Offset(-c.X, -c.Y))));
        foreach (var (e, at) in Under(target, At(target))) Touch(e, "OnDown", at);
        foreach (var e in chain.TakeWhile(e => e != panned).Append(panned)) Touch(e, "OnDown", At(e));
        for (int step = 1; step <= 5; step++)
        {
            var point = At(panned).Offset(d[0] * step / 5, d[1] * step / 5);
            panned.Dispatcher.DispatchDelayed(TimeSpan.FromMilliseconds(16 * step), () => Touch(panned, "OnPanning", point));
        }
        return null;
    }

    static List<object> Items(Element list)
    {
        var source = (list as ItemsView)?.ItemsSource ?? (list as ListView)?.ItemsSource;
        var items = source?.Cast<object>().ToList() ?? new();
        bool grouped = list is GroupableItemsView { IsGrouped: true } || list is ListView { IsGroupingEnabled: true };
        return grouped ? items.SelectMany(g => (g as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>()).ToList() : items;
    }

    /// <summary>Each row is its item template's content bound to the item (made once per item and kept), or the item's text.</summary>
    void ShowRows(Element list, string indent)
    {
        var items = Items(list);
        int number = _items.Count;
        if (items.Count == 0 && list is ItemsView { EmptyView: { } empty })
        {
            if (empty is View v) Walk(v, indent + "  ");
            else _text.AppendLine($"{indent}  (empty: {empty})");
        }
        for (int r = 0; r < items.Count; r++)
        {
            var row = Row(list, items[r]);
            var view = row is ViewCell vc ? vc.View : row;
            string text = row switch
            {
                TextCell tc => $"{tc.Text} {tc.Detail}".Trim(),
                null => items[r]?.ToString(),
                _ => string.Join(" | ", Texts(view)),
            };
            _text.AppendLine($"{indent}  {number}.{r + 1} {text}");
            if (view != null) Walk(view, indent + "      ", labels: false);
        }
    }

    static IEnumerable<string> Texts(Element e) =>
        e is VisualElement { IsVisible: false } ? Enumerable.Empty<string>()
        : e is Label l ? new[] { Describe(l)["Label: ".Length..] }
        : ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>().SelectMany(Texts);

    static Element Row(Element list, object item)
    {
        var template = (list as ItemsView)?.ItemTemplate ?? (list as ListView)?.ItemTemplate;
        if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, list);
        if (template == null || item == null) return null;
        var rows = Rows.GetOrCreateValue(list);
        if (!rows.TryGetValue(item, out var row))
        {
            row = (Element)template.CreateContent();
            row.BindingContext = item;
            row.Parent = list;
            rows[item] = row;
        }
        return row;
    }

    /// <summary>A touch or key on element N: returns what to say, or the task it started.</summary>
    public object Act(string verb, int n, string arg)
    {
        var e = n >= 1 && n <= _items.Count ? _items[n - 1] : throw new InvalidOperationException($"no element {n}");
        switch (verb, e)
        {
            case ("tap", _): return Tap(e);
            case ("press", Button b): b.SendPressed(); return null;
            case ("release", Button b): b.SendReleased(); return null;
            case ("press", _): return Touch(e, "OnDown") ? null : "nothing to press";
            case ("release", _): return Touch(e, "OnUp") ? null : "nothing to release";
            case ("pan", _): return Pan(e, arg);
            case ("toggle", Switch s): s.IsToggled = !s.IsToggled; return null;
            case ("toggle", CheckBox c): c.IsChecked = !c.IsChecked; return null;
            case ("type", InputView input):
                ((IView)input).IsFocused = true;
                // The whole string is set in one assignment, so TextChanged fires once rather than
                // once per keystroke as with a phone keyboard, and Completed follows at once.
                input.Text = arg;
                (input as Entry)?.SendCompleted();
                (input as Editor)?.SendCompleted();
                (input as SearchBar)?.OnSearchButtonPressed();
                ((IView)input).IsFocused = false;
                return null;
            case ("type", Slider s): s.Value = double.Parse(arg); return null;
            case ("type", Stepper s): s.Value = double.Parse(arg); return null;
            case ("type", DatePicker d): d.Date = DateTime.Parse(arg); return null;
            case ("type", TimePicker t): t.Time = TimeSpan.Parse(arg); return null;
            case ("pick", Picker p): p.SelectedIndex = int.Parse(arg) - 1; return null;
            case ("pick", ItemsView or ListView): return Pick(e, Items(e)[int.Parse(arg) - 1]);
        }
        return $"cannot {verb} a {e.GetType().Name}";
    }

    /// <summary>A touch goes to the innermost element that takes it: a button, a tap gesture, a menu item, a list row.</summary>
    static object Tap(Element target)
    {
        for (var e = target; e != null; e = e.Parent)
        {
            if (e is VisualElement { IsEnabled: false }) return "disabled";
            bool touched = Touch(e, "OnDown") & Touch(e, "OnUp");
            switch (e)
            {
                case Button b: b.SendPressed(); b.SendReleased(); b.SendClicked(); return null;
                case ImageButton b: b.SendPressed(); b.SendReleased(); b.SendClicked(); return null;
                case RadioButton r: r.IsChecked = true; return null;
                case CheckBox c: c.IsChecked = !c.IsChecked; return null;
                case Switch s: s.IsToggled = !s.IsToggled; return null;
                case MenuItem m: ((IMenuItemController)m).Activate(); return null;
            }
            if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is { Count: > 0 } taps)
            {
                var send = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic);
                foreach (var tap in taps) send.Invoke(tap, new object[] { v, null });
                return null;
            }
            if (touched) return null;
            if (e.Parent is ItemsView or ListView) return Pick(e.Parent, e.BindingContext);
        }
        return "nothing there takes a tap";
    }

    static object Pick(Element list, object item)
    {
        switch (list)
        {
            case SelectableItemsView { SelectionMode: SelectionMode.Multiple } s:
                if (!s.SelectedItems.Remove(item)) s.SelectedItems.Add(item);
                return null;
            case SelectableItemsView { SelectionMode: SelectionMode.Single } s: s.SelectedItem = item; return null;
            case CarouselView c: c.CurrentItem = item; return null;
            case ListView l: l.NotifyRowTapped(Items(l).IndexOf(item), Row(l, item) as Cell); return null;
        }
        return "this list takes no selection";
    }
}
