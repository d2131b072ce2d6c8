using System;
using System.ComponentModel;
using System.Configuration;

namespace BRINEMEX.IO.Configuration
{
    /// <summary>
    /// One converter of a ConversionsSection: its registration name, the factory type
    /// (assembly-qualified in the .config file) and up to two string parameters for its constructor.
    /// </summary>
    public class ConversionElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name
        {
            get => (string)base["name"];
            set => base["name"] = value;
        }

        [ConfigurationProperty("type", IsRequired = true)]
        [TypeConverter(typeof(TypeNameConverter))]
        public Type Type
        {
            get => (Type)base["type"];
            set => base["type"] = value;
        }

        [ConfigurationProperty("param1")]
        public string Param1
        {
            get => (string)base["param1"];
            set => base["param1"] = value;
        }

        [ConfigurationProperty("param2")]
        public string Param2
        {
            get => (string)base["param2"];
            set => base["param2"] = value;
        }
    }
}
