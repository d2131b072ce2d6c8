/*
 * Exception that carries a RequiredAction plus one or two payload objects, so a handler can decide
 * what to do from its properties rather than from a message.
 */
using System;
using BRINEMEX.Infrastructure.Enums;


namespace BRINEMEX.Infrastructure
{
    public class ActionRequiredException : Exception
    {
        public RequiredAction Action { get; private set; }

        public Object Object { get; private set; }

        public Object Object2 { get; private set; }

        public ActionRequiredException(RequiredAction action, object obj)
        {
            this.Action = action;
            this.Object = obj;
        }

        /// <summary>
        /// Only this overload sets Object2; the two-argument constructor leaves it null.
        /// </summary>
        public ActionRequiredException(RequiredAction action, object obj1, object obj2)
        {
            this.Action = action;
            this.Object = obj1;
            this.Object2 = obj2;
        }
    }
}
