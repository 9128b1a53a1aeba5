/*
 * Exposes an observable BooleanHelper collection, which CompositeCollectionConverter merges across
 * holders.
 */
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
namespace ParametersBuilder
{
    public interface IBoolHelperHolder
    {
        ObservableCollection<BooleanHelper> BoolValues { get; }
    }
}
