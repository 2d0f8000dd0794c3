/*
 * Child of SpinnerScrollPanel holding a string value and the fixed index the panel uses to place
 * it and to interpret clicks; both are set once, in the constructor.
 */
using System;
using System.Windows.Controls;

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
    public class SpinnerItem : ContentControl
    {
        private string _value;
        private int _index;

        public string Value
        {
            get { return _value; }
        }

        public int Index
        {
            get { return _index; }
        }

        public SpinnerItem(string value, int index)
        {
            _value = value;
            _index = index;
        }
    }
}
