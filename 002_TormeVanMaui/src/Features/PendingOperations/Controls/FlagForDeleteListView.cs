/*
 * A ListView that turns taps into toggling a removal flag on the tapped item rather than selecting
 * it.
 */
using TormeVan.Farm.PendingOperations;

using Microsoft.Maui.Controls;

using System.Reflection;

namespace TormeVan.Maui.Features.PendingOperations.Controls
{
    public class FlagForDeleteListView : ListView
    {
        public FlagForDeleteListView()
        {
            ItemTapped += FlagForDeleteListView_ItemTapped;
            // Selection is off, so a tap only toggles the flag.
            SelectionMode = ListViewSelectionMode.None;
        }

        void FlagForDeleteListView_ItemTapped(object? sender, ItemTappedEventArgs e)
        {
            if (e.Item.GetType().GetProperty("FlagForRemoval") == null)
            {
                return;
            }

            if (e.Item is IFlagForRemoval flaggable)
            {
                // Each tap inverts the flag, so tapping twice clears it.
                flaggable.FlagForRemoval = !flaggable.FlagForRemoval;
            }
        }
    }
}
