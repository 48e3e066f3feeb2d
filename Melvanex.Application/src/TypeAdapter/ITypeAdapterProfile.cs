/*
 * Exposes a single parameterless Configure call with no result.
 */
namespace Melvanex.Application.TypeAdapter
{
    public interface ITypeAdapterProfile
    {
        void Configure();
    }
}
