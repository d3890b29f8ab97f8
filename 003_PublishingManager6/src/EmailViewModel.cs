/*
 * Gives the e-mail tile its process: ProcessViewModel runs, pauses, cancels and checks whatever
 * Process returns, which here is one EmailProcess.
 */
namespace PublishingManager6
{
    /// <summary>
    /// The e-mail task tile: sends the manifest's documents by e-mail.
    /// </summary>
    public class EmailViewModel : ProcessViewModel
    {
        EmailProcess _EmailProcess;
        public EmailProcess EmailProcess
        {
            get
            {
                // Made on first read and kept, so every base-tile call reaches the same process.
                if (_EmailProcess == null)
                {
                    _EmailProcess = new EmailProcess();
                }
                return _EmailProcess;
            }
        }

        protected override BaseParallelProcess Process
        {
            get { return EmailProcess; }
        }

        public override string GetCaption()
        {
            return "Email";
        }
    }
}
