/*
 * Units for a time period, from day up to year.
 */
namespace Garrefen.Mobile.Model.Entity
{
    public enum PeriodUnit
    {
        Day,
        Week,
        Month,
        Year
    }
}
