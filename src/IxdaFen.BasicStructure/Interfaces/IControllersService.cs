using IxdaFen.BasicStructure.Entities;
namespace IxdaFen.BasicStructure.Interfaces;

public interface IControllersService
{
    Task<IEnumerable<Controller>?> GetAll();

    Task<Controller?> GetById(Guid controllerId);

    /// <summary>
    /// Marker that the controller is off
    /// </summary>
    /// <param name="controllerId"></param>
    /// <returns></returns>
    Task<bool> ChangeControllerWorkingStatus(Guid controllerId, bool isWorking);

    /// <summary>
    /// Update the data for controllers
    /// </summary>
    /// <returns></returns>
    Task<bool> UpdateControllersData();
}
