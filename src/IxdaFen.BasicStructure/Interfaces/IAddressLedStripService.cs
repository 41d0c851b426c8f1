/*
 * Contract for saving a whole stack lighting configuration in one call, with a success flag as the
 * result.
 */
using IxdaFen.BasicStructure.Entities;

namespace IxdaFen.BasicStructure.Interfaces
{
    public interface IAddressLedStripService
    {
        Task<bool> SaveFullLightConfiguration(IEnumerable<SimpleStackLight> simpleStackLights);
    }
}
