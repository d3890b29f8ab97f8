/*
 * Splits a server file name into display name, extension, dash-separated parameters and a display
 * date. Parse first takes the text after the last dot as the extension. It then splits the rest on
 * "--PUB" and reads parameters only when exactly two pieces result. Properties are only assigned,
 * never cleared, so a reused instance keeps values from earlier calls for any part the new input
 * lacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PM7.Core
{
    /// <summary>
    /// Used to parse a file name (retrieved from server) into its components (name, display date, file extension)
    /// </summary>
    public class FileInformationParser
    {
        private string DisplayTimePrefix = "DT";
        private string ParameterSeparator = "-";
        private string Separator = "--PUB";
        public string RawString { get; set; }


        public string DisplayName { get; set; }
        public string DisplayDate { get; set; }         // date to display on screen

        public string FileExtension { get; set; }
        public List<string> Parameters { get; set; }



        public void Parse(string data)
        {
            RawString = data;
            // Searching from the end keeps dots inside the name; "a.b.pdf" gives extension "pdf"
            // and leaves "a.b".
            int ExtFileTypeIndex = data.LastIndexOf('.');
            if (ExtFileTypeIndex >= 0)
            {
                int RightLength = RawString.Length - ExtFileTypeIndex - 1;
                FileExtension = RawString.Substring(ExtFileTypeIndex + 1, RightLength);
                data = data.Substring(0, ExtFileTypeIndex);
            }

            var mainComponents = data.Split(new[] { Separator }, StringSplitOptions.None);
            // Zero or two or more "--PUB" markers give one or three-plus pieces, and the whole
            // stem becomes DisplayName.
            if (mainComponents.Length == 2)
            {
                DisplayName = mainComponents.FirstOrDefault();
                string rest = mainComponents.LastOrDefault();
                // For "Report--PUBx-DT123" the rest "x-DT123" yields parameters "x" and "DT123";
                // empty entries from doubled dashes are dropped.
                Parameters = rest.Split(new string[] { ParameterSeparator }, StringSplitOptions.RemoveEmptyEntries).ToList();

                foreach (string paramter in Parameters)
                {
                    if (paramter.StartsWith(DisplayTimePrefix))
                    {
                        // Replace strips every "DT" in the parameter, not only the prefix, and the
                        // following dot split keeps only the text before a dot, so "DT12.5" yields
                        // "12".
                        var dateTimePart = paramter.Replace("DT", "");
                        var parts = dateTimePart.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        DisplayDate = parts.FirstOrDefault();
                        break;
                    }
                }
            }
            else
            {
                DisplayName = data;
            }

        }
    }
}
