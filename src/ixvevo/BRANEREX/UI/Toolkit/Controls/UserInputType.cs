/*
 * The kind of user input behind a selection change, reported with SelectionChanged.
 */

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
	public enum UserInputType
	{
        Undefined,
        MouseWheel,
        MouseLeftButtonUp
    }
}
