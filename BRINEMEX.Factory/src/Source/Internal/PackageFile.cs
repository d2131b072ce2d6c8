/*
 * Wraps a DotNetZip archive in which every constructor applies the same password, WinZip AES-256
 * encryption, fastest compression and configured temp folder. Mutating calls change the archive in
 * memory and increment a dirty counter. Reading calls first run _CommitIfDirty, which writes any
 * pending changes to disk before entries are looked up. The Save overloads write explicitly and
 * clear the counter, and Dispose releases the underlying ZipFile.
 */
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Utilities;

namespace BRINEMEX.Factory.Source.Internal
{
	public class PackageFile : IDisposable
	{
		private readonly ZipFile _Zip;
		private readonly object _SyncRoot = new object();
		/// <summary>
		/// Counts mutations since the last save, and Interlocked keeps the increments and resets
		/// atomic across threads.
		/// </summary>
		private int _DirtLevel;
		private static readonly Ionic.Zlib.CompressionLevel CompressionLevel = Ionic.Zlib.CompressionLevel.BestSpeed;
		private static readonly EncryptionAlgorithm EncryptionAlgorithm = EncryptionAlgorithm.WinZipAes256;
		/// <summary>
		/// Applied to entries added through AddStringContent, while the readers rely on
		/// StreamReader's default UTF-8 detection.
		/// </summary>
		private static readonly Encoding Encoding = Encoding.UTF8;

		public PackageFile()
		{
			_Zip = new ZipFile {
				Password = GetInfo(),
				CompressionLevel = CompressionLevel,
				Encryption = EncryptionAlgorithm,
				TempFileFolder = ConfigValues.Instance.TempPath
			};
		}
		public PackageFile(string fileName)
		{
			_Zip = new ZipFile(fileName) {
				Password = GetInfo(),
				CompressionLevel = CompressionLevel,
				Encryption = EncryptionAlgorithm,
				TempFileFolder = ConfigValues.Instance.TempPath
			};
		}
		public PackageFile(Stream stream)
		{
			// ZipFile.Read creates the instance itself, so the shared settings are assigned
			// afterwards; the password then governs both extracting existing entries and
			// encrypting new ones.
			_Zip = ZipFile.Read(stream);
			_Zip.Password = GetInfo();
			_Zip.CompressionLevel = CompressionLevel;
			_Zip.Encryption = EncryptionAlgorithm;
			_Zip.TempFileFolder = ConfigValues.Instance.TempPath;
		}

		public string Name { get { return _Zip.Name; } set { SetName(value); } }

		public PackageFile SetName(string name)
		{
			_Zip.Name = name;
			Interlocked.Increment(ref _DirtLevel);
			return this;
		}

		public PackageFile AddDirectory(string directoryNameInArchive)
		{
			_Zip.AddDirectoryByName(directoryNameInArchive);
			Interlocked.Increment(ref _DirtLevel);
			return this;
		}
		public PackageFile AddStringContent(string name, string content)
		{
			// AddXmlContent funnels null documents here too, so a null xml argument throws with
			// the parameter name "content".
			if (content == null) throw new ArgumentNullException("content");
			_Zip.AddEntry(name, content, Encoding);
			Interlocked.Increment(ref _DirtLevel);
			return this;
		}
		public PackageFile AddXmlContent(string name, XDocument xml, SaveOptions saveOptions = SaveOptions.None)
		{
			var content = xml?.ToString(saveOptions);
			return AddStringContent(name, content);
		}
		public PackageFile AddXmlContent(string name, XElement xml, SaveOptions saveOptions = SaveOptions.None)
		{
			var content = xml?.ToString(saveOptions);
			return AddStringContent(name, content);
		}


		public PackageFile RemoveEntry(string name)
		{
			_Zip.RemoveEntry(name);
			Interlocked.Increment(ref _DirtLevel);
			return this;
		}

