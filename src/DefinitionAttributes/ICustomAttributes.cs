/*
 * The attribute-derived facts of a definition (read-only, conditional names, obsolete, a
 * tri-state flag), with Reset/Refresh to drop and re-read them.
 */
using System;

namespace DefinitionAttributes
{
    public interface ICustomAttributes
    {
        bool IsReadOnly();
        string[] GetNames();
        ObsoleteAttribute GetObsolete();
        bool? GetFlag();
        void Reset();
        void Refresh();
    }
}
