/*
 * Contract exposing one read-only flag for whether the device is interactive.
 */
namespace Garrefen.Mobile.Interfaces
{
    public interface IPowerManagerHelper
    {
        bool IsInteractive { get; }
    }
}
