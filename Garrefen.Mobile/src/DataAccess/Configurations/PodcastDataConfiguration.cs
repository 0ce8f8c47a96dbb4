/*
 * Maps PodcastData rows to a table in which every column except UpdatedDate and PodcastId is
 * nullable. A row may therefore carry a path, raw bytes, a type label and a region in any mix, and
 * each row belongs to one Podcast.
 */
using Garrefen.Mobile.Model.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Garrefen.Mobile.DataAccess.Configurations
{
    public class PodcastDataConfiguration : IEntityTypeConfiguration<PodcastData>
    {
        public PodcastDataConfiguration()
        {
        }

        public void Configure(EntityTypeBuilder<PodcastData> entityTypeBuilder)
        {
            entityTypeBuilder.ToTable(nameof(PodcastData));
            entityTypeBuilder.HasKey(x => x.Id);
            entityTypeBuilder.Property(x => x.DataType).HasColumnName(nameof(PodcastData.DataType)).HasColumnType("nvarchar(50)").IsRequired(false).HasMaxLength(50);
            // Path is the only column allowed 500 characters; the other text columns here stop at
            // 50.
            entityTypeBuilder.Property(x => x.Path).HasColumnName(nameof(PodcastData.Path)).HasColumnType("nvarchar(500)").IsRequired(false).HasMaxLength(500);
            // Data is stored in a SQL Server image column, which holds variable-length binary, and
            // no maximum length is set for it here.
            entityTypeBuilder.Property(x => x.Data).HasColumnName(nameof(PodcastData.Data)).HasColumnType("image").IsRequired(false);
            entityTypeBuilder.Property(x => x.AvailabilityRegion).HasColumnName(nameof(PodcastData.AvailabilityRegion)).HasColumnType("nvarchar(50)").IsRequired(false).HasMaxLength(50);
            entityTypeBuilder.Property(x => x.UpdatedDate).HasColumnName(nameof(PodcastData.UpdatedDate)).HasColumnType("datetimeoffset").IsRequired();
            entityTypeBuilder.Property(x => x.PodcastId).HasColumnName(nameof(PodcastData.PodcastId)).HasColumnType("int").IsRequired();

            #region Relationships
            // Configures the same navigation pair as PodcastConfiguration and adds the PodcastId
            // foreign key that the other side leaves implicit.
            entityTypeBuilder.HasOne(a => a.Podcast).WithMany(b => b.PodcastData).HasForeignKey(c => c.PodcastId);
            #endregion
        }
    }
}
