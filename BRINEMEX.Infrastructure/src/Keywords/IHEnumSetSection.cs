/*
 * Recursive section tree: each section has a heading, an indent level and options, and nests
 * further sections in SubSections.
 */
using System.Collections.Generic;
namespace BRINEMEX.Infrastructure.Keywords
{
    public interface IHEnumSetSection
    {
        string Heading { get; }
        int IndentLevel { get; }
        IEnumerable<IEnumOptionDefinition> Options { get; }
        IEnumerable<IHEnumSetSection> SubSections { get; }
    }
}
