namespace Velmezo.SD7.App.Maui.Utils.DataModels
{
    /// <summary>
    /// One preset: the down pressure, pitch and tine values sent together, and the dashboard button
    /// (1 to 4) it sits on; another number puts it on no button. One row of the controller's
    /// pres.csv.
    /// </summary>
    public class Preset
    {
        public Preset()
        {
        }

        public Preset(string name, decimal downPressure, decimal pitch, decimal tine, int button)
        {
            Name = name;
            DownPressure = downPressure;
            Pitch = pitch;
            Tine = tine;
            Button = button;
        }

        public string Name { get; set; }

        public decimal DownPressure { get; set; }

        public decimal Pitch { get; set; }

        public decimal Tine { get; set; }

        public int Button { get; set; }

        public override string ToString() => $"{Name} (down pressure {DownPressure}, pitch {Pitch}, tine {Tine}, button {Button})";
    }
}
