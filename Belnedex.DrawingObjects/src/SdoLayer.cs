using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Belnedex.DrawingObjects.BaseCollections;

namespace Belnedex.DrawingObjects.BaseCollections
{
	/// <summary>
	/// An ordered collection of items that carry an integer key. Items keep the order in which
	/// they were added; the key finds them directly.
	/// </summary>
	public abstract class SdoKeyedCollectionBase<T> : IEnumerable<T> where T : class
	{
		private readonly List<T> _items = new List<T>();
		private readonly Dictionary<int, T> _keyDic = new Dictionary<int, T>();

		protected abstract int GetKey(T item);

		public int Count { get { return _items.Count; } }

		public T ItemAt(int index)
		{
		return _items[index];
		}

		/// <summary>The item with the key, or null.</summary>
		internal T ItemOfKey(int key)
		{
		T item;
		return _keyDic.TryGetValue(key, out item) ? item : null;
		}

		protected bool ContainsKey(int key)
		{
		return _keyDic.ContainsKey(key);
		}

		protected int IndexOf(T item)
		{
		return _items.IndexOf(item);
		}

		protected void AddItem(T item)
		{
		_items.Add(item);
		_keyDic[GetKey(item)] = item;
		}

		protected void InsertItem(int index, T item)
		{
		_items.Insert(index, item);
		_keyDic[GetKey(item)] = item;
		}

		protected bool RemoveItem(T item)
		{
		if (_items.Remove(item))
			{
			_keyDic.Remove(GetKey(item));
			return true;
			}
		return false;
		}

		protected void ClearItems()
		{
		_items.Clear();
		_keyDic.Clear();
		}

		public IEnumerator<T> GetEnumerator()
		{
		return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
		return GetEnumerator();
		}
	}
}

namespace Belnedex.DrawingObjects
{
	/// <summary>
	/// A named layer of a page. Shapes refer to it by Key. DrawColor, when not empty, is the
	/// colour of shapes on the layer that have no colour of their own. PointSearch lets the
	/// snap search use the layer's shapes; Enabled lets the page's own mouse selection pick them.
	/// </summary>
	public class SdoLayer
	{
		internal SdoLayer(int key, string text)
		{
		Key = key;
		Text = text;
		Enabled = true;
		PointSearch = true;
		FunctionPointsVisible = true;
		DrawColor = Color.Empty;
		}

		public int Key { get; private set; }
		public string Text { get; set; }
		public bool Enabled { get; set; }
		public bool PointSearch { get; set; }
		public bool FunctionPointsVisible { get; set; }
		public Color DrawColor { get; set; }
	}

	/// <summary>The layers of a page. A page always has layer "0" first.</summary>
	public class SdoLayerCollection : SdoKeyedCollectionBase<SdoLayer>
	{
		private int _nextKey;

		internal SdoLayerCollection()
		{
		Add("0");
		}

		protected override int GetKey(SdoLayer item)
		{
		return item.Key;
		}

		public SdoLayer this[int index]
		{
			get { return ItemAt(index); }
		}

		public SdoLayer Add(string text)
		{
		SdoLayer layer = new SdoLayer(_nextKey++, text);
		AddItem(layer);
		return layer;
		}

		/// <summary>The first layer named text, or null.</summary>
		public SdoLayer ItemOfText(string text)
		{
		foreach (SdoLayer layer in this)
			{
			if (layer.Text == text)
				return layer;
			}
		return null;
		}
	}
}
