/*
 * Event data that carries the screen layers added and the screen layers removed in one change.
 */
using System;
using System.Collections.Generic;

namespace AlreVan.GameCommon
{
    public class ScreenLayersChangedEventArgs : EventArgs
    {
        public IEnumerable<ScreenLayer> AddedLayers { get; private set; }
        public IEnumerable<ScreenLayer> RemovedLayers { get; private set; }
        public ScreenLayersChangedEventArgs(IEnumerable<ScreenLayer> Added, IEnumerable<ScreenLayer> Removed)
        {
            // Keeps both given sequences by reference, without copying them.
            AddedLayers = Added;
            RemovedLayers = Removed;
        }
    }
}
