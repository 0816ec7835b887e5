/*
 * Puts Guid.NewGuid behind an interface, so callers receive it by injection and can be given a
 * fixed implementation.
 */
namespace SolsaTec.Shared
{
    public interface IGuidProvider
    {
        Guid NewGuid();
    }

    public class GuidProvider : IGuidProvider
    {
        public Guid NewGuid() => Guid.NewGuid();
    }
}
