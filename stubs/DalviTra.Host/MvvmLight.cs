// Stand-in for MvvmLight (GalaSoft.MvvmLight), which the registry does not serve:
// only the members the poem module calls, with their plain behaviour.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace GalaSoft.MvvmLight
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// MvvmLight's ObservableObject also raises PropertyChanging before storing the value; this
        /// stub raises only PropertyChanged afterwards.
        /// </summary>
        protected bool Set<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue)) return false;
            field = newValue;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }

    public class ViewModelBase : ObservableObject
    {
    }
}

namespace GalaSoft.MvvmLight.Command
{
    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action execute) : base(parameter => execute())
        {
        }
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;

        public RelayCommand(Action<T> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute((T)parameter);
    }
}
