/*
 * Contract for items holding a selected flag and a select command.
 */
using System.Windows.Input;

namespace Garrefen.Mobile.Controls
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
        ICommand SelectCommand { get; set; }
    }
}
