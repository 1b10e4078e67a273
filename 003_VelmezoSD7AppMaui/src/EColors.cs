/*
 * Static palette of named Color values parsed from hex strings, plus alias entries that reuse
 * other fields and transparent variants made by scaling alpha. The fields are public static and
 * not readonly, so an assignment anywhere changes the color for every later reader. Static field
 * initializers run in textual order, so an alias or derived color must stay below the field it
 * reads, or it will read null.
 */
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace Velmezo.SD7.App.Maui
{
    public static class EColors
    {
        // Prevent blowout when using colors with low alpha channel.
        private const float TRANSPARENT_ALPHA = 0.55f;

        // Grayscale colors

        public static Color Black = Color.FromArgb("#222222"); // Primary text

        public static Color DarkestGray = Color.FromArgb("#585858"); // Disabled state icons
        public static Color DarkerGray = Color.FromArgb("#696969"); // Button background (disabled state)
        public static Color DarkGray = Color.FromArgb("#7A7A7A"); // Valid field backgroud
        public static Color Gray = Color.FromArgb("#999999"); // Button background (enabled state.)s

        public static Color LightGray = Color.FromArgb("#BBBBBB"); // Main screen button background
        public static Color LighterGray = Color.FromArgb("#D0D0D0"); // Settings button
        public static Color LightestGray = Color.FromArgb("#E8E8E8"); // Main screen background

        public static Color White = Color.FromArgb("#F5F5F5"); // Page background / Button text

        /// <summary>
        /// Captures LightGray's value at type initialization. Reassigning LightGray later does not
        /// change Settings; the same holds for PrimaryText and Black.
        /// </summary>
        public static Color Settings = LightGray; // Setttings button background

        // Transparent Version
        public static Color TransparentBlack = Black.MultiplyAlpha(TRANSPARENT_ALPHA);

        /// <summary>
        /// MultiplyAlpha scales the source alpha by TRANSPARENT_ALPHA. For example, an opaque
        /// DarkerGray has alpha 1.0, and 1.0 × 0.55 gives a result with alpha 0.55 and the same
        /// RGB.
        /// </summary>
        public static Color TransparentGray = DarkerGray.MultiplyAlpha(TRANSPARENT_ALPHA);

        public static Color TransparentWhite = White.MultiplyAlpha(TRANSPARENT_ALPHA);

        // Misc Colors
        public static Color EPrimary = Color.FromArgb("#FF6347");

        public static Color EPrimaryDark = Color.FromArgb("#FF3814");
        public static Color EPrimaryLight = Color.FromArgb("#FFA494");

        public static Color Green = Color.FromArgb("#32CD32");
        public static Color Yellow = Color.FromArgb("#F7C309");
        public static Color Orange = Color.FromArgb("#F99536");
        public static Color Red = Color.FromArgb("#E62119");
        public static Color Blue = Color.FromArgb("#2793D8");

        /// <summary>
        /// Eight-digit strings put the alpha byte first. These two colors therefore carry their own
        /// transparency instead of using TRANSPARENT_ALPHA.
        /// </summary>
        public static Color GreenTransparent = Color.FromArgb("#AA32CD32");
        public static Color RedTransparent = Color.FromArgb("#33FF0000");

        public static Color ActiveBlue = Color.FromArgb("#4fb7f8");
        public static Color ActiveGreen = Color.FromArgb("4DC470");

        public static Color PrimaryText = Black;

        public static Color SuccessGreen = Color.FromArgb("#19CA4D");

        public static Color FailRed = Color.FromArgb("#FF3131");

        public static Color ModeEnabled = Color.FromArgb("#CC9966");

        public static Color Secondary = Color.FromArgb("#006691");
        /// <summary>
        /// With a six-digit string, FromRgba and FromArgb read the same RGB order. They differ only
        /// for eight-digit strings, where the alpha byte's position changes.
        /// </summary>
        public static Color SecondaryLight = Color.FromRgba("#7FB2C8");

        public static Color SecondaryDark = Color.FromArgb("#00395A");
        public static Color LightBlueGray = Color.FromArgb("#BCC6C8");

        public static Color PrimaryRed = Color.FromArgb("#EE1C24");
    }
}
