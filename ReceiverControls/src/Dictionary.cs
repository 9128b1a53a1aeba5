/*
 * Declares an internal generic class whose only member is an empty constructor.
 */
#region Usings

using System.Collections.Generic;
using System.Windows.Threading;
using Controllers.Receiver;
using Gnss;
using Utilities;

#endregion

namespace ReceiverControls
{
    internal class Dictionary<T>
    {
        public Dictionary()
        {
        }
    }
}
