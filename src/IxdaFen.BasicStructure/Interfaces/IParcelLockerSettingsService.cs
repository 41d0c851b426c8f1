/*
 * Declares async storage operations for ParcelLockerSettings records, which callers reach either
 * by Guid id or by string key; mutating calls return a bool outcome rather than the updated
 * record.
 */
using IxdaFen.BasicStructure.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaFen.BasicStructure.Interfaces
{
	public interface IParcelLockerSettingsService 
	{
		Task<bool> Create(ParcelLockerSettings model);
		Task<bool> SetDefaultValuesIfNotExist(ParcelLockerSettings model);
		Task<ParcelLockerSettings> GetById(Guid id);
		Task<ParcelLockerSettings> GetByKey(string key);
		Task<IEnumerable<ParcelLockerSettings>> GetAll();
		Task<string> GetOptionsByKey(string key);
		Task<bool> Update(ParcelLockerSettings model);
		Task<bool> UpdateEnabledStatusById(Guid id, bool enabled);
		Task<bool> UpdateEnabledStatusByKey(string key, bool enabled);
		/// <summary>
		/// Options travel as strings: the value comes with a separate valueType string, and
		/// GetOptionsByKey hands options back as a single string.
		/// </summary>
		Task<bool> UpdateOptionsByKey(string key, string valueType, string value);
		Task<bool> UpdateOptionsAndEnableStatusByKey(string key, string valueType, string value, bool enabled);
		Task<bool> Delete(Guid id);
		Task<bool> RemoveAll(Guid id);
	}
}
