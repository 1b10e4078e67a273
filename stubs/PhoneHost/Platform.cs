// Stand-in for the phone OS: the platform services that plain net10.0 lacks (Essentials' Preferences,
// SecureStorage, FileSystem, AppInfo, DeviceInfo, DeviceDisplay, Connectivity, Launcher, Browser, Share,
// FilePicker, HapticFeedback, named font sizes), file-backed under the app's data folder and installed through Essentials'
// own internal SetDefault/SetCurrent seams, as a platform's implementation would be.
#pragma warning disable CS0612 // named font sizes are obsolete in MAUI 10, yet the apps' XAML still names them
using System.Globalization;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace PhoneOs;

/// <summary>
/// Installs Essentials' services backed by files under the data folder and by fixed values, in
/// place of Android's implementations, which read the real device.
/// </summary>
static class Platform
{
    public static void Install(Phone phone, Assembly app, string dataFolder)
    {
        var files = new Files(dataFolder);
        Set(typeof(FileSystem), files);
        Set(typeof(Preferences), new Prefs(Path.Combine(dataFolder, "shared_prefs.json")));
        Set(typeof(SecureStorage), new Secure(new Prefs(Path.Combine(dataFolder, "secure_storage.json"))));
        Set(typeof(AppInfo), new App(app));
        Set(typeof(DeviceInfo), new Device());
        Set(typeof(DeviceDisplay), new Display());
        Set(typeof(Connectivity), new Network());
        Set(typeof(Launcher), new Opener(phone));
        Set(typeof(Browser), new Opener(phone));
        Set(typeof(Share), new Opener(phone));
        Set(typeof(HapticFeedback), new Opener(phone));
        Set(typeof(FilePicker), new Picker(phone, Path.Combine(dataFolder, "Download")));
        // Named font sizes (FontSize="Title"), which a platform registers as a dependency service.
        Microsoft.Maui.Controls.DependencyService.RegisterSingleton<Microsoft.Maui.Controls.Internals.IFontNamedSizeService>(new NamedSizes());
        // VersionTracking's own implementation works once Preferences and AppInfo are in; drop one made earlier.
        Set(typeof(VersionTracking), null);
    }

    static void Set(Type api, object impl) =>
        api.GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
            .Single(m => m.Name is "SetDefault" or "SetCurrent").Invoke(null, new[] { impl });

    sealed class Files(string root) : IFileSystem
    {
        public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(root, "files")).FullName;
        public string CacheDirectory => Directory.CreateDirectory(Path.Combine(root, "cache")).FullName;

