using System.Threading.Tasks;

namespace PublishingManager6
{
    /// <summary>
    /// What the upload screen asks of each of its tasks while the program closes.
    /// </summary>
    public interface IViewModelState
    {
        void LogCloseProgram();
        bool IsParallelProcessRunning();
        void PauseProcess();
        void ResumeProcess();
        Task CancelProcessAsync();
    }
}
