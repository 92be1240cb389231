namespace Evdania.Libs.KOSTRA2020.Core
{
    /// <summary>
    /// Schlüssel-Wert-Paar, dessen Wert nachträglich geändert werden kann.
    /// </summary>
    public class EvdaniaKeyValuePair<TKey, TValue>
    {
        public EvdaniaKeyValuePair(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; }

        public TValue Value { get; set; }
    }
}
