/*
 * Maps objects between types, either creating a result or filling an existing one.
 */
namespace Melvanex.Application.TypeAdapter
{
    public interface ITypeAdapter
    {
        TResult Create<TSource, TResult>(TSource source);
        void Update<TSource, TResult>(TSource source, TResult result);
    }
}
