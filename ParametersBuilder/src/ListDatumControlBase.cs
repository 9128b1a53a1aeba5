/*
 * Control whose print command is a LIST command built from its Name, with the remaining arguments
 * empty.
 */
using System;
using Gnss;
using Gnss.Greis;

namespace ParametersBuilder
{
    internal class ListDatumControlBase : ControlBase
    {
        public override IGreisCommand GetPrintCommand()
        {
            return new GreisCommand(GreisCommandType.LIST, Name, Name, "", String.Empty);
        }
    }
}
