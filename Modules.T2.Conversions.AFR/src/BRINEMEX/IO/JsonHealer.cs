/*
 * Walks a JSON tree depth-first, from objects through their properties and arrays down to each
 * scalar value. Every scalar is handed to an overridable VisitValue hook, so subclasses can repair
 * values where they sit, and the same root instance is returned.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO
{
    /// <summary>
    /// A simple JObject visitor to heal issues.
    /// </summary>
    public class JsonHealer
    {
        public JObject HealFields(JObject fields, IImportContext context)
        {
            // VisitInternal returns the token it was given, so the cast gives back the caller's
            // own object with any changes made in place.
            return (JObject)VisitInternal(fields, context);
        }

        protected virtual JToken VisitInternal(JToken token, IImportContext context)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    VisitObject((JObject)token, context);
                    break;

                case JTokenType.Property:
                    VisitProperty((JProperty)token, context);
                    break;

                case JTokenType.Array:
                    VisitArray((JArray)token, context);
                    break;

                case JTokenType.Boolean:
                case JTokenType.Integer:
                case JTokenType.Float:
                case JTokenType.String:
                case JTokenType.Date:
                case JTokenType.Null:
                    VisitValue((JValue)token, context);
                    break;

                default:
                    break;
            }

            return token;
        }

        protected virtual void VisitObject(JObject jobj, IImportContext context)
        {
            // The properties are copied to a list first, so an override that adds or removes
            // properties during the walk does not break this loop.
            foreach (var f in jobj.Properties().ToList())
            {
                VisitInternal(f, context);
            }
        }

        protected virtual void VisitProperty(JProperty prop, IImportContext context)
        {
            VisitInternal(prop.Value, context);
        }

        protected virtual void VisitArray(JArray array, IImportContext context)
        {
            foreach (var f in array)
            {
                VisitInternal(f, context);
            }
        }

        /// <summary>
        /// Does nothing here, so the base class walks the tree without changing any value.
        /// </summary>
        protected virtual void VisitValue(JValue value, IImportContext context)
        {
        }
    }
}
