/*
 * Contract for intrusion records. Records are created or upserted by lock, looked up and moved
 * through IntrusionStatus values singly or all at once, optionally with a user id. They are
 * flagged as synchronized per record or together, and deleted.
 */
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;

namespace IxdaFen.BasicStructure.Interfaces
{
    public interface IIntrusionInfoService
    {
        Task<bool> Create(IntrusionInfo model);

        Task<bool> CreateOrUpdateByLockAsync(IntrusionInfo model);

        Task<IntrusionInfo?> GetById(Guid id);

        Task<IEnumerable<IntrusionInfo>?> GetAll();

        Task<IEnumerable<IntrusionInfo>?> GetAllNotSync();

        Task<bool> UpdateIntrusionStatus(Guid id, IntrusionStatus status);

        Task<bool> UpdateIntrusionStatusForAll(IntrusionStatus status);

        Task<bool> UpdateIntrusionStatusForAll(IntrusionStatus status, Guid userId);

        /// <summary>
        /// Takes an explicit flag, so one record can be marked or unmarked, while SetSyncForAll
        /// takes no flag.
        /// </summary>
        Task<bool> SetSyncStatus(Guid id, bool isSync);

        Task<bool> SetSyncForAll();

        Task<bool> Delete(Guid id);
    }
}
