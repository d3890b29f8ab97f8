namespace PublishingManager6
{
    /// <summary>
    /// The Hero task tile: uploads and confirms the manifest's documents with Hero.
    /// </summary>
    public class HeroViewModel : ProcessViewModel
    {
        HeroProcess _HeroProcess;
        public HeroProcess HeroProcess
        {
            get
            {
                if (_HeroProcess == null)
                {
                    _HeroProcess = new HeroProcess();
                }
                return _HeroProcess;
            }
        }

        protected override BaseParallelProcess Process
        {
            get { return HeroProcess; }
        }

        public override string GetCaption()
        {
            return "Hero";
        }
    }
}
