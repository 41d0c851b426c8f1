/*
 * Contract for managing boxes. It covers create, update and delete, status changes by entity or by
 * id, and lookups by id, by number or excluding the master. It also opens a box, enables or
 * disables boxes alone, with their locks or per stack, and sets a target temperature, while
 * lock-open events reach subscribers through a callback property.
 */
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;

namespace IxdaFen.BasicStructure.Interfaces;

public interface IBoxService
{
    /// <summary>
    /// Receiving cell control events 
    /// </summary>
    Action<Guid, Guid, bool> OnLockOpen { get; set; }

    Task<bool> Create(Box newBox);

    Task<bool> Delete(Guid boxId);

    Task<bool> Update(Box box);

    Task<bool> UpdateStatus(BoxBase box, BoxStatus boxStatus);

    Task<bool> UpdateStatus(Guid boxId, BoxStatus boxStatus);

    Task<IEnumerable<BoxBaseExt>?> GetAllEnabledAsync();

    Task<IEnumerable<BoxBase>> GetAll();

    Task<IEnumerable<BoxBase>?> GetAllWithoutMaster();

    Task<Box?> GetById(Guid boxId);

    Task<Box?> GetByNumber(int boxNumber);

    Task<bool> BoxOpen(Guid boxId);

    /// <summary>
    /// isDisable defaults to true, so a call with only the box id disables and false re-enables.
    /// </summary>
    Task<bool> SetBoxDisable(Guid boxId, bool isDisable = true);

    Task<bool> SetBoxAndLocksDisable(Guid boxId, bool isDisable = true);

    /// <summary>
    /// The target temperature is nullable, so callers may pass null.
    /// </summary>
    Task<bool> SetDesireTemperature(Guid boxId, float? desireTemperature);

    Task<bool> SetEnabledAllBoxes();

    /// <summary>
    /// Same default as SetBoxDisable: passing only the stack id disables that stack's boxes.
    /// </summary>
    Task<bool> SetDisabledBoxesInStack(Guid stackId, bool isDisable = true);
}
