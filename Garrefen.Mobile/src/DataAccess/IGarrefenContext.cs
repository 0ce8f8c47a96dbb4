/*
 * Contract for an Entity Framework Core context with one DbSet per app entity type, plus
 * SaveChanges, the change tracker, entry access and generic Set lookup. Callers can work against
 * this interface instead of a concrete DbContext.
 */
using Garrefen.Mobile.Model;
using Garrefen.Mobile.Model.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using System;

namespace Garrefen.Mobile.DataAccess
{
    public interface IGarrefenContext : IDisposable
    {
        DbSet<AchievementType> AchievementType { get; set; }
        DbSet<Promotion> Promotion { get; set; }
        DbSet<Podcast> Podcast { get; set; }
        DbSet<PodcastData> PodcastData { get; set; }
        DbSet<PodcastGroup> PodcastGroup { get; set; }
        DbSet<User> User { get; set; }
        DbSet<UserAchievement> UserAchievement { get; set; }
        DbSet<UserFavorite> UserFavorite { get; set; }
        DbSet<UserSetting> UserSetting { get; set; }
        DbSet<UserStatistic> UserStatistic { get; set; }
        DbSet<Thumbnail> Thumbnail { get; set; }
        DbSet<SubscriptionPlan> SubscriptionPlan { get; set; }

        int SaveChanges();

        /// <summary>
        /// Gives access to the entities the context is tracking and their states.
        /// </summary>
        ChangeTracker ChangeTracker { get; }
        EntityEntry<TEntity> Entry<TEntity>(TEntity entity) where TEntity : class;
        EntityEntry Entry(object entity);
        DbSet<TEntity> Set<TEntity>() where TEntity : class;
        string ToString();
    }
}
