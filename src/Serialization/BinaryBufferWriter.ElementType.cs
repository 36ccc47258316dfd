/*
 * What WriteTypeSignature reports about the value it just described: Direct when the value's own
 * bytes follow, Boxed when a boxed value (with its own type tag) follows.
 */
namespace Serialization
{
	public sealed partial class BinaryBufferWriter
	{
		public enum ElementType
		{
			Direct,
			Boxed
		}
	}
}
