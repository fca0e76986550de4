/*
 * Gives this grid a hand-shaped pointer cursor whenever the pointer is over it.
 */
using Microsoft.UI.Input;
using Microsoft.UI.Xaml.Controls;

namespace Gui;

public sealed partial class CursorGrid : Grid
{
    public CursorGrid()
    {
        ProtectedCursor = InputSystemCursor.Create(InputSystemCursorShape.Hand);
    }
}
