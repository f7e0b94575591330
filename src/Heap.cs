/*
 * Keeps a priority queue in a fixed array laid out as a binary tree, with the children of slot i
 * at 2i+1 and 2i+2. Each item stores its own slot in HeapIndex. Add and RemoveFirst place items
 * and then call SortUp or SortDown. Swap keeps the array and the HeapIndex values in step, so
 * Contains and UpdateItem need no search.
 */
using System;

public interface IHeapItem<T> : IComparable<T> {
    int HeapIndex { get; set; }
}

/// <summary>
/// Binary heap over a fixed-size array. The root is the item that compares highest, so with
/// Node.CompareTo (which negates the cost comparison) RemoveFirst hands out the lowest fCost,
/// ties broken by the lowest hCost.
/// </summary>
public class Heap<T> where T : IHeapItem<T> {
    T[] items;
    int currentItemCount;

    public Heap(int maxHeapSize) {
        items = new T[maxHeapSize];
    }

    /// <summary>
    /// The array never grows, so this throws once Count reaches the size given to the constructor.
    /// </summary>
    public void Add(T item) {
        item.HeapIndex = currentItemCount;
        items[currentItemCount] = item;
        SortUp(item);
        currentItemCount++;
    }

    /// <summary>
    /// Needs Count &gt; 0: on an empty heap the count drops to -1 and items[-1] throws.
    /// </summary>
    public T RemoveFirst() {
        T firstItem = items[0];
        currentItemCount--;
        items[0] = items[currentItemCount];
        items[0].HeapIndex = 0;
        items[currentItemCount] = default(T);
        if (currentItemCount > 0) {
            SortDown(items[0]);
        }
        return firstItem;
    }

    // Called after an item's priority went up (its cost went down).
    public void UpdateItem(T item) {
        SortUp(item);
    }

    public int Count {
        get {
            return currentItemCount;
        }
    }

    public bool Contains(T item) {
        int index = item.HeapIndex;
        if (index < 0 || index >= currentItemCount) {
            return false;
        }
        // A removed item keeps its old HeapIndex, so the slot is checked to hold this very item.
        return Equals(items[index], item);
    }

    void SortDown(T item) {
        while (true) {
            int childIndexLeft = item.HeapIndex * 2 + 1;
            int childIndexRight = item.HeapIndex * 2 + 2;
            if (childIndexLeft >= currentItemCount) {
                return;
            }

            int swapIndex = childIndexLeft;
            // Picks the child that compares higher, so that child is the one that rises into the
            // parent's slot.
            if (childIndexRight < currentItemCount && items[childIndexLeft].CompareTo(items[childIndexRight]) < 0) {
                swapIndex = childIndexRight;
            }

            if (item.CompareTo(items[swapIndex]) < 0) {
                Swap(item, items[swapIndex]);
            } else {
                return;
            }
        }
    }

    void SortUp(T item) {
        while (item.HeapIndex > 0) {
            // Integer division maps both children to one parent: slots 5 and 6 give (5-1)/2 = 2
            // and (6-1)/2 = 2.
            int parentIndex = (item.HeapIndex - 1) / 2;
            T parentItem = items[parentIndex];
            if (item.CompareTo(parentItem) > 0) {
                Swap(item, parentItem);
            } else {
                return;
            }
        }
    }

    void Swap(T itemA, T itemB) {
        items[itemA.HeapIndex] = itemB;
        items[itemB.HeapIndex] = itemA;
        int itemAIndex = itemA.HeapIndex;
        itemA.HeapIndex = itemB.HeapIndex;
        itemB.HeapIndex = itemAIndex;
    }
}
