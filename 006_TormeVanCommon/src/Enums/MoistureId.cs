/*
 * Crop identifiers for moisture settings, numbered implicitly from Default at 0 up to Wheat at 48.
 * Because no member has an explicit value, inserting, removing or reordering one renumbers every
 * crop after it. The order is not strictly alphabetical, so sorting by value is not sorting by
 * name.
 */
using System.ComponentModel;

namespace TormeVan.Common.Enums
{
    public enum MoistureId
    {
        Default,
        Alfalfa,
        Barley,
        /// <summary>
        /// A DescriptionAttribute supplies spaced display text; members without one have only their
        /// identifier.
        /// </summary>
        [Description("Black Eyed Beans")]
        BeansBlackEyed,
        [Description("Edible Beans")]
        BeansEdible,
        [Description("Faba Beans")]
        BeansFaba,
        [Description("Soybeans")]
        BeansSoy,
        [Description("White Beans")]
        BeansWhite,
        Buckwheat,
        [Description("Blue Grass")]
        BlueGrass,
        Camelina,
        [Description("Canary Seed")]
        CanarySeed,
        Canola,
        Caraway,
        [Description("Red Clover")]
        CloverRed,
        [Description("White Clover")]
        CloverWhite,
        Chickpeas,
        Corn,
        Coriander,
        /// <summary>
        /// Reserved holds value 19, and Flax stays 20 only while Reserved remains.
        /// </summary>
        Reserved,
        Flax,
        Fonio,
        [Description("Grass Seed")]
        GrassSeed,
        Guar,
        Hemp,
        Lespedeza,
        [Description("Red Lentils")]
        LentilsRed,
        [Description("Green Lentils")]
        LentilsGreen,
        Linola,
        Lupine,
        Millet,
        Milo,
        Mustard,
        Oats,
        Peas,
        [Description("Proso/Hog Millet")]
        ProsoHogMillet,
        Quinoa,
        [Description("Radish Seed")]
        RadishSeed,
        Popcorn,
        [Description("Rape Seed")]
        RapeSeed,
        Rice,
        Rye,
        Safflower,
        Sorghum,
        Sunflower,
        Timothy,
        Triticale,
        Trefoil,
        Wheat
    };
}
