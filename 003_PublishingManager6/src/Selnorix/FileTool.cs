using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Selnorix
{
    /// <summary>
    /// FileTool provides a collection basic file manipulation utilities ono top of the .net extensions.
    /// </summary>
    public static class FileTool
    {
        /// <summary>
        /// Create a new file to write to, but choose the append option if the file already exists
        /// 
        /// This utility assures fresh errors, assures that an existing error file is not wiped out
        /// and assures the creation of a file reagrdless of if the directory is created.
        /// 
        /// Given source when it doesn't exist this creates file and an associated directory, when it does exist nothing happens.
        /// It then opens a buffer for appending.
        /// 
        /// </summary>
        /// <param name="filePath">Path to a file to create</param>
        /// <returns></returns>
        public static TextWriter CreateTextFile(string filePath)
        {
            // A null or empty path returns null instead of throwing, so callers must check the
            // result.
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }
            // A missing file is created first, along with its directory if it names one. An
            // existing file is opened for append, so its earlier content is kept.
            if (!File.Exists(filePath))
            {
                string folder = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                FileStream fs =  File.Create(filePath);
                // The stream from File.Create holds the file open. It is closed here so
                // File.AppendText can open the file.
                fs.Close();
                return File.AppendText(filePath);
            }
            return File.AppendText(filePath);
        }
        /// <summary>
        /// return true if a file exists
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool IsFileExist(string filePath)
        {
            // File.Exists returns false for null, empty or inaccessible paths instead of throwing.
            return File.Exists(filePath);
        }
    }
    /// <summary>
    /// Provides a means to organize data in a tabular dictionary structure with the intent of being able to access or set new values.
    /// Allows one to quickly generate a message delivery manifest. It uses the archtype of the database programming model to deduplicate records.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TSubkey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    public class MultiKeyDictionary<TKey, TSubkey, TValue>
    {
        internal class SubkeyDictionary : Dictionary<TSubkey, TValue> { }

        Dictionary<TKey, SubkeyDictionary> _Subkeys;             // adds one column for each new TKey resulting an uneven array structure
        /// <summary>
        /// Created on first access, so an instance never works with a null map.
        /// </summary>
        internal Dictionary<TKey, SubkeyDictionary> Subkeys { get { _Subkeys = _Subkeys ?? new Dictionary<TKey, SubkeyDictionary>();  return _Subkeys; } }

        /// <summary>
        /// Provided two layers in the dictionary and TValue is associated with two keys
        /// </summary>
        /// <param name="key"></param>
        /// <param name="subkey"></param>
        /// <param name="value"></param>
        public void Add(TKey key, TSubkey subkey, TValue value)
        {
            // Dictionary.Add throws ArgumentException if the same key and subkey pair already
            // exists. Use Replace to overwrite a value.
            SubkeyDictionary SubkeyDictionary = GetSubkeyDictionary(key);

            SubkeyDictionary.Add(subkey, value);
        }
        /// <summary>
        /// Removes all keys and values from the MultiKeyDictionary.
        /// </summary>
        public void Clear()
        {
            Subkeys.Clear();
        }
        /// <summary>
        /// This is the message that is used when a key is throwing a KeyNotFoundException
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string KeyMessage(string message, TKey key, TSubkey subkey)
        {
            // Handles nulls, so it can describe the failing key pair even when one part is null.
            if (key == null)
            {
                message += " for null key";
            }
            else
            {
                message += " for " + key.ToString();
            }
            if (subkey==null)
            {
                message += " using null subkey ";
            }
            else
            {
                message += " using subkey " + subkey.ToString();
            }
            return message;
        }
        public bool Remove(TKey key, TSubkey subkey)
        {
            SubkeyDictionary SubkeyDictionary;
            // Remove never creates a key. The key's sub-dictionary stays in place even after its
            // last subkey is removed.
            if (Subkeys.TryGetValue(key, out SubkeyDictionary))
            {
                return SubkeyDictionary.Remove(subkey);
            }
            return false;
        }
        /// <summary>
        /// Same as adding a value to the dictionary only it reaplaces the old value if already present.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="subkey"></param>
        /// <param name="value"></param>
        public void Replace(TKey key, TSubkey subkey, TValue value)
        {
            // Remove runs before Add, so this never throws on an existing pair.
            SubkeyDictionary SubkeyDictionary = GetSubkeyDictionary(key);

            SubkeyDictionary.Remove(subkey);

            SubkeyDictionary.Add(subkey, value);
        }
        /// <summary>
        /// Used to return a unique list of values for any given key.
        /// This method is used in the deduplication process that
        /// only allows the matirx or any given subkey to be a one dimentional array.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public bool TryGetDistinctValues(TKey key, out IEnumerable<TValue> values)
        {
            SubkeyDictionary SubkeyDictionary;

            if (Subkeys.TryGetValue(key, out SubkeyDictionary))
            {
                // Distinct is deferred and runs over the live sub-dictionary, so later changes
                // appear when values is enumerated. A key with no subkeys left returns false.
                values = SubkeyDictionary.Values.Distinct();
                return values.Any();
            }

            values = null;
            return false;
        }
        /// <summary>
        /// Used to get a collection of distinct values that overlaps various columns. Such as when emailing you might want a unique list of emails.
        /// 
        /// In Sql this is equivlent to Select distinct Value from column.
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public bool TryGetDistinctValues(out IEnumerable<TValue> values)
        {
            // Values are copied into a new list, so the result does not change if the dictionary
            // changes afterwards. Example: {a:{1:x,2:y}, b:{1:x}} gives x,y.
            List<TValue> valueList = new List<TValue>();

            foreach (SubkeyDictionary subkeyDictionary in Subkeys.Values)
            {
                valueList.AddRange(subkeyDictionary.Values);
            }

            values = valueList.Distinct();

            return values.Any();
        }
        /// <summary>
        /// Returns the subkey dictionary associated with a key. Is a utility for other methods to avoid reapeat code.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        internal SubkeyDictionary GetSubkeyDictionary(TKey key)
        {
            SubkeyDictionary SubkeyDictionary;

            // An unknown key gets an empty sub-dictionary that is stored immediately, so Add and
            // Replace always have somewhere to insert.
            if (!Subkeys.TryGetValue(key, out SubkeyDictionary))
            {
                SubkeyDictionary = new SubkeyDictionary();
                Subkeys.Add(key, SubkeyDictionary);
            }
            return SubkeyDictionary;
        }
        /// <summary>
        /// Attempts to find a value given a key and subkey.
        /// 
        /// If the value is found the value is assigned to the out value.
        /// If both key and subkey values are found it returns true, otherwise returns false.
        /// If the key or subkey are not found the default value is assigned.
        /// </summary>
        /// <param name="key">The key for the value</param>
        /// <param name="subkey">The subkey for the value</param>
        /// <param name="value">The value if associated with the keys. Or the default value if the keys don't exist</param>
        /// <returns></returns>
        public bool TryGetValue(TKey key, TSubkey subkey, out TValue value)
        {
            SubkeyDictionary SubkeyDictionary;
            // Lookups never create keys. A null TKey throws ArgumentNullException from Dictionary.
            if (Subkeys.TryGetValue(key, out SubkeyDictionary))
            {
                return SubkeyDictionary.TryGetValue(subkey, out value);
            }
            // A missing key gives default(TValue), the same result as a missing subkey.
            value = default(TValue);
            return false;
        }
    }
}
namespace Selnorix
{
    /// <summary>
    /// Provides a utility class that is used when invoking methods assiciated with the command design pattern. 
    /// It is particulary usefull in implementing ICommand for WPF applications
    /// </summary>
    public class RelayCommand : System.Windows.Input.ICommand
    {
        private bool _Enabled;
        /// <summary>
        /// A change tells bound controls to ask CanExecute again.
        /// </summary>
        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                _Enabled = value;
                if (CanExecuteChanged != null)
                    CanExecuteChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// With no delegates, Enabled stays false, so CanExecute returns false and Execute does
        /// nothing.
        /// </summary>
        public RelayCommand()
        {
        }

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="execute"></param>
        /// <param name="canExecute"></param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this._execute = execute;
            this._canExecute = canExecute;
            Enabled = true;
        }
        /// <summary>
        /// No predicate is set, so Enabled alone decides CanExecute.
        /// </summary>
        public RelayCommand(Action<object> execute, bool enabled)
        {
            this._execute = execute;
            Enabled = enabled;
        }
        public virtual bool CanExecute(object parameter)
        {
            // Enabled is checked before the predicate, so a disabled command never calls it.
            if (!Enabled)
            {
                return false;
            }
            if (_canExecute == null)
                return true;

            return _canExecute(parameter);
        }

