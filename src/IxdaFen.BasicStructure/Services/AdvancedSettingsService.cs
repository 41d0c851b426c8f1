/*
 * Reads and writes per-device advanced settings rows, each with a type, an Enabled column and a
 * JSON options string, through AdvancedSettingsDataController. Most methods forward one call to
 * that controller. Apart from Create, each catches any exception, logs it through Serilog via
 * LoggerHelper.Here and rethrows it with `throw;`, so callers get the original exception and stack
 * trace. GetSettingsOptions is the main read path: it loads every row and turns each row's JSON
 * into the typed model for its type, all gathered in one CommonOptionsModel. Writes take options
 * either as a raw JSON string or as a typed model that is serialized here first.
 */
using Mint.Hardware.Devices.Entities.Enums;
using Dapper;
using IxdaFen.BasicStructure.DataAccess.Controller;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Helpers;
using IxdaFen.BasicStructure.Interfaces;
using IxdaFen.BasicStructure.OptionsModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaFen.BasicStructure.Services;

public class AdvancedSettingsService : IAdvancedSettingsService
{
    /// <summary>
    /// The only state the service holds. It is injected once and shared by every method.
    /// </summary>
    readonly AdvancedSettingsDataController _advancedSettingsDataController;
    /// <summary>
    /// Expression-bodied, so ForContext runs on every access against whatever Serilog.Log.Logger is
    /// at that moment. Swapping the global logger later therefore takes effect here too.
    /// </summary>
    private static Serilog.ILogger Logger =>
    Serilog.Log.Logger.ForContext<AdvancedSettingsService>();

    public AdvancedSettingsService
    (
        AdvancedSettingsDataController advancedSettingsDataController
    )
    {
        _advancedSettingsDataController = advancedSettingsDataController;
    }

    /// <summary>
    /// Returns false for a null model without calling the controller. Unlike the other methods it
    /// has no try/catch, so an exception from CreateAsync propagates without being logged here.
    /// </summary>
    public async Task<bool> Create
    (
        AdvancedSettings model
    )
    {
        if (model == null)
            return false;

        bool res = await _advancedSettingsDataController
            .CreateAsync(model: model);

        return res;
    }

