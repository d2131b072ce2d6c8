/*
 * Mutable record of one user entry: identity strings, a byte Status and boolean flags from IsFree
 * through IsPrepByPro.
 */
using System;

namespace BRINEMEX.Infrastructure
{
    public class RegisteredUser
    {
        public int ItemNbr { get; set; }
        public string Ident { get; set; }
        /// <summary>
        /// Date of birth is kept as an unparsed string.
        /// </summary>
        public string DoB { get; set; }
        public string Name { get; set; }
        public Byte Status { get; set; }
        public bool IsFree { get; set; }
        public bool IsPrinted { get; set; }
        public bool IsNetFiled { get; set; }
        public bool IsEFiled { get; set; }
        public bool IsPrepByPro { get; set; }
    }
}
