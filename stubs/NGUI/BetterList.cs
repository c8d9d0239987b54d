// Stand-in for NGUI's BetterList<T>: a growable list whose backing array (buffer) and count (size) are open to the caller.
using System;

public class BetterList<T>
{
    public T[] buffer;
    public int size;

    public T this[int i] { get { return buffer[i]; } set { buffer[i] = value; } }

    public static BetterList<T> Create(T[] items)
    {
        BetterList<T> list = new BetterList<T>();
        list.buffer = (T[])items.Clone();
        list.size = items.Length;
        return list;
    }

    // Makes room for at least n items, keeping the ones held.
    void Reserve(int n)
    {
        if (buffer == null || buffer.Length < n) Array.Resize(ref buffer, Math.Max(n, Math.Max(8, size * 2)));
    }

    public void Add(T item) { Reserve(size + 1); buffer[size++] = item; }
    public void Append(BetterList<T> list) { Insert(list, size); }
    public void Insert(int index, T item) { Reserve(size + 1); Array.Copy(buffer, index, buffer, index + 1, size - index); buffer[index] = item; ++size; }

    public void Insert(BetterList<T> list, int index)
    {
        if (list == null || list.size == 0) return;
        Reserve(size + list.size);
        Array.Copy(buffer, index, buffer, index + list.size, size - index);
        Array.Copy(list.buffer, 0, buffer, index, list.size);
        size += list.size;
    }

    public void RemoveAt(int index) { RemoveRange(index, 1); }

    public int IndexOf(T item) => buffer == null ? -1 : Array.IndexOf(buffer, item, 0, size);

    public bool Remove(T item)
    {
        int index = IndexOf(item);
        if (index < 0) return false;
        RemoveAt(index);
        return true;
    }

    public void RemoveRange(int index, int count)
    {
        if (index < 0 || count < 0 || index + count > size) throw new ArgumentOutOfRangeException(nameof(index));
        Array.Copy(buffer, index + count, buffer, index, size - index - count);
        size -= count;
        Array.Clear(buffer, size, count);
    }

    // Sets the count to n, growing the buffer (new items are default) or dropping the tail.
    public void Resize(int n)
    {
        Reserve(n);
        if (n < size) Array.Clear(buffer, n, size - n);
        size = n;
    }

    public void Clear() { if (buffer != null) Array.Clear(buffer, 0, size); size = 0; }
    public void Release() { buffer = null; size = 0; }

    public T[] ToArray()
    {
        T[] items = new T[size];
        if (size > 0) Array.Copy(buffer, items, size);
        return items;
    }
}
