using System;

namespace Garrefen.Dto.Entity
{
    /// <summary>
    /// One named setting of a user; Name holds a UserSettingNames member name and Value its text.
    /// </summary>
    public class UserSettingDto : IDto
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
    }
}
