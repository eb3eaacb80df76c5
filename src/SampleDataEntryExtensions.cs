/*
 * Converts traffic detector entries into lists of three samples (vehicle count, occupancy and
 * average speed) that share one sample time and period. The single-entry ToSamples tags each
 * sample with the entry's ZoneClass, and ToMeasurementClassification wraps that list together with
 * a uid. The collection overload builds the same three samples from totals computed by GetVolume,
 * GetOccupancy and GetAvgSpeed. A reading of -1 means missing: the single-entry path turns it into
 * a null value, while the aggregates leave it out or count it as zero. Occupancy and speed
 * readings are divided by ten before use.
 */
using Braroro.Elvovia.TC.Libs.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;
using MMIQTDataModels = Braroro.Elvovia.TC.Libs.DataModels;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter
{
    internal static class SampleDataEntryExtensions
    {
        /// <summary>
        /// Returns samples in a fixed order: count, occupancy, speed. Volume is used as is,
        /// occupancy is divided by ten without rounding, and speed is divided by ten and then
        /// rounded to a whole number. For example, Volume 12, Occupancy 125 and Speed 487 give 12,
        /// 12.5 and 49. Math.Round uses banker's rounding, so a speed of 485 gives 48, not 49.
        /// </summary>
        public static List<Sample> ToSamples(this SampleDataEntry sampleData, DateTime sampleTime, int period)
        {
            var samples = new List<Sample> {
                                new Sample
                                {
                                    // The three samples hold the same time, period, accuracy of
                                    // 100 and ZoneClass parameter; only the value and the type
                                    // differ.
                                    SampleTime = sampleTime,
                                    Value = sampleData.Volume != -1 ? (double)sampleData.Volume : (double?)null,
                                    Period =period,
                                    Type = new SampleTypeInfo(SampleType.VehicleCount, SampleUnitType.Vehicles),
                                    Accuracy = 100,
                                    Parameters = new List<Parameter>
                                    {
                                        new Parameter
                                        {
                                            Key = "ZoneClass",
                                            Value = sampleData.ZoneClass
                                        }
                                    }
                                },
                                new Sample
                                {
                                    SampleTime = sampleTime,
                                    Value = sampleData.Occupancy != -1 ? (double)sampleData.Occupancy/10 : (double?)null,
                                    Period = period,
                                    Type = new SampleTypeInfo(SampleType.Occupancy, SampleUnitType.Percents),
                                    Accuracy = 100,
                                    Parameters = new List<Parameter>
                                    {
                                        new Parameter
                                        {
                                            Key = "ZoneClass",
                                            Value = sampleData.ZoneClass
                                        }
                                    }
                                },
                                new Sample
                                {
                                    SampleTime = sampleTime,
                                    Value = sampleData.Speed != -1 ? Math.Round((float)sampleData.Speed/10) : (double?)null,
                                    Period = period,
                                    Type = new SampleTypeInfo(SampleType.AvgSpeed, SampleUnitType.KilometerPerHour),
                                    Accuracy = 100,
                                    Parameters = new List<Parameter>
                                    {
                                        new Parameter
                                        {
                                            Key = "ZoneClass",
                                            Value = sampleData.ZoneClass
                                        }
                                    }
                                }
                            };
            return samples;
        }

        /// <summary>
        /// Builds the sample list with the single-entry ToSamples, so missing readings appear as
        /// null values inside the classification.
        /// </summary>
        public static MMIQTDataModels.MeasurementClassificationData ToMeasurementClassification(this SampleDataEntry sample, string uid, DateTime sampleTime,  int period)
        {
            var measurementClassification = new MMIQTDataModels.MeasurementClassificationData
            {
                UId = uid,
                Samples = ToSamples(sample, sampleTime, period)
            };
            return measurementClassification;
        }

        /// <summary>
        /// Unlike the single-entry overload, these samples carry no ZoneClass parameter, and
        /// occupancy is typed DetectorOccupancy. An empty input gives a count of 0, an occupancy of
        /// 0 and a null speed.
        /// </summary>
        public static List<Sample> ToSamples(this IEnumerable<SampleDataEntry> sampleDatas, DateTime sampleTime, int period)
        {
            var samples = new List<Sample> { new Sample
                                {
                                    SampleTime = sampleTime,
                                    Value = sampleDatas.GetVolume(),
                                    Period = period,
                                    Type = new SampleTypeInfo(SampleType.VehicleCount, SampleUnitType.Vehicles),
                                    Accuracy = 100
                                },
                                new Sample
                                {
                                    SampleTime = sampleTime,
                                    Value = sampleDatas.GetOccupancy(),
                                    Period = period,
                                    Type = new SampleTypeInfo(SampleType.DetectorOccupancy, SampleUnitType.Percents),
                                    Accuracy = 100
                                },
                                new Sample
                                {
                                    SampleTime = sampleTime,
                                    Value = sampleDatas.GetAvgSpeed(),
                                    Period = period,
                                    Type = new SampleTypeInfo(SampleType.AvgSpeed, SampleUnitType.KilometerPerHour),
                                    Accuracy = 100
                                }};
            return samples;
        }

        public static int GetVolume(this IEnumerable<SampleDataEntry> samples)
        {
            // Entries with Volume -1 are skipped, so an empty or all-missing input gives 0 rather
            // than null. LINQ's int Sum is checked and throws OverflowException if the total
            // exceeds int range.
            return samples.Where(a => a.Volume != -1).Sum(a => a.Volume);
        }

        public static double GetOccupancy(this IEnumerable<SampleDataEntry> samples)
        {
            // Missing occupancy counts as zero. For example, 125, -1 and 80 sum to 205, which
            // comes out as 20.5.
            var sum = samples.Sum(a => a.Occupancy != -1 ? a.Occupancy : 0);
            return Convert.ToDouble(Math.Round((decimal)sum) / 10);
        }

        public static double? GetAvgSpeed(this IEnumerable<SampleDataEntry> samples)
        {
            // The two arrays line up by index. Speed is zeroed when missing, and volume is zeroed
            // when either volume or speed is missing, so such entries add no weight to the
            // average.
            var speedArray = samples.Select(a => a.Speed != -1 ? a.Speed : 0).ToArray();
            var volumeArray = samples.Select(a => a.Volume != -1 && a.Speed != -1 ? a.Volume : 0).ToArray();

            var volumeSum = volumeArray.Sum();

            // With no entry having both a volume and a speed, there is nothing to weight, so the
            // average is null instead of a division by zero.
            if(volumeSum == 0)
            {
                return null;
            }

            var sumSpeed = 0;

            for (var i = 0; i < speedArray.Length; i++)
            {
                // Each speed is divided by ten, rounded to a whole number, then multiplied by its
                // volume. For example, speeds 487 and 520 with volumes 10 and 5 give 49×10 + 52×5
                // = 750.
                sumSpeed += (int)Math.Round((float)speedArray[i] / 10) * volumeArray[i];
            }

            // Continuing the example, 750 divided by the volume sum of 15 gives an average of
            // 50.0.
            var result = (double)sumSpeed / volumeSum;

            // A result of zero or below is reported as null; otherwise it is rounded to two
            // decimals.
            return result > 0 ? Math.Round(result, 2) : null as double?;
        }
    }
}
