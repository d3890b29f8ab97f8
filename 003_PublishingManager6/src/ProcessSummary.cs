using System;
using Selnorix;
using PM7.ViewModel;
using PM7.Tools;

namespace PublishingManager6
{
    /// <summary>
    /// Represents the summary of a list with unknown length.
    /// </summary>
    public class ProcessSummary : BaseViewModel
    {
        #region Private fields

        string _Label;
        ProcessKind _ProcessKind;
        ArrayManager<ProcessOutcome, int> _Counter;
        int _Pending;
        int _Processed;

        #endregion

        #region Properties

        public string Label
        {
            get { return _Label; }
            set { _Label = value; }
        }

        public ProcessKind ProcessKind
        {
            get { return _ProcessKind; }
            set { _ProcessKind = value; }
        }

        public ArrayManager<ProcessOutcome, int> Counter
        {
            get 
            {
                // Recreated on first access after Initialize discards it, so it is never null.
                if (_Counter == null) { _Counter = new ArrayManager<ProcessOutcome, int>(); }
                return _Counter;
            }
        }

        #endregion

        #region Simple Read-Only Properties

        /// <summary>
        /// Gets the number of files that are yet to be processed.
        /// </summary>
        public int Pending 
        { 
            get { return _Pending; } 
        }

        /// <summary>
        /// Gets the number of files that have been processed.
        /// </summary>
        public int Processed
        {
            get { return _Processed; }
        }

        /// <summary>
        /// Gets the total number of files that are planned to be processed.
        /// </summary>
        public int Total 
        { 
            // Stays constant during Increment, which moves one item from pending to processed;
            // SkipRemaining lowers it to Processed.
            get { return _Pending + _Processed; } 
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the summary with respect to the number of items to be facilitated.
        /// </summary>
        /// <param name="pending">The number of items to be facilitated.</param>
        public void Initialize(int pending)
        {
            _Pending = pending;
            _Processed = 0;
            // Discards the tallies from the previous run.
            _Counter = null;
        }

        /// <summary>
        /// Get number of files under the given outcome
        /// </summary>
        public int Count(ProcessOutcome outcome)
        {
            return Counter[outcome];
        }


        /// <summary>
        /// Increments the counters with respect to the outcome of the last processed file.
        /// </summary>
        /// <param name="outcome">The outcome of the last file processed.</param>
        public void Increment(ProcessOutcome outcome)
        {
            ArrayManager<ProcessOutcome, int> counter = Counter;
            // Calls once pending reaches zero are ignored, so the tallies never exceed the
            // initialized count.
            if (_Pending > 0)
            {
                counter[outcome]++;
                _Pending--;
                _Processed++;
            }
        }

        /// <summary>
        /// The percent number of items completely facilitated.
        /// </summary>
        public int PercentCompleted()
        {
            // This is the processed count; e.g. Initialize(10) followed by four increments passes
            // 4 and 10.
            decimal percent = MathTool.PercentCompleted(Total - _Pending, Total);
            // Halves round to the even neighbour.
            return System.Convert.ToInt32(percent);
        }

        #endregion

        /// <summary>
        /// Adds the items yet to be processed to the skipped count.
        /// </summary>
        public void SkipRemaining()
        {
            ArrayManager<ProcessOutcome, int> counter = Counter;
            // Skipped items are not added to Processed, so afterwards Total equals Processed and
            // the percentage is taken against that.
            counter[ProcessOutcome.Skipped] = counter[ProcessOutcome.Skipped] + _Pending;
            _Pending = 0;
        }
    }

}
