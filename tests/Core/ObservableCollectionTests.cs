/*
 * Tests the observable collection extensions using Car, whose Position setter raises
 * PropertyChanged: a list kept sorted by a key, named filtered views that follow the main list,
 * both combined, a list filled from many threads, and synchronizers that mirror or project a
 * source. Results are checked through CollectionChanged events or through the rendered names of
 * the items.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using BeldeVel.Core.NETStandard.Extensions;
using Xunit;

namespace BeldeVel.Tests.Core;

public class ObservableCollectionTests
{
    /// <summary>
    /// ToString returns Name, so string.Join renders a list as its names; Position raises
    /// PropertyChanged on every set, even to the same value.
    /// </summary>
    private sealed class Car(string name, int position) : INotifyPropertyChanged
    {
        public string Name { get; } = name;
        private int _position = position;
        public int Position
        {
            get => _position;
            set { _position = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Position))); }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public override string ToString() => Name;
    }

    [Fact]
    public void SortedCollectionKeepsKeyOrderAndMovesAnItemWhoseKeyChanged()
    {
        var list = new SortedHHObservableCollection<int, Car>(c => c.Position, Comparer<int>.Default);
        var events = new List<NotifyCollectionChangedEventArgs>();
        list.CollectionChanged += (_, e) => events.Add(e);
        var a = new Car("a", 3);
        var b = new Car("b", 1);
        var c = new Car("c", 2);
        list.Add(a);
        list.Add(b);
        // With b(1) and a(3) already in, key 2 lands between them, at index 1.
        list.Add(c, out var index);
        Assert.Equal(1, index);
        Assert.Equal("b c a", string.Join(" ", list));

        a.Position = 0;
        // The changed key is reported by hand; HandleKeyUpdated returns the old and new index,
        // here a moving from 2 to 0 with one Move event.
        Assert.Equal((2, 0), list.HandleKeyUpdated(a, true));
        Assert.Equal("a b c", string.Join(" ", list));
        var move = events.Last();
        Assert.Equal(NotifyCollectionChangedAction.Move, move.Action);
        Assert.Equal((0, 2), (move.NewStartingIndex, move.OldStartingIndex));
        // The key decides each item's position, so inserting at a chosen index is refused.
        Assert.Throws<NotSupportedException>(() => list.Insert(0, new Car("d", 9)));
        Assert.True(list.Remove(b));
        Assert.Equal("a c", string.Join(" ", list));
    }

    [Fact]
    public void ViewsFollowAddsRemovesAndWatchedPropertyChangesOfTheMainList()
    {
        var cars = new ViewedHHObservableCollection<string, Car>();
        var a = new Car("a", 1);
        var b = new Car("b", 5);
        cars.Add(a);
        cars.Add(b);
        // Existing items are filtered when the view is created, so a with 1 passes and b with 5
        // does not; later Position changes move items in or out.
        var front = cars.AddView("front", car => car.Position <= 2, nameof(Car.Position));
        Assert.Equal(new[] { a }, front);

        var c = new Car("c", 2);
        cars.Add(c);
        Assert.Equal(new[] { a, c }, front);
        b.Position = 1;
        Assert.Contains(b, front);
        a.Position = 9;
        Assert.DoesNotContain(a, front);
        cars.Remove(c);
        Assert.Equal(new[] { b }, front);

        // A duplicate view name is refused, and removing a view leaves the main list's two items
        // alone.
        Assert.False(cars.TryAddView("front", car => true, nameof(Car.Position), out _));
        Assert.True(cars.TryRemoveView("front"));
        Assert.False(cars.TryRemoveView("front"));
        Assert.Equal(2, cars.Count);
    }

    [Fact]
    public void SortedViewMovesAnUpdatedItemInTheMainListAndItsViews()
    {
        var cars = new SortedViewedHHObservableCollection<int, string, Car>(car => car.Position, Comparer<int>.Default);
        var a = new Car("a", 1);
        var b = new Car("b", 2);
        var c = new Car("c", 3);
        cars.AddRange(new List<Car> { c, a, b });
        // The view watches Name, which Car never raises, yet it must still follow the move made by
        // HandleKeyUpdated.
        var view = cars.AddView("all", car => true, nameof(Car.Name));
        Assert.Equal("a b c", string.Join(" ", cars));
        var moves = 0;
        cars.CollectionChanged += (_, e) => moves += e.Action == NotifyCollectionChangedAction.Move ? 1 : 0;
        a.Position = 4;
        cars.HandleKeyUpdated(a);
        Assert.Equal("b c a", string.Join(" ", cars));
        Assert.Equal("b c a", string.Join(" ", view));
        Assert.Equal(1, moves);
    }

    [Fact]
    public async Task ConcurrentCollectionTakesAddsFromManyThreads()
    {
        var list = new ConcurrentHHObservableCollection<int>();
        // Eight tasks add 250 values each, t*1000+i, giving 2000 items with 7*1000+249 = 7249 the
        // largest; sorting by the negated value puts it first, and Swap(1, 0) moves it to index 1.
        await Task.WhenAll(Enumerable.Range(0, 8).Select(t => Task.Run(() => { for (var i = 0; i < 250; i++) list.Add(t * 1000 + i); })));
        Assert.Equal(2000, list.Count);
        list.Sort(x => -x);
        Assert.Equal(7249, list[0]);
        list.Swap(1, 0);
        Assert.Equal(7249, list[1]);
    }

    [Fact]
    public void SynchronizersMirrorTheirSourceThroughAddsRemovesAndMoves()
    {
        var source = new ObservableCollection<int> { 1, 2, 3 };
        var target = new HHObservableCollection<int>();
        var synchronizer = new ObservableCollectionSynchronizer<ObservableCollection<int>, int>(source, target);
        Assert.Equal(new[] { 1, 2, 3 }, target);
        // Mirrored step by step: adding 4 gives 1 2 3 4, removing 2 gives 1 3 4, and moving index
        // 0 to 2 gives 3 4 1.
        source.Add(4);
        source.Remove(2);
        source.Move(0, 2);
        Assert.Equal(source, target);
        // After Close the source's changes stop reaching the target, which stays 3 4 1.
        synchronizer.Close();
        source.Add(5);
        Assert.Equal(new[] { 3, 4, 1 }, target);

        var cars = new HHObservableCollection<Car> { new Car("a", 1) };
        // Projects each car to its Name: a, then b added, then index 0 removed, leaves only b.
        var names = new SynchronizedHHObservableCollection<Car, string>(cars, car => car.Name);
        cars.Add(new Car("b", 2));
        cars.RemoveAt(0);
        Assert.Equal(new[] { "b" }, names);
    }
}
