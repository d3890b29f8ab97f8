/*
 * String helpers for display, logging and stored values: case-insensitive search and replace,
 * pluralised counts, word splitting at capitals, list trimming and joining, label alignment,
 * duration text, and a symmetric encrypt and decrypt pair. EncryptData and DecryptString derive
 * the cipher key from the constant key string in the same way, so text encrypted by one is read
 * back by the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace PM7.Tools
{
    public static class StringTool
    {
        //Encryption
        private const string encryptKey = "ENCRYPTION_KEY_PLACEHOLDER";

        public static bool Contains(string text, string value)
        {
            if (text == null)
            {
                return false;
            }

            // Null text gives false; the match ignores case using the current culture's rules.
            return (text.IndexOf(value, StringComparison.CurrentCultureIgnoreCase) >= 0);
        }

        public static string Replace(string text, string find, string replace)
        {
            return Replace(text, find, replace, StringComparison.CurrentCultureIgnoreCase);
           
        }

        /// <summary>
        /// Each search resumes just after the inserted text, so a replacement that contains the
        /// searched text is not matched again; for example, replacing "a" with "aa" in "aA" gives
        /// "aaaa".
        /// </summary>
        public static string Replace(string text, string find, string replace, StringComparison comparisonType)
        {
            int index = 0;

            while (true)
            {
                index = text.IndexOf(find, index, comparisonType);
                
                if (index < 0)  
                {
                    break;
                }

                text = text.Substring(0, index) + replace + text.Substring(index+find.Length);
                index += replace.Length;
            }
            
            return text;
        }

        /// <summary>
        /// A count of exactly 1 keeps the word as given. Other counts, including 0, use the plural
        /// from the table when the lower-cased word is listed, so 2 and "File" give "2 files";
        /// unlisted words are returned unchanged.
        /// </summary>
        public static string PuralString(this int number, String word)
        {
            Dictionary<String, String> wordList = new Dictionary<string, string>(){
                {"email", "emails"},
                {"file","files"},
                {"view","views"}};

            if (number == 1)
            {
                return number + " " + word;
            }

            if (wordList.ContainsKey(word.ToLower()))
            {
                return number + " " + wordList[word.ToLower()];
            }

            return number + " " + word;
        }

        /// <summary>
        /// Inserts a space before every upper-case letter except the first character; for example,
        /// "UploadPMW" becomes "Upload P M W". Trim removes any leading or trailing spaces that
        /// came with the input.
        /// </summary>
        public static string SplitUpperCaseText(this String text)
        {
            String value = "";

            char letter;

            foreach (var item in text)
            {
                letter = item;
                if (Char.IsUpper(letter) && value.Length > 0)
                    value = value + ' ' + letter;
                else
                    value = value + letter;
            }

            return value.Trim();
        }

        /// <summary>
        /// Applies the same splitting to the value's ToString text, such as an enum member name.
        /// </summary>
        public static string SplitUpperCaseText<T>(this T enumValue) where T : struct
        {
            String value = "";

            char letter;

            foreach (var item in enumValue.ToString() )
            {
                letter = item;
                if (Char.IsUpper(letter) && value.Length > 0)
                    value = value + ' ' + letter;
                else
                    value = value + letter;
            }

            return value.Trim();
        }

        /// <summary>
        /// Trims each element in place, replacing the list's items rather than building a new list.
        /// </summary>
        public static void ListTrimAll(List<String> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i] = list[i].Trim();
            }
        }

        /// <summary>
        /// Joins the items with the symbol and a space, strips the trailing separator, then wraps
        /// the result; for example, ["a","b"] with ',', '[' and ']' gives "[a, b]", and an empty
        /// list gives "[]". TrimEnd also removes any symbols or spaces at the end of the last item.
        /// </summary>
        public static string ListToString(List<String> elements, char symbol, char beginSymbol, char endSymbol)
        {
            StringBuilder builder = new StringBuilder();

            foreach (var item in elements)
            {              
                builder.Append(item);
                builder.Append(symbol);
                builder.Append(' '); 
            }

            string value = builder.ToString();
            value = value.TrimEnd(new char[] { symbol, ' ' });

            value = beginSymbol + value + endSymbol;

            return value;

        }


        //Encryption
        //*************************************

        public static string EncryptData(string text)
        {
            byte[] encrypted;
            //Encrypt  and Write the text
            UTF8Encoding utf8Encoder = new UTF8Encoding();

            MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();

            // The MD5 hash of the key string is 16 bytes, which Triple DES takes as a two-part
            // key.
            byte[] encryptPasswordHashed = md5Provider.ComputeHash(utf8Encoder.GetBytes(encryptKey));

            TripleDESCryptoServiceProvider encryptProvider = new TripleDESCryptoServiceProvider();
            encryptProvider.Key = encryptPasswordHashed;
            // ECB mode uses no IV, so the Base64 output alone is enough for DecryptString to
            // restore the text.
            encryptProvider.Mode = CipherMode.ECB; //CBC,CFB
            encryptProvider.Padding = PaddingMode.PKCS7; //ANSIX923, ISO10126, None, PKCS7, Zeros;

            byte[] encryptData = utf8Encoder.GetBytes(text);

            try
            {
                ICryptoTransform cryptoTransform = encryptProvider.CreateEncryptor();

                encrypted = cryptoTransform.TransformFinalBlock(encryptData, 0, encryptData.Length);

            }

            finally
            {
                // The providers are cleared even when the transform throws.
                encryptProvider.Clear();
                md5Provider.Clear();
            }

            return Convert.ToBase64String(encrypted);
            
        }

        public static string DecryptString(string encryptedString)
        {
            byte[] data;

            UTF8Encoding utf8Encoder = new UTF8Encoding();

            MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();

            byte[] encryptPasswordHashed = md5Provider.ComputeHash(utf8Encoder.GetBytes(encryptKey));

            TripleDESCryptoServiceProvider encryptProvider = new TripleDESCryptoServiceProvider();
            encryptProvider.Key = encryptPasswordHashed;
            encryptProvider.Mode = CipherMode.ECB; //CBC,CFB
            encryptProvider.Padding = PaddingMode.PKCS7; //ANSIX923, ISO10126, None, PKCS7, Zeros;

            try
            {
                // Empty String
                if (String.IsNullOrEmpty(encryptedString))
                    return String.Empty;

                // Invalid Base64 throws FormatException, and data produced with another key throws
                // CryptographicException. Neither is caught here, and the finally block still
                // clears the providers, also after the empty-string return.
                byte[] bytesEncrypted = Convert.FromBase64String(encryptedString);

                ICryptoTransform transform = encryptProvider.CreateDecryptor();

                data = transform.TransformFinalBlock(bytesEncrypted, 0, bytesEncrypted.Length);

            }
            finally
            {
                // Clear the TripleDes and Crypto object
                encryptProvider.Clear();
                md5Provider.Clear();
            }

            // Decodes the decrypted bytes as UTF-8, the same encoding EncryptData used.
            return utf8Encoder.GetString(data);
        }

        public static string FormatMessage(String label, int labelLength, String Symbol, String message)
        {
            string output = "";

            int labelCount = label.Length;
            String space = "";

            // Left-pads the label with spaces up to labelLength so labels line up on the right;
            // for example, "Error" with length 8 gives "   Error". A label that is already as long
            // or longer is neither padded nor cut.
            if (labelLength > labelCount)
            {
                for (int i = labelLength - labelCount; i >  0 ; i--)
                {
                    space = space + " ";
                }
            }

            output = space + label;

            // A null or empty symbol adds nothing between label and message.
            if (!String.IsNullOrEmpty(Symbol))
            {
                output = output + Symbol;
            }

            output = output + message;

            return output;
        }

        /// <summary>
        /// Builds text such as " 62 minutes 5 seconds" for 1 hour 2 minutes 5 seconds. Each
        /// non-zero part starts with a space and zero parts are left out, so a span under one
        /// second gives an empty string; milliseconds are ignored.
        /// </summary>
        public static string ToMinutesAndSeconds(this TimeSpan time)
        {
            String minuteLabel = "minute";
            String secondLabel = "second";
            // Whole minutes, hours included.
            int minutes = (int)time.TotalMinutes;

            if (minutes == 0) 
            { 
                minuteLabel = "";
            }
            else if (minutes == 1)
            {
                minuteLabel = " 1 minute";
            }
            else
            {
                minuteLabel = " " + minutes + " minutes";
            }


            if (time.Seconds == 0)
            {
                secondLabel = "";
            }
            else if (time.Seconds == 1)
            {
                secondLabel = " 1 second";
            }
            else
            {
                secondLabel = " " + time.Seconds + " seconds";
            }

            return minuteLabel + secondLabel;

        }
    }
}
