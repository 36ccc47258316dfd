/*
 * The header of a module archive: the offset and length of each table, the record counts and the
 * archive's kind flags. The archive writes it once as a placeholder and again when the tables are
 * in place; reading an archive reads it back in the same order.
 */
using System.IO;

namespace Persistence
{
    public class StateSnapshot
    {
        [System.Flags]
        public enum StateKind
        {
            Streamed = 1
        }

        public int Height;
        public int Depth;
        public int Layer;
        public int Bias;
        public int Scale;
        public int Opacity;
        public int OffsetY;
        public int OffsetZ;
        public int Threshold;
        public int Origin;
        public int Mode;
        public int Weight;
        public int Tint;
        public int Rotation;
        public int OffsetX;
        public int Width;
        public StateKind Kind;

        public StateSnapshot()
        {
        }

        public StateSnapshot(BinaryReader reader)
        {
            Height = reader.ReadInt32();
            Depth = reader.ReadInt32();
            Layer = reader.ReadInt32();
            Bias = reader.ReadInt32();
            Scale = reader.ReadInt32();
            Opacity = reader.ReadInt32();
            OffsetY = reader.ReadInt32();
            OffsetZ = reader.ReadInt32();
            Threshold = reader.ReadInt32();
            Origin = reader.ReadInt32();
            Mode = reader.ReadInt32();
            Weight = reader.ReadInt32();
            Tint = reader.ReadInt32();
            Rotation = reader.ReadInt32();
            OffsetX = reader.ReadInt32();
            Width = reader.ReadInt32();
            Kind = (StateKind)reader.ReadInt32();
        }

        /// <summary>
        /// Fixed-size fields, so the second write lands exactly over the placeholder. The version
        /// numbers are written by the archive itself before the header.
        /// </summary>
        public void WriteState(BinaryWriter writer, int majorVersion, int minorVersion)
        {
            writer.Write(Height);
            writer.Write(Depth);
            writer.Write(Layer);
            writer.Write(Bias);
            writer.Write(Scale);
            writer.Write(Opacity);
            writer.Write(OffsetY);
            writer.Write(OffsetZ);
            writer.Write(Threshold);
            writer.Write(Origin);
            writer.Write(Mode);
            writer.Write(Weight);
            writer.Write(Tint);
            writer.Write(Rotation);
            writer.Write(OffsetX);
            writer.Write(Width);
            writer.Write((int)Kind);
        }
    }
}
