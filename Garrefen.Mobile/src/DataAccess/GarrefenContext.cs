/*
 * Sets up the app's Entity Framework Core context over a local SQLite file. When the context is
 * configured, it runs any SQLite setup the current platform needs and gets the file path from a
 * platform IFileHelper through Xamarin DependencyService. Model building stores DateTimeOffset
 * properties as binary for SQLite, then applies one configuration class per entity. PodcastDto is
 * registered with no key and no table, so PodcastDtoPreSql can map raw SQL rows to it.
 */
using Garrefen.Dto.Entity;
using Garrefen.Mobile.DataAccess.Configurations;
using Garrefen.Mobile.Interfaces;
using Garrefen.Mobile.Model.Entity;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using Xamarin.Forms;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Garrefen.Mobile.DataAccess
{
    public class GarrefenContext : DbContext, IGarrefenContext
    {
        /// <summary>
        /// File name only; GetLocalFilePath turns it into a full path on the device.
        /// </summary>
        const string _databaseName = "Herennow.db";
        public DbSet<AchievementType> AchievementType { get; set; }
        public DbSet<Promotion> Promotion { get; set; }
        public DbSet<Podcast> Podcast { get; set; }
        public DbSet<PodcastData> PodcastData { get; set; }
        public DbSet<PodcastGroup> PodcastGroup { get; set; }
        public DbSet<User> User { get; set; }
        public DbSet<UserAchievement> UserAchievement { get; set; }
        public DbSet<UserFavorite> UserFavorite { get; set; }
        public DbSet<UserSetting> UserSetting { get; set; }
        public DbSet<UserStatistic> UserStatistic { get; set; }
        public DbSet<Thumbnail> Thumbnail { get; set; }
        public DbSet<SubscriptionPlan> SubscriptionPlan { get; set; }


        /// <summary>
        /// Takes no options, so the provider and the file path come only from OnConfiguring.
        /// </summary>
        public GarrefenContext()
        {
        }

        /// <summary>
        /// Runs the given SQL as is and reads its rows as podcast DTOs; the DTO has no table of
        /// its own.
        /// </summary>
        public IQueryable<PodcastDto> PodcastDtoPreSql(string sql)
        {
            return Set<PodcastDto>().FromSqlRaw(sql);
        }

        /// <summary>
        /// Android and UWP need no extra call, and iOS initializes SQLitePCL's bundled provider
        /// before UseSqlite. Any other platform throws, so the context cannot open a database
        /// there.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                case Device.UWP:
                    break;
                case Device.iOS:
                    SQLitePCL.Batteries_V2.Init();
                    break;
                default:
                    throw new NotImplementedException("Platform not supported");
            }
            // The platform project must register an IFileHelper with DependencyService for this
            // lookup to return one.
            var fileHelper = DependencyService.Get<IFileHelper>();
            var databasePath = fileHelper.GetLocalFilePath(_databaseName);
            optionsBuilder.UseSqlite($"Filename={databasePath}");
        }


        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            // On SQLite, each DateTimeOffset property is stored as a long through
            // DateTimeOffsetToBinaryConverter, so the values can be compared and sorted in
            // queries. Only properties declared exactly as DateTimeOffset match, because
            // DateTimeOffset? is a different type.
            if (Database.ProviderName == "Microsoft.EntityFrameworkCore.Sqlite")
            {
                foreach (var entityType in modelBuilder.Model.GetEntityTypes())
                {
                    var properties = entityType.ClrType.GetProperties().Where(p => p.PropertyType == typeof(DateTimeOffset));
                    foreach (var property in properties)
                    {
                        modelBuilder
                             .Entity(entityType.Name)
                             .Property(property.Name)
                             .HasConversion(new DateTimeOffsetToBinaryConverter());
                    }
                }
            }
            // These run after the converters above, so a conversion set inside a configuration
            // class for the same property would take its place.
            modelBuilder.ApplyConfiguration(new PromotionConfiguration());
            modelBuilder.ApplyConfiguration(new PodcastConfiguration());
            modelBuilder.ApplyConfiguration(new PodcastDataConfiguration());
            modelBuilder.ApplyConfiguration(new PodcastGroupConfiguration());
            modelBuilder.ApplyConfiguration(new UserConfiguration());
            modelBuilder.ApplyConfiguration(new UserFavoriteConfiguration());
            modelBuilder.ApplyConfiguration(new UserAchievementConfiguration());
            modelBuilder.ApplyConfiguration(new UserStatisticConfiguration());
            modelBuilder.ApplyConfiguration(new AchievementTypeConfiguration());
            modelBuilder.ApplyConfiguration(new UserSettingConfiguration());
            modelBuilder.ApplyConfiguration(new ThumbnailConfiguration());
            modelBuilder.ApplyConfiguration(new SubscriptionPlanConfiguration());
            // HasNoKey together with ToView(null) maps PodcastDto to no table or view, so it can
            // only be read through FromSqlRaw. Its three collections are ignored because flat SQL
            // rows cannot fill them.
            modelBuilder.Entity<PodcastDto>().HasNoKey().ToView(null).Ignore(x => x.Thumbnails).Ignore(x => x.Backgrounds).Ignore(x => x.PodcastData);
        }
    }
}