        // The app package's assets: MauiAsset files copied beside the app's assembly (Resources/Raw or flat).
        static string Asset(string name) => new[] { Path.Combine(AppContext.BaseDirectory, "Resources", "Raw", name), Path.Combine(AppContext.BaseDirectory, name) }.FirstOrDefault(File.Exists);
        /// <summary>
        /// Looks for assets on disk under Resources/Raw or beside the app's assembly, where Android
        /// reads them from the package's assets.
        /// </summary>
        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(Asset(filename) != null);
        public Task<Stream> OpenAppPackageFileAsync(string filename) =>
            Task.FromResult<Stream>(File.OpenRead(Asset(filename) ?? throw new FileNotFoundException("No app package file " + filename, filename)));
    }

    /// <summary>Key/value store in one JSON file, one section per shared name.</summary>
    sealed class Prefs(string file) : IPreferences
    {
        Dictionary<string, Dictionary<string, string>> _all;

        Dictionary<string, string> Section(string sharedName)
        {
            _all ??= File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file)) : new();
            string name = sharedName ?? "";
            return _all.TryGetValue(name, out var s) ? s : _all[name] = new();
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(_all));
        }

        public bool ContainsKey(string key, string sharedName = null) { lock (this) return Section(sharedName).ContainsKey(key); }
        public void Remove(string key, string sharedName = null) { lock (this) { Section(sharedName).Remove(key); Save(); } }
        public void Clear(string sharedName = null) { lock (this) { Section(sharedName).Clear(); Save(); } }

        public void Set<T>(string key, T value, string sharedName = null)
        {
            lock (this)
            {
                if (value == null) Section(sharedName).Remove(key);
                else Section(sharedName)[key] = value switch
                {
                    DateTime d => d.ToBinary().ToString(CultureInfo.InvariantCulture),
                    DateTimeOffset o => o.ToString("O", CultureInfo.InvariantCulture),
                    IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                    _ => value.ToString(),
                };
                Save();
            }
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            lock (this)
            {
                if (!Section(sharedName).TryGetValue(key, out var s)) return defaultValue;
                var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                object v = type == typeof(DateTime) ? DateTime.FromBinary(long.Parse(s, CultureInfo.InvariantCulture))
                    : type == typeof(DateTimeOffset) ? DateTimeOffset.Parse(s, CultureInfo.InvariantCulture)
                    : Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
                return (T)v;
            }
        }
    }

    sealed class Secure(Prefs store) : ISecureStorage
    {
        public Task<string> GetAsync(string key) => Task.FromResult(store.Get<string>(key, null));
        public Task SetAsync(string key, string value) { store.Set(key, value ?? throw new ArgumentNullException(nameof(value))); return Task.CompletedTask; }
        public bool Remove(string key) { bool had = store.ContainsKey(key); store.Remove(key); return had; }
        public void RemoveAll() => store.Clear();
    }

    sealed class App(Assembly app) : IAppInfo
    {
        public string PackageName => app.GetName().Name;
        public string Name => app.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? PackageName;
        public string VersionString => app.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0] ?? Version.ToString();
        public Version Version => app.GetName().Version;
        /// <summary>
        /// Gives the version's Build number, where Android reports the package's version code.
        /// </summary>
        public string BuildString => Version.Build.ToString(CultureInfo.InvariantCulture);
        /// <summary>
        /// Always Light, where Android follows the system theme.
        /// </summary>
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
        /// <summary>
        /// Does nothing, where Android opens the app's settings page.
        /// </summary>
        public void ShowSettingsUI() { }
    }

    /// <summary>
    /// Every property is fixed, where Android reports the real device.
    /// </summary>
    sealed class Device : IDeviceInfo
    {
        public string Model => "PhoneHost";
        public string Manufacturer => "PhoneHost";
        public string Name => "phone";
        public string VersionString => "14";
        public Version Version => new(14, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Virtual;
    }

    sealed class Display : IDeviceDisplay
    {
        public bool KeepScreenOn { get; set; }
        public DisplayInfo MainDisplayInfo => new(1080, 2400, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);
        /// <summary>
        /// Never raised, since the fixed display info never changes; Android raises it when the
        /// display changes, such as on rotation.
        /// </summary>
        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
    }

    /// <summary>The machine's own network state: Wi-Fi when any interface is up.</summary>
    sealed class Network : IConnectivity
    {
        /// <summary>
        /// Always Wi-Fi, whatever interface is up, where Android reports the active connection
        /// types.
        /// </summary>
        public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };
        public NetworkAccess NetworkAccess => NetworkInterface.GetIsNetworkAvailable() ? NetworkAccess.Internet : NetworkAccess.None;
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
        public Network() => NetworkChange.NetworkAvailabilityChanged += (_, _) => ConnectivityChanged?.Invoke(this, new(NetworkAccess, ConnectionProfiles));
    }

    /// <summary>Other apps a phone would open (browser, viewer, share sheet) and the vibrator: each shows as a line of output.</summary>
    sealed class Opener(Phone phone) : ILauncher, IBrowser, IShare, IHapticFeedback
    {
        Task<bool> Open(string what) { phone.Note(what); return Task.FromResult(true); }
        /// <summary>
        /// Always true, where Android checks that some app handles the URI; the open and share
        /// calls below open nothing and only add a note.
        /// </summary>
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
        public Task<bool> OpenAsync(Uri uri) => Open("[launcher] opened " + uri);
        public Task<bool> OpenAsync(OpenFileRequest request) => Open("[launcher] opened file " + request.File.FullPath);
        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Open("[browser] opened " + uri);
        public Task RequestAsync(ShareTextRequest request) => Open($"[share] {request.Title}: {request.Text} {request.Uri}");
        public Task RequestAsync(ShareFileRequest request) => Open($"[share] {request.Title}: {request.File.FullPath}");
        public Task RequestAsync(ShareMultipleFilesRequest request) => Open($"[share] {request.Title}: {string.Join(", ", request.Files.Select(f => f.FullPath))}");
        public bool IsSupported => true;
        /// <summary>
        /// Only adds a note, and IsSupported is true whatever the machine, where Android would
        /// vibrate.
        /// </summary>
        public void Perform(HapticFeedbackType type) => phone.Note("[vibrate] " + type);
    }

    /// <summary>Android's sizes in device-independent units.</summary>
    sealed class NamedSizes : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
    {
        /// <summary>
        /// Ignores the target type and useOldSizes.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small or NamedSize.Default => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body or NamedSize.Subtitle => 16, NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Title => 24, _ => 14,
        };
    }

    /// <summary>The system file picker: a dialog listing the files in the phone's Download folder.</summary>
    sealed class Picker(Phone phone, string folder) : IFilePicker
    {
        public async Task<FileResult> PickAsync(PickOptions options = null)
        {
            var files = Directory.CreateDirectory(folder).GetFiles().Select(f => f.FullName).Order().ToList();
            // Lists the Download folder and ignores the options' file types, which the system
            // picker filters by.
            int i = (await phone.Ask("FilePicker", options?.PickerTitle ?? "Pick a file", null, files.Select(Path.GetFileName).Append("Cancel"))).Button;
            return i < files.Count ? PickedFile.Of(files[i]) : null;
        }

        /// <summary>
        /// Gives at most one file, where Android's picker lets several be chosen.
        /// </summary>
        public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null) =>
            await PickAsync(options) is { } f ? new[] { f } : null;
    }

    /// <summary>A picked file that opens: plain net10.0's FileResult.OpenReadAsync goes to an internal virtual
    /// PlatformOpenReadAsync that throws; a platform overrides it, here with a type built at start that opens the path.</summary>
    static class PickedFile
    {
        static readonly Type Type = Build();

        public static FileResult Of(string path) => (FileResult)Activator.CreateInstance(Type, path);

        static Type Build()
        {
            var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("PhoneFiles"), AssemblyBuilderAccess.Run);
            assembly.SetCustomAttribute(new CustomAttributeBuilder(typeof(System.Runtime.CompilerServices.IgnoresAccessChecksToAttribute).GetConstructor([typeof(string)]), ["Microsoft.Maui.Essentials"]));
            var type = assembly.DefineDynamicModule("PhoneFiles").DefineType("PickedFile", TypeAttributes.Public, typeof(FileResult));
            var il = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, [typeof(string)]).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Ldarg_1); il.Emit(OpCodes.Call, typeof(FileResult).GetConstructor([typeof(string)])); il.Emit(OpCodes.Ret);
            var platformOpen = typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.Instance | BindingFlags.NonPublic);
            var open = type.DefineMethod(platformOpen.Name, MethodAttributes.Assembly | MethodAttributes.Virtual | MethodAttributes.HideBySig, typeof(Task<Stream>), Type.EmptyTypes);
            il = open.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Call, typeof(FileBase).GetProperty(nameof(FileBase.FullPath)).GetMethod);
            il.Emit(OpCodes.Call, typeof(File).GetMethod(nameof(File.OpenRead), [typeof(string)]));
            il.Emit(OpCodes.Call, typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(typeof(Stream))); il.Emit(OpCodes.Ret);
            type.DefineMethodOverride(open, platformOpen);
            return type.CreateType();
        }
    }
}

