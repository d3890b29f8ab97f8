using PM7.ViewModel;

namespace PublishingManager6
{
    /// <summary>
    /// The first screen under a debugger.
    /// </summary>
    public class DebugViewModel : BaseViewModel
    {
        public WorkspaceViewModel Workspace { get; set; }

        public override string GetCaption()
        {
            return "Debug";
        }
    }
}
