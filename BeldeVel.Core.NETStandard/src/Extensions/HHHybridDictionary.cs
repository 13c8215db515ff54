/*
 * Dictionary that keeps few entries in a list, searched in order, and moves them into a hash
 * dictionary once it holds CutoverPointListToDictionary entries; it does not move back.
 */
using System.Collections;

namespace BeldeVel.Core.NETStandard.Extensions;

/// <summary>
/// Lookups scan the list in order until the cutover; after it, every member forwards to _dictionary
/// and _list stays empty.
/// </summary>
public class HHHybridDictionary<TKey, TValue> : IDictionary<TKey, TValue>
{
    private readonly List<KeyValuePair<TKey, TValue>> _list = new();
    /// <summary>
    /// Null until the cutover and never set back to null, so the instance stays in dictionary mode
    /// even after Clear or removals.
    /// </summary>
    private Dictionary<TKey, TValue>? _dictionary;

    private int IndexOfKey(TKey key) => _list.FindIndex(x => EqualityComparer<TKey>.Default.Equals(x.Key, key));

    public TValue this[TKey key]
    {
        get => TryGetValue(key, out var value) ? value : throw new KeyNotFoundException();
        set
        {
            // In list mode an existing key is replaced in place, keeping its position; a new key
            // goes through Add, so it can trigger the cutover.
            if (_dictionary != null) { _dictionary[key] = value; return; }
            var index = IndexOfKey(key);
            if (index >= 0) _list[index] = new(key, value);
            else Add(key, value);
        }
    }

    /// <summary>
    /// In list mode this is a new snapshot list, so later changes don't show in it; in dictionary
    /// mode it is the dictionary's own key collection.
    /// </summary>
    public ICollection<TKey> Keys => _dictionary?.Keys ?? (ICollection<TKey>)_list.Select(x => x.Key).ToList();

    public ICollection<TValue> Values => _dictionary?.Values ?? (ICollection<TValue>)_list.Select(x => x.Value).ToList();

    public int Count => _dictionary?.Count ?? _list.Count;

    public bool IsReadOnly => false;

    public void Add(TKey key, TValue value)
    {
        if (_dictionary != null) { _dictionary.Add(key, value); return; }
        // This duplicate check matters only in list mode, because Dictionary.Add does its own.
        if (IndexOfKey(key) >= 0) throw new ArgumentException("An item with the same key has already been added.", nameof(key));
        _list.Add(new(key, value));
        // With a cutover of 3, for example, the third Add copies all three entries into the
        // dictionary and empties the list.
        if (_list.Count >= HHHybridDictionaryConstants.CutoverPointListToDictionary)
        {
            // The keys are already unique because of the check above, so ToDictionary cannot throw
            // on a duplicate here.
            _dictionary = _list.ToDictionary(x => x.Key, x => x.Value);
            _list.Clear();
        }
    }

    public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

    public void Clear()
    {
        _dictionary?.Clear();
        _list.Clear();
    }

    public bool Contains(KeyValuePair<TKey, TValue> item) => TryGetValue(item.Key, out var value) && EqualityComparer<TValue>.Default.Equals(value, item.Value);

    public bool ContainsKey(TKey key) => _dictionary?.ContainsKey(key) ?? IndexOfKey(key) >= 0;

    public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
    {
        foreach (var pair in this) array[arrayIndex++] = pair;
    }

    public bool Remove(TKey key)
    {
        if (_dictionary != null) return _dictionary.Remove(key);
        var index = IndexOfKey(key);
        if (index < 0) return false;
        _list.RemoveAt(index);
        return true;
    }

    /// <summary>
    /// An entry is removed only when both its key and its value match.
    /// </summary>
    public bool Remove(KeyValuePair<TKey, TValue> item) => Contains(item) && Remove(item.Key);

    public bool TryGetValue(TKey key, out TValue value)
    {
        if (_dictionary != null) return _dictionary.TryGetValue(key, out value);
        var index = IndexOfKey(key);
        // A missing key yields the type's default value and false.
        value = index >= 0 ? _list[index].Value : default!;
        return index >= 0;
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => _dictionary?.GetEnumerator() ?? (IEnumerator<KeyValuePair<TKey, TValue>>)_list.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
