/*
 * Implements ITypeAdapter through FastMapper: Create returns a new TResult adapted from source,
 * and Update adapts source onto the existing result.
 */
namespace Melvanex.Application.TypeAdapter {
    public class FastMapperTypeAdapter : ITypeAdapter {
        public TResult Create<TSource, TResult>(TSource source) {
            return FastMapper.TypeAdapter.Adapt<TSource, TResult>(source);
        }

        public void Update<TSource, TResult>(TSource source, TResult result) {
            FastMapper.TypeAdapter.Adapt(source, result);
        }
    }
}
