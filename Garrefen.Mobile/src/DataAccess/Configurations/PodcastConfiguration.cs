/*
 * Maps Podcast to its table and ties it to the rest of the catalogue. Each podcast belongs to
 * exactly one PodcastGroup, may own thumbnails, backgrounds, user statistics and user favorites,
 * and owns PodcastData rows. PodcastDataConfiguration also configures the PodcastData link from
 * the other side, so the two must agree.
 */
using Garrefen.Mobile.Model.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Garrefen.Mobile.DataAccess.Configurations
{
    public class PodcastConfiguration : IEntityTypeConfiguration<Podcast>
    {
        public PodcastConfiguration()
        {
        }

        public void Configure(EntityTypeBuilder<Podcast> entityTypeBuilder)
        {
            entityTypeBuilder.ToTable(nameof(Podcast));
            entityTypeBuilder.HasKey(x => x.Id);
            // The nvarchar(50) column type and HasMaxLength(50) state the same limit twice, so
            // changing one without the other leaves the schema and the model's length metadata out
            // of step.
            entityTypeBuilder.Property(x => x.Name).HasColumnName(nameof(Podcast.Name)).HasColumnType("nvarchar(50)").IsRequired().HasMaxLength(50);
            entityTypeBuilder.Property(x => x.Description).HasColumnName(nameof(Podcast.Description)).HasColumnType("nvarchar(50)").IsRequired(false).HasMaxLength(50);
            entityTypeBuilder.Property(x => x.Author).HasColumnName(nameof(Podcast.Author)).HasColumnType("nvarchar(50)").IsRequired(false).HasMaxLength(50);
            entityTypeBuilder.Property(x => x.Narrator).HasColumnName(nameof(Podcast.Narrator)).HasColumnType("nvarchar(50)").IsRequired(false).HasMaxLength(50);
            entityTypeBuilder.Property(x => x.Active).HasColumnName(nameof(Podcast.Active)).HasColumnType("bit").IsRequired();
            entityTypeBuilder.Property(x => x.New).HasColumnName(nameof(Podcast.New)).HasColumnType("bit").IsRequired();
            entityTypeBuilder.Property(x => x.AccessType).HasColumnName(nameof(Podcast.AccessType)).HasColumnType("int").IsRequired();
            entityTypeBuilder.Property(x => x.Order).HasColumnName(nameof(Podcast.Order)).HasColumnType("int").IsRequired();
            // Duration is the only optional numeric column here, so a podcast row can be saved
            // without a duration.
            entityTypeBuilder.Property(x => x.Duration).HasColumnName(nameof(Podcast.Duration)).HasColumnType("int").IsRequired(false);
            entityTypeBuilder.Property(x => x.CreatedDate).HasColumnName(nameof(Podcast.CreatedDate)).HasColumnType("datetimeoffset").IsRequired();
            entityTypeBuilder.Property(x => x.UpdatedDate).HasColumnName(nameof(Podcast.UpdatedDate)).HasColumnType("datetimeoffset").IsRequired();
            entityTypeBuilder.Property(x => x.PodcastGroupId).HasColumnName(nameof(Podcast.PodcastGroupId)).HasColumnType("int").IsRequired();


            #region Relationships
            // PodcastGroupId is configured as a required int, so this link is mandatory and a
            // podcast cannot be saved without a group.
            entityTypeBuilder.HasOne(a => a.PodcastGroup).WithMany(b => b.Podcasts).HasForeignKey(c => c.PodcastGroupId);
            // No foreign key is named for these optional links, so EF Core picks it by convention
            // on the dependent type. IsRequired(false) lets those rows exist without a podcast.
            entityTypeBuilder.HasMany(a => a.Thumbnails).WithOne(b => b.PodcastThumbnail).IsRequired(false);
            entityTypeBuilder.HasMany(a => a.Backgrounds).WithOne(b => b.PodcastBackground).IsRequired(false);
            entityTypeBuilder.HasMany(a => a.UserStatistics).WithOne(b => b.Podcast).IsRequired(false);
            entityTypeBuilder.HasMany(a => a.UserFavorites).WithOne(b => b.Podcast).IsRequired(false);
            // Unlike the links above, PodcastData rows must reference a podcast. This is the same
            // relationship that PodcastDataConfiguration declares with its PodcastId key.
            entityTypeBuilder.HasMany(a => a.PodcastData).WithOne(b => b.Podcast).IsRequired();
            #endregion
        }
    }
}
