using FennoLix.Clients;

using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace FennoLix.Utiles
{
    /// <summary>
    /// Lets a .dttk file bring back only the types a saved Client holds (its lists, DataSets and
    /// family members); any other type is refused, and the file then fails to open.
    /// </summary>
    public sealed class Client_Binder : SerializationBinder
    {
        // System.Version (Mono) or the two format enums (.NET Framework) are written by each
        // DataSet along with its schema and rows.
        static readonly Type[] types = { typeof(Client), typeof(Famille), typeof(List<DataSet>), typeof(List<string>), typeof(List<Famille>), typeof(DataSet), typeof(Version), typeof(SerializationFormat), typeof(SchemaSerializationMode) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (Array.IndexOf(types, type) < 0) throw new SerializationException(typeName);
            return type;
        }
    }
}
