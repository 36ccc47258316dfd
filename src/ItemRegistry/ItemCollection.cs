/*
 * Keeps an ordered list of EmitContext entries and runs bulk operations over it: appending,
 * cloning, pruning entries that are no longer alive, key and name lookups, and moving entries
 * whose names are absent into a registry. MergeCollections joins two HandlerOwner instances
 * through their handlers and then points every entry of the source at the target. PublishGroups
 * prunes the list first, has each entry fill a shared map of groups, and then files one diagnostic
 * report per group key.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TypeContainers;
using ComparisonSupport;
using EmitSupport;
using EventHandling;
using Hosting;
using Messages;
using MemberContexts;
using Startup;

namespace ItemRegistry
{
	public class ItemCollection
	{
		public readonly List<EmitContext> Items;
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
public ItemCollection(List<EmitContext> a)
		{
			Initializer.Initialize();
            // A null argument becomes a new empty list; any other list is kept by reference, so
            // later changes through either side affect both.
            this.Items = ((a == null) ? new List<EmitContext>() : a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public void Add(EmitContext a)
		{
			Items.Add(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public void AddRange(List<EmitContext> a)
		{
			Items.AddRange(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public static void MergeCollections(object a, object b)
		{
			// If the target has no handler, it takes the source's handler object, so both owners
			// then share it; otherwise the source's entries are appended to the target's list.
			if (((HandlerOwner)a).GetHandler() is null)
			{
				((HandlerOwner)a).SetHandler
                (((HandlerOwner)b).GetHandler());
			}
			else
			{
				((HandlerOwner)a).GetHandler().Items
                .AddRange(((HandlerOwner)b).GetHandler().Items);
			}
			
			// Runs after the merge, so every source entry is re-owned by the target in either
			// branch.
			foreach (EmitContext current in ((HandlerOwner)b).GetHandler().Items)
			{
				current.SetOwner((HandlerOwner)a);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public void ProcessAll(HandlerOwner a, VisitContext b)
		{
			foreach (EmitContext current in Items)
			{
				current.Process(a, b);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public ItemCollection Copy()
		{
			List<EmitContext> list;
			
				list = new List<EmitContext>(Items.Count);
				foreach (EmitContext current in Items)
				{
					// Each entry is cloned, so changes to the copy's entries do not reach this
					// list.
					list.Add(current.Clone());
				}
			return new ItemCollection(list);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public bool RemoveExpired()
		{
			int num = 0;
			while (num < Items.Count)
			{
				if (!Items[num].IsAlive())
				{
					// Stepping the index back after RemoveAt means the entry that moves into this
					// slot is checked next. For example, with [dead, live], index 0 is removed,
					// the index goes to -1 and then back to 0, and the live entry is checked.
					Items.RemoveAt(num--);
				}
				num++;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public void SyncEntries(ArrayType a, BindingScope b, bool c)
		{
			string[] array;
			int i;
			EmitContext item;
			int num;

            array = a.GetNames();
            for (i = 0; i < Items.Count; i++)
			{
				item = Items[i];
				// Entries with a null name are never moved.
				if (item.Name == null)
				{
					continue;
				}
				for (num = 0; num < array.Length; num++)
				{
					if (item.Name == array[num])
					{
						// Setting -1 marks the name as found in the array.
						num = -1;
						break;
					}
				}
				// Only entries whose names are absent from the array move, and only when c is
				// true. For example, with names {"A"} and entries "A" and "B", only "B" is
				// registered and removed.
				if (num < 0 || !c)
				{
					continue;
				}
				a.GetRegistry().Register(item, b);
				Items.RemoveAt(i);
				// Stepping back keeps the shifted entry from being skipped.
				i--;
            }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public bool AnyFlagged()
		{
			bool result = false;
			foreach (EmitContext current in Items)
			{
				if (current.IsFlagged())
				{
					result = true;
					break;
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public EmitContext Find(CustomAttributeBase a)
		{
			return FindByName(null, a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public EmitContext FindByName(string a, CustomAttributeBase b)
		{
			foreach (EmitContext item in Items)
			{
				// A null name matches every entry, so only the key decides; the first match wins.
				if (a != null && item.Name != a)
				{
					continue;
				}
				if (item.GetKey() == b)
				{
					return item;
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public EmitContext[] FilterByKey(CustomAttributeBase a)
		{
			List<EmitContext> list = null;
			foreach (EmitContext item in Items)
			{
				if (!(item.GetKey() == a))
				{
					continue;
				}
				if (list is null)
				{
					list = new List<EmitContext>(Items.Count);
				}
				list.Add(item);
			}
			// Returns null, not an empty array, when no entry matches.
			if (list is null)
			{
				return null;
			}
			return list.ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public void PublishGroups()
		{
			RemoveExpired();
			// With zero or one entry left after pruning, CollectGroups receives null instead of a
			// map.
			Dictionary<EmitContext, List<EmitContext>> dictionary = (Items.Count > 1) ? new Dictionary<EmitContext, List<EmitContext>>() : null;
			foreach (EmitContext current in Items)
			{
				current.CollectGroups(dictionary);
			}
			if (dictionary is not null)
			{
				if (dictionary.Count != 0)
				{
					using (Dictionary<EmitContext, List<EmitContext>>.Enumerator enumerator2 = dictionary.GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							KeyValuePair<EmitContext, List<EmitContext>> current2 = enumerator2.Current;
							if (current2.Value is not null)
							{
								EmitContext key = current2.Key;
								foreach (EmitContext current3 in current2.Value)
								{
									// Every grouped entry's id is added as related before the
									// single report for the group key is filed.
									key.GetDiagnostics().AddRelated(current3.GetId(), string.Empty);
								}
								key.GetDiagnostics().Report(0x243, key.GetId(), StringTable.Get(0x50AA), key.GetLocation());
							}
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public bool Contains(CustomAttributeBase a)
		{
			return Find(a) != null;
		}
    }
}
