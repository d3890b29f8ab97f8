/*
 * Small numeric helpers for progress percentages, kilobyte display and clamping a value into a
 * range.
 */
using System;
using System.Linq;

namespace PublishingManager5.Tool
{
    public class MathTool
    {
        /// <summary>
        /// A total of zero gives 0. Otherwise the result is rounded to two places and clamped to
        /// 0–100, so 1 of 3 gives 33.33 and 5 of 4 gives 100.
        /// </summary>
        public static decimal PercentCompleted(int processed, int toProcess)
        {
           
            if (toProcess == 0)
            {
                return 0;
            }
            else
            {
                decimal dProcessed = processed;
                decimal dToProcess = toProcess;
                decimal percent = Math.Round((dProcessed * 100) /  dToProcess,2);
                return ConstrainRange(percent,0,100);
            }
        }


        /// <summary>
        /// Integer division drops the remainder before the number is formatted with group
        /// separators: 1536 gives "1", and 2097152 gives "2,048" where commas are the group
        /// separator.
        /// </summary>
        public static string ToKB(int bytes)
        {
            return string.Format("{0:n0}",(bytes/1024));
        }

        /// <summary>
        /// The high limit is applied first and the low limit last, so when low exceeds high the
        /// result is low.
        /// </summary>
        public static int ConstrainRange(int value, int low, int high)
        {
            value = Math.Min(value, high);
            return Math.Max(value, low);
        }


        public static decimal ConstrainRange(decimal value, decimal low, decimal high)
        {
            value = Math.Min(value, high);
            return Math.Max(value, low);
        }
    }
}
