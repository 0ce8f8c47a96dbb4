/*
 * Maps Promotion to a table with an Id key, a required Name, an optional Description, a required
 * Active flag and UpdatedDate, and optional thumbnail and background collections.
 */
using Garrefen.Mobile.Model.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Garrefen.Mobile.DataAccess.Configurations
{
    public class PromotionConfiguration : IEntityTypeConfiguration<Promotion>
    {
        public PromotionConfiguration()
        {
        }

        public void Configure(EntityTypeBuilder<Promotion> entityTypeBuilder)
        {
            entityTypeBuilder.ToTable(nameof(Promotion));
            entityTypeBuilder.HasKey(x => x.Id);
            entityTypeBuilder.Property(x => x.Name).HasColumnName(nameof(Promotion.Name)).HasColumnType("nvarchar(50)").IsRequired().HasMaxLength(50);
            entityTypeBuilder.Property(x => x.Description).HasColumnName(nameof(Promotion.Description)).HasColumnType("nvarchar(50)").IsRequired(false).HasMaxLength(50);
            // Active is a non-null bit column, so every promotion row must state whether it is
            // active.
            entityTypeBuilder.Property(x => x.Active).HasColumnName(nameof(Promotion.Active)).HasColumnType("bit").IsRequired();
            entityTypeBuilder.Property(x => x.UpdatedDate).HasColumnName(nameof(Promotion.UpdatedDate)).HasColumnType("datetimeoffset").IsRequired();

            #region Relationships
            // IsRequired(false) makes the foreign key on the dependent type nullable, so thumbnail
            // and background rows can exist without any promotion. EF Core picks that key by
            // convention because none is named here.
            entityTypeBuilder.HasMany(a => a.Thumbnails).WithOne(b => b.PromotionThumbnail).IsRequired(false);
            entityTypeBuilder.HasMany(a => a.Backgrounds).WithOne(b => b.PromotionBackground).IsRequired(false);
            #endregion
        }
    }
}
