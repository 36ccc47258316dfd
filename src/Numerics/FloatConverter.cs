/*
 * The bit pattern of a float as an Int32, as attribute blobs store a float argument.
 */
namespace Numerics
{
    public static class FloatConverter
    {
        public static int ToInt32Bits(float value)
        {
            return System.BitConverter.ToInt32(System.BitConverter.GetBytes(value), 0);
        }
    }
}
