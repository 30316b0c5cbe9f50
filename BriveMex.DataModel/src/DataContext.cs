/*
 * An Entity Framework Core context that maps the application's entities and configures their keys,
 * relationships, delete rules, column types and sequences, with some steps applied only when the
 * provider is SQL Server. It also keeps a process-wide registry of live contexts. The constructor
 * adds each instance to the registry under a shared lock, and Dispose removes it. In between,
 * GetActiveContext can find which context is tracking a given entity object.
 */
using Common.DataModel;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.Logging;
using Common.DataModel.Helpers;
using Microsoft.EntityFrameworkCore.Metadata;
using Toolbelt.ComponentModel.DataAnnotations;

namespace BriveMex.DataModel
{
  public class DataContext : BaseDataContext
  {
    /// <summary>
    /// Only the parameterless constructor uses this connection string.
    /// </summary>
    private const string MigrationDatabaseConnectionString =
        @"Data Source=dbserver.example;Initial Catalog=BriveMexMigration;Trusted_Connection=True;MultipleActiveResultSets=True;Connection Timeout=5";

    private readonly ILoggerFactory _loggerFactory;

    /// <summary>
    /// Static, so one lock guards the registry for every context in the process.
    /// </summary>
    private static object _contextLock = new object();
    /// <summary>
    /// Holds every constructed context until Dispose is called on it, in registration order.
    /// </summary>
    private static readonly List<DataContext> _activeContexts = new List<DataContext>();

    public virtual DbSet<Entities.Tag> Tag { get; set; }
    public virtual DbSet<Entities.Apartment> Apartment { get; set; }
    public virtual DbSet<Entities.Project> Project { get; set; }
    public virtual DbSet<Entities.Settings> Settings { get; set; }
    public virtual DbSet<Entities.User> User { get; set; }
    public virtual DbSet<Entities.CustomField> CustomField { get; set; }
    public virtual DbSet<Entities.FusionCustomField> FusionCustomField { get; set; }
    public virtual DbSet<Entities.FileData> FileData { get; set; }
    public virtual DbSet<Entities.ReportTemplate> ReportTemplate { get; set; }
    public virtual DbSet<Entities.PricingColumn> PricingColumn { get; set; }
    public virtual DbSet<Entities.Supplier> Supplier { get; set; }
    public virtual DbSet<Models.NumberSequence> NumberSequence { get; set; }
    public virtual DbSet<Models.SequenceInfo> SequenceInfo { get; set; }
    public virtual DbSet<Models.OldMigrationHistory> OldMigrationHistory { get; set; }
    public virtual DbSet<Entities.ShortageOrder> ShortageOrder { get; set; }
    public virtual DbSet<Entities.Message> Message { get; set; }
    public virtual DbSet<Entities.EventHistory> EventHistory { get; set; }
    public virtual DbSet<Entities.SelfDelivery> SelfDelivery { get; set; }
    public virtual DbSet<Entities.SelfDeliveryItem> SelfDeliveryItem { get; set; }
    public virtual DbSet<Entities.SelfDeliveryItemCheck> SelfDeliveryItemCheck { get; set; }

    /// <summary>
    /// Builds SQL Server options from the fixed connection string and passes no log delegate and no
    /// logger factory.
    /// </summary>
    public DataContext()
        : this(new DbContextOptionsBuilder<DataContext>().UseSqlServer(MigrationDatabaseConnectionString).Options, null, null)
    {
    }

    /// <summary>
    /// Every context built through either constructor is added to the registry before it can be
    /// used. startTransaction goes straight to the base class.
    /// </summary>
    public DataContext(
        DbContextOptions dbContextOptions,
        DataContext.WriteToLog log,
        ILoggerFactory loggerFactory,
        bool startTransaction = false) : base(dbContextOptions, log, startTransaction)
    {
      // Navigation properties are not loaded on first access, so queries must Include what they
      // need.
      ChangeTracker.LazyLoadingEnabled = false;
      _loggerFactory = loggerFactory;

      // Contexts may be created on several threads at once, and List<T> is not thread-safe, so the
      // add runs under the shared lock.
      lock (_contextLock)
      {
        _activeContexts.Add(this);
      }
    }

    /// <summary>
    /// Options come only from the constructor. The empty override also keeps any base-class
    /// OnConfiguring from running.
    /// </summary>
    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
    }

