/*
 * Local model of one named setting of a user, stored as strings, with its update time.
 */
using System;

namespace Garrefen.Mobile.Model.Entity
{
    public class UserSetting : IModifiedEntity
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }

        public virtual User User { get; set; }
    }
}
