using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Farm;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.FieldOperations.Pages;

[XamlFilePath("Features/FieldOperations/Pages/SelectFieldPage.xaml")]
public partial class SelectFieldPage : BasePage
{
  public SelectFieldPage(SelectFieldViewModel viewModel) :
    base(viewModel)
  {
    //You can also use OnViewModelChanged() override for access ViewModel
    BindingContext = viewModel;

    InitializeComponent();  // must follow after viewModel initialized and before other statement
  }

  protected override void OnViewModelChanged(ObservableObject viewModel)
  {
  }



    // File Saver
    private async Task<FileSaverResult?> InternalSaveToAnyFolderAsync(CancellationToken cancellationToken, byte[] data, string fileName)
    {
        // The stream is disposed only when this method returns, so it stays open until SaveAsync
        // has finished with it.
        using var stream = new MemoryStream();

        await stream.WriteAsync(data, cancellationToken);

        // The save dialog lets the user pick the folder, and the same cancellation token is passed
        // through to it.
        return await FileSaver.Default.SaveAsync(fileName, stream, cancellationToken);
    }


    /// <summary>
    /// A toast is shown whether or not the save worked, and the caller resumes only after that
    /// toast call is awaited.
    /// </summary>
    private async Task DoSaveToAnyFolderAsync(byte[] data, string fileName, CancellationToken cancellationToken)
    {
        var result = await InternalSaveToAnyFolderAsync(cancellationToken, data, fileName);

        if (result.IsSuccessful)
        {
            await Toast.Make($"The file was saved successfully to location: {result.FilePath}").Show();
        }
        else
        {
            // On failure, the toast shows the message of the exception carried by the result.
            await Toast.Make($"The file was not saved successfully with error: {result.Exception.Message}").Show();
        }
    }
}
