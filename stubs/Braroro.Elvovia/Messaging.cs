// Stand-in for the maker's framework (Braroro.Elvovia.TC.Libs.Messaging), which no registry serves: a message broker
// over a folder per queue, under the folder named by the setting MessageBroker:Folder. A message is one JSON file.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Json.Newtonsoft;
using Microsoft.Extensions.Configuration;

namespace Braroro.Elvovia.TC.Libs.Messaging
{
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(object message)
        {
            Message = message;
        }

        public object Message { get; }
    }

    public interface IMessageBroker : IDisposable
    {
        string Name { get; set; }

        event EventHandler<MessageEventArgs> MessageReceived;

        /// <summary>Writes the message to the queue; false when it can't be written.</summary>
        bool Send(string queue, object message);

        /// <summary>Raises <see cref="MessageReceived"/> for each message of the queue, oldest first, taking it off the queue.</summary>
        void Subscribe(string queue);
    }

    public class FolderMessageBroker : IMessageBroker
    {
        private const int PollMilliseconds = 500;
        private readonly string folder;
        private Timer poller;

        public FolderMessageBroker(IConfiguration configuration)
        {
            folder = configuration["MessageBroker:Folder"] ?? "queues";
        }

        public string Name { get; set; }

        public event EventHandler<MessageEventArgs> MessageReceived;

        public bool Send(string queue, object message)
        {
            try
            {
                var directory = Directory.CreateDirectory(Path.Combine(folder, queue)).FullName;
                var name = $"{DateTime.UtcNow:yyyyMMddHHmmssfffffff}-{Guid.NewGuid():N}";
                var temporary = Path.Combine(directory, name + ".tmp");
                File.WriteAllText(temporary, NewtonsoftJsonSerializer.ToMessage(message));
                File.Move(temporary, Path.Combine(directory, name + ".json"));
                return true;
            }
            catch (Exception e)
            {
                Logger.Warn($"Broker {Name}: can't send to {queue}: {e.Message}");
                return false;
            }
        }

        public void Subscribe(string queue)
        {
            var directory = Path.Combine(folder, queue);
            Directory.CreateDirectory(directory);
            poller = new Timer(_ => Deliver(directory, queue), null, 0, Timeout.Infinite);
        }

        private void Deliver(string directory, string queue)
        {
            try
            {
                foreach (var file in new DirectoryInfo(directory).GetFiles("*.json").OrderBy(f => f.LastWriteTimeUtc).ThenBy(f => f.Name))
                {
                    try
                    {
                        var json = File.ReadAllText(file.FullName);
                        file.Delete();
                        MessageReceived?.Invoke(this, new MessageEventArgs(NewtonsoftJsonSerializer.FromMessage(json)));
                    }
                    catch (Exception e)
                    {
                        Logger.Error($"Broker {Name}: message {file.Name} of {queue} failed: {e.Message}", e);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error($"Broker {Name}: can't read {queue}: {e.Message}", e);
            }
            try
            {
                poller?.Change(PollMilliseconds, Timeout.Infinite);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            poller?.Dispose();
            poller = null;
        }
    }
}
