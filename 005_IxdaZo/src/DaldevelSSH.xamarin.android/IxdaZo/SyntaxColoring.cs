/*
 * Holds an editable list of coloured keywords and pushes it to a native syntax-search context in
 * one batch. Items can change freely, and nothing reaches native code until ApplyChanges.
 * ApplyChanges does nothing while Context is zero. Otherwise it sorts a copy with ItemComparer,
 * clears the native list, adds each enabled item once and ends with AddTerminator.
 */
namespace IxdaZo
{
	using System;
	using System.Collections.Generic;

	public class SyntaxColoring
	{
		public SyntaxColoring()
		{
			this.Items = new List<Item>();
		}

		public List<Item> Items { get; private set; }

		internal IntPtr Context { get; set; }

		public void ApplyChanges()
		{
			if (this.Context == System.IntPtr.Zero)
			{
				return;
			}

			// Sorting a copy leaves Items in the user's order, and puts equal keywords next to
			// each other so that repeats can be skipped.
			List<Item> sorted = new List<Item>(this.Items);
			ItemComparer comparer = new ItemComparer();
			sorted.Sort(comparer);

			SyntaxColoringNativeAPI.Clear(this.Context);

			for (int i = 0; i < sorted.Count; ++i)
			{
				Item item = sorted[i];
				if (item.IsEnabled)
				{
					// Skips an item equal to the one before it. Example: "error" and "ERROR", both
					// case-insensitive, compare equal, so only the first is added.
					if (i <= 0 || comparer.Compare(item, sorted[i - 1]) != 0)
					{                        
						// Case-insensitive items send the lowercase and uppercase forms.
						// Case-sensitive items send the keyword as typed, with a zero pointer for
						// the uppercase form.
						IntPtr keyword = IxdaZoHelper.NativeUtf8FromString(item.IsCaseSensitive  ? item.Keyword : item.KeywordLower);
						IntPtr keywordUpper = item.IsCaseSensitive ? System.IntPtr.Zero : IxdaZoHelper.NativeUtf8FromString(item.KeywordUpper);
                        			// Colors are cast to byte, so only values from 0 to 255 pass
                        			// unchanged; for example, 256 becomes 0.
                        			SyntaxColoringNativeAPI.AddWord(this.Context, keyword, keywordUpper, (byte)(item.IsCompleteWord ? 1 : 0), (byte)item.ForegroundColor, (byte)item.BackgroundColor, (byte)(item.IsUnderlined ? 1 : 0));
					}
				}
			}

			SyntaxColoringNativeAPI.AddTerminator(this.Context);
		}

		public void DisableAll()
		{
			foreach (Item item in this.Items)
			{
				item.IsEnabled = false;
			}
		}

		public void EnableAll()
		{
			foreach (Item item in this.Items)
			{
				item.IsEnabled = true;
			}
		}

		public class Item
		{
			public Item(string keyword, int foregroundColor, int backgroundColor, bool isCompleteWord, bool isCaseSensitive, bool isUnderlined)
			{
				this.Keyword = keyword;
				this.ForegroundColor = foregroundColor;
				this.BackgroundColor = backgroundColor;
				this.IsCompleteWord = isCompleteWord;
				this.IsCaseSensitive = isCaseSensitive;
				this.IsUnderlined = isUnderlined;
				this.IsEnabled = true;
			}

			public string Keyword
			{
				get;
				set;
			}

			public string KeywordLower
			{
				get
				{
					return this.Keyword.ToLower();
				}
			}

			public string KeywordUpper
			{
				get
				{
					return this.Keyword.ToUpper();
				}
			}

			public int ForegroundColor
			{
				get;
				set;
			}

			public int BackgroundColor
			{
				get;
				set;
			}

			public bool IsCompleteWord
			{
				get;
				set;
			}

			public bool IsCaseSensitive
			{
				get;
				set;
			}

			public bool IsUnderlined
			{
				get;
				set;
			}

			public bool IsEnabled
			{
				get;
				set;
			}
		}

		private class ItemComparer : IComparer<Item>
		{
			public ItemComparer()
			{
			}

			/// <summary>
			/// Puts all case-insensitive items before case-sensitive ones, then orders by keyword.
			/// Case is ignored when both items are case-insensitive.
			/// </summary>
			public int Compare(Item a, Item b)
			{
				if (a.IsCaseSensitive != b.IsCaseSensitive)
				{
					return a.IsCaseSensitive ? 1 : -1;
				}

				return string.Compare(a.Keyword, b.Keyword, !a.IsCaseSensitive);
			}
		}
	}

}
