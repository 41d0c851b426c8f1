/*
 * Typed option models for each kind of device setting, plus one aggregate that holds one of each.
 * Every model derives from AdvancedSettingsStatusModel, so each carries an Enabled flag alongside
 * its own device fields. AdvancedSettingsService.GetSettingsOptions builds a CommonOptionsModel by
 * deserializing each stored row's JSON options into the matching model shown here.
 */
using IxdaFen.BasicStructure.Enums;
using System;
using System.Collections.Generic;

namespace IxdaFen.BasicStructure.OptionsModels;

/// <summary>
/// Aggregate with one property per device type. GetSettingsOptions creates it with new() and sets
/// only the properties whose type has a stored row, so every other property stays null, whether or
/// not it is annotated nullable.
/// </summary>
public class CommonOptionsModel
{
    public TempHumOptionsModel TempHumOptionsModel { get; set; }
    public ClimateControlOptionsModel ClimateControlOptionsModel { get; set; }
    public FanOptionsModel FanOptionsModel { get; set; }
    public SpeakerOptionsModel SpeakerOptionsModel { get; set; }
    public HeatElemOptionsModel HeatElemOptionsModel { get; set; }
    public SirenOptionsModel SirenOptionsModel { get; set; }
    public StackLightOptionsModel StackLightOptionsModel { get; set; }
    public AirQualitiesSensorOptionsModel AirQualitiesSensorOptionsModel { get; set; }
    public PrinterOptionsModel? PrinterOptionsModel { get; set; }
    public FaceCameraOptionsModel FaceCameraOptionsModel { get; set; }
    public ExternalDevicesOptionsModel ExternalDevicesOptionsModel { get; set; }
    public PowerMeterOptionsModel PowerMeterOptionsModel { get; set; }
    public PresenceOptionsModel PresenceOptionsModel { get; set; }
    public DoorOptionsModel DoorOptionsModel { get; set; }
    public BarcodeScannerOptionsModel BarcodeScannerOptionsModel { get; set; }
    public IntrusionOptionsModel IntrusionOptionsModel { get; set; }
    public LocksStatusControlOptionsModel LocksStatusControlOptionsModel { get; set; }
    public MasterStackLightOptionsModel MasterStackLightOptionsModel { get; set; }
    public MainLightOptionsModel MainLightOptionsModel { get; set; }
    public ScreenAdvertisementOptionalModel ScreenAdvertisementOptionalModel { get; set; }
    public RgbLedStripOptionsModel RgbLedStripOptionsModel { get; set; }
    public DisplayOptionsModel DisplayOptionsModel { get; set; }
    public SurveillanceCamerasOptionsModel SurveillanceCamerasOptionsModel { get; set; }
}

//models
public class AdvancedSettingsStatusModel
{
    /// <summary>
    /// Shared flag inherited by every options model. When read through GetSettingsOptions, it is
    /// always taken from the row's own Enabled column, not from the JSON options, so an Enabled
    /// value inside the JSON has no effect on the result.
    /// </summary>
    public bool Enabled { get; set; }
}

public class AirQualitiesSensorOptionsModel : AdvancedSettingsStatusModel
{
    /// <summary>
    /// Port identifier kept as a plain string; it is copied unchanged from the stored JSON.
    /// </summary>
    public string Port { get; set; }
}

/// <summary>
/// Holds both connection settings (port, baud rate, mode) and descriptive device details (model,
/// versions, serial number). GetSettingsOptions copies all of them back from the stored JSON.
/// </summary>
public class BarcodeScannerOptionsModel : AdvancedSettingsStatusModel
{
    public string Port { get; set; }
    public int BaudRate { get; set; }
    public DeviceConnectionStatusEnum ConnectionStatus { get; set; }
    public ScannerDeviceTypeEnum Type { get; set; }
    public ScannerModEnum Mod { get; set; }
    public bool IsSendResponse { get; set; }
    public string ModelName { get; set; }
    public string FirmwareVersion { get; set; }
    public string DecoderVersion { get; set; }
    public string HardwareVersion { get; set; }
    public string SerialNumber { get; set; }
    public string ManufacturingDate { get; set; }
}

/// <summary>
/// Each setpoint is paired with a deviation value. All are nullable floats, so a key missing from
/// the stored JSON deserializes to null rather than 0.
/// </summary>
public class ClimateControlOptionsModel : AdvancedSettingsStatusModel
{
    public float? TemperatureFan { get; set; }
    public float? TemperatureFanDeviation { get; set; }
    public float? HumidityFan { get; set; }
    public float? HumidityFanDeviation { get; set; }
    public float? TemperatureHeatElem { get; set; }
    public float? TemperatureHeatElemDeviation { get; set; }
}

/// <summary>
/// Rotation is kept three ways, for the screen, the touch device and a saved value, each as a
/// RotationSideEnum. ScreenResolution is a free-form string.
/// </summary>
public class DisplayOptionsModel : AdvancedSettingsStatusModel
{
    public string Port { get; set; }
    public int BaudRate { get; set; }
    public int Version { get; set; }
    public bool IsScreenExist { get; set; }
    public bool IsTouchDeviceExist { get; set; }
    public TouchDeviceTypeEnum TouchDeviceType { get; set; }
    public string ScreenResolution { get; set; }
    public RotationSideEnum CurrentScreenRotationSide { get; set; }
    public RotationSideEnum CurrentTouchRotationSide { get; set; }
    public RotationSideEnum SavedRotationSide { get; set; }
}

/// <summary>
/// Carries nothing beyond the inherited Enabled flag.
/// </summary>
public class DoorOptionsModel : AdvancedSettingsStatusModel
{

}

public class ExternalDevicesOptionsModel : AdvancedSettingsStatusModel
{
    public string Port { get; set; }
}

public class FaceCameraOptionsModel : AdvancedSettingsStatusModel
{
    /// <summary>
    /// Read from the stored JSON together with the row's Enabled flag.
    /// </summary>
    public RotationSideEnum Orientation { get; set; }
}

public class FanOptionsModel : AdvancedSettingsStatusModel
{
    /// <summary>
    /// Nullable, so an absent relay deserializes to null, not to relay 0.
    /// </summary>
    public int? Relay { get; set; }
    /// <summary>
    /// List of callback addresses; null when the JSON omits it.
    /// </summary>
    public List<string> CallbackUrl { get; set; }
}
