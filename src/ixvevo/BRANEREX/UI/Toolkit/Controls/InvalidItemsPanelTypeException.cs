/*
 * An exception whose message says the items panel lacks IDirectManipulationPanel; its constructor
 * takes no arguments, so the fixed text is all it carries.
 */
using System;

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
    /// <summary>
    /// Identifies an exception raised when invalid items panel has been provided for an <see cref="DirectManipulationListSelector"/>.
    /// </summary>
    public class InvalidItemsPanelTypeException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the InvalidItemsPanelTypeException class.
        /// </summary>
        public InvalidItemsPanelTypeException() : base() 
        {

        }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public override string Message
        {
            // Overriding Message means callers get this text whatever the base constructor stored.
            get { return "ItemsPanel must implement IDirectManipulationPanel."; }
        }
        
    }
}
