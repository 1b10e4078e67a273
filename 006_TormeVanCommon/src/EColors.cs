/*
 * Defines the application's palette as System.Drawing.Color values, parsed once from hex strings
 * by ColorTranslator.FromHtml when the class is first used. Some entries are aliases of earlier
 * ones, and two fields carry the success and failure shades as Microsoft.Maui.Graphics.Color for
 * MAUI views. All fields are public static and not readonly, so any code can replace a color for
 * the rest of the process.
 */
using System.Drawing;

namespace TormeVan.Common
{
    public static class EColors
    {
        private const float TRANSPARENT_ALPHA = 0.55f;

        public static Color Black = ColorTranslator.FromHtml("#222222");
        public static Color DarkestGray = ColorTranslator.FromHtml("#585858");
        public static Color DarkerGray = ColorTranslator.FromHtml("#696969");
        public static Color DarkGray = ColorTranslator.FromHtml("#7A7A7A");
        public static Color Gray = ColorTranslator.FromHtml("#999999");
        public static Color LightGray = ColorTranslator.FromHtml("#BBBBBB");
        public static Color LighterGray = ColorTranslator.FromHtml("#D0D0D0");
        public static Color LightestGray = ColorTranslator.FromHtml("#E8E8E8");
        public static Color White = ColorTranslator.FromHtml("#F5F5F5");
        public static Color EPrimary = ColorTranslator.FromHtml("#073959");
        public static Color EPrimaryDark = ColorTranslator.FromHtml("#052A41");
        public static Color EPrimaryLight = ColorTranslator.FromHtml("#006892");
        public static Color EPrimaryLighter = ColorTranslator.FromHtml("#50B8F4");
        public static Color EPrimaryHighlight = ColorTranslator.FromHtml("#CCE8FF");
        public static Color Green = ColorTranslator.FromHtml("#32CD32"); //LimeGreen http://www.w3schools.com/colors/colors_names.asp
        public static Color Yellow = ColorTranslator.FromHtml("#F7C309");
        public static Color Orange = ColorTranslator.FromHtml("#F99536");
        public static Color Red = ColorTranslator.FromHtml("#E62119");
        public static Color Blue = ColorTranslator.FromHtml("#2793D8");
        public static Color Crop = ColorTranslator.FromHtml("#53C68C");
        public static Color Field = ColorTranslator.FromHtml("#3EAED2");
        public static Color Truck = ColorTranslator.FromHtml("#FAC74C");
        public static Color Bin = ColorTranslator.FromHtml("#EE7047");

        /// <summary>
        /// Static initializers run in declaration order, so these aliases must stay below the
        /// colors they copy. System.Drawing.Color is a struct, so each alias takes the value at
        /// start-up and does not follow a later reassignment of LightGray or LighterGray.
        /// </summary>
        public static Color Archive = LightGray;
        public static Color Settings = LightGray;
        public static Color Joystick = LightGray;
        public static Color CartIds = LightGray;
        public static Color ManualUnloadControl = LighterGray;

        public static Color GreenTransparent = ColorTranslator.FromHtml("#AA32CD32"); //LimeGreen http://www.w3schools.com/colors/colors_names.asp
        public static Color RedTransparent = ColorTranslator.FromHtml("#33FF0000");

        public static Color ActiveBlue = ColorTranslator.FromHtml("#4fb7f8");
        public static Color HighlightBlue = EPrimaryHighlight;
        public static Color ActiveGreen = ColorTranslator.FromHtml("#4DC470");


        // Odd names mostly just to keep it compeltely different from all other colors.


        public static Color PrimaryText = Black;
        public static Color SuccessGreen = ColorTranslator.FromHtml("#19CA4D");
        /// <summary>
        /// Same hex as SuccessGreen, but a MAUI color type; changing one of the pair does not
        /// change the other, and the same holds for MauiFailRed and FailRed.
        /// </summary>
        public static Microsoft.Maui.Graphics.Color MauiSuccessGreen = Microsoft.Maui.Graphics.Color.FromArgb("#19CA4D");

        public static Color FailRed = ColorTranslator.FromHtml("#FF3131");
        public static Microsoft.Maui.Graphics.Color MauiFailRed = Microsoft.Maui.Graphics.Color.FromArgb("#FF3131");
        // end odd names
        public static Color WarningOrange = ColorTranslator.FromHtml("#F99536");


        /// <summary>
        /// Same hex as EPrimaryDark, and WarningOrange above matches Orange, but both are stored
        /// separately rather than as aliases, so editing one leaves the other unchanged.
        /// </summary>
        public static Color CloudBackgroundBlue = ColorTranslator.FromHtml("#052A41");
    }
}
