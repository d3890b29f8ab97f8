using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PublishingManager5
{
    public class ApplicationParameters
    {
        /// <summary>
        /// True when no manifest path was given, meaning the app runs without a manifest.
        /// </summary>
        public static bool IsStandAlone
        {
            get
            {
                if (string.IsNullOrEmpty(ManifestPath))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Parameters are stored in a dictionary
        /// </summary>
        public static Dictionary<string, string> _Parameters;

        /// <summary>
        /// The parameter "manifest"
        /// content from the location of the manifest XML file.
        /// This parameter should be a path to the manifest xml file
        /// </summary>
        public static string ManifestPath
        {
            get
            {
                return Parameters[_ManifestParameterName];
            }
            set
            {
                Parameters[_ManifestParameterName] = value;
            }
        }

        /// <summary>
        /// The parameter ID, username to login to the server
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

        /// <summary>
        /// The parameter PW, password to login to the server
        /// </summary>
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

        public static string SettingPath
        {
            get {
                return Parameters[_Settings];
            }
            set {
                Parameters[_Settings] = value;
            }
        }
        public static bool EmailSetupMode { get; set; }

        /// <summary>
        /// Store the value as a dictionary object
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
                    _Parameters.Add(_Settings, "");
                }
                return _Parameters;
            }
        }

        /// <summary>
        /// Read parameters given as name=value arguments
        /// </summary>
        /// <param name="source"></param>
        public static bool ReadApplicationParameters(string[] source)
        {
            char splitter = '=';
            StringBuilder builder = new StringBuilder();
            foreach (var parameter in source)
            {
                // Split the parameter string at the first '=' only. [0]=name [1]=value
                var splittedString = parameter.Split(new char[] { splitter }, 2, StringSplitOptions.RemoveEmptyEntries);

                // The log text is built but not returned or written anywhere in this method.
                builder.AppendLine("Parameter name: " + parameter);
                if (splittedString.Count() == 2)
                {
                    // Obtained the splitted string
                    var parameterName = splittedString[0];
                    // Trim the spaces
                    parameterName = TrimParameterName(parameterName);
                    // The value is kept as given, including surrounding spaces.
                    var parameterValue = splittedString[1];

                    // Check whether the dictionary contains the parameter name
                    if (Parameters.ContainsKey(parameterName))
                    {
                        builder.AppendLine("Accept parameter name and value: " + parameterName + " " + parameterValue);
                        // Put the value to respective field
                        Parameters[parameterName] = parameterValue;
                    }
                    else
                    {
                        builder.AppendLine("Not accept parameter name and value: " + parameterName + " " + parameterValue);
                    }
                }
            }
            // With two or more arguments a manifest path is required; the process exits with code
            // 0 after the message. A single argument or none is allowed without one.
            if (source.Count() > 1)
            {
                if (string.IsNullOrEmpty(ApplicationParameters.ManifestPath))
                {
                    System.Windows.MessageBox.Show("The manifest file path is empty");
                    Environment.Exit(0);
                }
            }
            // Always returns true; a missing manifest ends the process instead of returning false.
            return true;
        }

        /// <summary>
        /// Example: " /ID " becomes "id".
        /// </summary>
        private static string TrimParameterName(string rawData)
        {
            var tempString = rawData.ToLower().Trim();
            tempString = tempString.Replace(@"\", "");
            tempString = tempString.Replace(@"/", "");
            return tempString;
        }

        public static bool IsManifestExist()
        {
            if (string.IsNullOrEmpty(Parameters[_ManifestParameterName]))
            {
                return false;
            }
            else return true;
        }

        /// <summary>
        /// Prefixes are public and mutable static fields.
        /// </summary>
        public static string HeroCompleteFilePrefix = "XHRO";
        public static string EmailCompleteFilePrefix = "XEML";
        /// <summary>
        /// The key constants are listed after the members that use them; they are static
        /// initializers, so they are set before Parameters is first read.
        /// </summary>
        private static string _ManifestParameterName = "manifest";
        private static string _UsernameParameterName = "id";
        private static string _PassowrdParameterName = "pw";
        private static string _Settings = "settings";
    }
}
