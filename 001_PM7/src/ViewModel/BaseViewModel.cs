using System;
using System.ComponentModel;
using System.Diagnostics;

namespace PM7.ViewModel
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged()
        {
            if (PropertyChanged != null)
            {
                //All property setter names are the same as their pair public variable, expect they are preceeded with the word "set_".  Trim the set_ so we dont have to hard code dozens of property names                
                StackFrame frame = new StackFrame(1);
                var method = frame.GetMethod();
                // Must be called directly from a property setter. Frame 1 is that setter, and
                // dropping its first four characters ("set_") leaves the property name, so
                // set_Caption gives Caption. Called from any other method, the name comes out
                // wrong.
                string propertyName = method.Name.Substring(4); //set_XYZ  we need the XYZ.     Where XYZ is a propertySetter 
                try
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }

            }
        }

        /// <summary>
        /// Use this overload anywhere other than inside a setter.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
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
