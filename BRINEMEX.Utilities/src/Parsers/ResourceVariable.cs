using System.Collections.Generic;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Utilities.Parsers;

/// <summary>
/// Represents language-specific variables to be exposed to a control layer.
/// </summary>
public class ResourceVariable : IResourceVariable
{
	private readonly string key;
	private readonly IDictionary<LanguageEnum, string> localized;

	/// <summary>
	/// Constructs an instance on behalf of a text item in the default language.
	/// </summary>
	/// <param name="key">The key to retrieve the resource.</param>
	/// <param name="var">The text to be loaded.</param>
	public ResourceVariable(string key, string var)
	{
		this.key = key;
		localized = new Dictionary<LanguageEnum, string>();
		localized.Add(LanguageEnum.English, var);
	}

	/// <summary>
	/// Gets the key to retrieve the language-specific resource.
	/// </summary>
	/// <value>
	/// The key exposed by the user-interfacing resource factory.
	/// </value>
	public string Key
	{
		get { return key; }
	}

	/// <summary>
	/// Gets the dictionary of language specifc resources.
	/// </summary>
	/// <value>
	/// A dictionary whose key represents the language, and the value is the text for that language.
	/// </value>
	public IDictionary<LanguageEnum, string> Localized
	{
		get { return localized; }
	}

}
