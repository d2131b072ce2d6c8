/*
 * Help entry exposed through IHelpObject. All five members are strings, and it carries no
 * data-contract attributes.
 */
using System;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Other
{
    public class xHelp : IHelpObject
    {
        public String ID { get; set; }

        public String Link { get; set; }

        public String Types { get; set; }

        public String Title { get; set; }

        public String Description { get; set; }
    }
}
