/*
 * Compiles a message element by keeping its text content, and at mapping time writes that text as
 * a line to standard output without touching the mapped result.
 */
namespace BRINEMEX.IO.Mapping.DSL
{
    using System.Xml.Linq;

    public class MessageElem : IMappingAction
    {
        public static MessageElem Compile(XObject source)
        {
            var element = source.GetNamedElement(MappingName.message);
            var message = element.Value;
            return new MessageElem()
            {
                Message = message
            };
        }

        public string Message { get; set; }

        public void Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            System.Console.WriteLine(this.Message);
        }
    }
}
