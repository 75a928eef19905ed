/*
 * Holds a list of comport items and finds one by device name or by board number. The collection
 * constructor and GetComportItems both copy the list, so the stored list changes only through
 * AddComportItem.
 */
using Belrador.SL2.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace Belrador.SL2.Models
{
    public class Comports : IComports
    {
        private readonly List<ComportItem> _ComportItems;

        public Comports()
        {
            _ComportItems = new List<ComportItem>();
        }

        public Comports(List<ComportItem> collection)
        {
            _ComportItems = new List<ComportItem>(collection);
        }

        public List<ComportItem> GetComportItems()
        {
            return new List<ComportItem>(_ComportItems);
        }

        public void AddComportItem(ComportItem item)
        {
            // Duplicates are not rejected, so several items may share a name or board number.
            _ComportItems.Add(item);
        }

        public ComportItem GetComportItem(string deviceName)
        {
            // If several items match, the first one added is returned. If none match, the result
            // is null.
            if (_ComportItems.Any(q => q.DeviceName == deviceName))
            {
                return _ComportItems.FirstOrDefault(q => q.DeviceName == deviceName);
            }
            return null;
        }

        public ComportItem GetComportItem(byte boardNumber)
        {
            if (_ComportItems.Any(q => q.BoardNumber == boardNumber))
            {
                return _ComportItems.FirstOrDefault(q => q.BoardNumber == boardNumber);
            }

            return null;
        }


    }
}
