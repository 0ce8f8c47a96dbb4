/*
 * Maps UserStatistic to a table of the same name with key Id. Every column is required, including
 * PodcastId, so each statistic row belongs to one user, one statistic kind and one podcast.
 */
using Garrefen.Mobile.Model.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Garrefen.Mobile.DataAccess.Configurations
{
    /// <summary>
    /// Mapping for the UserStatistic table; Date is when the statistic was taken.
    /// </summary>
    public class UserStatisticConfiguration : IEntityTypeConfiguration<UserStatistic>
    {
        public UserStatisticConfiguration()
        {
        }

        public void Configure(EntityTypeBuilder<UserStatistic> entityTypeBuilder)
        {
            entityTypeBuilder.ToTable(nameof(UserStatistic));
            entityTypeBuilder.HasKey(x => x.Id);
            entityTypeBuilder.Property(x => x.UserId).HasColumnName(nameof(UserStatistic.UserId)).HasColumnType("int").IsRequired();
            entityTypeBuilder.Property(x => x.StatisticTypeId).HasColumnName(nameof(UserStatistic.StatisticTypeId)).HasColumnType("int").IsRequired();
            entityTypeBuilder.Property(x => x.PodcastId).HasColumnName(nameof(UserStatistic.PodcastId)).HasColumnType("int").IsRequired();
            // decimal(18,2) declares 18 digits in all with two after the point, leaving at most 16
            // before it. With a provider that enforces the type, a value such as 12.345 doesn't
            // keep its third decimal.
            entityTypeBuilder.Property(x => x.StatisticValue).HasColumnName(nameof(UserStatistic.StatisticValue)).HasColumnType("decimal(18,2)").IsRequired();
            entityTypeBuilder.Property(x => x.Date).HasColumnName(nameof(UserStatistic.Date)).HasColumnType("datetimeoffset").IsRequired();
        }
    }
}
