using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace PM7.ViewModel
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called from a property setter without a name, the compiler passes that property's
        /// name. Anywhere else, pass the name.
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public virtual bool IsProcessComplete()
        {
            return false;
        }

        /// <summary>
        /// The screen's title, which the workspace shows as its header when the screen is pushed.
        /// </summary>
        public string Caption
        {
            get { return GetCaption(); }
        }

        public virtual string GetCaption()
        {
            return "";
        }

    }
}
