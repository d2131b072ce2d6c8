using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

using BRINEMEX.Factory.Helpers;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.IO
{
    /// <summary>
    /// Methods that allow access to manipulate and read data from datasources.
    /// </summary>
    public static class DataSources
    {
        #region Constants
        /// <summary>
        /// The salt used for the encryption process.
        /// </summary>
        public const string encryptSalt = "ENCRYPT_SALT_PLACEHOLDER";

        /// <summary>
        /// The key used to identify encrypted values.
        /// </summary>
        public const string encryptKey = "[Encrypted]";
        #endregion

        #region Write
        /// <summary>
        /// Writes a data source.
        /// </summary>
        /// <param name="request">The data request.</param>
        /// <param name="session">The session.</param>
        /// <param name="conversion">A reference to the conversion provider.</param>
        /// <param name="online">A reference to the online provider.</param>
        /// <param name="dataSourceName">The data source name.</param>
        /// <param name="data">The serialized data.</param>
        /// <param name="encrypt">If set to <c>true</c> encrypts the snapshot.</param>
        /// <returns>A value that indicates whether or not the operation succeeded.</returns>
        /// <remarks>It is recommended that callers use <see cref="WriteDataSource{T}"/> unless there is a clear motivation to serialize manually.</remarks>
        public static bool WriteDataSource(IDataRequest request, ISessionManager session, IConversionProvider conversion, IOnlineProvider online,
            string dataSourceName, string data, bool encrypt = false)
        {
            var dataSource = AssembleDataSource(dataSourceName, data, encrypt);

            session.AddEvent(request, dataSource.Event);
            session.AddSnapshot(request, dataSource.Snapshot);

            return true;
        }

        /// <summary>
        /// Writes a data source.
        /// </summary>
        /// <typeparam name="T">The type of the target to serialize.</typeparam>
        /// <param name="request">The data request.</param>
        /// <param name="session">The session.</param>
        /// <param name="conversion">A reference to the conversion provider.</param>
        /// <param name="online">A reference to the online provider.</param>
        /// <param name="dataSourceName">The data source name.</param>
        /// <param name="data">An instance that derives an instance that can be serialized.</param>
        /// <param name="encrypt">If set to <c>true</c> encrypts the snapshot.</param>
        /// <returns>A value that indicates whether or not the operation succeeded.</returns>
        public static bool WriteDataSource<T>(IDataRequest request, ISessionManager session, IConversionProvider conversion, IOnlineProvider online,
            string dataSourceName, T data, bool encrypt = false)
        {
            var serializedData = SerializeDataSource(data);
            return WriteDataSource(request, session, conversion, online, dataSourceName, serializedData, encrypt);
        }

        /// <summary>
        /// A data source
        /// </summary>
        public struct DataSource
        {
            /// <summary>
            /// The target event.
            /// </summary>
            public IEventData Event { get; set; }

            /// <summary>
            /// The snapshot to store.
            /// </summary>
            public ISnapshotData Snapshot { get; set; }
        }

        /// <summary>
        /// Assembles the event data and snapshot data for storing a data source.
        /// </summary>
        /// <typeparam name="T">An instance that derives an instance that can be serialized.</typeparam>
        /// <param name="dataSourceName">The data source name.</param>
        /// <param name="data">The serialized data.</param>
        /// <param name="encrypt">If set to <c>true</c> encrypts the snapshot.</param>
        /// <returns>Itself.</returns>
        public static DataSource AssembleDataSource<T>(string dataSourceName, T data, bool encrypt)
        {
            var serializedData = SerializeDataSource(data);
            return AssembleDataSource(dataSourceName, serializedData, encrypt);
        }

        private static DataSource AssembleDataSource(string dataSourceName, string serializedData, bool encrypt)
        {
            var eventData = CreateDataSourceEvent(dataSourceName, encrypt);
            var snapshotData = BuildSnapshot(dataSourceName, serializedData, encrypt);

            var snapshot = SnapshotFactory.CreateFromEvent(eventData, snapshotData);

            return new DataSource
            {
                Event = eventData,
                Snapshot = snapshot
            };
        }

        private static IEventData CreateDataSourceEvent(string dataSourceName, bool encrypt)
        {
            return EventFactory.CreateNew(EventType.DataSource, EventStatus.Success, dataSourceName, null, encrypt ? encryptKey : null, null, null);
        }

        /// <summary>
        /// Serializes a data source to be added to the object data.
        /// </summary>
        /// <typeparam name="T">An instance that derives an instance that can be serialized.</typeparam>
        /// <param name="data">The serialized data.</param>
        /// <returns>An serialized instance of data.</returns>
        public static string SerializeDataSource<T>(T data)
        {
            var sb = new StringBuilder();
            var settings = new XmlWriterSettings { Encoding = Encoding.UTF8 };

            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                xmlSerializer.Serialize(writer, data);
            }
            return XDocument.Parse(sb.ToString()).ToString();
        }
        #endregion

        #region Read
        /// <summary>
        /// Reads the data source.
        /// </summary>
        /// <typeparam name="T">The type of the item to read.</typeparam>
        /// <param name="dataSourceName">The data source name.</param>
        /// <param name="eventData">The event data.</param>
        /// <param name="snapshot">The snapshot.</param>
        /// <returns></returns>
        public static T DeserializeDataSource<T>(string dataSourceName, IEventData eventData, ISnapshotData snapshot)
        {
            return DeserializeDataSource<T>(UnscrambleDataSource(dataSourceName, eventData, snapshot));
        }

        /// <summary>
        /// Deserializes a data source from the serialized data.
        /// </summary>
        /// <typeparam name="T">The type of the item to read.</typeparam>
        /// <param name="data">The serialized data.</param>
        /// <returns>An deserialized instance to data.</returns>
        public static T DeserializeDataSource<T>(string data)
        {
            var value = default(T);

            // this is really only to validate that the markup is acceptable.
            XDocument.Parse(data);

            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StringReader(data))
            {
                value = (T)serializer.Deserialize(reader);
            }

            return value;
        }

        private static byte[] BuildSnapshot(string dataSourceName, string data, bool encrypt)
        {
            return Encoding.UTF8.GetBytes(encrypt ? Encryption.EncryptString(data, genEncryptKey(dataSourceName.ToUpper())) : data);
        }

        /// <summary>
        /// An internal utility method for transforming the snapshod content if necessary.
        /// </summary>
        /// <param name="dataSourceName">The data source name.</param>
        /// <param name="eventData">The event data, whose param indicates whether or not to decrypt the results.</param>
        /// <param name="snapshot">The snapshot holding the buffer to unscramble.</param>
        /// <returns>A <see langword="string" /> representation of the results.</returns>
        private static string UnscrambleDataSource(string dataSourceName, IEventData eventData, ISnapshotData snapshot)
        {
            var value = Encoding.UTF8.GetString(snapshot.Buffer);
            if (eventData.Param?.Contains(encryptKey) ?? false)
            {
                value = Encryption.DecryptString(value, genEncryptKey(dataSourceName.ToUpper()));
            }

            return value;
        }
        #endregion

        #region Misc
        /// <summary>
        /// Builds a token for retrieving conversion information.
        /// </summary>
        /// <param name="request">The request to extract the tax type.</param>
        /// <param name="name">The name of the data.</param>
        /// <returns>A token.</returns>
        public static string BuildConversionToken(IDataRequest request, string name)
        {
            return $"[{name}{request.TaxType}]";
        }

        /// <summary>
        /// Builds a token for retrieving conversion information.
        /// </summary>
        /// <param name="context">The context to extract the tax type.</param>
        /// <param name="name">The name of the data.</param>
        /// <returns>A token.</returns>
        public static string BuildConversionToken(IImportContext context, string name)
        {
            return $"[{name}{context.TaxType}]";
        }

        /// <summary>
        /// Generates an encryption key for a dataset.
        /// </summary>
        /// <param name="dataSourceName">The dataset</param>
        /// <returns></returns>
        public static string genEncryptKey(string dataSourceName)
        {
            return encryptSalt + string.Join(string.Empty, Enumerable.Repeat(dataSourceName, 4).ToArray());
        }
        #endregion
    }
}
