/*
 * Serves a library package, and the text files in its Resources folder, to XML and XSLT
 * processing. The constructor serializes the package into memory, opens it as a package file and
 * copies every entry under Resources/ into a dictionary keyed by the name without that prefix, so
 * all resource text is read once, up front. ResolveUri turns the package name or a known resource
 * name into a relative URI and otherwise defers to the base resolver. GetEntity then matches that
 * URI's original string to return the package itself, the resource text or a UTF-8 stream of it,
 * and null for anything else.
 */
namespace Modules.T2.Conversions.NOA.Tools
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Xml;
	using Modules.T2.Conversions.NOA;
	using BRINEMEX.Factory.Source.Internal;
	using BRINEMEX.Infrastructure.Interfaces.Library;
	using BRINEMEX.IO;
	using BRINEMEX.IO.Tools;
	using BRINEMEX.Utilities.Tools;

	public class PackageUrlResolver : XmlUrlResolver
	{
		private static readonly string ResourcesPrefix = "Resources/";

		private const string Resources = "Resources";

		/// <summary>
		/// Lookups follow ResourceNameEqualityComparer; two names that are equal under it make Add
		/// throw during construction.
		/// </summary>
		private readonly IDictionary<string, string> _Resources = new Dictionary<string, string>(new ResourceNameEqualityComparer());

		public PackageUrlResolver(IResourceInstance packageResource)
		{
			this.PackageResource = packageResource ?? throw new ArgumentNullException(nameof(packageResource));

			using (var memory = new MemoryStream())
			{
				using (StreamBookmark.Rewind(memory))
				{
					SerializeResource.Serialize(packageResource, memory, null);
				}
				using (var file = new PackageFile(memory))
				{
					var names = file.EnumerateContents().Where(x => x.StartsWith(ResourcesPrefix)).ToArray();
					foreach (var name in names)
					{
						// Example: "Resources/t2-transform.xsl" is stored as "t2-transform.xsl",
						// the name GenerateNOA asks for.
						var fileName = name.Substring(ResourcesPrefix.Length);
						var fileText = file.GetText(name);
						this._Resources.Add(fileName, fileText);
					}
				}
			}
		}

		private IResourceInstance PackageResource { get; }

		public override Uri ResolveUri(Uri baseUri, string relativeUri)
		{
			var resultUri = default(Uri);
			if (!string.IsNullOrEmpty(relativeUri))
			{
				// The package name is matched ignoring case; resource names are matched through
				// the dictionary comparer.
				if (string.Equals(this.PackageResource.Name, relativeUri, StringComparison.OrdinalIgnoreCase) || this._Resources.ContainsKey(relativeUri))
				{
					resultUri = new Uri(relativeUri, UriKind.Relative);
				}
				ConversionCore.TraceVerboseMessage($"{nameof(PackageUrlResolver)} resolved '{resultUri}'");
			}
			// Names that are neither the package nor a resource go to the base resolver, and
			// GetEntity here returns null for them.
			return resultUri ?? base.ResolveUri(baseUri, relativeUri);
		}

		public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
		{
			var result = default(object);
			// This relies on ResolveUri having kept the name unchanged as a relative URI, because
			// OriginalString is compared with the stored names.
			if (string.Equals(absoluteUri.OriginalString, this.PackageResource.Name, StringComparison.OrdinalIgnoreCase))
			{
				result = this.PackageResource;
			}
			else if (this._Resources.TryGetValue(absoluteUri.OriginalString, out var text))
			{
				// Callers asking for string get the stored text. Any other requested type,
				// including null, gets a new UTF-8 stream on each call, and that stream belongs to
				// the caller.
				if (ofObjectToReturn == typeof(string))
				{
					result = text;
				}
				else
				{
					result = ConvertToStream(text);
				}
			}
			return result;
		}

		public override bool SupportsType(Uri absoluteUri, Type type)
		{
			// Support for string is claimed for every URI, including ones for which GetEntity
			// returns null.
			if (type == typeof(IResourceInstance) && string.Equals(absoluteUri.OriginalString, this.PackageResource.Name, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			else if (type == typeof(string))
			{
				return true;
			}
			return base.SupportsType(absoluteUri, type);
		}

		#region Helper Methods

		/// <summary>
		/// Null text gives a null stream rather than an empty one.
		/// </summary>
		private static Stream ConvertToStream(string source)
		{
			var result = default(Stream);
			if (source != null)
			{
				result = ConvertToStream(Encoding.UTF8.GetBytes(source));
			}
			return result;
		}

		private static Stream ConvertToStream(byte[] bytes)
		{
			var stream = default(Stream);
			if (bytes != null)
			{
				stream = new MemoryStream(bytes);
			}
			return stream;
		}
		#endregion
	}
}
