/*
 * Contract for per-box lighting settings: create, read by box id (optionally with the controller
 * slave data) and update either by record or by box id.
 */
using IxdaFen.BasicStructure.Entities;
namespace IxdaFen.BasicStructure.Interfaces
{
    public interface IBoxLightService
    {
        Task<bool> CreateBoxLightConfig(BoxLightModel boxLight);

        Task<BoxLightModel?> GetBoxLightConfigByBoxId(Guid boxId);

        Task<BoxLightModelWithControllerSlaveId?> GetBoxLightConfigWithControllerSlaveByBoxId(Guid boxId);

        Task<bool> UpdateBoxLightConfig(BoxLightModel boxLight);

        Task<bool> UpdateBoxLightConfigByBoxId(BoxLightModel boxLight);
    }
}
