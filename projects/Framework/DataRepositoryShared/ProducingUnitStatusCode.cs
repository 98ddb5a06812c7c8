/*
 * Five producing-unit states; NoSchedule is zero, so it is the default value.
 */
namespace DataRepositoryShared
{
	public enum ProducingUnitStatusCode
	{
		NoSchedule = 0x0, 
		Ok = 0x1, 
		Stop = 0x2, 
		Setup = 0x3, 
		NoWorktime = 0x4
	}
}
