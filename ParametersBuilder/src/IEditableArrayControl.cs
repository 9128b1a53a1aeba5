/*
 * Internal contract for array controls that add or delete entries.
 */
using System.Windows;

namespace ParametersBuilder
{
    internal interface IEditableArrayControl
    {
        void AddNew();

        void Delete();
    }
}
