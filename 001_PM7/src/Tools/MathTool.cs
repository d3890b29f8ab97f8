/*
 * Numeric helpers for progress display: a percentage rounded to two places and clamped to 0–100, a
 * kilobyte string, and clamping of a value to a range.
 */
using System;
using System.Linq;

namespace PM7.Tools
{
    public static class MathTool
    {
        public static decimal PercentCompleted(int processed, int toProcess)
        {
            // A zero total gives 0 instead of dividing by zero; for example, 1 of 3 gives 33.33,
            // and 5 of 4 is clamped to 100.
            if (toProcess == 0) { return new decimal(0); }

            decimal dprocessed = processed; 
            decimal dtoProcess = toProcess; 

            decimal percent = Math.Round((dprocessed * 100) / dtoProcess, 2);

            return MathTool.ConstrainRange(percent, 0, 100);

        }

        public static string ToKB(int bytes)
        {
            // Integer division truncates, so 1536 bytes shows "1"; the n0 format adds the current
            // culture's group separators.
            return  string.Format("{0:n0}", (bytes/1024));
        }

        public static int ConstrainRange(int value, int low, int high)
        {
            value = Math.Min(value, high);
            // Max is applied last, so when low exceeds high the result is low; for example, value
            // 7, low 10 and high 5 gives 10.
            return Math.Max(value, low);
        }

        public static decimal ConstrainRange(decimal value, decimal low, decimal high)
        {
            value = Math.Min(value, high);
            return Math.Max(value, low);
        }

    }
}
