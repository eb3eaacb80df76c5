// Stand-in for the maker's framework (Braroro.Elvovia.TC.Libs.DataModels), which no registry serves:
// the data models, with only the members the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Braroro.Elvovia.TC.Libs.DataModels
{
    /// <summary>Items of a message; written as an object so that its $type survives.</summary>
    [JsonObject]
    public abstract class ItemCollection<T> : IEnumerable<T>
    {
        protected ItemCollection()
        {
        }

        protected ItemCollection(IEnumerable<T> items)
        {
            Items = items.ToList();
        }

        public List<T> Items { get; set; } = new List<T>();

        public IEnumerator<T> GetEnumerator() => (Items ?? new List<T>()).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Parameter
    {
        public Parameter()
        {
        }

        public Parameter(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }

        [JsonConverter(typeof(PlainValueConverter))]
        public object Value { get; set; }

        public override string ToString() => $"{Key}={Value}";
    }

    public enum AssetType
    {
        Detector,
        NTCIP1209DetectionUnit,
        NTCIP1209Detector,
    }

    public enum AssetCategoryType
    {
        Field,
    }

    public class AssetParameter
    {
        public AssetParameter()
        {
        }

        public AssetParameter(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }

        [JsonConverter(typeof(PlainValueConverter))]
        public object Value { get; set; }
    }

    public class Asset
    {
        public int Id { get; set; }

        public string Uid { get; set; }

        public string SystemUid { get; set; }

        public string Code { get; set; }

        public string ExternalId { get; set; }

        public AssetType Type { get; set; }

        public AssetCategoryType Category { get; set; }

        public string Description { get; set; }

        public int DeviceTypeId { get; set; }

        public DateTime LastUpdate { get; set; }

        public List<string> MeasurementClassifications { get; set; }

        public List<AssetParameter> Parameters { get; set; }

        /// <summary>The value of the parameter <paramref name="key"/>, null when the asset has none.</summary>
        public object GetParameter(string key) => Parameters?.FirstOrDefault(p => p.Key == key)?.Value;

        /// <summary>Whether the parameter <paramref name="key"/> holds <paramref name="value"/> (compared as text).</summary>
        public bool TryFindParameterValue(string key, object value, bool ignoreCase)
        {
            var found = GetParameter(key);
            return found != null && string.Equals(found.ToString(), value?.ToString(),
                ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }
    }

    public class AssetCollection : ItemCollection<Asset>
    {
        public AssetCollection()
        {
        }

        public AssetCollection(IEnumerable<Asset> items) : base(items)
        {
        }
    }

    public enum RequestType
    {
        Add,
        Remove,
    }

    public class Request
    {
        public Request()
        {
        }

        public Request(RequestType type, AssetCollection assets)
        {
            Type = type;
            Assets = assets;
        }

        public RequestType Type { get; set; }

        public AssetCollection Assets { get; set; }
    }

    public class Alarm
    {
        public string Uid { get; set; }

        public string AssociatedAsset { get; set; }

        public string Code { get; set; }

        public string Description { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public string ExternalId { get; set; }

        public List<Parameter> Parameters { get; set; }

        /// <summary>The parameter <paramref name="key"/> (or its value, as T); default when there is none.</summary>
        public T GetParameter<T>(string key)
        {
            var parameter = Parameters?.FirstOrDefault(p => p.Key == key);
            return parameter is T found ? found : parameter?.Value is T value ? value : default;
        }
    }

    public class DiagnosticStatus
    {
        public string AssociatedAsset { get; set; }

        public DateTime StatusTime { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public int Status { get; set; }
    }

    public class DiagnosticStatusCollection : ItemCollection<DiagnosticStatus>
    {
        public DiagnosticStatusCollection()
        {
        }

        public DiagnosticStatusCollection(params DiagnosticStatus[] items) : base(items)
        {
        }
    }

    public enum WellKnownTrafficDetectorStatusType
    {
        UNKNOWN,
        DISABLED,
    }

    public enum WellKnownDetectionUnitStatusType
    {
        AVAILABLE,
        FAILURE,
    }

    public enum MeasurementType
    {
        ClassificationsArray,
    }

    public enum SampleType
    {
        VehicleCount,
        Occupancy,
        DetectorOccupancy,
        AvgSpeed,
    }

    public enum SampleUnitType
    {
        Vehicles,
        Percents,
        KilometerPerHour,
    }

    public class SampleTypeInfo
    {
        public SampleTypeInfo()
        {
        }

        public SampleTypeInfo(SampleType type, SampleUnitType unit)
        {
            Type = type;
            Unit = unit;
        }

        public SampleType Type { get; set; }

        public SampleUnitType Unit { get; set; }
    }

    public class Sample
    {
        public DateTime SampleTime { get; set; }

        public double? Value { get; set; }

        public int Period { get; set; }

        public SampleTypeInfo Type { get; set; }

        public int? Accuracy { get; set; }

        public List<Parameter> Parameters { get; set; }
    }

    public class MeasurementClassificationData
    {
        public string UId { get; set; }

        public List<Sample> Samples { get; set; }
    }

    public class Measurement
    {
        public string AssociatedAsset { get; set; }

        public DateTime MeasurementTime { get; set; }

        public MeasurementType Type { get; set; }

        public List<MeasurementClassificationData> Classifications { get; set; }

        public List<Sample> Samples { get; set; }
    }

    public class MeasurementCollection : ItemCollection<Measurement>
    {
        public MeasurementCollection()
        {
        }

        public MeasurementCollection(IEnumerable<Measurement> items) : base(items)
        {
        }
    }

    /// <summary>Commands that CommandTask runs by name; ConfiguratorTask runs the numbers 33 to 151, so no name takes one of those.</summary>
    public enum CommandType : uint
    {
        TssRestart = 1,
        TssReinitializeUserSettings,
        TssRestoreFactoryDefaults,
        TssRetune,
        TssExecutePendingConfiguration,
        TssAbortPendingConfiguration,
        TssValidatePendingConfiguration,
        TssShortDiagnostic,
        TssFullDiagnostic,
        TssResynchronizeSamplingPeriod,
        TssGetExternalArmingInputs,
        TssSetExternalArmingInputs,
        TssSetDisableDetection,
        TssGetDisableDetection,
        TssSetBuildImageParameter,
        TssSetCancelBuildInProgress,
        TssGetBaselineImageStatus,
        TssGetCameraImageFormatsSupported,
        TssSetImageZoneNumber,
        TssGetImageZoneNumber,
        TssSetImageFormat,
        TssGetImageFormat,
        TssSetImageOverlayType,
        TssGetImageOverlayType,
        TssSetImageQuality,
        TssGetImageQuality,
        TssSetCameraImageFormat,
        TssGetCameraImageFormat,
        TssGetCameraNameLabel,
        TssSetCameraNameLabel,
        TssGetMaximumCameraCount,
        TssSetDateAndTime = 152,
        TssGetDateAndTime,
        TssSetDaylightSavingTimeMode,
        TssGetDaylightSavingTimeMode,
    }

    public class Command
    {
        public string UId { get; set; }

        public string AssociatedAsset { get; set; }

        public CommandType Type { get; set; }

        public List<Parameter> Parameters { get; set; }
    }

    public class CommandCollection : ItemCollection<Command>
    {
    }

    public enum ResponseStatusType
    {
        Unknown = 0,
        Executed,
        NotExecutable,
    }

    public class CommandResponse
    {
        public CommandResponse()
        {
        }

        public CommandResponse(string uid, string message, ResponseStatusType status, Parameter parameter)
        {
            UId = uid;
            Message = message;
            Status = status;
            Parameters = parameter == null ? new List<Parameter>() : new List<Parameter> { parameter };
        }

        public string UId { get; set; }

        public string Message { get; set; }

        public ResponseStatusType Status { get; set; }

        public List<Parameter> Parameters { get; set; }
    }

    public class CommandResponseCollection : ItemCollection<CommandResponse>
    {
        public CommandResponseCollection()
        {
        }

        public CommandResponseCollection(IEnumerable<CommandResponse> items) : base(items)
        {
        }
    }

    /// <summary>Reads a whole number in an object value as int (the tasks cast it so); anything else as the serializer reads it.</summary>
    internal sealed class PlainValueConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType) => objectType == typeof(object);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
            reader.TokenType == JsonToken.Integer && reader.Value is long number && number >= int.MinValue && number <= int.MaxValue
                ? (int)number
                : serializer.Deserialize(reader);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
    }
}
