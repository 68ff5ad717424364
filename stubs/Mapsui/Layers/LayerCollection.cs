// Stand-in for Mapsui 4.x LayerCollection: the map's ordered layers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Mapsui.Layers
{
    public class LayerCollection : IEnumerable<ILayer>
    {
        private readonly List<ILayer> _layers = new List<ILayer>();

        public int Count => _layers.Count;

        /// <summary>
        /// Changed passes EventArgs.Empty here, while Mapsui's event args list the added and
        /// removed layers.
        /// </summary>
        public event EventHandler Changed;

        public void Add(ILayer layer)
        {
            _layers.Add(layer);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public bool Remove(ILayer layer)
        {
            var removed = _layers.Remove(layer);
            if (removed)
                Changed?.Invoke(this, EventArgs.Empty);
            return removed;
        }

        public IEnumerator<ILayer> GetEnumerator() => _layers.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
