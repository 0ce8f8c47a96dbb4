/*
 * Base class that gives DTOs an integer Id, satisfying IDto.
 */
namespace Garrefen.Dto
{
    public class BaseDto : IDto
    {
        public int Id { get; set; }
    }
}
