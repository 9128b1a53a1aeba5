/*
 * Declares read-only views of a labelled parameter value, a float variant bounded by Min and Max,
 * and a holder of observable values with labels.
 */
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
namespace ParametersBuilder
{
    public interface IParValue
    {
        string Label { get; }

        object Value { get; }
    }

    public interface IFloatParValue : IParValue
    {
        float Min { get; }

        float Max { get; }
    }

    public interface IValueArrayHolder
    {
        ObservableCollection<IParValue> ValueArray { get; }

        string[] LabelArray { get; set; }
    }
}