        public virtual void Execute(object parameter)
        {
            // Execute does not check CanExecute. The caller or the WPF binding has to do that.
            if (_execute != null)
                _execute(parameter);
        }

        public event EventHandler CanExecuteChanged;

        protected bool CanExecuteFalse(object parameter)
        {
            return false;
        }
        private Action<object> _execute;
        private Predicate<object> _canExecute;
    }
    /// <summary>
    /// A dictionary wrapper whose indexer returns DefaultValue for missing keys, and adds or
    /// overwrites on set.
    /// </summary>
    public class ArrayManager<TKey, TValue>
    {
        Dictionary<TKey, TValue> _Values;
        Dictionary<TKey, TValue> Values { get { if (_Values == null) { _Values = new Dictionary<TKey, TValue>(); } return _Values; } }

        TValue _DefaultValue;
        public TValue DefaultValue { get { return _DefaultValue; } set { _DefaultValue = value; } }

        public TValue this[TKey index]
        {
            get 
            {
                Dictionary<TKey,TValue> values=Values;
                // Reading a missing key does not store it.
                if (values.ContainsKey(index))
                {
                    return values[index];
                }
                else
                {
                    return DefaultValue;
                }
            }
            set
            {
                Dictionary<TKey, TValue> values = Values;
                if (values.ContainsKey(index))
                {
                    values[index] = value;
                }
                else
                {
                    values.Add(index, value);
                }
            }
        }

        public void Clear()
        {
            // Clear drops the whole dictionary but keeps DefaultValue. The next access creates an
            // empty dictionary.
            _Values = null;
        }
    }

    public class SelnorixConstant
    {
        public const string Error = "Error";
        /// <summary>
        /// Stores the exception type association with an exception
        /// </summary>
        public const string ExceptionType = "Exception Type";
        /// <summary>
        /// Stores the stack  trace assiciatee with an exception
        /// </summary>
        public const string StackTrace = "Stack Trace";
        public const string Time = "Time";
        public const string UTCTime = "UTC Time";
        public const string HTTPResponseHeader = "HTTP Response Header";
        public const string HTTPProtocol = "HTTP Protocol";
        public const string HTTPServerResponse = "HTTP Server Response";
        public const string HTTPStatusCode = "HTTP Status Code";
        public const string HTTPStatusDescription = "HTTP Status Description";
    }
}
