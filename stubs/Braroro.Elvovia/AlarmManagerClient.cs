// Stand-in for the maker's alarm manager client (Braroro.Elvovia.TC.Omnia.AlarmManagerClient), which no registry
// serves: keeps the open alarms it was given and sends what it merged to the alarm queue through a broker.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.Messaging;

namespace Braroro.Elvovia.TC.Omnia.AlarmManagerClient
{
    public interface IAlarmManagerClient
    {
        /// <summary>Keeps the alarms with no end time as open, but for one already open for the same asset, code and Details;
        /// drops the ones with an end time; sends what it kept or dropped to <paramref name="queue"/>.</summary>
        void Merge(IEnumerable<Alarm> alarms, string queue);

        /// <summary>The asset's open alarms, each with its end time set to <paramref name="time"/>.</summary>
        IEnumerable<Alarm> GetAlarmsToCloseCurrentOpenedAlarms(string assetUid, DateTime time);
    }

    public class AlarmManagerClient : IAlarmManagerClient
    {
        private readonly ConcurrentDictionary<string, Alarm> opened = new ConcurrentDictionary<string, Alarm>();
        private readonly IMessageBroker messageBroker;

        public AlarmManagerClient(IMessageBroker messageBroker)
        {
            this.messageBroker = messageBroker;
            this.messageBroker.Name = nameof(AlarmManagerClient);
        }

        public void Merge(IEnumerable<Alarm> alarms, string queue)
        {
            var merged = new List<Alarm>();
            foreach (var alarm in alarms ?? Enumerable.Empty<Alarm>())
            {
                if (alarm.EndTime != null) opened.TryRemove(alarm.Uid, out _);
                else if (opened.Values.Any(a => a.AssociatedAsset == alarm.AssociatedAsset && a.Code == alarm.Code
                    && a.GetParameter<string>("Details") == alarm.GetParameter<string>("Details"))) continue;
                else opened[alarm.Uid] = alarm;
                merged.Add(alarm);
            }
            if (merged.Count > 0) messageBroker.Send(queue, merged);
        }

        public IEnumerable<Alarm> GetAlarmsToCloseCurrentOpenedAlarms(string assetUid, DateTime time) =>
            opened.Values.Where(a => a.AssociatedAsset == assetUid).Select(a => new Alarm
            {
                Uid = a.Uid,
                AssociatedAsset = a.AssociatedAsset,
                Code = a.Code,
                Description = a.Description,
                StartTime = a.StartTime,
                EndTime = time,
                ExternalId = a.ExternalId,
                Parameters = a.Parameters,
            }).ToList();
    }
}
