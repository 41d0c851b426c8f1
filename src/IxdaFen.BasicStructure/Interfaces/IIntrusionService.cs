/*
 * Declares the asynchronous operations on intrusion records, all keyed by a Guid: create, read,
 * status update, sync flagging and delete.
 */
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaFen.BasicStructure.Interfaces
{
    public interface IIntrusionService
    {
        Task<bool> Create(IntrusionInfo model);
        Task<IntrusionInfo> GetById(Guid id);
        Task<IEnumerable<IntrusionInfo>> GetAll();
        /// <summary>
        /// Each bool-returning member reports success as its result rather than through an
        /// exception.
        /// </summary>
        Task<IEnumerable<IntrusionInfo>> GetAllNotSync();
        Task<bool> UpdateIntrusionStatus(Guid id, IntrusionStatus status);
        Task<bool> MarkAsSync(Guid id, bool isSync);
        Task<bool> Delete(Guid id);
    }
}
