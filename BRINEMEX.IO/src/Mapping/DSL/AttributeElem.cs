/*
 * Builds one output attribute from a compiled list of child nodes. Compile reads the required name
 * and optional namespace and compiles the children through ContainerElem. At run time the
 * children's outputs are joined into one string, which becomes the attribute value.
 */
using System.Text;
using System.Xml.Linq;
using BRINEMEX.IO.Extensions;

namespace BRINEMEX.IO.Mapping.DSL
{
    public class AttributeElem : ContainerElem, IMappingTransformation, IMapping<XObject>
    {
        public string Name
        {
            get;
            set;
        }

        public string NamespaceName
        {
            get;
            set;
        }

        public static AttributeElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            XElement node = MapHelper.GetNamedElement(source, MappingName.attribute);
            AttributeElem attElem = new AttributeElem();
            attElem.Name = MapHelper.GetMandatoryAttribute(node, MappingName.name);
            attElem.NamespaceName = MapHelper.GetOptAttribute(node, MappingName.@namespace);
            attElem.AppendCompiledNodes(node, compiler, context);
            return attElem;
        }

        /// <summary>
        /// With a namespace, for example Name 'id' and namespace 'urn:a', the name is {urn:a}id.
        /// Without one, the attribute has no namespace at all.
        /// </summary>
        public XName AttributeName
        {
            get
            {
                if (!string.IsNullOrEmpty(this.NamespaceName))
                {
                    return XName.Get(this.Name, this.NamespaceName);
                }
                return XName.Get(this.Name); // empty namespace (default namespace not for attributes)
            }
        }

        public XElement Serialize()
        {
            return new XElement(MappingName.attribute,
                MapHelper.SerializeMandatoryAttribute(MappingName.name, this.Name),
                MapHelper.SerializeOptAttribute(MappingName.@namespace, this.NamespaceName),
                this.TemplatedNodes
                );
        }

        public XObject Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var embeddedOutput in ApplyInternal(source, mapper, context))
            {
                string val = null;
                try
                {
                    // A null output adds nothing. Any exception from GetValue is swallowed, so
                    // that child contributes an empty string.
                    val = embeddedOutput?.GetValue();
                }
                catch (System.Exception) { }

                sb.Append(val ?? string.Empty);
            }

            XObject attrib = null;
            // If every child produced empty text, Apply returns null instead of an attribute with
            // an empty value.
            if (sb.Length > 0)
                attrib = new XAttribute(this.AttributeName, sb.ToString());

            return attrib;
        }
    }
}
