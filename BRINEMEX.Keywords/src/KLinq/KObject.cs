/*
 * Empty abstract base with a protected constructor, usable only through subclassing.
 */
namespace BRINEMEX.Keywords.KLinq
{
  public abstract class KObject
  {
    protected KObject()
    {
    }
  }
}
