/*
 * Holds one integer index, which can be set through either constructor or the property and is zero
 * when no value is given.
 */
using System;
using System.Windows;

namespace zallelor_winControls_wdl.classes.actions
{
    public class ControlIndex
    {
        private int _Index;
        public Int32 Index
        {
            get { return _Index; }
            set
            {
                // Any int is stored as given, including negative values, with no range check.
                _Index = value;
            }
        }

        public ControlIndex()
        {
            do
            {
                this.Index = 0;
            } while (false);
        }
        public ControlIndex(int aIndex)
        {
            do
            {
                this.Index = aIndex;
            } while (false);
        }
    }
}
