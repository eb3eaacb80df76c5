/*
 * Answers incoming command messages by querying each command's asset over an SNMP client and
 * publishing the results to an outgoing queue. Responses that cannot be published stay in an
 * in-memory buffer. A store timer moves that buffer into the repository, and a recovery timer
 * reads it back from the repository and resends it. The repository is the only hand-off between
 * the receive path and the recovery path. Derived classes supply the per-command query through
 * CreateResponse.
 */
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.Messaging;
using Braroro.Elvovia.TC.Libs.StatusMap;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Abstractions.Data;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data.Models;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks.Logic;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks
{
    /// <summary>
    /// Hosted service that wires the two timers and the broker subscription at start and tears down
    /// the broker on dispose.
    /// </summary>
    public abstract class CommandResponseTaskBase : HostedServiceBase
    {
        /// <summary>
        /// Used only by TryToSend, so that a recovery pass is skipped while another one is still
        /// running.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// Responses whose send failed, held until the next store tick writes them to the
        /// repository. Access is guarded by locking the list itself.
        /// </summary>
        private readonly List<CommandResponse> commandResponseToStore = new List<CommandResponse>();

        Libs.Abstractions.Util.ITimer timerStore;
        Libs.Abstractions.Util.ITimer timerSend;

        private readonly IStatusMap statusMap;
        private readonly IConnectionConfig connectionConfig;
        private readonly IDependencyResolver dependencyResolver;
        private readonly IMessageBroker messageBroker;
        private readonly ICommandResponseTaskConfig config;
        private readonly IRepository<CommandResponseDb> repository;

        /// <summary>
        /// Runs one command against an asset. Returning Unknown with a null parameter means "no
        /// answer", and MessageReceived then drops the command.
        /// </summary>
        protected abstract (ResponseStatusType status, Parameter response) CreateResponse(CommandType type, List<Parameter> parameters, ISnmpLextmClientNtcip snmpClient);

        protected CommandResponseTaskBase(IStatusMap statusMap,
                                          IConnectionConfig connectionConfig,
                                          IDependencyResolver dependencyResolver,
                                          IMessageBroker messageBroker,
                                          ICommandResponseTaskConfig config,
                                          IRepository<CommandResponseDb> repository)
        {
            this.statusMap = statusMap ?? throw new ArgumentNullException(nameof(statusMap));
            this.connectionConfig = connectionConfig ?? throw new ArgumentNullException(nameof(connectionConfig));
            this.dependencyResolver = dependencyResolver ?? throw new ArgumentNullException(nameof(dependencyResolver));
            this.messageBroker = messageBroker ?? throw new ArgumentNullException(nameof(messageBroker));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        /// <summary>
        /// When the task is disabled, nothing is started: no timers and no subscription.
        /// </summary>
        protected override Task ExecuteAsync(CancellationToken cancellationToken)
        {
            if (!config.Enabled)
            {
                return Task.CompletedTask;
            }

            // The configured intervals are multiplied by 1000 before reaching the timer factory,
            // so 30 is passed as 30000.
            timerStore = TimerFactory.CreateInstance(StoreCommandResponse, config.StoreTimerInterval * 1000, "StoreCommandResponse");
            timerStore.Start();
            timerSend = TimerFactory.CreateInstance(TryToSend, config.RecoveryTimerInterval * 1000, "RecoveryCommandResponse");
            timerSend.Start();

            // Without an incoming queue the timers still run, so stored responses are retried even
            // though no new commands arrive.
            if (!string.IsNullOrEmpty(config.IncomingQueue))
            {
                messageBroker.Name = GetType().Name;
                messageBroker.MessageReceived += MessageReceived;
                messageBroker.Subscribe(config.IncomingQueue);
            }
            return Task.CompletedTask;
        }

        private void MessageReceived(object sender, MessageEventArgs e)
        {
            // Any message that is not a non-empty command collection is ignored without logging.
            if (!(e.Message is CommandCollection commandCollection) || commandCollection.Items == null || commandCollection.Items.Count == 0) return;
            Logger.Info("Command message has been received.");

            List<CommandResponse> commandResponses = new List<CommandResponse>();
            foreach (Command command in commandCollection)
            {
                try
                {
                    // Each command gets its own client built from its asset's connection settings.
                    // Because the whole body sits in the try block, one failing asset is logged
                    // and skipped while the remaining commands are still processed.
                    var assetConnectionConfig = statusMap.Asset.Get(command.AssociatedAsset).GetAssetConnection(connectionConfig);
                    var client = dependencyResolver.ResolveSnmpClientNtcip(assetConnectionConfig);

                    client.CreateRequest();

                    var response = CreateResponse(command.Type, command.Parameters, client);

                    // Keeps a response if either its status is known or it carries a parameter.
                    if (response.status != ResponseStatusType.Unknown || response.response != null)
                    {
                        // The second argument is passed as null.
                        commandResponses.Add(new CommandResponse(command.UId, null, response.status, response.response));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warn($"Error creating response for asset {command.UId}, command {command.Type}. {ex.Message}");
                }
            }

            if (commandResponses.Count > 0)
            {
                // All responses from one message are sent together as a single collection.
                SendOrStoreCommandResponse(commandResponses);
            }
        }

        private void SendOrStoreCommandResponse(List<CommandResponse> responses)
        {
            Logger.Info("Sending assets on " + config.OutcomingQueue + " queue.");
            try
            {
                // Both a false return and an exception route the batch into the in-memory buffer,
                // so no response is dropped at this point.
                if (!messageBroker.Send(config.OutcomingQueue, new CommandResponseCollection(responses)))
                {
                    Logger.Info("Error sending assets. Storing for future send.");
                    lock (commandResponseToStore) commandResponseToStore.AddRange(responses);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("Error sending command response. Storing for future send.", ex);
                lock (commandResponseToStore) commandResponseToStore.AddRange(responses);
            }
        }

        /// <summary>
        /// Writes the buffer under the configured source and then clears it. Both steps happen
        /// under the same lock, so responses added during the write are not lost by the clear.
        /// </summary>
        private void StoreCommandResponse(object sender)
        {
            Logger.Info("Saving Command Response into DB.");
            lock (commandResponseToStore)
            {
                repository.Store(commandResponseToStore, config.Source);
                commandResponseToStore.Clear();
            }
        }

        private void TryToSend(object sender)
        {
            // TryEnter makes an overlapping tick return at once instead of waiting.
            bool lockAcquired = Monitor.TryEnter(locker);
            if (!lockAcquired)
            {
                return;
            }
            try
            {
                var responseToSend = repository.Get(config.Source);
                if (responseToSend.Count == 0)
                {
                    return;
                }

                Logger.Info("Send stored command response.");

                // The whole stored set goes out as one message. Rows are deleted only after a
                // successful send, so a failure leaves them for the next tick.
                bool sent = messageBroker.Send(config.OutcomingQueue, new CommandResponseCollection(responseToSend.ToCommandResponses()));
                if (sent)
                {
                    Logger.Info("Command responses stored send. Deleting from DB.");
                    repository.Delete(responseToSend);
                }
                else
                {
                    Logger.Warn("Command responses don't send.");
                }
                // Returning here still runs the finally block, which releases the lock.
                return;
            }
            catch (Exception ex)
            {
                Logger.Error("Error on send stored command responses", ex);
            }
            finally
            {
                Monitor.Exit(locker);
            }
        }

        /// <summary>
        /// A null result gives NotExecutable. A boolean true gives Executed with the boolean value,
        /// and false gives NotExecutable. For any other type the bool cast throws, so a result of
        /// 42 ends up Executed with a parameter holding 42.
        /// </summary>
        protected static (ResponseStatusType, Parameter) NewResponse(string key, dynamic result)
        {
            if (result == null)
            {
                return new(ResponseStatusType.NotExecutable, null);
            }
            else
            {
                try
                {
                    if ((bool)result)
                    {
                        return new(ResponseStatusType.Executed, new Parameter(key, (bool)result));
                    }
                    else
                    {
                        return new(ResponseStatusType.NotExecutable, null);
                    }
                }
                catch
                {
                    return new(ResponseStatusType.Executed, new Parameter(key, result));
                }
            }

        }

        /// <summary>
        /// Disposes the broker along with the service when managed disposal is requested.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                messageBroker?.Dispose();
            }
        }
    }
}
