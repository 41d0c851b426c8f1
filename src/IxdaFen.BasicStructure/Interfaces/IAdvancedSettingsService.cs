/*
 * Declares the async operations a settings service offers over AdvancedSettings records: creation,
 * lookup by Id or by type, reading all rows, a combined read returning CommonOptionsModel, updates
 * of status and options, and deletion. Most signatures line up with the data controller's methods,
 * while some overloads take typed options models, such as ClimateControlOptionsModel or
 * TempHumOptionsModel, where the controller takes a string.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.OptionsModels;

namespace IxdaFen.BasicStructure.Interfaces
{
    public interface IAdvancedSettingsService
    {
        Task<bool> Create(AdvancedSettings model);

        Task<AdvancedSettings> GetById(Guid id);

        Task<AdvancedSettings> GetByType(TypeAdvancedSetting type);

        Task<IEnumerable<AdvancedSettings>> GetAll();

        Task<CommonOptionsModel> GetSettingsOptions();

        Task<string> GetOptionsByType(TypeAdvancedSetting type);

        Task<bool> Update(AdvancedSettings model);

        Task<bool> UpdateEnabledStatus(Guid id, bool enabled);

        Task<bool> UpdateEnabledStatus(TypeAdvancedSetting type, bool enabled);

        Task<bool> UpdateOptions(TypeAdvancedSetting type, string options);

        Task<bool> UpdateOptions(TypeAdvancedSetting type, ClimateControlOptionsModel options);

        Task<bool> UpdateOptionsAndEnabledStatus(TypeAdvancedSetting type, TempHumOptionsModel options);

        Task<bool> UpdateOptionsAndEnabledStatus(TypeAdvancedSetting type, bool enabled, string options);

        Task<bool> Delete(Guid id);

        Task<bool> RemoveAll(Guid id);
    }
}
