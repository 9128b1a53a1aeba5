/*
 * Processes one received message together with the slot numbers to remove.
 */
using System.Collections.Generic;
using DorvoTor.Messages;


namespace Controllers
{
	public interface IGnssMessageProcessor
	{
		void ProcessMessage(TelnerenMessage message, IEnumerable<byte> slotsToremove);
	}
}
