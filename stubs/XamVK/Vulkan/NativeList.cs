// Stands in for Vulkan.NativeList, a growable list kept in unmanaged memory of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Vulkan
{
	/// <summary>
	/// Keeps its items in one block of unmanaged memory, so <see cref="Data"/> can be handed to native
	/// structures as a pointer. The block moves when the list grows; Dispose frees it.
	/// </summary>
	public unsafe class NativeList<T> : IEnumerable<T>, IDisposable where T : unmanaged
	{
		private T* _items;
		private uint _count;
		private uint _capacity;

		public NativeList() : this(4)
		{
		}

		public NativeList(uint capacity)
		{
			_capacity = Math.Max(1u, capacity);
			_items = (T*)Marshal.AllocHGlobal((int)(_capacity * (uint)sizeof(T)));
		}

		public NativeList(IEnumerable<T> items) : this()
		{
			foreach (T item in items)
			{
				Add(item);
			}
		}

		public uint Count => _count;

		public IntPtr Data => (IntPtr)_items;

		public ref T this[uint index]
		{
			get
			{
				if (index >= _count)
					throw new ArgumentOutOfRangeException(nameof(index));
				return ref _items[index];
			}
		}

		public ref T this[int index] => ref this[(uint)index];

		public void Add(T item)
		{
			if (_count == _capacity)
			{
				_capacity *= 2;
				_items = (T*)Marshal.ReAllocHGlobal((IntPtr)_items, (IntPtr)(_capacity * (uint)sizeof(T)));
			}
			_items[_count++] = item;
		}

		public void RemoveAt(uint index)
		{
			if (index >= _count)
				throw new ArgumentOutOfRangeException(nameof(index));
			for (uint i = index; i + 1 < _count; i++)
			{
				_items[i] = _items[i + 1];
			}
			_count--;
		}

		public void RemoveAt(int index) => RemoveAt((uint)index);

		public void Clear() => _count = 0;

		public T[] ToArray() => new ReadOnlySpan<T>(_items, (int)_count).ToArray();

		public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)ToArray()).GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		public void Dispose()
		{
			if (_items != null)
			{
				Marshal.FreeHGlobal((IntPtr)_items);
				_items = null;
				_count = _capacity = 0;
			}
		}
	}
}
