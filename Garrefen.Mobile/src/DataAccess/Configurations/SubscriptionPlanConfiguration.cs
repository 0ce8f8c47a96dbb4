/*
 * Maps the SubscriptionPlan entity onto the SubscriptionPlan table for Entity Framework Core,
 * setting the key, the column names, the SQL Server column types and which columns accept NULL.
 * Configure does all the work when the class is applied to a model builder, and the empty
 * constructor holds no state.
 */
using Garrefen.Mobile.Model.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Garrefen.Mobile.DataAccess.Configurations
{
    public class SubscriptionPlanConfiguration: IEntityTypeConfiguration<SubscriptionPlan>
    {
        public SubscriptionPlanConfiguration()
        {
        }

        public void Configure(EntityTypeBuilder<SubscriptionPlan> entityTypeBuilder)
        {
            entityTypeBuilder.ToTable("SubscriptionPlan");

            entityTypeBuilder.HasKey(x => x.Id);

            // Name is the only required text column. The nvarchar(50) type sets the database
            // column, while HasMaxLength(50) is the length EF Core records in its model, so change
            // both together.
            entityTypeBuilder.Property(x => x.Name)
                .HasColumnName("Name")
                .HasColumnType("nvarchar(50)")
                .IsRequired()
                .HasMaxLength(50);

            entityTypeBuilder.Property(x => x.Description)
                .HasColumnName("Description")
                .HasColumnType("nvarchar")
                .IsRequired(false);

            entityTypeBuilder.Property(x => x.ProductSku)
                .HasColumnName("ProductSku")
                .HasColumnType("nvarchar(255)")
                .IsRequired(false)
                .HasMaxLength(255);

            // Period and PeriodUnit are both nullable ints, so a plan row may store either, both
            // or neither of them.
            entityTypeBuilder.Property(x => x.Period)
                .HasColumnName("Period")
                .HasColumnType("int")
                .IsRequired(false);

            entityTypeBuilder.Property(x => x.PeriodUnit)
                .HasColumnName("PeriodUnit")
                .HasColumnType("int")
                .IsRequired(false);

            // The three bit flags are required, so every row must carry an explicit true or false
            // for each one.
            entityTypeBuilder.Property(x => x.Permanent)
                .HasColumnName("Permanent")
                .HasColumnType("bit")
                .IsRequired();

            entityTypeBuilder.Property(x => x.Free)
                .HasColumnName("Free")
                .HasColumnType("bit")
                .IsRequired();

            entityTypeBuilder.Property(x => x.ShowOnList)
                .HasColumnName("ShowOnList")
                .HasColumnType("bit")
                .IsRequired();
        }
    }
}
