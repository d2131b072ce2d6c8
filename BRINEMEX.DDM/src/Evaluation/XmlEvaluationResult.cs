namespace BRINEMEX.DDM.Evaluation
{
	using System.IO;
	using System.Linq;
	using System.Xml;

	using BRINEMEX.Infrastructure.DDM;

	internal static partial class XmlEvaluationResult
	{
		/// <summary>
		/// Deserializes an object from embedded xml
		/// </summary>
		/// <remarks>
		/// If <paramref name="objectAsXml"/> is not a string, then <see langword="false"/> is returned.
		/// A return value of <see langword="false"/> does NOT indicate an error, but the origin of objectAsXml.
		/// Any error this function throws would be considered a more fundamental error.
		/// </remarks>
		public static bool TryDeserialize(object objectAsXml, out object deserialized)
		{
			// Anything that is not a string becomes null and yields false without throwing.
			return TryDeserialize(objectAsXml as string, out deserialized);
		}

		/// <summary>
		/// Deserializes an object from embedded xml
		/// </summary>
		/// <remarks>
		/// If <paramref name="xml"/> is invalid xml, an <see cref="System.Xml.XmlException"/> is thrown
		/// If no valid result can be deserialized from the xml stream, then <see langword="false"/> is returned
		/// </remarks>
		public static bool TryDeserialize(string xml, out object deserialized)
		{
			deserialized = null;
			// The result stays null, so empty input and input with no '<' return false.
			if (!string.IsNullOrEmpty(xml))
			{
				//if the text isn't even XML, then don't try to read it as XML
				if (xml.Any((x) => x == '<'))
				{
					using (StringReader stringReader = new StringReader(xml))
					using (var reader = XmlReader.Create(stringReader))
					{
						bool handled = false;
						// Only the first element that the switch handles is read. Reading stops
						// once a finding or location is produced.
						while (!handled && reader.Read())
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								switch (reader.LocalName)
								{
								case Name.IDiagnostic:
									// ReadSubtree limits the builder to this element's content, so
									// any siblings after it are not consumed.
									deserialized = XmlDiagnostic.GetBuilder().Read(reader.ReadSubtree());
									handled = deserialized != null;
									break;

								case Name.Location:
									deserialized = XmlLocation.GetBuilder().Read(reader.ReadSubtree());
									handled = deserialized != null;
									break;

								default:
									//finish reading the stream for unknown document type
									handled = true;
									break;
								}
							}
						}
					}
				}
			}
			return (deserialized != null);
		}

		/// <summary>
		/// These short names are the stored format. Changing one means fragments written earlier
		/// can no longer be read.
		/// </summary>
		internal static class Name
		{
			public const string IDiagnostic = "diag";
			public const string ApplicantId = "A";
			public const string Jurisdiction = "J";
			public const string DescriptorId = "ID";
			public const string Location = "loc";
			public const string Argument = "arg";
		}

		internal interface ISerializer<TBuilt>
		{
			TBuilt Read(XmlReader reader);

			string AsXmlString();
		}
	}
}
