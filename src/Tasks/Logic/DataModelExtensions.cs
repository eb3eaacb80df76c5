using Braroro.Elvovia.TC.Libs.Abstractions.Extensions;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks.Logic
{
    static class DataModelExtensions
    {
        /// <summary>
        /// Rebuilds measurements from stored rows. An empty input gives a collection with an empty
        /// Items list.
        /// </summary>
        public static MeasurementCollection ToMeasurements(this IEnumerable<MeasurementDb> measurementDbList)
        {
            MeasurementCollection mc = new MeasurementCollection
            {
                Items = new List<Measurement>()
            };
            
            foreach (var measurementDb in measurementDbList)
            {
                Measurement measurement = new Measurement()
                {
                    AssociatedAsset = measurementDb.AssociatedAsset,
                    MeasurementTime = measurementDb.MeasurementTime,
                    Type = measurementDb.MeasurementType,
                    Classifications = new List<MeasurementClassificationData>()
                };

                foreach (var classificationDb in measurementDb.MeasurementClassificationsData)
                {
                    measurement.Classifications.Add(new MeasurementClassificationData()
                    {
                        UId = classificationDb.Uid,
                        Samples = new List<Sample>()
                    });

                    // Each stored value is read as the 8 bytes of a double at offset 0, in the
                    // machine's byte order.
                    foreach (var sample in classificationDb.Samples)
                    {
                        // The classification is found by uid. With duplicate uids, all samples go
                        // to the first entry added and later ones stay empty.
                        measurement.Classifications.Where(measureClass => measureClass.UId == classificationDb.Uid).First().Samples.Add(new Sample()
                        {
                            Accuracy = sample.Accuracy,
                            SampleTime = sample.SampleTime,
                            Type = new SampleTypeInfo()
                            {
                                Type = sample.SampleType,
                                Unit = sample.SampleUnitType,
                            },
                            Value = sample.Value == null ? null : BitConverter.ToDouble(sample.Value, 0),
                            Period = sample.Period
                        });
                    }
                }

                // The samples of a measurement without classifications are stored under a classification without uid.
                measurement.Samples = measurement.Classifications.FirstOrDefault(c => c.UId == null)?.Samples;
                // This runs after Samples has taken the list, so the samples stay on the
                // measurement while the uid-less entry is dropped. Samples is null when no such
                // entry exists.
                measurement.Classifications.RemoveAll(c => c.UId == null);
                mc.Items.Add(measurement);
            }

            return mc;
        }

        public static MeasurementDb[] ToMeasurementDb(this IEnumerable<Measurement> measurements)
        {
            List<MeasurementDb> measurementDbList = new List<MeasurementDb>();
            foreach (var measurement in measurements)
            {
                MeasurementDb measurementDb = new MeasurementDb()
                {
                    AssociatedAsset = measurement.AssociatedAsset,
                    MeasurementTime = measurement.MeasurementTime,
                    MeasurementType = measurement.Type,
                    MeasurementClassificationsData = new List<MeasurementClassificationDataDb>()
                };

                // A measurement without classifications is stored under one classification with a
                // null uid, which ToMeasurements turns back into Samples. When Classifications is
                // non-empty, measurement.Samples is not stored.
                foreach (var classifiedMeasurement in !measurement.Classifications.IsNullOrEmpty() ? measurement.Classifications : new List<MeasurementClassificationData> { new MeasurementClassificationData { Samples = measurement.Samples } })
                {
                    measurementDb.MeasurementClassificationsData.Add(new MeasurementClassificationDataDb()
                    {
                        Uid = classifiedMeasurement.UId,
                        Samples = new List<SampleDb>()
                    });

                    // Matching by uid sends samples for duplicate uids to the first entry. A
                    // missing Accuracy is stored as its default value.
                    foreach (var sample in classifiedMeasurement.Samples)
                    {
                        measurementDb.MeasurementClassificationsData.
                            Where(measureClass => measureClass.Uid == classifiedMeasurement.UId).First().Samples.Add(new SampleDb()
                            {
                                SampleTime = sample.SampleTime,
                                Accuracy = sample.Accuracy.GetValueOrDefault(),
                                Value = BitConverterExtensions.GetBytes(sample.Value),
                                SampleType = sample.Type.Type,
                                SampleUnitType = sample.Type.Unit,
                                Period = sample.Period
                            }); 
                    }
                }
                measurementDbList.Add(measurementDb);
            }
            return measurementDbList.ToArray();
        }

        /// <summary>
        /// Seconds since the Unix epoch. Local returns the machine's local time instead of UTC.
        /// </summary>
        public static DateTime UnixSecondsToDateTime(int timestamp, bool local = false)
        {
            var dateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(timestamp);
          

            return local ? dateTimeOffset.LocalDateTime : dateTimeOffset.UtcDateTime;
        }

        public static DateTime UnixMillisecondsToDateTime(long timestamp, bool local = false)
        {
            var dateTimeOffset = DateTimeOffset.FromUnixTimeMilliseconds(timestamp);


            return local ? dateTimeOffset.LocalDateTime : dateTimeOffset.UtcDateTime;
        }

        /// <summary>
        /// Drops the sub-second part and treats the value as local time whatever its Kind. It then
        /// subtracts the current zone's UTC offset at that time. Example: 12:00:00.5 at +02:00
        /// gives 10:00:00 UTC.
        /// </summary>
        public static DateTime ToUniversal(this DateTime sampleTime) =>
            DateTime.SpecifyKind(new DateTime(sampleTime.Year, sampleTime.Month, sampleTime.Day, sampleTime.Hour, sampleTime.Minute, sampleTime.Second, DateTimeKind.Local) - TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.SpecifyKind(sampleTime, DateTimeKind.Local)), DateTimeKind.Utc);
    }
}
