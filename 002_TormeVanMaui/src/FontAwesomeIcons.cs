/*
 * Maps readable names to single-character strings holding icon-font code points, each followed by
 * a comment naming the icon it stands for. The strings show as those icons only in text drawn with
 * the matching icon font. Every member is const, so its value is copied into calling code at
 * compile time, and changing one takes effect only once the code that uses it is rebuilt.
 */
namespace TormeVan.Maui;

public static class FontAwesomeIcons
{
	public const string House = "\uf015"; // fa-house
	public const string Wrench = "\uf0ad"; // fa-wrench
	public const string Tasks = "\uf0ae"; // fa-tasks
	public const string Gamepad = "\uf11b"; // fa-gamepad
	public const string ScrewDriverWrench = "\uf7d9"; // fa-screwdriver-wrench
	public const string ClipboardList = "\uf46d"; // fa-clipboard-list
	public const string Tire = "\uf631"; // fa-tire
	public const string SatelliteDish = "\uf7c0"; // fa-satellite-dish
	public const string Microchip = "\uf2db"; // fa-microchip
	public const string HospitalUser = "\uf80d"; // fa-hospital-user
	public const string Joystick = "\uf8c5"; // fa-joystick
	public const string User = "\uf007"; // fa-user
	/// <summary>
	/// Holds the same code point as Tasks, so both names give the identical icon, yet editing one
	/// leaves the other unchanged.
	/// </summary>
	public const string Checklist = "\uf0ae"; // fa-list-check
	public const string Toolbox = "\uf552"; // fa-toolbox
	public const string ArchiveBox = "\uf187"; // fa-box-archive
	public const string Imports = "\uf56f"; // fa-arrow-right-to-bracket
	public const string IdCard = "\uf2c2"; // fa-id-card
	public const string Cloud = "\uf0c2"; // fa-cloud
	public const string MapMarker = "\uf3c5"; // fa-location-dot
	public const string Star = "\uf005"; // fa-star
	public const string AngleRight = "\uf105"; // fa-angle-right
	public const string Wheat = "\uf72d"; // fa-wheat-awn
	public const string Scale = "\uf496"; // fa-scale-unbalanced
	public const string Thermometer = "\uf2c9"; // fa-thin-thermometer
	public const string WaterDrop = "\uf043"; // fa-droplet
	public const string Truck = "\uf0d1"; // fa-truck
	public const string Field = "\uf58d"; // fa-parachute-box
	public const string Database = "\uf1c0"; // fa-database
	public const string List = "\uf03a"; // fa-list-ol
	public const string LongArrowRight = "\uf30b"; // fa-long-arrow-alt-right
	public const string Gauge = "\uf624"; // fa-gauge
	public const string WeightHanging = "\uf5cd"; // fa-weight-hanging
	public const string Pen = "\uf304"; // fa-pen-to-square
	public const string Plus = "\uf067"; // fa-plus
	public const string Exchange = "\uf362"; // fa-exchange-alt
	public const string Trash = "\uf1f8"; // fa-trash-alt
	public const string Lock = "\uf023"; // fa-lock
	public const string Envelope = "\uf0e0";  // fa-envelope
	public const string Filter = "\uf0B0"; // fa-filter
	public const string CaretDown = "\uf0D7"; // fa-caret-down
	public const string CaretUp = "\uf0D8"; // fa-caret-up
	public const string CaretLeft = "\uf0D9"; // fa-caret-left
	public const string CaretRight = "\uf0DA"; // fa-caret-right
	public const string Backspace = "\uf55a"; // fa-delete-left
	public const string SlidersH = "\uf1de"; // fa-sliders
	/// <summary>
	/// Holds the same code point as WeightHanging, so the two names are interchangeable.
	/// </summary>
	public const string Weight = "\uf5cd"; // fa-weight-hanging
	public const string Minus = "\uf068"; // fa-minus
	public const string StopCircle = "\uf28d"; // fa-circle-stop
	public const string Cogs = "\uf085"; // fa-gears
	public const string SteeringWheel = "\uf622"; // fa-steering-wheel
	public const string Tractor = "\uf722"; // fa-tractor
	public const string RulerTriangle = "\uf61c"; // fa-ruler-triangle
	public const string Wifi = "\uf1eb"; // fa-wifi
	public const string Clock = "\uf017"; // fa-clock
	public const string Download = "\uf019"; // fa-download
	public const string Chart = "\ue473"; // fa-chart-network
	public const string BarChart = "\uf080"; // fa-chart-bar
	public const string Upload = "\uf093"; // fa-upload
	public const string BookOpen = "\uf518"; // fa-book-open
	public const string InfoCircle = "\uf05a"; // fa-info-circle
	public const string CloudDownload = "\uf381"; // fa-cloud-download-alt
	public const string Warning = "\uf071"; // fa-triangle-exclamation
	public const string SkipEnd = "\uf050"; // fa-forward-step
	public const string SkipStart = "\uf049"; // fa-backward-step
	public const string Bell = "\uf0F3"; // fa-bell
	public const string Search = "\uf002"; // fa-magnifying-glass
}
