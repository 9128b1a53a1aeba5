/*
 * Common shape of serial, TCP and USB ports: display strings, receiver ID and model, the
 * ConnectionSet used to open a transport and a validity check.
 */
using System;

namespace Controllers
{
	public interface IPort : IComparable
	{
		string Name { get; }
		string Description { get; }
		string GnssId { get; set; }
		string GnssModel { get; set; }
		string Manufacturer { get; }
		string BltAddress { get; }
		string BltName { get; }
		Communication.ConnectionSet ConnectionSet { get; }
		bool ValidatePort();
		Communication.ConnectionChannelType Type { get; }
	}
	
}
