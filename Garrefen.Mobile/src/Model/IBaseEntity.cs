/*
 * Base contract for entities: a single settable integer Id.
 */
namespace Garrefen.Mobile.Model
{
    public interface IBaseEntity
    {
        int Id { get; set; }
    }
}
