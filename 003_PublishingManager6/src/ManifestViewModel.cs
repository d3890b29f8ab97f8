using System.Threading.Tasks;

namespace PublishingManager6
{
    /// <summary>
    /// The tile shown while the manifest is read; it stops with the error when the reading fails.
    /// It has no process of its own, so closing has nothing to pause, cancel or log for it.
    /// </summary>
    public class ManifestViewModel : TileViewModel, IViewModelState
    {
        public ManifestViewModel()
        {
            TaskStatus = Selnorix.TaskStatus.Processing.ToString();
            Message = ApplicationConstant.ManifestInProcess;
        }

        public override string GetCaption()
        {
            return "Manifest";
        }

        public void StopProcess(string message)
        {
            TaskStatus = Selnorix.TaskStatus.Stop.ToString();
            Message = message;
        }

        #region IViewModelState
        public void LogCloseProgram()
        {
        }

        public bool IsParallelProcessRunning()
        {
            return false;
        }

        public void PauseProcess()
        {
        }

        public void ResumeProcess()
        {
        }

        public Task CancelProcessAsync()
        {
            return Task.CompletedTask;
        }
        #endregion
    }
}
