using System.Collections.Specialized;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Core.Master;

/// <summary>
/// The unloads split over numbered files (unloads000.bin, unloads001.bin, ...): the key is the
/// file index, the value that file's list. An unload keeps its file index and its position in the
/// list. With TrackUpdates on, the indexes of lists that changed are kept in UpdatedIndexes so
/// only those files are saved again.
/// </summary>
public class SplitUnloadsDictionary : Dictionary<int, List<Load>>, INotifyCollectionChanged
{
    public const int MaxUnloadsPerFile = 500;

    private readonly SortedSet<int> _updatedIndexes = new();

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    public bool TrackUpdates { get; set; }

    public IEnumerable<int> UpdatedIndexes => _updatedIndexes.ToList();

    public IEnumerable<ILoad> GetAllUnloads() => Keys.OrderBy(k => k).SelectMany(k => this[k]).Cast<ILoad>().ToList();

    public bool ContainsId(Guid id) => Values.Any(list => list.Any(u => u.Id.Equals(id)));

    public bool Empty() => !Values.Any(list => list.Count > 0);

    /// <summary>
    /// An unload with a file index goes to that file's list; one without goes to the last file,
    /// or a new one when the last is full.
    /// </summary>
    public void AddUnload(ILoad unload)
    {
        var load = (Load)unload;
        var index = load.FileIndex;
        if (index < 0)
        {
            index = Count == 0 ? 0 : Keys.Max();
            if (ContainsKey(index) && this[index].Count >= MaxUnloadsPerFile)
                index++;
        }

        if (!TryGetValue(index, out var list))
        {
            list = new List<Load>();
            this[index] = list;
        }

        load.FileIndex = index;
        load.Index = list.Count;
        list.Add(load);
        MarkUpdated(index);
        CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, load));
    }

    public void AddUnloads(List<ILoad> unloads)
    {
        foreach (var unload in unloads)
            AddUnload(unload);
    }

    /// <summary>
    /// Replaces the unload with the same id where it stands; false when there is none.
    /// </summary>
    public bool UpdateUnload(ILoad unload)
    {
        foreach (var pair in this)
        {
            var position = pair.Value.FindIndex(u => u.Id.Equals(unload.Id));
            if (position < 0)
                continue;
            var old = pair.Value[position];
            var load = (Load)unload;
            load.FileIndex = pair.Key;
            load.Index = position;
            pair.Value[position] = load;
            MarkUpdated(pair.Key);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, load, old));
            return true;
        }

        return false;
    }

    public bool Remove(ILoad unload)
    {
        foreach (var pair in this)
        {
            var position = pair.Value.FindIndex(u => u.Id.Equals(unload.Id));
            if (position < 0)
                continue;
            var old = pair.Value[position];
            pair.Value.RemoveAt(position);
            for (var i = position; i < pair.Value.Count; i++)
                pair.Value[i].Index = i;
            MarkUpdated(pair.Key);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, old));
            return true;
        }

        return false;
    }

    private void MarkUpdated(int index)
    {
        if (TrackUpdates)
            _updatedIndexes.Add(index);
    }
}
