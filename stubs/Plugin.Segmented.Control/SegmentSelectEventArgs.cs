// Stand-in for the Plugin.Segmented.Control package (not served here): the event arguments of
// SegmentedControl.OnSegmentSelected, whose NewValue 001's ApprovalDataListPage reads.
using System;

namespace Plugin.Segmented.Event
{
    public class SegmentSelectEventArgs : EventArgs
    {
        /// <summary>
        /// The index of the segment now selected.
        /// </summary>
        public int NewValue { get; set; }
    }
}
