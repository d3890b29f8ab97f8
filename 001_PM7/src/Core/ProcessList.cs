/*
 * Keeps a set of process kinds, with no duplicates since it is a HashSet, and filters out those
 * needing confirmation, which IsConfirmable limits to DocumentSendByEmail and
 * DocumentUploadToHero.
 */
using System.Collections.Generic;
using PublishingManager6;

namespace PM7.Core
{
    public class ProcessList : HashSet<ProcessKind>
    {
        #region   |types   |

        private static bool IsConfirmable(ProcessKind process)
        {
            switch (process)
            {
                case ProcessKind.DocumentSendByEmail:
                case ProcessKind.DocumentUploadToHero:
                    return true;
                default:
                    return false;
            }
        }
       

        /// <summary>
        /// Builds a new list and leaves this one unchanged; if no kind is confirmable, the result
        /// is empty.
        /// </summary>
        public ProcessList Confirmable()
        {
            var res = new ProcessList();
            foreach (var e in this)
            {
                if (IsConfirmable(e))
                {
                    res.Add(e);
                }
            }
            return res;
        }

        #endregion
    }
}
