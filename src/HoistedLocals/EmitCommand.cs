/*
 * The storage a local hands over to when it must outlive its method (a top-level variable of the
 * console): the static field that replaces the local's slot.
 */
namespace HoistedLocals
{
	public class EmitCommand
	{
		public readonly Checksums.ChecksumCalculator Field;

		public EmitCommand(Checksums.ChecksumCalculator field)
		{
			Field = field;
		}
	}
}
