/*
 * A generic Entity Framework repository, plus one thin subclass per entity, each holding the
 * NtcipM64AdapterDbContext it is given. Every write goes through Save, which applies the change
 * and then saves, both under a lock on that context. GetAll copies the whole table into memory
 * under the same lock.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Abstractions.Data;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data.Models;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data
{
    /// <summary>
    /// Entity Framework repository. Its callers never await it, so each method does its work at once
    /// (one at a time: the tasks call it from several threads) and returns a finished task.
    /// </summary>
    public class Repository<TEntity> : IRepository<TEntity>
        where TEntity : class
    {
        private readonly NtcipM64AdapterDbContext context;

        public Repository(NtcipM64AdapterDbContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// EF's Update attaches the whole object graph. A child whose key is not yet set is
        /// inserted, and one that has a key is marked modified.
        /// </summary>
        public Task Update(TEntity entity) => Save(() => context.Update(entity));

        public Task Create(TEntity entity) => Save(() => context.Add(entity));

        public Task Create(IEnumerable<TEntity> entities) => Save(() => context.AddRange(entities));

        /// <summary>
        /// Removing a measurement or a command response also deletes its child rows, through the
        /// cascade delete set in the context.
        /// </summary>
        public Task Delete(TEntity entity) => Save(() => context.Remove(entity));

        public Task Delete(IEnumerable<TEntity> entities) => Save(() => context.RemoveRange(entities));

        /// <summary>The stored entities with their child rows, read now.</summary>
        public IQueryable<TEntity> GetAll()
        {
            lock (context)
            {
                // ToList runs the query inside the lock, so callers filter an in-memory copy and
                // their later LINQ never touches the context. Entities set to AutoInclude in the
                // context arrive with their children. An empty table gives an empty queryable.
                return context.Set<TEntity>().ToList().AsQueryable();
            }
        }

        private Task Save(System.Action change)
        {
            // The lock is the context object itself. All repositories built over the same context
            // therefore serialize their reads and writes across every entity type.
            lock (context)
            {
                change();
                // If this throws, the exception reaches the caller directly rather than through
                // the returned task. The tracked changes stay in the context, so the next
                // SaveChanges on that context attempts them again.
                context.SaveChanges();
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Each subclass below only fixes TEntity and passes the context on to the base class.
    /// </summary>
    public class MeasurementDbRepository : Repository<MeasurementDb>
    {
        public MeasurementDbRepository(NtcipM64AdapterDbContext context) : base(context) { }
    }

    public class MeasurementClassificationDbRepository : Repository<MeasurementClassificationDataDb>
    {
        public MeasurementClassificationDbRepository(NtcipM64AdapterDbContext context) : base(context) { }
    }

    public class CommandResponseDbRepository : Repository<CommandResponseDb>
    {
        public CommandResponseDbRepository(NtcipM64AdapterDbContext context) : base(context) { }
    }

    public class DetectorDbRepository : Repository<DetectorDb>
    {
        public DetectorDbRepository(NtcipM64AdapterDbContext context) : base(context) { }
    }

    public class AssetDbRepository : Repository<AssetDb>
    {
        public AssetDbRepository(NtcipM64AdapterDbContext context) : base(context) { }
    }

    public class SensorStatusRepository : Repository<SensorStatus>
    {
        public SensorStatusRepository(NtcipM64AdapterDbContext context) : base(context) { }
    }

    public class AlarmStatusRepository : Repository<AlarmDb>
    {
        public AlarmStatusRepository(NtcipM64AdapterDbContext context) : base(context) { }
    }

    public class CurrentAlarmStatusRepository : Repository<CurrentAlarmDb>
    {
        public CurrentAlarmStatusRepository(NtcipM64AdapterDbContext context) : base(context) { }
    }

    public class DiagnosticStatusRepository : Repository<DiagnosticStatusDb>
    {
        public DiagnosticStatusRepository(NtcipM64AdapterDbContext context) : base(context) { }
    }
}