    protected override void OnModelCreating(
      ModelBuilder builder)
    {
      // SQL Server keeps its schema and column types; the MySQL path builds its own.
      var isSqlServer = Database.IsSqlServer();
      // Tables without an explicit schema go to dbo on SQL Server. Other providers keep their own
      // default.
      if (isSqlServer)
        builder.HasDefaultSchema("dbo");

      // Link tables get composite primary keys made of both foreign keys, so a pair can be stored
      // only once.
      builder
       .Entity<Entities.ColorSelectionValueColorLink>(
          entity => { entity.HasKey(x => new { x.Color_Id, x.SelectionValueColorLink_Id }); });

      builder.Entity<Entities.DesignImage>()
        .HasKey(x => new { x.DesignId, x.ImageId });

      builder.Entity<Entities.TagDesign>()
        .HasKey(x => new { x.Tag_Id, x.Design_Id });

      // Creates model indexes from the index attributes on entity properties.
      builder.BuildIndexesFromAnnotations();

      // https://docs.microsoft.com/en-us/ef/core/modeling/relationships#multiple-cascade-paths
      builder.Entity<Entities.Design>()
       .HasOne(u => u.RomFile)
       .WithMany(x => x.DesignsWithRomFiles)
       .HasForeignKey(x => x.RomFileId);

      // Deleting a pricing group also deletes its pricing rows.
      builder.Entity<Entities.PricingRow>()
        .HasOne(x => x.PricingGroup)
        .WithMany(x => x.PricingRows)
        .OnDelete(DeleteBehavior.Cascade);
      // Precision 29 with scale 20 leaves nine digits before the point for each percentage.
      EntityFrameworkExtensions.HasPrecision(builder.Entity<Entities.PricingRow>().Property(x => x.PurchaseDiscountPercent), 29, 20);
      EntityFrameworkExtensions.HasPrecision(builder.Entity<Entities.PricingRow>().Property(x => x.GrossProfitPercent), 29, 20);

      // default sql server datetime doesn't support time zones! 
      // must be changed to datetime2
      var datetimeProperties = builder.Model
        .GetEntityTypes()
        .SelectMany(t => t.GetProperties())
        .Where(p => p.ClrType == typeof(DateTime) || p.ClrType == typeof(DateTime?));
      foreach (var property in
        datetimeProperties)
      {
        // Only properties with no column type yet get datetime2, so explicitly typed columns are
        // kept.
        if (isSqlServer && property.GetColumnType() == null) property.SetColumnType("datetime2");
      }

      builder.Entity<Entities.Project>().Property(x => x.IsActive).HasDefaultValue(true);

      // ******************* fusion

      builder.Entity<Entities.FusionCatalogue>()
        .HasMany(x => x.Catalogues)
        .WithOne(x => x.UniqueCatalogue)
        .OnDelete(DeleteBehavior.Restrict);

      // With Restrict, deleting a catalogue version that still has selection types or unit types
      // fails instead of removing them.
      builder.Entity<Entities.FusionCatalogueVersion>()
        .HasMany(x => x.FusionSelectionTypes)
        .WithOne(x => x.FusionCatalogue)
        .OnDelete(DeleteBehavior.Restrict);

      builder.Entity<Entities.FusionCatalogueVersion>()
        .HasMany(x => x.UnitTypes)
        .WithOne(x => x.FusionCatalogue)
        .OnDelete(DeleteBehavior.Restrict);

      // These two relationships and the ones after them also use Restrict, so the dependents must
      // be removed or reassigned before their principal can be deleted.
      builder.Entity<Entities.SelectionType>()
          .HasMany(x => x.UnitTypes)
          .WithOne(x => x.PricingType)
          .OnDelete(DeleteBehavior.Restrict);

      builder.Entity<Entities.SelectionType>()
          .HasMany(x => x.SelectionValues)
          .WithOne(x => x.SelectionType)
          .OnDelete(DeleteBehavior.Restrict);

      // SelectionValue links refer to SelectionValue twice, once as Source and once as Target.
      // Restrict on both keeps a delete from cascading along either path.
      builder.Entity<Entities.SelectionValue>()
        .HasMany(x => x.Links)
        .WithOne(x => x.Source)
        .OnDelete(DeleteBehavior.Restrict);

      builder.Entity<Entities.SelectionValue>()
        .HasMany(x => x.LinksTarget)
        .WithOne(x => x.Target)
        .OnDelete(DeleteBehavior.Restrict);

      builder.Entity<Entities.SelectionValue>()
        .HasMany(x => x.ColorLinks)
        .WithOne(x => x.SelectionValue)
        .OnDelete(DeleteBehavior.Restrict);

      builder.Entity<Entities.SelectionValue>()
        .HasMany(x => x.SelectedSelectionValues)
        .WithOne(x => x.Value)
        .OnDelete(DeleteBehavior.Restrict);

      // ********************* Project

      builder.Entity<Entities.ProjectState>()
        .HasMany(x => x.Projects)
        .WithOne(x => x.State)
        .OnDelete(DeleteBehavior.Restrict);

      // A project that still has variable values, deliveries, style collections, orders or houses
      // cannot be deleted until those rows are removed.
      builder.Entity<Entities.Project>()
        .HasMany(x => x.VariableValue)
        .WithOne(x => x.Project)
        .OnDelete(DeleteBehavior.Restrict);

      builder.Entity<Entities.Project>()
        .HasMany(x => x.Deliveries)
        .WithOne(x => x.Project)
        .OnDelete(DeleteBehavior.Restrict);

      builder.Entity<Entities.Project>()
        .HasMany(x => x.StyleCollections)
        .WithOne(x => x.Project)
        .OnDelete(DeleteBehavior.Restrict);

      builder.Entity<Entities.Project>()
        .HasMany(x => x.Orders)
        .WithOne(x => x.Project)
        .OnDelete(DeleteBehavior.Restrict);

      builder.Entity<Entities.Project>()
        .HasMany(x => x.Houses)
        .WithOne(x => x.Project)
        .OnDelete(DeleteBehavior.Restrict);

      // An address is always present, as with the old model's complex types: columns that are all
      // NULL load as an empty Address, which can then be filled.
      builder.Entity<Entities.Customer>().Navigation(x => x.Address).IsRequired();
      builder.Entity<Entities.CustomerUnit>().Navigation(x => x.Address).IsRequired();
      builder.Entity<Entities.House>().Navigation(x => x.Address).IsRequired();
      builder.Entity<Entities.Project>().Navigation(x => x.Address).IsRequired();

      // These keyless types are mapped to no table or view, so migrations create nothing for them
      // and their rows can only come from raw SQL queries.
      builder.Entity<Models.NumberSequence>().HasNoKey().ToView(null);
      builder.Entity<Models.SequenceInfo>().HasNoKey().ToView(null);
      builder.Entity<Models.OldMigrationHistory>().HasNoKey().ToView(null);

      // The number series that Project and Order draw from (NEXT VALUE FOR ... as int).
      if (isSqlServer)
      {
        // The sequences are declared only for SQL Server, so other providers get no sequence
        // objects.
        builder.HasSequence<int>("ProjectNrSequence");
        builder.HasSequence<int>("OrderNrSequence");
      }

      var decimalProperties = builder.Model
        .GetEntityTypes()
        .SelectMany(t => t.GetProperties())
        .Where(p => p.ClrType == typeof(decimal) || p.ClrType == typeof(decimal?));
      foreach (var property in
        decimalProperties)
      {
        // This runs for every provider and keeps any column type set earlier. decimal(19,4) holds
        // 15 digits before the point and 4 after.
        if (property.GetColumnType() == null)
          property.SetColumnType("decimal(19,4)");
      }
    }

    /// <summary>
    /// Returns the first registered context whose change tracker holds this exact instance, or null
    /// if none does. Calling Entries() runs change detection on each context it checks, so the cost
    /// grows with both the number of contexts and the number of entities each one tracks.
    /// </summary>
    internal static DataContext GetActiveContext<TEntity>(
      Entities.ExtendedEntityBase<TEntity> entity) where TEntity : Common.DataModel.Models.EntityBase
    {
      lock (_contextLock)
      {
        foreach (var ctx in _activeContexts)
        {
          // The cast to object forces a reference comparison, so an equal but separate copy of the
          // entity does not match.
          if (ctx.ChangeTracker.Entries().Any(x => x.Entity == (object)entity)) return ctx;
        }
      }

      return null;
    }

    /// <summary>
    /// The context leaves the registry before the base dispose runs, so GetActiveContext cannot
    /// return a context that is being torn down.
    /// </summary>
    public override void Dispose()
    {
      lock (_contextLock)
      {
        _activeContexts.Remove(this);
      }

      base.Dispose();
    }
  }
}
