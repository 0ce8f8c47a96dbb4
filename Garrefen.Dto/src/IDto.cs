/*
 * Minimal contract for identifiable DTOs: a readable and writable integer Id.
 */
namespace Garrefen.Dto
{
    public interface IDto
    {
        int Id { get; set; }
    }
}
