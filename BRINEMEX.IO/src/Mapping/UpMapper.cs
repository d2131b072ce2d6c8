/*
 * UpMapper adds nothing and uses Mapper's behavior unchanged.
 */
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.IO.Mapping
{
    public class UpMapper : Mapper
    {
    }
}
