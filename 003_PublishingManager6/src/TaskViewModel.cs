/*
 * Holds the bindable state of one process tile: its kind, label, image, progress, status, on flag,
 * colour and message. Every setter stores its value and raises a change notification. Label is
 * derived from Kind on each read, and setting Kind also notifies Label so the bound text
 * refreshes.
 */
using Selnorix;
using System.Threading.Tasks;
using System.Windows.Media;
using PM7.ViewModel;
using PM7.Tools;

namespace PublishingManager6
{
    public class TaskViewModel :BaseViewModel
    {
        /// <summary>
        /// ImagePath starts empty and IsOn starts false. The other fields keep their type defaults
        /// until set.
        /// </summary>
        string _ImagePath = "";
        string _Label;
        ProcessKind _Kind;
        int _CompletePercentage;
        string _ProgressText;
        string _TaskStatus;
        bool _IsOn = false;
        /// <summary>
        /// Until assigned, the colour is default(Color), with all channels zero, so it is fully
        /// transparent.
        /// </summary>
        Color _TileColor;

        public string ImagePath
        {
            get
            {
                return this._ImagePath;
            }
            set
            {
                this._ImagePath = value;
                RaisePropertyChanged();
            }
        }

        public string Label
        {
            get
            {
                // Recomputed from Kind on every read and written over _Label. A value given to the
                // setter is replaced at the next read, though the setter still raises its
                // notification.
                _Label = StringTool.SplitUpperCaseText(this.Kind);
                return this._Label;
            }
            set
            {
                this._Label = value;
                RaisePropertyChanged();
            }
            
        }

        public ProcessKind Kind
        {
            get
            {
                return this._Kind;
            }
            set
            {
                this._Kind = value;
                RaisePropertyChanged();
                // Label has no setter call here. This second notification makes bindings read the
                // new Label derived from Kind.
                RaisePropertyChanged("Label");
            }
        }

        public int CompletePercentage
        {
            get
            {
                return this._CompletePercentage;
            }
            set
            {
                this._CompletePercentage = value;
                RaisePropertyChanged();
            }
        }

        public string ProgressText 
        {
            get
            {
                return this._ProgressText;
            }
            set
            {
                this._ProgressText = value;
                RaisePropertyChanged();
            }
        }

        public string TaskStatus
        {
            get
            {
                return this._TaskStatus;
            }
            set
            {
                this._TaskStatus = value;
                RaisePropertyChanged();
            }
        }

        public bool IsOn
        {
            get
            {
                return this._IsOn;
            }
            set
            {
                this._IsOn = value;
                RaisePropertyChanged();
            }
        }

        public Color TileColor
        {
            get
            {
                return this._TileColor;
            }
            set
            {
                this._TileColor = value;
                RaisePropertyChanged(); 
            }
            
        }
        string _TileMessage; 
        public string TileMessage
        {
            get
            {
                return this._TileMessage;
            }
            set
            {
                this._TileMessage = value;
                RaisePropertyChanged();
            }
        }
    }
}
