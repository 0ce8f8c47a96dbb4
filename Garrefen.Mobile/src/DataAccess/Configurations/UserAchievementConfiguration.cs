/*
 * Tells Entity Framework Core how the UserAchievement entity maps to a table named after the
 * class. Id is the key, and the user and achievement kind are required int columns. The podcast
 * and value columns allow null, so a row need not belong to one podcast or carry a number.
 * Configure receives the builder for UserAchievement and declares everything in one pass.
 */
using Garrefen.Mobile.Model.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Garrefen.Mobile.DataAccess.Configurations
{
    /// <summary>
    /// Mapping for the UserAchievement table; PodcastId and AchievementValue may be null.
    /// </summary>
    public class UserAchievementConfiguration : IEntityTypeConfiguration<UserAchievement>
    {
        public UserAchievementConfiguration()
        {
        }

        public void Configure(EntityTypeBuilder<UserAchievement> entityTypeBuilder)
        {
            // nameof keeps table and column names equal to the class and property names, so
            // renaming a property renames its column.
            entityTypeBuilder.ToTable(nameof(UserAchievement));
            entityTypeBuilder.HasKey(x => x.Id);
            entityTypeBuilder.Property(x => x.UserId).HasColumnName(nameof(UserAchievement.UserId)).HasColumnType("int").IsRequired();
            entityTypeBuilder.Property(x => x.AchievementTypeId).HasColumnName(nameof(UserAchievement.AchievementTypeId)).HasColumnType("int").IsRequired();
            entityTypeBuilder.Property(x => x.PodcastId).HasColumnName(nameof(UserAchievement.PodcastId)).HasColumnType("int").IsRequired(false);
            entityTypeBuilder.Property(x => x.AchievementValue).HasColumnName(nameof(UserAchievement.AchievementValue)).HasColumnType("int").IsRequired(false);
            entityTypeBuilder.Property(x => x.UpdatedDate).HasColumnName(nameof(UserAchievement.UpdatedDate)).HasColumnType("datetimeoffset").IsRequired();
        }
    }
}
