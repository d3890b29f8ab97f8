/*
 * Reads and writes named settings as child elements of the root of an XML config file. Every call
 * loads the file afresh from the path SetupManager gives, and each write saves it straight back,
 * so no state is kept between calls. Element text is converted to the requested type with
 * Convert.ChangeType. The overloads taking a struct name use its ToString result, such as an enum
 * member's name, as the element name.
 */
using System;
using System.Xml.Linq;

namespace PM7.Core
{
    public class XMLSetupHelper : ISetupHelper
    {
        public string ConfigFilePath { get { return SetupManager.GetConfigFilePath(); } }

        public T Load<T>(string name)
        {
            XDocument xml = XDocument.Load(ConfigFilePath);
            var element = xml.Root.Element(name);
            if (element == null)
            {
                // A missing element gives default(T) and leaves the file untouched, unlike the
                // overload that takes a default value.
                return default(T);
            }
            else
                return (T)Convert.ChangeType(element.Value, typeof(T));
        }

        public T Load<T>(string name, T defaultValue)
        {
            XDocument xml = XDocument.Load(ConfigFilePath);
            var element = xml.Root.Element(name);
            if (element == null)
            {
                // The default is added to the file, so the file gains the setting.
                if (defaultValue != null)
                {
                    xml.Root.Add(new XElement(name, defaultValue.ToString()));
                    xml.Save(ConfigFilePath);
                    return defaultValue;
                }
                else
                {
                    // With a null default, default(T) is stored and returned in its place.
                    xml.Root.Add(new XElement(name, Convert.ToString(default(T))));
                    xml.Save(ConfigFilePath);
                    return default(T);
                }

            }
            else
                return (T)Convert.ChangeType(element.Value, typeof(T));
        }

        public T Load<T, T2>(T2 name)
            where T2 : struct
        {
            return Load<T>(name.ToString());
        }

        public T Load<T, T2>(T2 name, T defaultValue)
            where T2 : struct
        {
            return Load<T>(name.ToString(), defaultValue);
        }

        public void SetValue(string name, string value)
        {
            XDocument xml = XDocument.Load(ConfigFilePath);
            var element = xml.Root.Element(name);
            if (element == null)
            {
                xml.Root.Add(new XElement(name, value));
            }
            else
            {
                // An existing element is overwritten, so repeated calls keep one element per name.
                element.Value = value;
            }
            xml.Save(ConfigFilePath);

        }

        public void SetValue<T>(T name, string value)
            where T : struct
        {
            this.SetValue(name.ToString(), value);
        }

        public void Save()
        {
            throw new NotImplementedException();
        }

    }
}
