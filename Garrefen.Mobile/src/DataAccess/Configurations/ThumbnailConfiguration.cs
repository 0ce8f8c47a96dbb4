/*
 * Maps the Thumbnail entity onto the Thumbnail table for Entity Framework Core, configuring the
 * scalar columns first and then six optional links to owning entities. The promotion, podcast
 * group and podcast owners are each linked twice, once as thumbnail and once as background. Each
 * of those links has its own foreign key column and its own collection on the owner. Image content
 * can be held in the ImageData column, with Path and ContentType alongside it, and all three of
 * these columns are nullable.
 */
using Garrefen.Mobile.Model.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Garrefen.Mobile.DataAccess.Configurations
{
    public class ThumbnailConfiguration : IEntityTypeConfiguration<Thumbnail>
    {
        public ThumbnailConfiguration()
        {
        }

        public void Configure(EntityTypeBuilder<Thumbnail> entityTypeBuilder)
        {
            entityTypeBuilder.ToTable("Thumbnail");

            entityTypeBuilder.HasKey(x => x.Id);

            entityTypeBuilder.Property(x => x.ContentType)
                .HasColumnName("ContentType")
                .HasColumnType("nvarchar(100)")
                .IsRequired(false)
                .HasMaxLength(100);

            entityTypeBuilder.Property(x => x.Path)
                .HasColumnName("Path")
                .HasColumnType("nvarchar(500)")
                .IsRequired(false)
                .HasMaxLength(500);

            // image is SQL Server's large variable-length binary type. With IsRequired(false), a
            // row may hold no bytes at all.
            entityTypeBuilder.Property(x => x.ImageData)
                .HasColumnName("ImageData")
                .HasColumnType("image")
                .IsRequired(false);

            // UpdatedDate is required and stored as datetimeoffset, so the time zone offset of
            // each stored value is kept along with the time.
            entityTypeBuilder.Property(x => x.UpdatedDate)
                .HasColumnName("UpdatedDate")
                .HasColumnType("datetimeoffset")
                .IsRequired();

            // Each owner id below is a nullable int with no rule linking them, so one thumbnail
            // row may point at none, one or several owners at once.
            entityTypeBuilder.Property(x => x.PromotionThumbnailId)
                .HasColumnName("PromotionThumbnailId")
                .HasColumnType("int")
                .IsRequired(false);

            entityTypeBuilder.Property(x => x.PromotionBackgroundId)
                .HasColumnName("PromotionBackgroundId")
                .HasColumnType("int")
                .IsRequired(false);

            entityTypeBuilder.Property(x => x.PodcastGroupThumbnailId)
                .HasColumnName("PodcastGroupThumbnailId")
                .HasColumnType("int")
                .IsRequired(false);

            entityTypeBuilder.Property(x => x.PodcastGroupBackgroundId)
                .HasColumnName("PodcastGroupBackgroundId")
                .HasColumnType("int")
                .IsRequired(false);

            entityTypeBuilder.Property(x => x.PodcastThumbnailId)
                .HasColumnName("PodcastThumbnailId")
                .HasColumnType("int")
                .IsRequired(false);

            entityTypeBuilder.Property(x => x.PodcastBackgroundId)
                .HasColumnName("PodcastBackgroundId")
                .HasColumnType("int")
                .IsRequired(false);

            entityTypeBuilder.Property(x => x.UserAchievementThumbnailId)
                .HasColumnName("UserAchievementThumbnailId")
                .HasColumnType("int")
                .IsRequired(false);

            entityTypeBuilder.Property(x => x.UserAchievementBackgroundId)
                .HasColumnName("UserAchievementBackgroundId")
                .HasColumnType("int")
                .IsRequired(false);

            // Thumbnail links to the same owner type twice, so each relationship names both its
            // foreign key and its inverse collection explicitly. Without that, EF Core could not
            // tell by convention which collection goes with which key. For example, a row with
            // PromotionThumbnailId = 7 appears in the Thumbnails collection of the owner whose key
            // is 7, not in that owner's Backgrounds.
            entityTypeBuilder.HasOne(a => a.PromotionThumbnail)
                .WithMany(b => b.Thumbnails)
                .HasForeignKey(c => c.PromotionThumbnailId)
                .IsRequired(false);

            entityTypeBuilder.HasOne(a => a.PromotionBackground)
                .WithMany(b => b.Backgrounds)
                .HasForeignKey(c => c.PromotionBackgroundId)
                .IsRequired(false);

            entityTypeBuilder.HasOne(a => a.PodcastGroupThumbnail)
                .WithMany(b => b.Thumbnails)
                .HasForeignKey(c => c.PodcastGroupThumbnailId)
                .IsRequired(false);

            entityTypeBuilder.HasOne(a => a.PodcastGroupBackground)
                .WithMany(b => b.Backgrounds)
                .HasForeignKey(c => c.PodcastGroupBackgroundId)
                .IsRequired(false);

            entityTypeBuilder.HasOne(a => a.PodcastThumbnail)
                .WithMany(b => b.Thumbnails)
                .HasForeignKey(c => c.PodcastThumbnailId)
                .IsRequired(false);

            entityTypeBuilder.HasOne(a => a.PodcastBackground)
                .WithMany(b => b.Backgrounds)
                .HasForeignKey(c => c.PodcastBackgroundId)
                .IsRequired(false);
        }
    }
}
