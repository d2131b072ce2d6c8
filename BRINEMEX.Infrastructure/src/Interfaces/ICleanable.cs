/*
 * Gives an object a single parameterless Cleanup call; IFiling inherits it.
 */
namespace BRINEMEX.Infrastructure.Interfaces {

    public interface ICleanable {
        void Cleanup();
    }
}
