using System.Collections.Generic;
using System.Linq;

namespace DataModel.Ble
{
    /// <summary>
    /// Moving average over the last RSSI values of one device. 0 means silent: it clears the
    /// history and is returned as it is.
    /// </summary>
    public class SignalStrengthHelper
    {
        private const int ValueCount = 4;
        private readonly Queue<int> _values = new Queue<int>();

        public int Smooth(int rssi)
        {
            if (rssi == 0)
            {
                _values.Clear();
                return 0;
            }

            _values.Enqueue(rssi);
            if (_values.Count > ValueCount)
            {
                _values.Dequeue();
            }
            return (int)System.Math.Round(_values.Average());
        }
    }
}
