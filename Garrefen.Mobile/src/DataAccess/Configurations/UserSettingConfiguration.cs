/*
 * Maps UserSetting to a table of the same name with Id as the key. Every row needs a user, a name
 * of up to 50 characters and an update time, while the text value, up to 500 characters, may be
 * null.
 */
using Garrefen.Mobile.Model.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Garrefen.Mobile.DataAccess.Configurations
{
    /// <summary>
    /// Mapping for the UserSetting table; Name is required, Value may be null.
    /// </summary>
    public class UserSettingConfiguration : IEntityTypeConfiguration<UserSetting>
    {
        public UserSettingConfiguration()
        {
        }

        public void Configure(EntityTypeBuilder<UserSetting> entityTypeBuilder)
        {
            entityTypeBuilder.ToTable(nameof(UserSetting));
            entityTypeBuilder.HasKey(x => x.Id);
            entityTypeBuilder.Property(x => x.UserId).HasColumnName(nameof(UserSetting.UserId)).HasColumnType("int").IsRequired();
            // No unique index on UserId and Name is declared here, so this mapping alone allows
            // several rows with the same name for one user.
            entityTypeBuilder.Property(x => x.Name).HasColumnName(nameof(UserSetting.Name)).HasColumnType("nvarchar(50)").IsRequired().HasMaxLength(50);
            entityTypeBuilder.Property(x => x.Value).HasColumnName(nameof(UserSetting.Value)).HasColumnType("nvarchar(500)").IsRequired(false).HasMaxLength(500);
            entityTypeBuilder.Property(x => x.UpdatedDate).HasColumnName(nameof(UserSetting.UpdatedDate)).HasColumnType("datetimeoffset").IsRequired();
        }
    }
}
