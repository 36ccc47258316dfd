/*
 * Builds, saves and reads a binary archive of module metadata made of type records, field records,
 * method sections and keyed value catalogs. An instance is in one of two modes: while it has no
 * reader, records are added and Save writes them, and once it has a reader, the Get methods read
 * fixed-size headers on demand and cache them. The write and read paths share the header snapshot,
 * whose offsets and lengths locate each table, so the order of tables written in WriteTo must
 * match the offsets the readers seek to. All lazy reads lock on the instance, save the stream
 * position and restore it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using App.ResourceArchive;
using App.ResourceArchive.Entries;
using App.Storage;
using Catalog;
using Deserialization;
using Errors;
using Labels;
using Messages;
using Persistence;
using Ranges;
using Records;
using Samples;
using Serialization2;
using SortKeys;

namespace ModuleArchive
{
	public partial class ModuleArchive2 : IDisposable
	{
		/// <summary>
		/// Method sections in write mode; they are sorted and numbered when saved.
		/// </summary>
		private List<SectionRecord> sections;

		private List<IndexEntry> indexEntries;

		private List<ResourceIndex> resourceIndexes;

		/// <summary>
		/// Catalogs keyed by id; in write mode they are created by AddValueRecord, and in read mode
		/// they are filled on the first GetValueRecord call.
		/// </summary>
		private Dictionary<int, SymbolCatalog> catalogs;

		private StateSnapshot header;

		/// <summary>
		/// The three counters are pre-incremented, so the first id handed out is 1.
		/// </summary>
		private int typeIdCounter;

		private int fieldIdCounter;

		private int valueIdCounter;

		public readonly int MajorVersion;

		public readonly int MinorVersion;

		public int Revision;

		/// <summary>
		/// When this is non-null the archive is read-only: every mutating method throws
		/// InvalidOperationException, and every read method throws while it is null.
		/// </summary>
		private BinaryDataReader reader;

		private Dictionary<int, IndexEntry> indexEntryCache;

		private Dictionary<int, ResourceIndex> resourceIndexCache;

		private List<SectionRecord> sectionList;

		/// <summary>
		/// Filled once by LoadSections and keyed by each section's SortKey, so a duplicate key
		/// would make Dictionary.Add throw.
		/// </summary>
		private Dictionary<int, SectionRecord> sectionsByKey;

		private Dictionary<string, int> nameIndex;

		private Guid moduleVersionId;

		internal int savedPositionA;

		internal int savedPositionB;

		internal int sectionLengthA;

		internal int sectionLengthB;

		internal int sectionLengthC;

		/// <summary>
		/// Returns the new count, which is the 1-based id of the added entry: the first add returns
		/// 1, matching the id range GetTypeRecord accepts.
		/// </summary>
		public int AddTypeRecord(IndexEntry entry)
		{
			this.indexEntries.Add(entry);
			return this.indexEntries.Count;
		}

		public int AddFieldRecord(ResourceIndex resourceIndex)
		{
			this.resourceIndexes.Add(resourceIndex);
			return this.resourceIndexes.Count;
		}

		public void AddMethodRecord(SectionRecord record)
		{
			this.sections.Add(record);
		}

		/// <summary>
		/// Only allowed before a reader exists; the new record is registered in the section list as
		/// well as returned.
		/// </summary>
		public SectionRecord CreateMethodRecord(ResourceIndex resourceIndex, int token, IntRange[] ranges, Sample[] samples, SortKey[] sortKeys, RecordBlock[] blocks, string name, SectionRecord.SectionFlags flags, int size)
		{
			SectionRecord result;
			if (this.reader != null)
			{
				throw new InvalidOperationException();
			}
			result = new SectionRecord(this, resourceIndex, token, ranges, samples, sortKeys, blocks, name, flags, size);
			this.AddMethodRecord(result);
			return result;
		}

		/// <summary>
		/// A catalog must be registered here before SetValueEntry or SetValueProperty use its id;
		/// registering the same id twice throws.
		/// </summary>
		internal void AddValueRecord(int id)
		{
			if (this.reader != null)
			{
				throw new InvalidOperationException();
			}
			if (this.catalogs == null)
			{
				this.catalogs = new Dictionary<int, SymbolCatalog>();
			}
			this.catalogs.Add(id, new SymbolCatalog(id));
		}

		internal void SetValueEntry(int id, string key, string value, LabelEntry.PriorityLevel priority)
		{
			if (this.reader != null)
			{
				throw new InvalidOperationException();
			}
			this.catalogs[id].AddEntry(key, value, priority);
		}

		internal void SetValueProperty(int id, int index, string value)
		{
			if (this.reader != null)
			{
				throw new InvalidOperationException();
			}
			this.catalogs[id].AddRecord(index, value);
		}

		internal int NextTypeId()
		{
			int id = this.typeIdCounter + 1;
			this.typeIdCounter = id;
			return id;
		}

		internal int NextFieldId()
		{
			int id = this.fieldIdCounter + 1;
			this.fieldIdCounter = id;
			return id;
		}

		internal int NextValueId()
		{
			int id = this.valueIdCounter + 1;
			this.valueIdCounter = id;
			return id;
		}

		/// <summary>
		/// Writes a fixed prefix, a placeholder header, the record bodies, then each header table,
		/// recording every table's start and length in the header. It then seeks back and rewrites
		/// the header with the final values, so WriteState must emit the same number of bytes both
		/// times, or it would overwrite the data that follows.
		/// </summary>
		private void WriteTo(BinaryDataWriter writer, Guid versionId)
		{
			writer.Write(5037318119232611860L);
			writer.Write(this.MajorVersion);
			writer.Write(this.MinorVersion);
			writer.Write(versionId.ToByteArray());
			long headerPosition = writer.BaseStream.Position;
			this.header.WriteState(writer, this.MajorVersion, this.MinorVersion);
			// Sorting before numbering makes each section's depth its 1-based position in sorted
			// order, and the bodies and headers below are written in that same order.
			this.sections.Sort();
			for (int index = 0; index < this.sections.Count; index++)
			{
				this.sections[index].SetDepth(index + 1);
			}
			this.header.Height = (int)writer.BaseStream.Position;
			foreach (IndexEntry entry in this.indexEntries)
			{
				entry.WriteEntry(writer);
			}
			foreach (ResourceIndex resourceIndex in this.resourceIndexes)
			{
				resourceIndex.WriteTo(writer);
			}
			foreach (SectionRecord section in this.sections)
			{
				section.WriteBody(this, writer);
			}
			// Height and Depth are the start and length of the body region. Each pair below does
			// the same for one table, for example Scale and Opacity for the type headers.
			this.header.Depth = (int)writer.BaseStream.Position - this.header.Height;
			this.header.Layer = (int)writer.BaseStream.Position;
			for (int index = 0; index < this.sections.Count; index++)
			{
				this.sections[index].WriteHeader(writer);
			}
			this.header.Bias = (int)writer.BaseStream.Position - this.header.Layer;
			this.header.Scale = (int)writer.BaseStream.Position;
			for (int index = 0; index < this.indexEntries.Count; index++)
			{
				this.indexEntries[index].WriteHeader(writer);
			}
			this.header.Opacity = (int)writer.BaseStream.Position - this.header.Scale;
			this.header.OffsetY = (int)writer.BaseStream.Position;
			for (int index = 0; index < this.resourceIndexes.Count; index++)
			{
				this.resourceIndexes[index].WriteHeader(writer);
			}
			this.header.OffsetZ = (int)writer.BaseStream.Position - this.header.OffsetY;
			this.header.Threshold = ((this.catalogs != null) ? this.catalogs.Count : 0);
			this.header.Origin = (int)writer.BaseStream.Position;
			if (this.catalogs != null)
			{
				foreach (SymbolCatalog catalog in this.catalogs.Values)
				{
					catalog.WriteAll(writer);
				}
			}
			this.header.Mode = (int)writer.BaseStream.Position - this.header.Origin;
			this.header.Weight = this.typeIdCounter;
			this.header.Tint = this.sections.Count;
			this.header.Rotation = this.indexEntries.Count;
			this.header.OffsetX = this.resourceIndexes.Count;
			this.header.Width = (int)writer.BaseStream.Position;
			// Patches the header in place now that every offset is known, then returns to the end
			// so the stream is left after the last byte.
			writer.Seek((int)headerPosition, SeekOrigin.Begin);
			this.header.WriteState(writer, this.MajorVersion, this.MinorVersion);
			writer.Seek(0, SeekOrigin.End);
		}

		public void Save(Guid versionId, FileStream stream)
		{
			if (this.reader != null)
			{
				throw new InvalidOperationException();
			}
			this.WriteTo(new BinaryDataWriter(stream), versionId);
		}

		/// <summary>
		/// Reads the archive at the assembly location plus a fixed suffix and requires it to match
		/// the first module's version id.
		/// </summary>
		public static ModuleArchive2 LoadFromAssembly(object assemblyObject)
		{
			Assembly assembly = (Assembly)assemblyObject;
			string text = assembly.Location + StringTable.GetString(3000);
			Guid versionId = assembly.GetModules()[0].ModuleVersionId;
			return ModuleArchive2.OpenVerified(text, versionId);
		}

		public static ModuleArchive2 OpenFile(object path)
		{
			return ModuleArchive2.FromStream(new FileStream((string)path, FileMode.Open, FileAccess.Read));
		}

		/// <summary>
		/// On a version id mismatch the opened archive is disposed before LoadException is thrown,
		/// so the file handle is not left open.
		/// </summary>
		public static ModuleArchive2 OpenVerified(object path, Guid expectedVersionId)
		{
			ModuleArchive2 archive = ModuleArchive2.OpenFile(path);
			if (expectedVersionId != archive.moduleVersionId)
			{
				archive.Dispose();
				throw new LoadException(StringTable.GetString(3012), new object[]
				{
					path
				});
			}
			return archive;
		}

		public static ModuleArchive2 FromStream(object stream)
		{
			return new ModuleArchive2((Stream)stream);
		}

		public int FieldCount
		{
			get
			{
				return this.header.OffsetX;
			}
		}

		public int TypeCount
		{
			get
			{
				return this.header.Rotation;
			}
		}

		public int MethodCount
		{
			get
			{
				return this.header.Tint;
			}
		}

		public int TypeIdCounter
		{
			get
			{
				return this.header.Weight;
			}
		}

		public int ValueCount
		{
			get
			{
				return this.header.Threshold;
			}
		}

		public int ValueIdCounter
		{
			get
			{
				return this.valueIdCounter;
			}
		}

		public Guid ModuleVersionId
		{
			get
			{
				return this.moduleVersionId;
			}
		}

		public StateSnapshot Header
		{
			get
			{
				return this.header;
			}
		}

		/// <summary>
		/// Ids run from 1 to TypeCount. Each header has a fixed size, so id 3 is read at Scale + 2
		/// * IndexEntry.Size. The parsed entry is cached, so later calls return the same instance.
		/// </summary>
		public IndexEntry GetTypeRecord(int id)
		{
			if (id < 1 || id > this.header.Rotation)
			{
				throw new ArgumentException();
			}
			if (this.reader == null)
			{
				throw new InvalidOperationException();
			}
			lock (this)
			{
				IndexEntry entry;
				if (!this.indexEntryCache.TryGetValue(id, out entry))
				{
					// Restoring the position keeps this lookup from disturbing any read in
					// progress on the shared reader.
					long position = this.reader.BaseStream.Position;
					this.reader.BaseStream.Position = (long)(this.header.Scale + IndexEntry.Size * (id - 1));
					entry = new IndexEntry(this, this.reader);
					this.indexEntryCache.Add(id, entry);
					this.reader.BaseStream.Position = position;
				}
				return entry;
			}
		}

		public IndexEntry[] GetTypeRecords()
		{
			if (this.reader == null)
			{
				throw new InvalidOperationException();
			}
			// Each element goes through GetTypeRecord, so entries already cached are reused and
			// the rest are cached.
			IndexEntry[] result = new IndexEntry[this.TypeCount];
			for (int i = 0; i < this.TypeCount; i++)
			{
				result[i] = this.GetTypeRecord(i + 1);
			}
			return result;
		}

		public ResourceIndex GetFieldRecord(int id)
		{
			if (id < 1 || id > this.header.OffsetX)
			{
				throw new ArgumentException();
			}
			if (this.reader == null)
			{
				throw new InvalidOperationException();
			}
			lock (this)
			{
				ResourceIndex resourceIndex;
				if (!this.resourceIndexCache.TryGetValue(id, out resourceIndex))
				{
					long position = this.reader.BaseStream.Position;
					// Same fixed-stride lookup as for type records, but from the field table that
					// starts at OffsetY.
					this.reader.BaseStream.Position = (long)(this.header.OffsetY + ResourceIndex.Size * (id - 1));
					resourceIndex = new ResourceIndex(this, this.reader);
					this.resourceIndexCache.Add(id, resourceIndex);
					this.reader.BaseStream.Position = position;
				}
				return resourceIndex;
			}
		}

		public ResourceIndex[] GetFieldRecords()
		{
			if (this.reader == null)
			{
				throw new InvalidOperationException();
			}
			ResourceIndex[] array = new ResourceIndex[this.FieldCount];
			for (int i = 0; i < this.FieldCount; i++)
			{
				array[i] = this.GetFieldRecord(i + 1);
			}
			return array;
		}

		/// <summary>
		/// Reads all MethodCount section headers at once from Layer, giving them indexes 1 to
		/// MethodCount. Callers hold the lock already, and C# locks are reentrant, so the nested
		/// lock does not deadlock.
		/// </summary>
		private void LoadSections()
		{
			lock (this)
			{
				if (this.sectionsByKey == null)
				{
					this.sectionsByKey = new Dictionary<int, SectionRecord>();
					this.sectionList = new List<SectionRecord>();
					long position = this.reader.BaseStream.Position;
					this.reader.BaseStream.Position = (long)this.header.Layer;
					for (int index = 0; index < this.MethodCount; index++)
					{
						SectionRecord item = new SectionRecord(this, this.reader, index + 1);
						this.sectionsByKey.Add(item.SortKey, item);
						this.sectionList.Add(item);
					}
					this.reader.BaseStream.Position = position;
				}
			}
		}

		/// <summary>
		/// Looks up a section by its SortKey and returns null when no section has that key.
		/// </summary>
		public SectionRecord GetMethodRecordById(int key)
		{
			if (this.reader == null)
			{
				throw new InvalidOperationException();
			}
			lock (this)
			{
				this.LoadSections();
				SectionRecord result;
				this.sectionsByKey.TryGetValue(key, out result);
				return result;
			}
		}

		public SectionRecord GetMethodRecordByIndex(int index)
		{
			if (index < 1 || index > this.header.Tint)
			{
				throw new ArgumentException();
			}
			if (this.reader == null)
			{
				throw new InvalidOperationException();
			}
			SectionRecord result;
			lock (this)
			{
				this.LoadSections();
				result = this.sectionList[index - 1];
			}
			return result;
		}

		/// <summary>
		/// Returns a new array each time, so callers cannot change the cached list.
		/// </summary>
		public SectionRecord[] Methods
		{
			get
			{
				if (this.reader == null)
				{
					throw new InvalidOperationException();
				}
				lock (this)
				{
					this.LoadSections();
					SectionRecord[] result = new SectionRecord[this.MethodCount];
					this.sectionList.CopyTo(result, 0);
					return result;
				}
			}
		}

		/// <summary>
		/// On the first call, builds a map from each type record's name to its 0-based position,
		/// not its 1-based id. Two types with the same name would make the build throw. An unknown
		/// name gives -1.
		/// </summary>
		public int GetValueIndexByName(string name)
		{
			if (this.reader == null)
			{
				throw new InvalidOperationException();
			}
			lock (this)
			{
				if (this.nameIndex == null)
				{
					this.nameIndex = new Dictionary<string, int>();
					for (int i = 0; i < this.header.Rotation; i++)
					{
						IndexEntry entry = this.GetTypeRecord(i + 1);
						this.nameIndex.Add(entry.GetName(), i);
					}
				}
				int result;
				if (this.nameIndex.TryGetValue(name, out result))
				{
					return result;
				}
				return -1;
			}
		}

		/// <summary>
		/// On the first call, reads Threshold catalogs in sequence from Origin and keys them by
		/// their Version.
		/// </summary>
		public SymbolCatalog GetValueRecord(int id)
		{
			if (this.reader == null)
			{
				throw new InvalidOperationException();
			}
			lock (this)
			{
				SymbolCatalog result;
				if (this.catalogs == null)
				{
					this.catalogs = new Dictionary<int, SymbolCatalog>();
					long position = this.reader.BaseStream.Position;
					this.reader.BaseStream.Position = (long)this.header.Origin;
					for (int i = 0; i < this.header.Threshold; i++)
					{
						SymbolCatalog catalog = new SymbolCatalog(this.reader);
						this.catalogs.Add(catalog.Version, catalog);
					}
					this.reader.BaseStream.Position = position;
					result = this.catalogs[id];
				}
				else
				{
					this.catalogs.TryGetValue(id, out result);
				}
				return result;
			}
		}

		internal BinaryDataReader Reader
		{
			get
			{
				if (this.reader == null)
				{
					throw new InvalidOperationException();
				}
				return this.reader;
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
		}

		/// <summary>
		/// Closing and clearing the reader makes Dispose safe to call twice. After it, every read
		/// method throws InvalidOperationException.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposing)
			{
				return;
			}
			if (this.reader != null)
			{
				this.reader.Close();
				this.reader = null;
			}
		}
	}
}
