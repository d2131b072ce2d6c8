/*
 * Summary and manual text for one keyword, with a reference back to it.
 */
namespace BRINEMEX.Infrastructure.Keywords
{
    public interface IKeywordHelpDefinition
    {
        IKeywordDefinition Keyword { get; }
        string Summary { get; }
        string Manual { get; }
    }
}
