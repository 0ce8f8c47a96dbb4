/*
 * Local model of an achievement type: its id, name, description, a value-type string and
 * last-update time.
 */
using System;

namespace Garrefen.Mobile.Model.Entity
{
    public class AchievementType : IModifiedEntity
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ValueType { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
    }
}
