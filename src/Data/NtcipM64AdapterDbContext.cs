/*
 * Entity Framework Core model for the rows the adapter keeps: pending measurements and command
 * responses with their children, plus several tables that hold only an id. The constructor stores
 * the connection string before it calls EnsureCreated, and that call is what runs OnConfiguring,
 * so this order is required. OnModelCreating sets up the parent-child links and which children
 * load with their parents.
 */
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data
{
    /// <summary>The adapter's SQLite database (connection string NtcipM64Adapter of the settings); creates its tables if missing.</summary>
    public class NtcipM64AdapterDbContext : DbContext
    {
        private readonly string connectionString;

        public NtcipM64AdapterDbContext(IConfiguration configuration)
        {
            // Must run before the next line. EnsureCreated makes EF configure the context, and
            // OnConfiguring reads this field; if the field were still unset, UseSqlite would be
            // given null.
            connectionString = configuration.GetConnectionString("NtcipM64Adapter");
            // Runs on every construction. It creates the database and tables only when the
            // database does not exist; it does not alter an existing file, so changes to the model
            // do not reach a database that is already there.
            Database.EnsureCreated();
        }

        public DbSet<MeasurementDb> Measurements { get; set; }

        public DbSet<CommandResponseDb> CommandResponses { get; set; }

        public DbSet<DetectorDb> Detectors { get; set; }

        public DbSet<AssetDb> Assets { get; set; }

        public DbSet<SensorStatus> SensorStatuses { get; set; }

        public DbSet<AlarmDb> Alarms { get; set; }

        public DbSet<CurrentAlarmDb> CurrentAlarms { get; set; }

        public DbSet<DiagnosticStatusDb> DiagnosticStatuses { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder) => optionsBuilder.UseSqlite(connectionString);

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Child rows are loaded with their parents and deleted with them.
            modelBuilder.Entity<MeasurementDb>().HasMany(m => m.MeasurementClassificationsData).WithOne().OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<MeasurementDb>().Navigation(m => m.MeasurementClassificationsData).AutoInclude();
            // WithOne() without a navigation makes EF keep the parent's key in a shadow
            // foreign-key column on the child table.
            modelBuilder.Entity<MeasurementClassificationDataDb>().HasMany(c => c.Samples).WithOne().OnDelete(DeleteBehavior.Cascade);
            // Together with the AutoInclude on measurements, a query on MeasurementDb brings its
            // classifications and, through them, each classification's samples.
            modelBuilder.Entity<MeasurementClassificationDataDb>().Navigation(c => c.Samples).AutoInclude();
            modelBuilder.Entity<CommandResponseDb>().HasMany(c => c.Parameters).WithOne().OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<CommandResponseDb>().Navigation(c => c.Parameters).AutoInclude();
        }
    }
}
