/*
 * Maps the AchievementType entity to a table of the same name. The table has an Id key, a required
 * Name and ValueType, an optional Description and a required UpdatedDate.
 */
using Garrefen.Mobile.Model.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Garrefen.Mobile.DataAccess.Configurations
{
    public class AchievementTypeConfiguration : IEntityTypeConfiguration<AchievementType>
    {
        public AchievementTypeConfiguration()
        {
        }

        public void Configure(EntityTypeBuilder<AchievementType> entityTypeBuilder)
        {
            // Table and column names come from nameof, so renaming the class or a property also
            // renames the table or column in the model and needs a schema change.
            entityTypeBuilder.ToTable(nameof(AchievementType));
            entityTypeBuilder.HasKey(x => x.Id);
            entityTypeBuilder.Property(x => x.Name).HasColumnName(nameof(AchievementType.Name)).HasColumnType("nvarchar(50)").IsRequired().HasMaxLength(50);
            entityTypeBuilder.Property(x => x.Description).HasColumnName(nameof(AchievementType.Description)).HasColumnType("nvarchar(50)").IsRequired(false).HasMaxLength(50);
            entityTypeBuilder.Property(x => x.ValueType).HasColumnName(nameof(AchievementType.ValueType)).HasColumnType("nvarchar(50)").IsRequired().HasMaxLength(50);
            entityTypeBuilder.Property(x => x.UpdatedDate).HasColumnName(nameof(AchievementType.UpdatedDate)).HasColumnType("datetimeoffset").IsRequired();
        }
    }
}
