/*
 * Maps the UserFavorite entity to a table of the same name with key Id and three required columns:
 * the user, the podcast and when the favourite was created. This mapping declares no unique index
 * on the user and podcast pair, so it does not stop the same pair from being stored twice.
 */
using Garrefen.Mobile.Model.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Garrefen.Mobile.DataAccess.Configurations
{
    /// <summary>
    /// Mapping for the UserFavorite table; one row links a user to a podcast.
    /// </summary>
    public class UserFavoriteConfiguration : IEntityTypeConfiguration<UserFavorite>
    {
        public UserFavoriteConfiguration()
        {
        }

        public void Configure(EntityTypeBuilder<UserFavorite> entityTypeBuilder)
        {
            entityTypeBuilder.ToTable(nameof(UserFavorite));
            entityTypeBuilder.HasKey(x => x.Id);
            entityTypeBuilder.Property(x => x.UserId).HasColumnName(nameof(UserFavorite.UserId)).HasColumnType("int").IsRequired();
            entityTypeBuilder.Property(x => x.PodcastId).HasColumnName(nameof(UserFavorite.PodcastId)).HasColumnType("int").IsRequired();
            entityTypeBuilder.Property(x => x.CreatedDate).HasColumnName(nameof(UserFavorite.CreatedDate)).HasColumnType("datetimeoffset").IsRequired();
        }
    }
}
