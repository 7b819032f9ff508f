/*
 * Keeps sets of on/off flags addressed by a struct key, such as an enum or an int, which
 * ToInt32(null) converts to a bit index. FlagManager stores any number of bits in a BitArray sized
 * at construction. Flag32 and Flag64 pack their bits into a single uint or ulong, whose raw value
 * can be read through Value.
 */
using System;
using System.Collections;

namespace MelmeRa.FlagMgr
{
    public class FlagManager<T> where T : struct, IConvertible
    {
        /// <summary>
        /// Length is fixed at maxCount; an index outside 0 to maxCount - 1 makes BitArray throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private BitArray m_flags;

        public FlagManager(int maxCount)
        {
            m_flags = new BitArray(maxCount);
            for (int i = 0; i < maxCount;++i)
            {
                m_flags[i] = false;
            }
        }

        public bool HasFlag(T id)
        {
            // The key's integer value is the bit index, so for an enum with default values the
            // first member is bit 0.
            return m_flags[id.ToInt32(null)];
        }

        public bool this[T id]
        {
            get { return m_flags[id.ToInt32(null)]; }
            set { m_flags[id.ToInt32(null)] = value; }
        }

        public void ClearFlags()
        {
            for (int i = 0; i < m_flags.Count; ++i)
            {
                m_flags[i] = false;
            }
        }

        public void AllOn()
        {
            for(int i = 0;i < m_flags.Count;++i)
            {
                m_flags[i] = true;
            }
        }
    }

    public class Flag32<T> where T : struct, IConvertible
    {
        private uint m_flags = 0u;

        public Flag32()
        {
        }

        public UInt32 Value
        {
            get { return m_flags; }
        }

        public void FlagOn(T flag)
        {
            // Sets bit n, where n is the key's integer value; key 3 gives the mask 1u << 3 = 8.
            // For uint, C# uses only the low five bits of the shift count, so only keys 0 to 31
            // give distinct bits.
            m_flags |= (1u << flag.ToInt32(null));
        }

        public void FlagOn(params T[] flags)
        {
            foreach (T flag in flags)
            {
                m_flags |= (1u << flag.ToInt32(null));
            }
        }

        public void FlagOff(T flag)
        {
            // Clears only the chosen bit by ANDing with the inverted mask; for key 3, ~8 keeps
            // every other bit.
            m_flags &= ~(1u << flag.ToInt32(null));
        }

        public void FlagOff(params T[] flags)
        {
            foreach (T flag in flags)
            {
                m_flags &= ~(1u << flag.ToInt32(null));
            }
        }

        public bool HasFlag(T flag)
        {
            // True when the masked bit is nonzero.
            return !((m_flags & (1u << flag.ToInt32(null))) == 0);
        }

        public void ClearFlags()
        {
            m_flags = 0u;
        }

        public void AllOn()
        {
            // Sets all 32 bits, whether or not T has that many values.
            m_flags = UInt32.MaxValue;
        }

    }

    public class Flag64<T> where T : struct, IConvertible
    {
        private ulong m_flags = 0u;

        public Flag64()
        {
        }

        public UInt64 Value
        {
            get { return m_flags; }
        }

        public void FlagOn(T flag)
        {
            // Same scheme as Flag32 over 64 bits; the shift count is taken modulo 64, so keys 0 to
            // 63 give distinct bits.
            m_flags |= ((ulong)1L << flag.ToInt32(null));
        }

        public void FlagOn(params T[] flags)
        {
            foreach (T flag in flags)
            {
                m_flags |= ((ulong)1L << flag.ToInt32(null));
            }
        }

        public void FlagOff(T flag)
        {
            m_flags &= ~((ulong)1L << flag.ToInt32(null));
        }

        public void FlagOff(params T[] flags)
        {
            foreach (T flag in flags)
            {
                m_flags &= ~((ulong) 1L << flag.ToInt32(null));
            }
        }

        public bool HasFlag(T flag)
        {
            return !((m_flags & ((ulong)1L << flag.ToInt32(null))) == 0);
        }

        public void ClearFlags()
        {
            m_flags = 0u;
        }

        public void AllOn()
        {
            // Sets all 64 bits at once.
            m_flags = UInt64.MaxValue;
        }
    }
}
