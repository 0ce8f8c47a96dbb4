using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Garrefen.Mobile.ViewModels
{
    /// <summary>
    /// Base for page and item view models: property change notification, the page title and the
    /// busy flag that commands use to disable themselves.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        private string _title = string.Empty;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value, onChanged: OnIsBusyChanged);
        }

        /// <summary>
        /// Runs after IsBusy changes, so derived view models can refresh their commands.
        /// </summary>
        protected virtual void OnIsBusyChanged()
        {
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged, then onChanged; an equal value changes
        /// nothing and returns false.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            OnPropertyChanged(propertyName);
            onChanged?.Invoke();
            return true;
        }

        /// <summary>
        /// Logs the exception; with showAlert the user also sees the message.
        /// </summary>
        protected async void ExceptionHandler(Exception ex, string message, bool showAlert = true)
        {
            Debug.WriteLine($"{message} {ex}");

            if (showAlert && Application.Current?.MainPage != null)
            {
                await Application.Current.MainPage.DisplayAlert("Ошибка", message, "OK");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
