/*
 * Exposes the settings store to the rest of the program by forwarding each call to the data
 * controller, adding a few guards of its own. Create and SetDefaultValuesIfNotExist return false
 * for a null model, GetById returns null for Guid.Empty without querying, and
 * SetDefaultValuesIfNotExist inserts only when no row has the model's key. Every method but Create
 * logs exceptions through its own Serilog context and rethrows them, so a database error is logged
 * here after the controller has already logged it.
 */
using IxdaFen.BasicStructure.DataAccess.Controller;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Helpers;
using IxdaFen.BasicStructure.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaFen.BasicStructure.Services;

public class ParcelLockerSettingsService : IParcelLockerSettingsService
{
    /// <summary>
    /// Holds no cache; every read goes to the database through this controller.
    /// </summary>
    readonly ParcelLockerSettingsDataController _parcelLockerSettingsDataController;
    /// <summary>
    /// Recreated on each access from the global Serilog logger with this class as context.
    /// </summary>
    private static Serilog.ILogger Logger =>
    Serilog.Log.Logger.ForContext<ParcelLockerSettingsService>();

    public ParcelLockerSettingsService
    (
        ParcelLockerSettingsDataController parcelLockerSettingsDataController
    )
    {
        _parcelLockerSettingsDataController = parcelLockerSettingsDataController;
    }

    public async Task<bool> Create
    (
        ParcelLockerSettings model
    )
    {
        // A null model yields false without a database call; this method has no try/catch, so
        // controller errors pass through without being logged at this level.
        if (model == null)
            return false;

        bool res = await _parcelLockerSettingsDataController
            .CreateAsync(model: model);

        return res;
    }

    public async Task<bool> SetDefaultValuesIfNotExist
    (
        ParcelLockerSettings model
    )
    {
        try
        {
            if (model == null)
                return false;

            // The key lookup is case-insensitive, so an existing row with the same key in any
            // letter case counts as present.
            ParcelLockerSettings? settings = await _parcelLockerSettingsDataController
                .GetByKeyAsync(key: model.Key);
            // An existing row is left untouched even if its value differs from the default, and
            // this still counts as success.
            if (settings != null)
                return true;

            bool res = await _parcelLockerSettingsDataController
                .CreateAsync(model: model);
            return res;
        }
        catch (Exception ex)
        {
            LoggerHelper.Here(Logger)
                .Error(ex, ex.Message);
            throw;
        }
    }

    public async Task<ParcelLockerSettings?> GetById(Guid id)
    {
        try
        {
            // Guid.Empty short-circuits to null without a query.
            if (id == Guid.Empty)
                return null;

            ParcelLockerSettings? settings = await _parcelLockerSettingsDataController
            .GetByIdAsync(id: id);
            return settings;
        }
        catch (Exception ex)
        {
            LoggerHelper.Here(Logger)
                .Error(ex, ex.Message);
            throw;
        }
    }

    public async Task<ParcelLockerSettings?> GetByKey(string key)
    {
        try
        {
            // The key is passed on unchecked; null or empty keys go to the query as they are.
            ParcelLockerSettings? settings = await _parcelLockerSettingsDataController
             .GetByKeyAsync(key: key);
            return settings;
        }
        catch (Exception ex)
        {
            LoggerHelper.Here(Logger)
                .Error(ex, ex.Message);
            throw;
        }
    }

    public async Task<string> GetOptionsByKey(string key)
    {
        try
        {
            // Returns just the stored Value text for the key; the ValueType that describes it is
            // not returned.
            string? settings = await _parcelLockerSettingsDataController
        .GetValueByKeyAsync(key: key);
            return settings;
        }
        catch (Exception ex)
        {
            LoggerHelper.Here(Logger)
                .Error(ex, ex.Message);
            throw;
        }
    }

    public async Task<IEnumerable<ParcelLockerSettings>?> GetAll()
    {
        try
        {

            IEnumerable<ParcelLockerSettings>? settings = await _parcelLockerSettingsDataController
    .GetAllAsync();
            return settings;
        }
        catch (Exception ex)
        {
            LoggerHelper.Here(Logger)
                .Error(ex, ex.Message);
            throw;
        }
    }

    public async Task<bool> Update
    (
        ParcelLockerSettings model
    )
    {
        try
        {
            // Overwrites every column of the row with this Id from the model.
            bool res = await _parcelLockerSettingsDataController
                .UpdateAsync(model: model);

            return res;
        }
        catch (Exception ex)
        {
            LoggerHelper.Here(Logger)
                .Error(ex, ex.Message);
            throw;
        }
    }

    public async Task<bool> UpdateEnabledStatusById
    (
        Guid id,
        bool enabled
    )
    {
        try
        {
            // Sets only Enabled on the row matched by Id; other columns keep their values.
            bool res = await _parcelLockerSettingsDataController
            .UpdateEnabledStatusAsync(id: id,
                                      enabled: enabled);
            return res;
        }
        catch (Exception ex)
        {
            LoggerHelper.Here(Logger)
                .Error(ex, ex.Message);
            throw;
        }
    }

    public async Task<bool> UpdateEnabledStatusByKey
    (
        string key,
        bool enabled
    )
    {
        try
        {
            // Updates Enabled on every row whose Key matches, without the NOCASE collation the key
            // lookup uses.
            bool res = await _parcelLockerSettingsDataController
            .UpdateEnabledStatusAsync(key: key,
                                      enabled: enabled);
            return res;
        }
        catch (Exception ex)
        {
            LoggerHelper.Here(Logger)
                .Error(ex, ex.Message);
            throw;
        }
    }

    public async Task<bool> UpdateOptionsByKey
    (
        string key,
        string valueType,
        string value
    )
    {
        try
        {
            // Options here are the Value and ValueType columns; Enabled and Order stay as stored.
            bool res = await _parcelLockerSettingsDataController
            .UpdateValueAsync(key: key,
                              valueType: valueType,
                              value: value);
            return res;

        }
        catch (Exception ex)
        {
            LoggerHelper.Here(Logger)
                .Error(ex, ex.Message);
            throw;
        }
    }

    public async Task<bool> UpdateOptionsAndEnableStatusByKey
    (
        string key,
        string valueType,
        string value,
        bool enabled
    )
    {
        try
        {
            bool res = await _parcelLockerSettingsDataController
            .UpdateValueAndEnabledStatusAsync(key: key,
                                              valueType: valueType,
                                              value: value,
                                              enabled: enabled);
            return res;
        }
        catch (Exception ex)
        {
            LoggerHelper.Here(Logger)
                .Error(ex, ex.Message);
            throw;
        }
    }

    public async Task<bool> Delete(Guid id)
    {
        try
        {
            bool res = await _parcelLockerSettingsDataController
            .DeleteAsync(id);
            return res;
        }
        catch (Exception ex)
        {
            LoggerHelper.Here(Logger)
                .Error(ex, ex.Message);
            throw;
        }
    }

    public async Task<bool> RemoveAll(Guid id)
    {
        try
        {
            // Clears the whole settings table through the controller.
            bool res = await _parcelLockerSettingsDataController
            .RemoveAll();
            return res;
        }
        catch (Exception ex)
        {
            LoggerHelper.Here(Logger)
                .Error(ex, ex.Message);
            throw;
        }
    }
}
