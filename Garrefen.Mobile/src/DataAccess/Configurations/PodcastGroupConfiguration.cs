/*
 * Maps PodcastGroup to its table as a tree: each group may point to a parent group through
 * ParentId and lists its own children. Groups may also own thumbnails and backgrounds, and
 * podcasts attach to groups through the relationship set in PodcastConfiguration.
 */
using Garrefen.Mobile.Model.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Garrefen.Mobile.DataAccess.Configurations
{
    public class PodcastGroupConfiguration : IEntityTypeConfiguration<PodcastGroup>
    {
        public PodcastGroupConfiguration()
        {
        }

        public void Configure(EntityTypeBuilder<PodcastGroup> entityTypeBuilder)
        {
            entityTypeBuilder.ToTable(nameof(PodcastGroup));
            entityTypeBuilder.HasKey(x => x.Id);
            entityTypeBuilder.Property(x => x.Name).HasColumnName(nameof(PodcastGroup.Name)).HasColumnType("nvarchar(50)").IsRequired().HasMaxLength(50);
            entityTypeBuilder.Property(x => x.Description).HasColumnName(nameof(PodcastGroup.Description)).HasColumnType("nvarchar(50)").IsRequired(false).HasMaxLength(50);
            entityTypeBuilder.Property(x => x.Active).HasColumnName(nameof(PodcastGroup.Active)).HasColumnType("bit").IsRequired();
            entityTypeBuilder.Property(x => x.New).HasColumnName(nameof(PodcastGroup.New)).HasColumnType("bit").IsRequired();
            entityTypeBuilder.Property(x => x.AccessType).HasColumnName(nameof(PodcastGroup.AccessType)).HasColumnType("int").IsRequired();
            entityTypeBuilder.Property(x => x.Order).HasColumnName(nameof(PodcastGroup.Order)).HasColumnType("int").IsRequired();
            // HasChildGroups is a stored flag, separate from the ChildPodcastGroups navigation,
            // and this mapping does not derive it from that navigation.
            entityTypeBuilder.Property(x => x.HasChildGroups).HasColumnName(nameof(PodcastGroup.HasChildGroups)).HasColumnType("bit").IsRequired();
            entityTypeBuilder.Property(x => x.CreatedDate).HasColumnName(nameof(PodcastGroup.CreatedDate)).HasColumnType("datetimeoffset").IsRequired();
            entityTypeBuilder.Property(x => x.UpdatedDate).HasColumnName(nameof(PodcastGroup.UpdatedDate)).HasColumnType("datetimeoffset").IsRequired();
            // ParentId is a nullable int, so a group with no parent, such as a top-level group,
            // stores NULL here.
            entityTypeBuilder.Property(x => x.ParentId).HasColumnName(nameof(PodcastGroup.ParentId)).HasColumnType("int").IsRequired(false);

            #region Relationships
            // Self-referencing link with PodcastGroup at both ends. For example, a group with
            // ParentId 3 appears in the ChildPodcastGroups of the group whose Id is 3.
            entityTypeBuilder.HasOne(a => a.ParentPodcastGroup).WithMany(b => b.ChildPodcastGroups).HasForeignKey(c => c.ParentId).IsRequired(false);
            // Thumbnails and backgrounds use their own back-references on the dependent type,
            // separate from those used by Podcast and Promotion, so each owner's link is a
            // distinct optional relationship with its own foreign key.
            entityTypeBuilder.HasMany(a => a.Thumbnails).WithOne(b => b.PodcastGroupThumbnail).IsRequired(false);
            entityTypeBuilder.HasMany(a => a.Backgrounds).WithOne(b => b.PodcastGroupBackground).IsRequired(false);
            #endregion
        }
    }
}
