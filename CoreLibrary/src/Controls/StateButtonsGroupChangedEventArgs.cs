/*
 * Event data carrying the id of the checked button in a group.
 */
using System;

namespace CoreLibrary.Controls
{
    public class StateButtonsGroupChangedEventArgs : EventArgs
    {
        public int CheckedId
        {
            get;
            set;
        }
    }
}
