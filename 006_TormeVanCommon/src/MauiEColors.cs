/*
 * Mirrors the EColors palette as Microsoft.Maui.Graphics.Color values, parsed with Color.FromArgb
 * when the class is first used. The class is not static and has a public parameterless
 * constructor, yet every color is a public static field, so an instance exposes nothing and any
 * caller can reassign a color for the whole process. A few entries differ from EColors, so the two
 * palettes are not interchangeable.
 */
namespace TormeVan.Common
{
    public class MauiEColors
    {
        private const float TRANSPARENT_ALPHA = 0.55f;

        public MauiEColors() { }

        public static Microsoft.Maui.Graphics.Color Black = Microsoft.Maui.Graphics.Color.FromArgb("#222222");
        public static Microsoft.Maui.Graphics.Color DarkestGray = Microsoft.Maui.Graphics.Color.FromArgb("#585858");
        public static Microsoft.Maui.Graphics.Color DarkerGray = Microsoft.Maui.Graphics.Color.FromArgb("#696969");
        public static Microsoft.Maui.Graphics.Color DarkGray = Microsoft.Maui.Graphics.Color.FromArgb("#7A7A7A");
        public static Microsoft.Maui.Graphics.Color Gray = Microsoft.Maui.Graphics.Color.FromArgb("#999999");
        public static Microsoft.Maui.Graphics.Color LightGray = Microsoft.Maui.Graphics.Color.FromArgb("#BBBBBB");
        public static Microsoft.Maui.Graphics.Color LighterGray = Microsoft.Maui.Graphics.Color.FromArgb("#D0D0D0");
        /// <summary>
        /// This value is #E1E1E1, while EColors.LightestGray is #E8E8E8.
        /// </summary>
        public static Microsoft.Maui.Graphics.Color LightestGray = Microsoft.Maui.Graphics.Color.FromArgb("#E1E1E1");
        public static Microsoft.Maui.Graphics.Color White = Microsoft.Maui.Graphics.Color.FromArgb("#F5F5F5");
        public static Microsoft.Maui.Graphics.Color EPrimary = Microsoft.Maui.Graphics.Color.FromArgb("#073959");
        public static Microsoft.Maui.Graphics.Color EPrimaryDark = Microsoft.Maui.Graphics.Color.FromArgb("#052A41");
        public static Microsoft.Maui.Graphics.Color EPrimaryLight = Microsoft.Maui.Graphics.Color.FromArgb("#006892");
        public static Microsoft.Maui.Graphics.Color EPrimaryLighter = Microsoft.Maui.Graphics.Color.FromArgb("#50B8F4");
        public static Microsoft.Maui.Graphics.Color EPrimaryHighlight = Microsoft.Maui.Graphics.Color.FromArgb("#CCE8FF");
        /// <summary>
        /// Standard green #008000 here, while EColors.Green is lime green #32CD32.
        /// </summary>
        public static Microsoft.Maui.Graphics.Color Green = Microsoft.Maui.Graphics.Color.FromArgb("#008000"); //Green http://www.w3schools.com/colors/colors_names.asp
        public static Microsoft.Maui.Graphics.Color Yellow = Microsoft.Maui.Graphics.Color.FromArgb("#F7C309");
        public static Microsoft.Maui.Graphics.Color Orange = Microsoft.Maui.Graphics.Color.FromArgb("#F99536");
        public static Microsoft.Maui.Graphics.Color Red = Microsoft.Maui.Graphics.Color.FromArgb("#E62119");
        public static Microsoft.Maui.Graphics.Color Blue = Microsoft.Maui.Graphics.Color.FromArgb("#2793D8");
        public static Microsoft.Maui.Graphics.Color Crop = Microsoft.Maui.Graphics.Color.FromArgb("#53C68C");
        public static Microsoft.Maui.Graphics.Color Field = Microsoft.Maui.Graphics.Color.FromArgb("#3EAED2");
        public static Microsoft.Maui.Graphics.Color Truck = Microsoft.Maui.Graphics.Color.FromArgb("#FAC74C");
        public static Microsoft.Maui.Graphics.Color Bin = Microsoft.Maui.Graphics.Color.FromArgb("#EE7047");

        /// <summary>
        /// Static initializers run top to bottom, so these aliases must follow LightGray and
        /// LighterGray. Each one copies the reference held at that moment, so a later reassignment
        /// of LightGray is not seen here.
        /// </summary>
        public static Microsoft.Maui.Graphics.Color Archive = LightGray;
        public static Microsoft.Maui.Graphics.Color Settings = LightGray;
        public static Microsoft.Maui.Graphics.Color Joystick = LightGray;
        public static Microsoft.Maui.Graphics.Color CartIds = LightGray;
        public static Microsoft.Maui.Graphics.Color ManualUnloadControl = LighterGray;

        /// <summary>
        /// FromArgb reads eight hex digits as alpha, then red, green and blue. 0xAA is 170 of 255,
        /// about 67% opaque lime green, and 0x33 on the next line is 51 of 255, a 20% opaque red.
        /// </summary>
        public static Microsoft.Maui.Graphics.Color GreenTransparent = Microsoft.Maui.Graphics.Color.FromArgb("#AA32CD32"); //LimeGreen http://www.w3schools.com/colors/colors_names.asp
        public static Microsoft.Maui.Graphics.Color RedTransparent = Microsoft.Maui.Graphics.Color.FromArgb("#33FF0000");

        public static Microsoft.Maui.Graphics.Color ActiveBlue = Microsoft.Maui.Graphics.Color.FromArgb("#4fb7f8");
        /// <summary>
        /// An alias of EPrimaryHighlight, so it must stay below that field.
        /// </summary>
        public static Microsoft.Maui.Graphics.Color HighlightBlue = EPrimaryHighlight;
        public static Microsoft.Maui.Graphics.Color ActiveGreen = Microsoft.Maui.Graphics.Color.FromArgb("#4DC470");


        public static Microsoft.Maui.Graphics.Color PrimaryText = Black;
        /// <summary>
        /// Same hex as EColors.MauiSuccessGreen, and FailRed below matches EColors.MauiFailRed, but
        /// these are separate objects; editing one does not update the other.
        /// </summary>
        public static Microsoft.Maui.Graphics.Color SuccessGreen = Microsoft.Maui.Graphics.Color.FromArgb("#19CA4D");
        public static Microsoft.Maui.Graphics.Color FailRed = Microsoft.Maui.Graphics.Color.FromArgb("#FF3131");
        /// <summary>
        /// Same hex as Orange, and CloudBackgroundBlue below matches EPrimaryDark, but both are
        /// separate values rather than aliases.
        /// </summary>
        public static Microsoft.Maui.Graphics.Color WarningOrange = Microsoft.Maui.Graphics.Color.FromArgb("#F99536");

        public static Microsoft.Maui.Graphics.Color CloudBackgroundBlue = Microsoft.Maui.Graphics.Color.FromArgb("#052A41");
    }
}
