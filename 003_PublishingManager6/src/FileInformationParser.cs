/*
 * Splits a file name into a display name, an extension and an optional display date. The extension
 * is cut off at the last dot. The rest is split on the "--PUB" marker. Only when that yields
 * exactly two parts are the dash-separated parameters read, and the first one starting with "DT"
 * becomes DisplayDate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selnorix;

namespace PublishingManager6
{
    public class FileInformationParser
    {

        string DisplayTimePrefix = "DT";
        string ParameterSeparator = "-";
        string Separator = "--PUB";
        public string RawString { get; set; }
        public string DisplayName { get; set; }
        public string DisplayDate { get; set; }
        public string FileExtension { get; set; }
        public List<string> Parameters { get; set; }

        public void Parse(string data)
        {
            this.RawString = data;
            // RawString keeps the full input including the extension. A trailing dot gives an
            // empty extension, and a name with no dot leaves FileExtension unset.
            int extensionIndex = data.LastIndexOf('.');

            if (extensionIndex >= 0)
            {
                int length = this.RawString.Length - extensionIndex-1;
                this.FileExtension = this.RawString.Substring(extensionIndex + 1, length);
                data = data.Substring(0, extensionIndex);                             
            }

            string[] parts = data.Split(new string[]{Separator}, StringSplitOptions.None);
            if(parts.Length == 2){
                this.DisplayName = parts.FirstOrDefault();
                string parameterString = parts.LastOrDefault();
                // Example: "Plan--PUBV2-DT0315.9.pdf" gives extension "pdf", name "Plan" and
                // parameters "V2" and "DT0315.9". The date parameter loses every "DT" and keeps
                // only its first dot-separated piece, "0315".
                this.Parameters = parameterString.Split(new string[]{ParameterSeparator}, StringSplitOptions.RemoveEmptyEntries).ToList();

                foreach(var parameter in this.Parameters)
                {
                    if(parameter.StartsWith(this.DisplayTimePrefix)){
                        string displayDate = parameter.Replace("DT", "");
                        List<string> dateParts = displayDate.Split(new string[]{"."}, StringSplitOptions.RemoveEmptyEntries).ToList();
                        this.DisplayDate = dateParts.FirstOrDefault();
                        break;
                    }
                }
            }else{
                // With no marker, or with the marker more than once, the whole name without its
                // extension becomes DisplayName, and Parameters and DisplayDate stay unset.
                this.DisplayName = data;                
            }

            
        }
    }
}
