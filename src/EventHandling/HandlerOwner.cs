/*
 * Something attributes can be written on: it holds the collection of its attributes, which
 * partial declarations merge (ItemCollection.MergeCollections) and every entry points back to.
 */
using ItemRegistry;
namespace EventHandling
{
	public abstract class HandlerOwner
	{
		protected ItemCollection handler;

		public ItemCollection GetHandler()
		{
			return handler;
		}

		public void SetHandler(ItemCollection value)
		{
			handler = value;
		}
	}
}
