/*
 * Pairs a button index with a name; its ToString for index 3 and name Warm gives "3 (Warm)".
 */
using Microsoft.Maui.Graphics;

namespace Velmezo.SD7.App.Maui.Features.Presets.Models;

public class PresetButton
{
    public int Index { get; set; }
    public string CurrentName { get; set; }

    public override string ToString()
    {
        return $"{Index} ({CurrentName})";
    }
}
