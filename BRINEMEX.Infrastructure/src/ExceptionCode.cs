/*
 * Pairs a numeric error code with a name and a severity byte, which defaults to 5; all three are
 * fixed once constructed.
 */
namespace BRINEMEX.Infrastructure
{
    public class ExceptionCode
    {
        public ExceptionCode(int code, string name, byte severity = 5)
        {
            Code = code;
            Name = name;
            Severity = severity;
        }

        public int Code { get; private set; }
        public string Name { get; private set; }

        public byte Severity { get; private set; }
    }
}
