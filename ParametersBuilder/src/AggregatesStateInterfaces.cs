/*
 * Declares access levels and an interface exposing one aggregate AllBoolValues state.
 */
namespace ParametersBuilder
{
    public enum Access
    {
        R,
        W,
        Rw,
        Hidden
    }

    public interface IAggregateControl
    {
        AllBoolValues AggregateValue { get; }
    }
}
