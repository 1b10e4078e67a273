/*
 * Exposes a paging control's bindable properties: four navigation commands, a page-count text, a
 * page count, an enabled flag and two text colors. The displayed color is not computed on read but
 * pushed through change callbacks: a NumberOfPages change sets Enabled, and an Enabled or
 * TextColor change writes FinalTextColor. Callers normally set NumberOfPages and TextColor and
 * read FinalTextColor as the derived result.
 */
using System.Windows.Input;
using TormeVan.Common;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;

namespace TormeVan.Maui.UI.Controls.Shared;

public partial class PaginationButtons
{
    public static readonly BindableProperty GoToFirstPageCommandProperty = BindableProperty.Create(
        nameof(GoToFirstPageCommand),
        typeof(ICommand),
        typeof(PaginationButtons)
    );

    public static readonly BindableProperty GoToPreviousPageCommandProperty = BindableProperty.Create(
        nameof(GoToPreviousPageCommand),
        typeof(ICommand),
        typeof(PaginationButtons)
    );

    public static readonly BindableProperty NumberOfPagesTextProperty = BindableProperty.Create(
        nameof(NumberOfPagesText),
        typeof(string),
        typeof(PaginationButtons)
    );

    public static readonly BindableProperty GoToNextPageCommandProperty = BindableProperty.Create(
        nameof(GoToNextPageCommand),
        typeof(ICommand),
        typeof(PaginationButtons)
    );

    public static readonly BindableProperty GoToLastPageCommandProperty = BindableProperty.Create(
        nameof(GoToLastPageCommand),
        typeof(ICommand),
        typeof(PaginationButtons)
    );

    /// <summary>
    /// Defaults to true; its callback sets FinalTextColor to TextColor when enabled and to Gray
    /// when disabled.
    /// </summary>
    public static readonly BindableProperty EnabledProperty = BindableProperty.Create(
        nameof(Enabled),
        typeof(bool),
        typeof(PaginationButtons),
        defaultValue: true,
        propertyChanged: (bindable, _, newValue) =>
        {
            // The cast guards the static callback, which receives the owner only as a
            // BindableObject.
            if (bindable is not PaginationButtons paginationButtons)
            {
                return;
            }
            paginationButtons.FinalTextColor = (bool) newValue ?
                paginationButtons.TextColor :
                MauiEColors.Gray;
        }
    );

    /// <summary>
    /// A count of 1 or less disables the control: 1 gives Enabled false and Gray text, 3 gives
    /// Enabled true and TextColor. The default is 0, and MAUI runs change callbacks only when the
    /// value actually changes, so Enabled keeps its default true until a different count is set.
    /// </summary>
    public static readonly BindableProperty NumberOfPagesProperty = BindableProperty.Create(
        nameof(NumberOfPages),
        typeof(int),
        typeof(PaginationButtons),
        propertyChanged: (bindable, _, newValue) =>
        {
            if (bindable is not PaginationButtons paginationButtons)
            {
                return;
            }
            paginationButtons.Enabled = (int) newValue > 1;
        }
    );

    /// <summary>
    /// Its callback copies the new color straight into FinalTextColor.
    /// </summary>
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
        nameof(TextColor),
        typeof(Color),
        typeof(PaginationButtons),
        MauiEColors.PrimaryText,
        propertyChanged: (bindable, _, newValue) =>
        {
            if (bindable is not PaginationButtons paginationButtons)
            {
                return;
            }
            paginationButtons.FinalTextColor = (Color) newValue;
        }
    );

    /// <summary>
    /// It starts at the same default as TextColor, so the two match before any callback has run.
    /// </summary>
    public static readonly BindableProperty FinalTextColorProperty = BindableProperty.Create(
        nameof(FinalTextColor),
        typeof(Color),
        typeof(PaginationButtons),
        MauiEColors.PrimaryText
    );

    public PaginationButtons()
    {
        InitializeComponent();
    }

    public ICommand GoToFirstPageCommand
    {
        get => (ICommand) GetValue(GoToFirstPageCommandProperty);
        set => SetValue(GoToFirstPageCommandProperty, value);
    }

    public ICommand GoToPreviousPageCommand
    {
        get => (ICommand) GetValue(GoToPreviousPageCommandProperty);
        set => SetValue(GoToPreviousPageCommandProperty, value);
    }

    public string NumberOfPagesText
    {
        get => (string) GetValue(NumberOfPagesTextProperty);
        set => SetValue(NumberOfPagesTextProperty, value);
    }

    public ICommand GoToNextPageCommand
    {
        get => (ICommand) GetValue(GoToNextPageCommandProperty);
        set => SetValue(GoToNextPageCommandProperty, value);
    }

    public ICommand GoToLastPageCommand
    {
        get => (ICommand) GetValue(GoToLastPageCommandProperty);
        set => SetValue(GoToLastPageCommandProperty, value);
    }
    /// <summary>
    /// Setting this directly also recolors the text through its callback, and a later NumberOfPages
    /// change overwrites it.
    /// </summary>
    public bool Enabled
    {
        get => (bool) GetValue(EnabledProperty);
        set => SetValue(EnabledProperty, value);
    }

    public int NumberOfPages
    {
        get => (int) GetValue(NumberOfPagesProperty);
        set => SetValue(NumberOfPagesProperty, value);
    }

    public Color TextColor
    {
        get => (Color) GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }

    /// <summary>
    /// Writing this directly replaces the derived color until the next change to Enabled or
    /// TextColor.
    /// </summary>
    public Color FinalTextColor
    {
        get => (Color) GetValue(FinalTextColorProperty);
        set => SetValue(FinalTextColorProperty, value);
    }
}
