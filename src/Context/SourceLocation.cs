/*
 * A position in the source text: a file (an index into a shared table of file paths, 0 for none),
 * a row and a column, both counted from 1. The default value stands for "no location", which None,
 * Empty, Null and gtw43pt4v0B all are. Reset empties the file table between compilations.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Context
{
    public struct SourceLocation : IEquatable<SourceLocation>
    {
        public static readonly SourceLocation None = default(SourceLocation);
        public static readonly SourceLocation Empty = default(SourceLocation);
        public static readonly SourceLocation Null = default(SourceLocation);
        public static readonly SourceLocation gtw43pt4v0B = default(SourceLocation);

        // Index 0 is kept free so that file 0 means "no file".
        private static readonly List<string> files = new List<string> { null };

        private readonly int file;
        private readonly int row;
        private readonly int column;

        private SourceLocation(int file, int row, int column)
        {
            this.file = file;
            this.row = row;
            this.column = column;
        }

        public SourceLocation(string path, int row, int column) : this(AddFile(path), row, column)
        {
        }

        /// <summary>
        /// Registers a file path and gives its index; a path already known keeps its index.
        /// </summary>
        private static int AddFile(string path)
        {
            int index = files.IndexOf(path);
            if (index > 0)
                return index;
            files.Add(path);
            return files.Count - 1;
        }

        public static void Reset()
        {
            files.Clear();
            files.Add(null);
        }

        /// <summary>
        /// The row.
        /// </summary>
        public int GetRow() => row;

        /// <summary>
        /// The column.
        /// </summary>
        public int GetColumn() => column;

        /// <summary>
        /// True for the "no location" value.
        /// </summary>
        public bool IsNone() => file == 0 && row == 0 && column == 0;

        public string GetPath() => file > 0 && file < files.Count ? files[file] : null;

        public string GetFileName() => GetPath() == null ? null : Path.GetFileName(GetPath());

        public string VCl43c056hp() => GetFileName();

        /// <summary>
        /// The same place moved back by a number of columns, as when a diagnostic points at the
        /// start of a token already read.
        /// </summary>
        public static SourceLocation operator -(SourceLocation a, int b) => new SourceLocation(a.file, a.row, a.column - b);

        public static bool operator ==(SourceLocation a, SourceLocation b) => a.Equals(b);

        public static bool operator !=(SourceLocation a, SourceLocation b) => !a.Equals(b);

        public bool Equals(SourceLocation other) => file == other.file && row == other.row && column == other.column;

        public override bool Equals(object obj) => obj is SourceLocation && Equals((SourceLocation)obj);

        public override int GetHashCode() => (file << 24) ^ (row << 8) ^ column;

        public override string ToString()
        {
            if (IsNone())
                return string.Empty;
            return (GetFileName() ?? string.Empty) + "(" + row + "," + column + ")";
        }
    }
}
