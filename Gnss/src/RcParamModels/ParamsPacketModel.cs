/*
 * Sends a group of parameter models to a receiver as one packet, either to read them (PrintAsync)
 * or to write them (SetAsync), and copies each reply back onto its parameter. Replies are matched
 * to parameters by comparing a reply's Comment with the parameter's Param, so that tag must come
 * back in the response. A null response leaves every parameter untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gnss.Greis;
using NetInterfaces;

namespace Gnss.RcParamModels
{
    public class ParamsPacketModel : IParamsPacketModel
    {
        public IEnumerable<IParamModel> Params { get; private set; }

        /// <summary>
        /// Built lazily, so each enumeration reads PrintCommand from the current Params.
        /// </summary>
        public IEnumerable<IGreisCommand> PrintPacket => Params.Select(par => par.PrintCommand);

        public IEnumerable<IGreisCommand> SetPacket => Params.Select(par => par.SetCommand);


        public ParamsPacketModel(IEnumerable<IParamModel> rcParams)
        {
            // Null is rejected here, so the packet properties and the loops never enumerate a null
            // sequence.
            Params = rcParams ?? throw new ArgumentNullException();
        }

        public async Task PrintAsync(IRcModel rc)
        {
            var response = await rc.SendParamPackAsync(PrintPacket.ToArray());
            // Returns before any ErrorString is cleared.
            if (response == null) return;

            foreach (var par in Params)
            {
                par.ErrorString = string.Empty;
                // The first reply with a matching Comment wins; a parameter without a reply keeps
                // its Value and IsError but has its ErrorString cleared.
                var reply = response.FirstOrDefault(r => r.Comment == par.Param);

                if (reply != null)
                {
                    par.IsError = !reply.Ok;

                    if (reply.Ok)
                    {
                        // Value changes only on success; on failure the old Value stays and the
                        // trimmed reply text goes to ErrorString.
                        par.Value = reply.Reply.Trim();
                    }
                    else
                    {
                        par.ErrorString = reply.Reply.Trim();
                    }
                }
            }
        }

        public async Task SetAsync(IRcModel rc)
        {
            var response = await rc.SendParamPackAsync(SetPacket.ToArray());

            if (response == null) return;

            foreach (var par in Params)
            {
                par.ErrorString = string.Empty;
                // Set replies update only the error state; Value is never touched here.
                var reply = response.FirstOrDefault(r => r.Comment == par.Param);

                if (reply != null)
                {
                    par.IsError = !reply.Ok;
                    if (!reply.Ok)
                    {
                        par.ErrorString = reply.Reply.Trim();
                    }
                }
            }
        }
    }
}
