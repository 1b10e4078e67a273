using System;
using System.ComponentModel;

namespace TormeVan.Core.DataModels
{
    /// <summary>
    /// One row of the general settings list: a title, the current value as detail, and the action
    /// that tapping the row runs (none for the toggle rows).
    /// </summary>
    public class ProductSettingItem : INotifyPropertyChanged
    {
        private string _detail;
        private bool _isEnabled = true;

        public ProductSettingItem(string title, string detail = "", Action onAction = null)
        {
            Title = title;
            _detail = detail;
            OnAction = onAction;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title { get; }

        public Action OnAction { get; }

        public string Detail
        {
            get => _detail;
            set { _detail = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Detail))); }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set { _isEnabled = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled))); }
        }
    }
}
