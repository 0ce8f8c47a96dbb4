using System;

namespace Garrefen.Dto.Entity
{
    /// <summary>
    /// Achievement kind; Id takes the AchievementTypeName values.
    /// </summary>
    public class AchievementTypeDto : IDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ValueType { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
    }
}
