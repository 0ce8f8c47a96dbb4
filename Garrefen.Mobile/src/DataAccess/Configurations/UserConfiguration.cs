/*
 * Maps the User entity for Entity Framework Core. The table and every column take the class and
 * property names, Id is the key, and each text column gets both an nvarchar type and a matching
 * max length. Only EMailOptOut, CreatedDate and UpdatedDate are required; every other mapped
 * column may be null. Four one-to-many relationships hang achievements, settings, statistics and
 * favourites off the user.
 */
using Garrefen.Mobile.Model.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Garrefen.Mobile.DataAccess.Configurations
{
    /// <summary>
    /// Mapping for the User table; the user's achievements, settings, statistics and favourites
    /// hang off it by UserId.
    /// </summary>
    public class UserConfiguration : IEntityTypeConfiguration<User>
    {
        public UserConfiguration()
        {
        }

        public void Configure(EntityTypeBuilder<User> entityTypeBuilder)
        {
            entityTypeBuilder.ToTable(nameof(User));
            entityTypeBuilder.HasKey(x => x.Id);
            // The column type and HasMaxLength state the same limit twice, so a length change has
            // to be made in both places to keep them matching.
            entityTypeBuilder.Property(x => x.Title).HasColumnName(nameof(User.Title)).HasColumnType("nvarchar(50)").IsRequired(false).HasMaxLength(50);
            entityTypeBuilder.Property(x => x.Gender).HasColumnName(nameof(User.Gender)).HasColumnType("nvarchar(50)").IsRequired(false).HasMaxLength(50);
            entityTypeBuilder.Property(x => x.Name).HasColumnName(nameof(User.Name)).HasColumnType("nvarchar(100)").IsRequired(false).HasMaxLength(100);
            entityTypeBuilder.Property(x => x.Email).HasColumnName(nameof(User.Email)).HasColumnType("nvarchar(256)").IsRequired(false).HasMaxLength(256);
            entityTypeBuilder.Property(x => x.Mobile).HasColumnName(nameof(User.Mobile)).HasColumnType("nvarchar(50)").IsRequired(false).HasMaxLength(50);
            entityTypeBuilder.Property(x => x.Phone).HasColumnName(nameof(User.Phone)).HasColumnType("nvarchar(50)").IsRequired(false).HasMaxLength(50);
            entityTypeBuilder.Property(x => x.DateOfBirth).HasColumnName(nameof(User.DateOfBirth)).HasColumnType("datetimeoffset").IsRequired(false);
            entityTypeBuilder.Property(x => x.OtherDetails).HasColumnName(nameof(User.OtherDetails)).HasColumnType("nvarchar(500)").IsRequired(false).HasMaxLength(500);
            // bit holds the bool, and because it is required it can never be stored as null.
            entityTypeBuilder.Property(x => x.EMailOptOut).HasColumnName(nameof(User.EMailOptOut)).HasColumnType("bit").IsRequired();
            // Both timestamps are required, and nothing in this mapping fills them in, so they
            // must be set on the entity before SaveChanges.
            entityTypeBuilder.Property(x => x.CreatedDate).HasColumnName(nameof(User.CreatedDate)).HasColumnType("datetimeoffset").IsRequired();
            entityTypeBuilder.Property(x => x.UpdatedDate).HasColumnName(nameof(User.UpdatedDate)).HasColumnType("datetimeoffset").IsRequired();
            entityTypeBuilder.Property(x => x.PaymentDetail).HasColumnName(nameof(User.PaymentDetail)).HasColumnType("nvarchar(500)").IsRequired(false).HasMaxLength(500);
            entityTypeBuilder.Property(x => x.ProfileName).HasColumnName(nameof(User.ProfileName)).HasColumnType("nvarchar(100)").IsRequired(false).HasMaxLength(100);
            entityTypeBuilder.Property(x => x.ProfileId).HasColumnName(nameof(User.ProfileId)).HasColumnType("nvarchar(100)").IsRequired(false).HasMaxLength(100);
            entityTypeBuilder.Property(x => x.Address).HasColumnName(nameof(User.Address)).HasColumnType("nvarchar(500)").IsRequired(false).HasMaxLength(500);
            entityTypeBuilder.Property(x => x.CountryCode).HasColumnName(nameof(User.CountryCode)).HasColumnType("nvarchar(10)").IsRequired(false).HasMaxLength(10);

            #region Relationships
            // Each child row names its user through the required UserId key.
            entityTypeBuilder.HasMany(a => a.UserAchievements).WithOne(b => b.User).HasForeignKey(c => c.UserId);
            // HasMany with WithOne binds both navigation ends, User.UserSettings and
            // UserSetting.User, into one relationship on the named UserId key. Without that, EF
            // Core would not pair them and could add a second shadow foreign key.
            entityTypeBuilder.HasMany(a => a.UserSettings).WithOne(b => b.User).HasForeignKey(c => c.UserId);
            entityTypeBuilder.HasMany(a => a.UserStatistics).WithOne(b => b.User).HasForeignKey(c => c.UserId);
            entityTypeBuilder.HasMany(a => a.UserFavorites).WithOne(b => b.User).HasForeignKey(c => c.UserId);
            #endregion
        }
    }
}
