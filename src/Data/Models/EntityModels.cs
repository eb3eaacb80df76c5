using System;
using System.Collections.Generic;
using Braroro.Elvovia.TC.Libs.DataModels;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data.Models
{
    /// <summary>A measurement that could not be sent, kept until the recovery timer sends it.</summary>
    public class MeasurementDb
    {
        /// <summary>
        /// This is the key, which the database assigns on insert. Leave it 0 for a new row.
        /// </summary>
        public int Id { get; set; }

        public string AssociatedAsset { get; set; }

        public DateTime MeasurementTime { get; set; }

        public MeasurementType MeasurementType { get; set; }

        public List<MeasurementClassificationDataDb> MeasurementClassificationsData { get; set; }
    }

    public class MeasurementClassificationDataDb
    {
        /// <summary>
        /// No property points back to the measurement. EF Core keeps the parent key in a shadow
        /// column.
        /// </summary>
        public int Id { get; set; }

        public string Uid { get; set; }

        public List<SampleDb> Samples { get; set; }
    }

    public class SampleDb
    {
        public int Id { get; set; }

        public DateTime SampleTime { get; set; }

        public int Accuracy { get; set; }

        /// <summary>The sample's value as the bytes of a double; null for no value.</summary>
        public byte[] Value { get; set; }

        public SampleType SampleType { get; set; }

        public SampleUnitType SampleUnitType { get; set; }

        public int Period { get; set; }
    }

    /// <summary>A command response that could not be sent, kept until the recovery timer sends it.</summary>
    public class CommandResponseDb
    {
        public int Id { get; set; }

        public string Uid { get; set; }

        public string Message { get; set; }

        public ResponseStatusType ResponseStatusType { get; set; }

        /// <summary>
        /// Tells which task the response belongs to, matching the Source of that task's settings.
        /// </summary>
        public SourceTask SourceTask { get; set; }

        public List<CommandResponseParameterDb> Parameters { get; set; }
    }

    public class CommandResponseParameterDb
    {
        public int Id { get; set; }

        public string Key { get; set; }

        /// <summary>The parameter's value as ObjectSerializer writes it.</summary>
        public byte[] Value { get; set; }
    }

    // Entities that the factory registers a repository for and that nothing reads or writes yet.

    public class DetectorDb
    {
        public int Id { get; set; }
    }

    public class AssetDb
    {
        public int Id { get; set; }
    }

    public class SensorStatus
    {
        public int Id { get; set; }
    }

    public class AlarmDb
    {
        public int Id { get; set; }
    }

    public class CurrentAlarmDb
    {
        public int Id { get; set; }
    }

    public class DiagnosticStatusDb
    {
        public int Id { get; set; }
    }
}
