/*
 * Event data carrying the state a state button changed to.
 */
using System;

namespace CoreLibrary.Controls
{
    public class StateButtonChangedEventArgs : EventArgs
    {
        public StateButtonType State { get; set; }
    }
}
