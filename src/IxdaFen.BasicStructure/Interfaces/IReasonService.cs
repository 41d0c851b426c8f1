/*
 * Declares async create, lookup and delete operations for Reason records, with reads that can be
 * narrowed by ReasonType.
 */
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaFen.BasicStructure.Interfaces
{
	public interface IReasonService
	{
		Task<bool> CreateReason(Reason reason);
		Task<bool> InsertOrUpdate(Reason reason);

		Task<IEnumerable<Reason>> GetAll();
		/// <summary>
		/// Filters by the ReasonType enum, whereas GetAll applies no filter.
		/// </summary>
		Task<IEnumerable<Reason>> GetAllByType(ReasonType reasonType);

		Task<Reason> GetById(Guid reasonId);

		Task<bool> DeleteReason(Guid reasonId);

		Task<bool> DeleteAllReasons();
	}
}
