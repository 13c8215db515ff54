/*
 * A dictionary of a car's channel values that tells listeners when a value is added or changed:
 * PropertyChanged with the key as the property name.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace BrivoVik.OcrTelemetryManager
{
    public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, INotifyPropertyChanged
    {
        public new TValue this[TKey key]
        {
            get => base[key];
            set
            {
                base[key] = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(key?.ToString()));
            }
        }

        public new void Add(TKey key, TValue value)
        {
            base.Add(key, value);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(key?.ToString()));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
