/*
 * Collects command-line arguments of the form name=value into one static dictionary shared by the
 * whole process, and exposes each known setting through a static property that reads or writes
 * that dictionary. The dictionary is seeded on first use with six names, each set to an empty
 * string, and only those names are ever filled in; anything else is dropped.
 * ReadApplicationParameters has to run first for the manifest-based values to mean anything,
 * because IsStandAlone, ManifestRootPath and LogPath are all worked out from the manifest entry on
 * each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace PM7.Core
{
    public class ApplicationParameters
    {
        static readonly string _ManifestParameterName = "manifest";
        static readonly string _UsernameParameterName = "id";
        static readonly string _PassowrdParameterName = "pw";

        static readonly string _PMWUserName = "pmwuser";
        static readonly string _PMWtoken = "pmwtoken";
        static readonly string _Settings = "settings";
        /// <summary>
        /// These three prefixes are public values kept beside the parameter names; nothing in this
        /// class reads them.
        /// </summary>
        public static readonly string HeroCompleteFilePrefix = "XHRO";
        public static readonly string EmailCompleteFilePrefix = "XEML";
        public static readonly string PMWCompleteFilePrefix = "XPMW";

        /// <summary>
        /// True whenever the manifest entry is null or empty, so a run without a manifest=...
        /// argument reports standalone.
        /// </summary>
        public static bool IsStandAlone
        {
            get
            {
                if (string.IsNullOrEmpty(Parameters[_ManifestParameterName]))
                {
                    return true;
                }
                else
        
                    return false;
            }
        
        }
        /// <summary>
        /// Set by the start when it was given no arguments.
        /// </summary>
        public static bool EmailSetupMode { get; set; }

        public static string ManifestPath
        {
            set
            {
                Parameters[_ManifestParameterName] = value;
            }


            get
            {
                // Any exception from the lookup, such as a missing key after _Parameters has been
                // replaced from outside, is turned into an empty string.
                try
                {
                    return Parameters[_ManifestParameterName];
                }
                catch (Exception)
                {
                    return "";

                }
            }

        }

        /// <summary>
        /// Unlike ManifestPath, this getter and the ones after it have no catch, so they rely on
        /// the key being present in the seeded dictionary.
        /// </summary>
        public static string UserName
        {
            get
            {
                return Parameters[_UsernameParameterName];
            }
            set
            {
                Parameters[_UsernameParameterName] = value;
            }
        }

        public static string Password
        {
            get
            {
                return Parameters[_PassowrdParameterName];
            }
            set
            {
                Parameters[_PassowrdParameterName] = value;
            }
        }

        public static string PMWUserName
        {
            get
            {
                return Parameters[_PMWUserName];
            }
            set
            {
                Parameters[_PMWUserName] = value;
            }
        }

        public static string PMWToken
        {
            get
            {
                return Parameters[_PMWtoken];
            }
            set
            {
                Parameters[_PMWtoken] = value;
            }
        }


        public static string SettingPath
        {
            get
            {
                return Parameters[_Settings];
            }
            set
            {

                Parameters[_Settings] = value;
            }
        }
        /// <summary>
        /// Builds the dictionary on first access and seeds every recognised name, so the indexer
        /// reads in the properties above find their key and return "" until a value is supplied.
        /// </summary>
        public static Dictionary<string, string> Parameters
        {
            get
            {

                if (_Parameters == null)
                {
                    _Parameters = new Dictionary<string, string>();

                    _Parameters.Add(_ManifestParameterName, "");
                    _Parameters.Add(_PassowrdParameterName, "");
                    _Parameters.Add(_UsernameParameterName, "");
                    _Parameters.Add(_PMWUserName, "");
                    _Parameters.Add(_PMWtoken, "");
                    _Parameters.Add(_Settings, "");

                }
                return _Parameters;
            }
        }


        public static string LogPath
        {
            get
            {
                // Gives a folder named Log beside the manifest; a manifest at
                // C:\Jobs\System.Manifest.txt gives C:\Jobs\Log.
                return Path.Combine(ManifestRootPath, "Log");
            }
        }

        static private string _AppStartTime;
        static public string AppStartTime
        {
            get
            {
                // The time is taken on the first read and then kept, so every later read in the
                // same run returns the same text; the time part uses hyphens (14:05:09 becomes
                // 14-05-09), so the result holds no colons.
                if (string.IsNullOrEmpty(_AppStartTime))
                {
                    _AppStartTime = DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");

                }
                return _AppStartTime;
            }
        }

        static public string ManifestRootPath
        {
            get
            {
                // The directory part of ManifestPath, worked out again on every read, so it
                // follows any later change to the manifest entry.
                return Path.GetDirectoryName(ManifestPath);
            }
        }

        /// <summary>
        /// Public and settable, so other code can replace it or set it to null; after a null,
        /// Parameters seeds a fresh set of empty defaults on the next read.
        /// </summary>
        public  static Dictionary<string, string> _Parameters;
      
        /// <summary>
        /// The argument count from the last ReadApplicationParameters call; it stays 0 if that
        /// method never ran.
        /// </summary>
        public static int Total_Parameters = 0;
        public static bool ReadApplicationParameters(string[] parameters)
        {
            if (parameters != null)
            {
                Total_Parameters = parameters.Count();
            }

            char splitter = '=';
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("The program parameters count : " + parameters.Count());
            foreach (string parameter in parameters)
            {
                // Split at the first '=' only, so a value keeps its own '=' characters
                // ("pmwtoken=a=b" gives "a=b"). Empty pieces are dropped, so "manifest==x" still
                // yields two parts.
                string[] fullParameter = parameter.Split(new char[1] { splitter }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (fullParameter.Count() == 2)
                {
                    string name = fullParameter[0];
                    // The name is lowercased, trimmed and stripped of slashes and backslashes, so
                    // "/ID " becomes "id" and "\Manifest" becomes "manifest"; the value is kept
                    // exactly as given, untrimmed.
                    name = TrimParameterName(name);
                    string value = fullParameter[1];
                    // Only seeded names are accepted, so an unknown name is ignored and never
                    // added, and a repeated name keeps its last value.
                    if (Parameters.ContainsKey(name))
                    {
                        Parameters[name] = value;
                    }
                }
            }
            //if input parameter is empty , return true
            if (parameters.Count() == 0)
            {
                return true;
            }
            else
            {
                // Two or more arguments require a non-empty manifest, and every argument counts,
                // recognised or not: "id=a pw=b" returns false, while a single argument returns
                // true even without a manifest.
                if (parameters.Count() > 1)
                {
                    if (string.IsNullOrEmpty(ManifestPath))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Applied only to the part before the first '='.
        /// </summary>
        static string TrimParameterName(string rawData)
        {
            return rawData.ToLower().Trim().Replace("\\", "").Replace("/", "");
        }
    }
}
