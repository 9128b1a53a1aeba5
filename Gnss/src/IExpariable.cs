/*
 * Marks an object with a time tag and an expiry flag.
 */
using System;

namespace Gnss
{
    public interface IExpariable
    {
        DateTime TimeTag { get; set; }
        bool IsExparied { get; }
    }
}
