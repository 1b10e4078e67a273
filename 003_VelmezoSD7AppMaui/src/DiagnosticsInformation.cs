/*
 * Observable record of diagnostics download details that VelmezoSavedProperties stores as JSON.
 * Setting the start date also notifies its formatted message, so bound views refresh both.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Velmezo.SD7.App.Maui
{
    public class DiagnosticsInformation : INotifyPropertyChanged
    {
        private DateTime _lastDebugDownloadStartDate;
        private DateTime _lastEmailSendDate;

        /// <summary>
        /// Plain auto-property: changing it raises no PropertyChanged.
        /// </summary>
        public string FalconSerialNumber { get; set; }
        

        public DateTime LastDebugDownloadStartDate
        {
            get => _lastDebugDownloadStartDate;
            set
            {
                _lastDebugDownloadStartDate = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(LastDebugDownloadMessage));
            }
        }

        /// <summary>
        /// Formatted with the current culture's default date and time pattern.
        /// </summary>
        public string LastDebugDownloadMessage => $"{LastDebugDownloadStartDate}";
        public DateTime LastEmailSendDate
        {
            get => _lastEmailSendDate;
            set
            {
                _lastEmailSendDate = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Lets callers refresh bindings to the message without assigning a new date.
        /// </summary>
        public void RaisePropertyChangedAllMessages()
        {
            OnPropertyChanged(nameof(LastDebugDownloadMessage));
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