    public async Task<AdvancedSettings?> GetById(Guid id)
    {
        try
        {
            // An empty Guid returns null at once, without a database call.
            if (id == Guid.Empty)
                return null;

            AdvancedSettings? settings = await _advancedSettingsDataController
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

    public async Task<AdvancedSettings?> GetByType(TypeAdvancedSetting type)
    {
        try
        {
            // The controller's result is passed through unchanged, including null.
            AdvancedSettings? settings = await _advancedSettingsDataController
             .GetByTypeAsync(type: type);
            return settings;
        }
        catch (Exception ex)
        {
            LoggerHelper.Here(Logger)
                .Error(ex, ex.Message);
            throw;
        }
    }

    /// <summary>
    /// Returns the raw JSON options string for one type, without deserializing it. The controller's
    /// value is a nullable string, so null can still reach the caller despite the non-nullable
    /// return type.
    /// </summary>
    public async Task<string> GetOptionsByType(TypeAdvancedSetting type)
    {
        try
        {
            string? settings = await _advancedSettingsDataController
        .GetOptionsByTypeAsync(type: type);
            return settings;
        }
        catch (Exception ex)
        {
            LoggerHelper.Here(Logger)
                .Error(ex, ex.Message);
            throw;
        }
    }

    public async Task<IEnumerable<AdvancedSettings>?> GetAll()
    {
        try
        {

            // Passes the controller's collection straight through.
            IEnumerable<AdvancedSettings>? settings = await _advancedSettingsDataController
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

    /// <summary>
    /// Builds one CommonOptionsModel from every stored row. Each row's Options JSON is deserialized
    /// into the model for its Type. A fresh instance is then built from the row's Enabled column
    /// plus a chosen set of fields from the JSON, and placed in the matching aggregate property.
    /// </summary>
    public async Task<CommonOptionsModel?> GetSettingsOptions()
    {
        try
        {
            IEnumerable<AdvancedSettings>? settingsList = await _advancedSettingsDataController
                                .GetAllAsync();
            // Starts with every property null; a device type that has no row stays null in the
            // result.
            CommonOptionsModel? newModel = new ();

            // Rows are processed in the order the controller returns them. If two rows share a
            // Type, the later one overwrites the earlier one's property.
            foreach (AdvancedSettings? settingItem in settingsList)
            {
                // Only fields named in each initializer are carried over; any other property of
                // the new instance keeps its default value.
                switch (settingItem.Type)
                {
                    case TypeAdvancedSetting.AirQualitiesSensor:
                        // Worked case: a row with Enabled true and Options
                        // {"Port":"COM3","Enabled":false} yields Enabled true and Port "COM3",
                        // because Enabled comes from the row, not the JSON.
                        AirQualitiesSensorOptionsModel? optionsFromDb = JsonConvert.DeserializeObject<AirQualitiesSensorOptionsModel>(settingItem.Options);
                        newModel.AirQualitiesSensorOptionsModel =
                            new AirQualitiesSensorOptionsModel
                            {
                                Enabled = settingItem.Enabled,
                                Port = optionsFromDb.Port
                            };

                        break;
                    case TypeAdvancedSetting.Fan:
                        // Relay and the CallbackUrl list are taken from the JSON, and Enabled from
                        // the row.
                        FanOptionsModel? fanOptionsFromDb = JsonConvert.DeserializeObject<FanOptionsModel>(settingItem.Options);
                        newModel.FanOptionsModel = new FanOptionsModel
                        {
                            Enabled = settingItem.Enabled,
                            Relay = fanOptionsFromDb.Relay,
                            CallbackUrl = fanOptionsFromDb.CallbackUrl,
                        };
                        break;
                    case TypeAdvancedSetting.Siren:
                        SirenOptionsModel? sirenOptionsFromDb = JsonConvert.DeserializeObject<SirenOptionsModel>(settingItem.Options);
                        newModel.SirenOptionsModel = new SirenOptionsModel
                        {
                            Enabled = settingItem.Enabled,
                            Relay = sirenOptionsFromDb.Relay
                        };
                        break;
                    case TypeAdvancedSetting.ClimateControl:
                        // The six nullable values are copied as they are, so any key absent from
                        // the JSON stays null here.
                        ClimateControlOptionsModel? climateControlOptions = JsonConvert.DeserializeObject<ClimateControlOptionsModel>(settingItem.Options);
                        newModel.ClimateControlOptionsModel = new ClimateControlOptionsModel
                        {
                            Enabled = settingItem.Enabled,
                            HumidityFan = climateControlOptions.HumidityFan,
                            HumidityFanDeviation = climateControlOptions.HumidityFanDeviation,
                            TemperatureFan = climateControlOptions.TemperatureFan,
                            TemperatureFanDeviation = climateControlOptions.TemperatureFanDeviation,
                            TemperatureHeatElem = climateControlOptions.TemperatureHeatElem,
                            TemperatureHeatElemDeviation = climateControlOptions.TemperatureHeatElemDeviation
                        };
                        break;
                    case TypeAdvancedSetting.Speaker:
                        // Only the row's Enabled flag goes into the result, whatever the JSON
                        // contains.
                        SpeakerOptionsModel? speakerSettings = JsonConvert.DeserializeObject<SpeakerOptionsModel>(settingItem.Options);
                        newModel.SpeakerOptionsModel = new SpeakerOptionsModel
                        {
                            Enabled = settingItem.Enabled
                        };
                        break;
                    case TypeAdvancedSetting.HeatingElement:
                        HeatElemOptionsModel? heatElemOptionsFromDb = JsonConvert.DeserializeObject<HeatElemOptionsModel>(settingItem.Options);
                        newModel.HeatElemOptionsModel = new HeatElemOptionsModel
                        {
                            Enabled = settingItem.Enabled,
                            Relay = heatElemOptionsFromDb.Relay,
                            CallbackUrl = heatElemOptionsFromDb.CallbackUrl
                        };
                        break;
                    case TypeAdvancedSetting.StackLight:
                        StackLightOptionsModel? stackLightOptionsFromDb = JsonConvert.DeserializeObject<StackLightOptionsModel>(settingItem.Options);
                        // Copies port, slave id and the left and right LED limits from the JSON.
                        newModel.StackLightOptionsModel = new StackLightOptionsModel
                        {
                            Enabled = settingItem.Enabled,
                            Port = stackLightOptionsFromDb.Port,
                            SlaveId = stackLightOptionsFromDb.SlaveId,
                            MaxLeftLedCount = stackLightOptionsFromDb.MaxLeftLedCount,
                            MaxRightLedCount = stackLightOptionsFromDb.MaxRightLedCount
                        };
                        break;
                    case TypeAdvancedSetting.TemperatureHumidity:
                        // The JSON is expected to hold the GpioPin; UpdateOptionsAndEnabledStatus
                        // with a TempHumOptionsModel writes exactly that shape.
                        TempHumOptionsModel? tempHumOptionsFromDb = JsonConvert.DeserializeObject<TempHumOptionsModel>(settingItem.Options);
                        newModel.TempHumOptionsModel =
                            new TempHumOptionsModel
                            {
                                Enabled = settingItem.Enabled,
                                GpioPin = tempHumOptionsFromDb.GpioPin
                            };

                        break;
                    case TypeAdvancedSetting.ExternalDevicesCommunicator:
                        ExternalDevicesOptionsModel? externalDevicesOptionsFromDb = JsonConvert.DeserializeObject<ExternalDevicesOptionsModel>(settingItem.Options);
                        newModel.ExternalDevicesOptionsModel =
                            new ExternalDevicesOptionsModel
                            {
                                Enabled = settingItem.Enabled,
                                Port = externalDevicesOptionsFromDb.Port
                            };

                        break;
                    case TypeAdvancedSetting.PowerMeterSensor:
                        PowerMeterOptionsModel? powerMeterOptionsFromDb = JsonConvert.DeserializeObject<PowerMeterOptionsModel>(settingItem.Options);
                        // Like the speaker case, only the row's Enabled flag reaches the result.
                        newModel.PowerMeterOptionsModel =
                            new PowerMeterOptionsModel
                            {
                                Enabled = settingItem.Enabled
                            };

                        break;
                    case TypeAdvancedSetting.PresenceSensor:
                        PresenceOptionsModel? presenceOptionsFromDb = JsonConvert.DeserializeObject<PresenceOptionsModel>(settingItem.Options);
                        newModel.PresenceOptionsModel =
                            new PresenceOptionsModel
                            {
                                Enabled = settingItem.Enabled,
                                CallbackUrl = presenceOptionsFromDb.CallbackUrl
                            };

                        break;
                    case TypeAdvancedSetting.DoorSensor:
                        // DoorOptionsModel has no fields of its own, so the row's Enabled flag is
                        // all that is set.
                        DoorOptionsModel? doorOptionsFromDb = JsonConvert.DeserializeObject<DoorOptionsModel>(settingItem.Options);
                        newModel.DoorOptionsModel =
                            new DoorOptionsModel
                            {
                                Enabled = settingItem.Enabled
                            };

                        break;
                    case TypeAdvancedSetting.BarcodeScanner:
                        // Copies every BarcodeScannerOptionsModel field, including the stored
                        // connection status and the device identity strings.
                        BarcodeScannerOptionsModel? barcodeScannerOptionsFromDb = JsonConvert.DeserializeObject<BarcodeScannerOptionsModel>(settingItem.Options);
                        newModel.BarcodeScannerOptionsModel =
                            new BarcodeScannerOptionsModel
                            {
                                Enabled = settingItem.Enabled,
                                Port = barcodeScannerOptionsFromDb.Port,
                                BaudRate = barcodeScannerOptionsFromDb.BaudRate,
                                ConnectionStatus = barcodeScannerOptionsFromDb.ConnectionStatus,
                                Type = barcodeScannerOptionsFromDb.Type,
                                Mod = barcodeScannerOptionsFromDb.Mod,
                                IsSendResponse = barcodeScannerOptionsFromDb.IsSendResponse,
                                ModelName = barcodeScannerOptionsFromDb.ModelName,
                                FirmwareVersion = barcodeScannerOptionsFromDb.FirmwareVersion,
                                DecoderVersion = barcodeScannerOptionsFromDb.DecoderVersion,
                                HardwareVersion = barcodeScannerOptionsFromDb.HardwareVersion,
                                SerialNumber = barcodeScannerOptionsFromDb.SerialNumber,
                                ManufacturingDate = barcodeScannerOptionsFromDb.ManufacturingDate

                            };

                        break;
                    case TypeAdvancedSetting.Intrusion:
                        IntrusionOptionsModel? intrusionOptionsFromDb = JsonConvert.DeserializeObject<IntrusionOptionsModel>(settingItem.Options);
                        newModel.IntrusionOptionsModel =
                            new IntrusionOptionsModel
                            {
                                Enabled = settingItem.Enabled,
                                CallbackUrl = intrusionOptionsFromDb.CallbackUrl
                            };

                        break;
                    case TypeAdvancedSetting.LocksStatusControl:
                        LocksStatusControlOptionsModel? locksStatusControlOptionsFromDb = JsonConvert.DeserializeObject<LocksStatusControlOptionsModel>(settingItem.Options);
                        // EnabledLedAutoSequence is a second flag taken from the JSON, separate
                        // from the row's Enabled column.
                        newModel.LocksStatusControlOptionsModel =
                            new LocksStatusControlOptionsModel
                            {
                                Enabled = settingItem.Enabled,
                                EnabledLedAutoSequence = locksStatusControlOptionsFromDb.EnabledLedAutoSequence,
                                CallbackUrl = locksStatusControlOptionsFromDb.CallbackUrl
                            };

                        break;
                    case TypeAdvancedSetting.MasterStackLight:
                        MasterStackLightOptionsModel? masterlightOptionsFromDb = JsonConvert.DeserializeObject<MasterStackLightOptionsModel>(settingItem.Options);
                        newModel.MasterStackLightOptionsModel =
                            new MasterStackLightOptionsModel
                            {
                                Enabled = settingItem.Enabled,
                                Relay = masterlightOptionsFromDb.Relay
                            };

                        break;
                    case TypeAdvancedSetting.MainLight:
                        MainLightOptionsModel? lightOptionsFromDb = JsonConvert.DeserializeObject<MainLightOptionsModel>(settingItem.Options);
                        newModel.MainLightOptionsModel =
                            new MainLightOptionsModel
                            {
                                Enabled = settingItem.Enabled,
                                Relay = lightOptionsFromDb.Relay
                            };

                        break;
                    case TypeAdvancedSetting.ScreenAdvertisement:
                        // Copies advertisement content, video orientation and time interval from
                        // the JSON.
                        ScreenAdvertisementOptionalModel? screenOptionalModelFromDb = JsonConvert.DeserializeObject<ScreenAdvertisementOptionalModel>(settingItem.Options);
                        newModel.ScreenAdvertisementOptionalModel =
                            new ScreenAdvertisementOptionalModel
                            {
                                Enabled = settingItem.Enabled,
                                Advertisement = screenOptionalModelFromDb.Advertisement,
                                VideoOrientation = screenOptionalModelFromDb.VideoOrientation,
                                TimeInterval = screenOptionalModelFromDb.TimeInterval
                            };

                        break;
                    case TypeAdvancedSetting.RgbLedStrip:
                        RgbLedStripOptionsModel? rgbLedStripOptionsModelFromDb = JsonConvert.DeserializeObject<RgbLedStripOptionsModel>(settingItem.Options);
                        // Copies the serial link settings, colour model, supported colours,
                        // brightness, on and off times and colour from the JSON.
                        newModel.RgbLedStripOptionsModel =
                            new RgbLedStripOptionsModel
                            {
                                Enabled = settingItem.Enabled,
                                Port = rgbLedStripOptionsModelFromDb.Port,
                                BaudRate = rgbLedStripOptionsModelFromDb.BaudRate,
                                TypeColorModel = rgbLedStripOptionsModelFromDb.TypeColorModel,
                                TypeSupportedColors = rgbLedStripOptionsModelFromDb.TypeSupportedColors,
                                Brightness = rgbLedStripOptionsModelFromDb.Brightness,
                                PowerOnTime = rgbLedStripOptionsModelFromDb.PowerOnTime,
                                PowerOffTime = rgbLedStripOptionsModelFromDb.PowerOffTime,
                                Color=rgbLedStripOptionsModelFromDb.Color
                            };

                        break;
                    case TypeAdvancedSetting.Printer:
                        PrinterOptionsModel? printerOptionsFromDb = JsonConvert.DeserializeObject<PrinterOptionsModel>(settingItem.Options);
                        // Copies port, model, baud rate and paper size from the JSON.
                        newModel.PrinterOptionsModel =
                            new PrinterOptionsModel
                            {
                                Enabled = settingItem.Enabled,
                                Port = printerOptionsFromDb.Port,
                                Model = printerOptionsFromDb.Model,
                                BaudRate = printerOptionsFromDb.BaudRate,
                                PaperHeight = printerOptionsFromDb.PaperHeight,
                                PaperWidth = printerOptionsFromDb.PaperWidth,

                            };

                        break;
                    case TypeAdvancedSetting.Display:
                        DisplayOptionsModel? displayOptionsFromDb = JsonConvert.DeserializeObject<DisplayOptionsModel>(settingItem.Options);
                        // Copies every DisplayOptionsModel field, including all three rotation
                        // values.
                        newModel.DisplayOptionsModel =
                            new DisplayOptionsModel
                            {
                                Enabled = settingItem.Enabled,
                                Port = displayOptionsFromDb.Port,
                                BaudRate = displayOptionsFromDb.BaudRate,
                                Version = displayOptionsFromDb.Version,
                                IsScreenExist = displayOptionsFromDb.IsScreenExist,
                                IsTouchDeviceExist = displayOptionsFromDb.IsTouchDeviceExist,
                                TouchDeviceType = displayOptionsFromDb.TouchDeviceType,
                                ScreenResolution = displayOptionsFromDb.ScreenResolution,
                                CurrentScreenRotationSide = displayOptionsFromDb.CurrentScreenRotationSide,
                                CurrentTouchRotationSide = displayOptionsFromDb.CurrentTouchRotationSide,
                                SavedRotationSide = displayOptionsFromDb.SavedRotationSide
                            };

                        break;
                    case TypeAdvancedSetting.SurveillanceCameras:
                        // Copies the camera configuration and callback address from the JSON.
                        SurveillanceCamerasOptionsModel? surveillanceCamerasOptionsFromDb = JsonConvert.DeserializeObject<SurveillanceCamerasOptionsModel>(settingItem.Options);
                        newModel.SurveillanceCamerasOptionsModel =
                            new SurveillanceCamerasOptionsModel
                            {
                                Enabled = settingItem.Enabled,
                                CamerasConfig = surveillanceCamerasOptionsFromDb.CamerasConfig,
                                CallbackUrl = surveillanceCamerasOptionsFromDb.CallbackUrl
                            };

                        break;
                    case TypeAdvancedSetting.FaceCamera:
                        FaceCameraOptionsModel? faceCameraOptionsFromDb = JsonConvert.DeserializeObject<FaceCameraOptionsModel>(settingItem.Options);
                        newModel.FaceCameraOptionsModel =
                            new FaceCameraOptionsModel
                            {
                                Enabled = settingItem.Enabled,
                                Orientation = faceCameraOptionsFromDb.Orientation
                            };

                        break;
                    // Types without a case here are skipped, so they add nothing to the aggregate.
                    default:
                        break;
                }
            }
            return newModel;
        }
        catch (Exception ex)
        {
            // Logged at the point of failure, then rethrown with `throw;`, which keeps the
            // original stack trace; a JSON error from any row ends the whole call.
            LoggerHelper.Here(Logger)
                .Error(ex, ex.Message);
            throw;
        }
    }

    /// <summary>
    /// Passes the whole entity to the controller. There is no null check here, unlike Create.
    /// </summary>
    public async Task<bool> Update
    (
        AdvancedSettings model
    )
    {
        try
        {
            bool res = await _advancedSettingsDataController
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
    /// <summary>
    /// Changes only the Enabled column of the row with this id; the stored options JSON is not
    /// touched.
    /// </summary>
    public async Task<bool> UpdateEnabledStatus
    (
        Guid id,
        bool enabled
    )
    {
        try
        {
            bool res = await _advancedSettingsDataController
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

    /// <summary>
    /// Same as the id overload, but selects the row by its setting type.
    /// </summary>
    public async Task<bool> UpdateEnabledStatus
    (
        TypeAdvancedSetting type,
        bool enabled
    )
    {
        try
        {
            bool res = await _advancedSettingsDataController
            .UpdateEnabledStatusAsync(type: type,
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

    /// <summary>
    /// Stores the string exactly as given, with no parsing. GetSettingsOptions later deserializes
    /// it, so a string that is not valid JSON would make that read throw.
    /// </summary>
    public async Task<bool> UpdateOptions
    (
        TypeAdvancedSetting type,
        string options
    )
    {
        try
        {
            bool res = await _advancedSettingsDataController
            .UpdateOptionsAsync(type: type,
                                options: options);
            return res;

        }
        catch (Exception ex)
        {
            LoggerHelper.Here(Logger)
                .Error(ex, ex.Message);
            throw;
        }
    }

    /// <summary>
    /// Serializes the whole climate model, so its Enabled value also lands in the JSON. Reads take
    /// Enabled from the row column instead, and this call leaves that column unchanged.
    /// </summary>
    public async Task<bool> UpdateOptions(TypeAdvancedSetting type, ClimateControlOptionsModel options)
    {
        try
        {
            // With Newtonsoft's default settings, null setpoints are written as JSON nulls and
            // read back as null.
            var serialized = JsonConvert.SerializeObject(options);
            bool res = await _advancedSettingsDataController
            .UpdateOptionsAsync(type: type,
                                options: serialized);
            return res;

        }
        catch (Exception ex)
        {
            LoggerHelper.Here(Logger)
                .Error(ex, ex.Message);
            throw;
        }
    }

    /// <summary>
    /// Writes the options and the Enabled column in one controller call: GpioPin goes into the JSON
    /// and Enabled into the column.
    /// </summary>
    public async Task<bool> UpdateOptionsAndEnabledStatus(TypeAdvancedSetting type, TempHumOptionsModel options)
    {
        try
        {
            //сюда прилетает готовая модель, которую нужно сериализовать и
            //отдать в контроллер для сохранения в базе данных
            var newOptionsModel = new
            {
                GpioPin = options.GpioPin,
            };

            var serialized = JsonConvert.SerializeObject(newOptionsModel);
            bool res = await _advancedSettingsDataController
            .UpdateOptionsAndEnabledStatusAsync(type: type,
                                                enabled: options.Enabled,
                                                options: serialized);
            return res;

        }
        catch (Exception ex)
        {
            LoggerHelper.Here(Logger)
                .Error(ex, ex.Message);
            throw;
        }
    }

    /// <summary>
    /// Raw-string version of the combined update; the options string is stored as given.
    /// </summary>
    public async Task<bool> UpdateOptionsAndEnabledStatus
    (
        TypeAdvancedSetting type,
        bool enabled,
        string options
    )
    {
        try
        {
            bool res = await _advancedSettingsDataController
            .UpdateOptionsAndEnabledStatusAsync(type: type,
                                                enabled: enabled,
                                                options: options);
            return res;
        }
        catch (Exception ex)
        {
            LoggerHelper.Here(Logger)
                .Error(ex, ex.Message);
            throw;
        }
    }

    /// <summary>
    /// Removes one row selected by its database id, passing the controller's boolean result
    /// through.
    /// </summary>
    public async Task<bool> Delete(Guid id)
    {
        try
        {
            //в этот метод прилетает id сущности в базе данных,
            //затем сущность должна быть удалена
            bool res = await _advancedSettingsDataController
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

    /// <summary>
    /// Calls the controller's RemoveAll and returns its boolean result; failures are logged and
    /// rethrown like the other methods.
    /// </summary>
    public async Task<bool> RemoveAll(Guid id)
    {
        try
        {
            bool res = await _advancedSettingsDataController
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
