/*
 * Carries a user's personal fields as a plain data object with no behaviour. The birth date
 * appears both as a full nullable DateOfBirth and as separate nullable day and month values, and
 * the record carries both a creation and an update timestamp.
 */
using System;

namespace Garrefen.Dto.Entity
{
    /// <summary>
    /// The user's own data fields; DateOfBirth is null when not given.
    /// </summary>
    public class UserDto : IModifiedDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Gender { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Phone { get; set; }
        public DateTimeOffset? DateOfBirth { get; set; }
        /// <summary>
        /// Day and month are nullable independently of DateOfBirth, and nothing in this type keeps
        /// the three in step.
        /// </summary>
        public int? DayOfBirth { get; set; }
        public int? MonthOfBirth { get; set; }
        public string OtherDetails { get; set; }
        public bool EMailOptOut { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
        public string PaymentDetail { get; set; }
        public string ProfileName { get; set; }
        public string ProfileId { get; set; }
        public string Address { get; set; }
        public string CountryCode { get; set; }
    }
}
