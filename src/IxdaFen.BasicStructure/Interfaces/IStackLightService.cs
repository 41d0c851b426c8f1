/*
 * Declares async create, read and update of StackLightModel configurations; the read finds a
 * configuration by the Guid of its stack, and writes report success as a bool.
 */
using IxdaFen.BasicStructure.Entities;
using System;
using System.Threading.Tasks;

namespace IxdaFen.BasicStructure.Interfaces
{
	public interface IStackLightService
	{
		Task<bool> CreateStackLightConfig(StackLightModel stackLight);
		Task<StackLightModel> GetStackLightConfigByStackId(Guid stackId);

		Task<bool> UpdateStackLightConfig(StackLightModel stackLight);
		Task<bool> UpdateStackLightConfigByStackId(StackLightModel stackLight);
	}
}
