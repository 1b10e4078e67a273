/*
 * Drives an archive menu screen. When navigation delivers ArchivePageViewModelAttributes, it keeps
 * them, hands their archive to the injected IArchiveDataManager and publishes the archive header's
 * close time for binding. Three relay commands then navigate onward. Only the weights command
 * forwards the stored archive; the unloads and bin transfers commands pass PageDataType.Archive
 * instead. Attributes must arrive before the weights command runs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Features.Archive.Models;
using TormeVan.Maui.Features.BinOperations.Models;
using TormeVan.Maui.Features.UnloadOperations.Models;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common.Enums;
using TormeVan.Core.Archives.Services;
using TormeVan.Core.DataModels;
using System;
using System.Threading.Tasks;

namespace TormeVan.Maui.Features.Archive.Pages
{
    /// <summary>
    /// Archive menu page view model.
    /// </summary>
    public partial class ArchiveMenuPageViewModel : BasePageViewModel
    {
        #region - Fields -

        /// <summary>
        /// The source generator turns this field into a bindable CloseDateTimeUtc property that
        /// raises change notifications when set.
        /// </summary>
        [ObservableProperty]
        private DateTime _closeDateTimeUtc;

        /// <summary>
        /// Stays null until matching attributes arrive, and is read by the weights navigation
        /// command.
        /// </summary>
        private ArchivePageViewModelAttributes _attributes;

        private readonly IArchiveDataManager _archiveDataManager;

        #endregion

        #region - Construction and Destruction -

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="archiveDataManager"><see cref="IArchiveDataManager"/>.</param>
        /// <param name="basePageService"><see cref="BasePageService"/>.</param>
        public ArchiveMenuPageViewModel(IArchiveDataManager archiveDataManager, BasePageService basePageService) : base(basePageService)
        {
            _archiveDataManager = archiveDataManager;
        }
        /// <inheritdoc/>
        protected override Task OnAttributesReceived(object attributes)
        {
            // Attributes of any other type are ignored, leaving earlier state and the data manager
            // untouched.
            if (attributes is not ArchivePageViewModelAttributes a)
            {
                return Task.CompletedTask;
            }

            _attributes = a;

            _archiveDataManager.SetArchive(a.Archive);

            var header = a.Archive.Header;

            CloseDateTimeUtc = header.CloseDateTimeUtc;

            return Task.CompletedTask;
        }
        #endregion

        #region - Page Navigation -

        /// <summary>
        /// Navigates to the weights archive page.
        /// </summary>
        /// <returns><see cref="Task"/>.</returns>
        [RelayCommand]
        private async Task NavigateToWeightsArchivePage()
        {
            // Requires OnAttributesReceived to have stored archive attributes first; otherwise
            // _attributes is still null when it is read here.
            await NavigateAsync("WeightsArchivePage", new WeightsArchivePageViewModelAttributes(_attributes.Archive));
        }

        /// <summary>
        /// Navigates to the Unloads archive Page.
        /// </summary>
        /// <returns><see cref="Task"/>.</returns>
        [RelayCommand]
        private async Task NavigateToUnloadsArchivePage()
        {
            await NavigateAsync("UnloadSelectPage", new UnloadSelectPageViewModelAttributes(PageDataType.Archive, true, true, new FarmInfoFilter()));
        }

        /// <summary>
        /// Navigates to the Unloads Bin Transfers Page.
        /// </summary>
        /// <returns><see cref="Task"/>.</returns>
        [RelayCommand]
        private async Task NavigateToUnloadsBinTransfersPage()
        {
            // No archive instance is passed here, only the Archive data type and a null second
            // argument.
            await NavigateAsync("BinTransfersPage", new BinTransfersPageViewModelAttributes(PageDataType.Archive, null, true));
        }

        #endregion
    }
}
