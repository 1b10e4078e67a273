/*
 * Holds the selected master data folder path as an observable property, logging each actual change
 * and notifying listeners through PropertyChanged.
 */
using Common.Tools;
using Common.Logging;
using System.ComponentModel;

namespace TormeVan.Core.Master
{
    public class MasterDataFolder: IMasterDataFolder, INotifyPropertyChanged
    {
        private ILog _logger;

        public event PropertyChangedEventHandler PropertyChanged;

        private string _selectedMasterDataFolder;

        public MasterDataFolder(ILogProvider logprovider)
        {
            _logger = logprovider.GetLogger<MasterDataFolder>();
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the caller's name, so the setter reports
        /// "SelectedMasterDataFolder"; nothing is raised when no handler is attached.
        /// </summary>
        protected void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string SelectedMasterDataFolder {
            get { return _selectedMasterDataFolder; }
            set {
                // Assigning an equal string returns early, so no log entry or change notification
                // follows.
                if (_selectedMasterDataFolder == value) return;
                _selectedMasterDataFolder = value;
                this._logger.Info("SelectedMasterDataFolder set to " + value);
                RaisePropertyChanged();
            }
        }
    }
}
