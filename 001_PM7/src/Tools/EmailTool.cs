/*
 * Extension helpers for e-mail addresses: one splits a delimited string into trimmed entries, and
 * the other checks a single address against a regular expression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace PM7.Tools
{
    public static class EmailTool
    {
        public static List<String> ParseEmailList(this String text)
        {
            List<String> emailList = new  List<String>();

            // Null or empty input gives an empty list, never null.
            if (String.IsNullOrEmpty(text)) { return emailList; }

            char[] charList = { ',', ';' };
            
            emailList = text.Split(charList, StringSplitOptions.RemoveEmptyEntries).ToList<String>();

            StringTool.ListTrimAll(emailList);
            
            return emailList;
        }

        public static bool IsValidEmail(this string strIn)
        {
            if (String.IsNullOrEmpty(strIn))
                return false;

            try
            {
                // Case-insensitive match: the local part is either quoted or starts and ends with
                // a letter or digit with no consecutive dots, and the domain is either a bracketed
                // dotted-number literal or a series of labels ending in a 2 to 17 character
                // suffix.
                return Regex.IsMatch(strIn,
                      @"^(?("")(""[^""]+?""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$",
                      RegexOptions.IgnoreCase);
            }
            catch (Exception)
            { 
                return false;
            }
        }

    }
}
