/*
 * Base for view models that raise PropertyChanged through SetProperty, which assigns only when the
 * value differs. It also provides empty OnAppearing and OnDisappearing hooks. NavigateCommand
 * turns a string argument into a property-change notification whose name is "Navigate" plus that
 * argument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Xamarin.Forms;

namespace BelriTro.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        private bool isBusy = false;

        private string title = string.Empty;

        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        /// <summary>
        /// Returns false and raises nothing when the values are equal. Otherwise onChanged runs
        /// after the store is set and before PropertyChanged.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Equality is checked before trimming: with "a" stored, setting " a" stores "a" again and
        /// still raises PropertyChanged.
        /// </summary>
        protected bool SetPropertyTrimmed(ref string backingStore, string value, [CallerMemberName] string propertyName = "")
        {
            if (string.Equals(backingStore, value))
                return false;

            backingStore = value?.Trim();
            OnPropertyChanged(propertyName);
            return true;
        }

        #region events

        public virtual void OnAppearing() { }

        public virtual void OnDisappearing() { }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        //da andare a toccare per ogni elemnto che deve legare un elemento di interfaccia con la navigazione
        public System.Windows.Input.ICommand NavigateCommand => new Command<string>(
           (arg) => OnPropertyChanged($"Navigate{arg}")
           );
        #endregion
    }
}