		public PackageFile Save()
		{
			_Zip.Save();
			// Resetting after writing stops the next read from saving again.
			Interlocked.Exchange(ref _DirtLevel, 0);
			return this;
		}
		public PackageFile Save(string fileName)
		{
			_Zip.Save(fileName);
			Interlocked.Exchange(ref _DirtLevel, 0);
			return this;
		}
		public PackageFile Save(Stream outputStream)
		{
			_Zip.Save(outputStream);
			Interlocked.Exchange(ref _DirtLevel, 0);
			return this;
		}

		private void _CommitIfDirty()
		{
			// Exchange reads and clears in one step, so concurrent readers see a positive count
			// only once; after AddDirectory plus RemoveEntry the first caller gets 2 and saves,
			// and a second gets 0 and returns.
			if (Interlocked.Exchange(ref _DirtLevel, 0) <= 0) return;

			lock (_SyncRoot) {
				// A named archive is written back to its own file, and an unnamed one goes to a
				// fresh file from Path.GetTempFileName.
				if (_Zip.Name != null) {
					_Zip.Save();
					return;
				}

				_Zip.Save(Path.GetTempFileName());
			}
		}

		/// <summary>
		/// As an iterator, the commit and stream opening happen only when enumeration starts, and
		/// the reader closes when enumeration ends or is disposed.
		/// </summary>
		public IEnumerable<string> GetAllLines(string name)
		{
			using (var stream = OpenStream(name))
			using (var reader = new StreamReader(stream)) {
				string line = null;
				while ((line = reader.ReadLine()) != null) {
					yield return line;
				}
			}
		}
		public string GetText(string name)
		{
			using (var stream = OpenStream(name))
			using (var reader = new StreamReader(stream)) {
				return reader.ReadToEnd();
			}
		}
		public XDocument GetXml(string name, LoadOptions loadOptions = LoadOptions.None)
		{
			using (var stream = OpenStream(name)) {
				return XDocument.Load(stream, loadOptions);
			}
		}
		public bool HasEntry(string name)
		{
			var ret = false;
			_CommitIfDirty();
			lock(_SyncRoot) {
				// The indexer yields null for a missing name, so no exception reaches the caller.
				ret = _Zip[name] != null;
			}
			return ret;
		}
		public Stream OpenStream(string name)
		{
			_CommitIfDirty();
			lock(_SyncRoot) {
				var entry = _Zip[name];
				// The reader is returned outside the lock and the caller owns and disposes it,
				// while a missing name falls through to the exception.
				if (entry != null) return entry.OpenReader();
			}
			throw new FileNotFoundException(name);
		}

		public IEnumerable<string> EnumerateContents()
		{
			_CommitIfDirty();
			// Enumerates lazily in sorted name order, so the commit runs on the first MoveNext
			// rather than at the call.
			foreach (var entry in _Zip.EntriesSorted) yield return entry.FileName;
		}
		public IEnumerable<KeyValuePair<string, byte[]>> EnumerateRawContent()
		{
			// Unlike EnumerateContents, this extracts every entry eagerly into memory under the
			// lock before returning.
			IDictionary<string, byte[]> files = new Dictionary<string, byte[]>();
			_CommitIfDirty();
			lock(_SyncRoot) {
				foreach (var entry in _Zip.Entries) {
					using (var mem = new MemoryStream()) {
						entry.Extract(mem);
						files[entry.FileName] = mem.ToArray();
					}
				}
			}
			return files;
		}

		/// <summary>
		/// Every instance derives the same password from the configured content string through
		/// DataUtility.GetString.
		/// </summary>
		static string GetInfo() => DataUtility.GetString(ConfigValues.Instance.ContentString, 3);

		#region IDisposable Support
		private bool disposedValue = false; // To detect redundant calls

		/// <summary>
		/// When disposing is false, no managed objects are touched, and repeat calls do nothing
		/// once disposedValue is set.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue) {
				if (disposing) {
					_Zip.Dispose();
				}

				disposedValue = true;
			}
		}

		// This code added to correctly implement the disposable pattern.
		public void Dispose()
		{
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
		}
		#endregion
	}
}
