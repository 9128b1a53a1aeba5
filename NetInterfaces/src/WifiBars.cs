/*
 * Wi-Fi signal levels with explicit values 0 to 3, so they can be compared numerically.
 */
namespace NetInterfaces
{
	public enum WifiBars
	{
		None = 0, 
		Low = 1, 
		Mid = 2, 
		High = 3
	}
}
