/*
 * Loads a list of license entries from an XML file packaged with the app and shows them on a page
 * whose binding context is the view model passed to its constructor. The view model fills the
 * collection when it is constructed. Selecting an entry opens its URL in the browser.
 */
using System.Collections.ObjectModel;
using System.Xml.Linq;
using TormeVan.Maui.Features.About.Models;
using TormeVan.Maui.Utils.Mvvm;

using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace TormeVan.Maui.Features.Attributions.Pages;

public partial class AttributionsPage : BasePage
{
    public AttributionsPage(AttributionsPageViewModel vm) : base(vm, "Attributions")
    {
        InitializeComponent();
        BindingContext = vm;
    }
}

public partial class AttributionsPageViewModel : BasePageViewModel
{
    public ObservableCollection<License> Licenses { get; set; }

    [ObservableProperty] private bool _isText;
    [ObservableProperty] private bool _isHtml;
    [ObservableProperty] private bool _isPdf;
    [ObservableProperty] private string _licenseUrl = "";
    [ObservableProperty] private string _licensePdf = "";
    [ObservableProperty] private string _licenseText = "";
    [ObservableProperty] private string _licenseTitle = "";

    private const string LicenseFileName = "licenses.xml";

    public AttributionsPageViewModel(BasePageService basePageService) : base(basePageService)
    {
        // The list is read synchronously here, so Licenses is filled before the page binds to it.
        Licenses = ReadLicenses(LicenseFileName);
    }

    [RelayCommand]
    private static async Task LicenseLabelSelected(License license)
    {
        // Entries whose URL is null or empty do nothing when selected.
        if (!string.IsNullOrEmpty(license.Url))
        {
            await Browser.OpenAsync(license.Url);
        }
    }

    private static ObservableCollection<License> ReadLicenses(string fileName)
    {
        XDocument doc;
        // Waits for the asynchronous open so this method can return a filled collection. The
        // stream is disposed once the XML is parsed.
        using (var stream = FileSystem.OpenAppPackageFileAsync(fileName).Result)
        {
            doc = XDocument.Load(stream);
        }

        var licenses = new ObservableCollection<License>();
        // Descendants finds license elements at any depth. A missing name or url child gives null
        // for that field instead of skipping the entry.
        foreach (var element in doc.Descendants("license"))
        {
            var name = element.Element("name")?.Value;
            var url = element.Element("url")?.Value;

            var license = new License(name, url);
            licenses.Add(license);
        }

        return licenses;
    }
}
