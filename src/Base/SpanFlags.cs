/*
 * Bit flags marking spans walkable, not walkable, or neither (None).
 */
namespace Base
{
    using System;

    [Flags]
    public enum SpanFlags
    {
        None = 0,
        Walkable = 0x1,
        NotWalkable = 0x2
    }
}
