/*
 * A panel that a direct manipulation list selector can scroll to either end of its items.
 */

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
	public interface IDirectManipulationPanel
	{
        void ScrollToTop();
        void ScrollToBottom();
    }
}
