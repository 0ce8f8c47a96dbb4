/*
 * Contract for setting the status bar color, with a dark tint flag.
 */
using System.Drawing;

namespace Garrefen.Mobile.Interfaces
{
    public interface IEnvironmentHelper
    {
        void SetStatusBarColor(Color color, bool darkStatusBarTint);
    }
}
