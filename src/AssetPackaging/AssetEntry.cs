/*
 * Describes one packaged asset: its name, path and revision, an optional key and signature, and a
 * list of source spans. Spans are gathered with AddSpan, then Build sorts them and creates an
 * IndexEntry under the remapped path, which later ContainsOffset lookups rely on. The IndexEntry
 * from the last Build is kept and returned by CurrentArchive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using App.ResourceArchive.Entries;
using Context;
using BufferedReaders;
using Messages;
using ModuleArchive;
using ModuleStartup;

namespace AssetPackaging
{
	public partial class AssetEntry : IEquatable<AssetEntry>
	{
		private static readonly byte[] DefaultKey;

		public readonly string Name;

		public readonly string FilePath;

		public readonly int Revision;

		public bool IsSealed;

		/// <summary>
		/// Set by the four-argument constructor.
		/// </summary>
		public Func<AssetEntry, BufferedStreamReader> Resolver;

		/// <summary>
		/// Holds the IndexEntry from the most recent Build; null until Build runs.
		/// </summary>
		private IndexEntry currentArchive;

		private byte[] key;

		private byte[] signature;

		/// <summary>
		/// Created lazily by the first AddSpan, so null means no spans were recorded.
		/// </summary>
		private List<EntryKey> spans;

		public string GetFilePath()
		{
			return FilePath;
		}

		public AssetEntry(string name, string filePath, int revision, Func<AssetEntry, BufferedStreamReader> resolver)
			: this(name, filePath, revision)
		{
			Initializer.EnsureInitialized();
			Resolver = resolver;
		}

		public byte[] Signature()
		{
			return signature;
		}

		public bool HasSignature()
		{
			return signature != null;
		}

		public IndexEntry CurrentArchive()
		{
			return currentArchive;
		}

		/// <summary>
		/// Pairs the signature with the shared DefaultKey.
		/// </summary>
		public void SetSignature(byte[] value)
		{
			SetKeys(DefaultKey, value);
		}

		public void SetKeys(byte[] newKey, byte[] newSignature)
		{
			key = newKey;
			signature = newSignature;
		}

		/// <summary>
		/// Sorting here is what lets ContainsOffset binary-search the spans afterwards.
		/// </summary>
		public IndexEntry Build(ModuleArchive2 archive, List<KeyValuePair<string, string>> pathMap)
		{
			if (spans != null)
			{
				spans.Sort();
			}
			// The entry gets both the remapped path and the unmapped FilePath, plus the current
			// key and signature.
			currentArchive = new IndexEntry(archive, RemapPath(pathMap), FilePath, key, signature);
			if (IsSealed)
			{
				currentArchive.MarkStreamed();
			}
			return currentArchive;
		}

		/// <summary>
		/// Each map entry is tried in order against the already-rewritten text, so an earlier
		/// rewrite can enable a later one.
		/// </summary>
		public string RemapPath(List<KeyValuePair<string, string>> pathMap)
		{
			string text = FilePath;
			if (pathMap != null)
			{
				foreach (KeyValuePair<string, string> item in pathMap)
				{
					string prefix = item.Key;
					// A prefix matches only when followed by a directory separator: with prefix
					// "src" mapped to "lib", "src" + separator + "a.cs" becomes "lib" + separator
					// + "a.cs", while "srcx" + separator + "a.cs" and "src" itself stay unchanged.
					if (text.Length > prefix.Length && text[prefix.Length] == Path.DirectorySeparatorChar && text.StartsWith(prefix, StringComparison.Ordinal))
					{
						text = item.Value + text.Substring(prefix.Length);
					}
				}
			}
			return text;
		}

		public bool Equals(AssetEntry other)
		{
			return FilePath == other.FilePath;
		}

		/// <summary>
		/// Relies on spans being sorted, which Build does.
		/// </summary>
		public bool ContainsOffset(SourceLocation location)
		{
			if (spans == null)
			{
				return false;
			}
			int index = spans.BinarySearch(new EntryKey(location, location));
			if (index >= 0)
			{
				return true;
			}
			// When no span starts exactly at the location, this gives the insertion point, so the
			// span before it is the closest one starting earlier.
			index = ~index;
			if (index <= 0)
			{
				return false;
			}
			EntryKey entry = spans[index - 1];
			// The location lies inside that span only if its GetRow value is below the span
			// end's.
			return location.GetRow() < entry.End.GetRow();
		}

		public void AddSpan(SourceLocation start, SourceLocation end)
		{
			if (spans == null)
			{
				spans = new List<EntryKey>();
			}
			spans.Add(new EntryKey(start, end));
		}

		public override string ToString()
		{
			return string.Format(StringTable.XXj41KveaYT(138140), Name, FilePath, Revision);
		}

		static AssetEntry()
		{
			Initializer.EnsureInitialized();
			DefaultKey = new byte[16]
			{
				0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
				0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
			};
		}

		// The file as the compilation lists it: its name, the path read and its number among the
		// compilation's files (the four-argument form adds the reader that opens it).
		public AssetEntry(string name, string filePath, int revision)
		{
			Name = name;
			FilePath = filePath;
			Revision = revision;
		}

		/// <summary>
		/// Orders spans by start only, comparing GetRow first and GetColumn to break ties;
		/// End takes no part in ordering.
		/// </summary>
		private struct EntryKey : IComparable<EntryKey>
		{
			public readonly SourceLocation Start;

			public readonly SourceLocation End;

			public EntryKey(SourceLocation start, SourceLocation end)
			{
				Initializer.EnsureInitialized();
				Start = start;
				End = end;
			}

			public int CompareTo(EntryKey other)
			{
				int line = Start.GetRow();
				if (line != other.Start.GetRow())
				{
					return line.CompareTo(other.Start.GetRow());
				}
				return Start.GetColumn().CompareTo(other.Start.GetColumn());
			}

			public override string ToString()
			{
				return Start.ToString() + StringTable.XXj41KveaYT(138192) + End.ToString();
			}
		}
	}
}
