using PublishingManager6;
namespace PublishingManager5
{
    /// <summary>
    /// Used to generate the file summary report
    /// </summary>
    public struct FileSummary
    {
        /// <summary>
        /// The context of the file expressed in English
        /// </summary>
        public string Header { get; set; }
        /// <summary>
        /// The path of the file
        /// </summary>
        public string Subheader { get; set; }
        /// <summary>
        /// Estimated waiting time to upload the file (countdown by 1 second)
        /// </summary>
        public int WaitingTime { get; set; }
        /// <summary>
        /// A reference to the TaskViewModel
        /// </summary>
        public TaskViewModel TaskViewModel { get; set; }
    }
}
