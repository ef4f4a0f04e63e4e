namespace PcgRandom
{
	public class Pcg 
	{
		public ulong state;     // guts
        public ulong inc;       // bit twiddle sequence selector

        public Pcg()
        {
            // Fixed seed, so every default-constructed Pcg yields the same sequence.
            Seed(9600629759793949339ul, 15726070495360670683ul);
        }

        public Pcg(ulong initState, ulong initSeq)
        {
            Seed(initState, initSeq);
        }

        public void Seed(ulong initState, ulong initSeq)
        {
            state = 0;
            // Shifting and then setting bit 0 keeps inc odd, which the LCG step needs for its full
            // period.
            inc = (initSeq << 1) | 1u;

            // State is advanced once before and once after initState is added, so the same pair
            // always replays.
            Random32();
            state = (state + initState);
            Random32();
        }

        // return an unbiased, 32bit value
        public uint Random32()
        {
            // make a copy of our current state
            ulong oldState = state;

            // advance our state - the 6364136223846793005 is a magic constant
            state = oldState * 6364136223846793005u + inc;

            // The output comes from the old state, before this call's advance.
            uint xorShifted = (uint)(((oldState >> 18) ^ oldState) >> 27);

            // the top 5 bits of the old state give the rotation amount
            int rightRotate = (int)(oldState >> 59);

            // rotate xorShifted right by that amount
            return (uint)((xorShifted >> rightRotate) | (xorShifted << (-rightRotate & 31)));
        }

        // return an unbiased, 32bit value whose range < <exclusiveBound>
        public uint Range32(uint exclusiveBound)
        {
            // this is 2^32 % exclusiveBound
            uint threshold = (uint)(((0x100000000ul - exclusiveBound)) % exclusiveBound);

            // Rejects values below 2^32 % bound so the modulo stays unbiased, e.g. bound 3 rejects
            // only 0. A bound of 0 throws DivideByZeroException.
            uint ret;
            while (true)
            {
                ret = Random32();
                if (ret >= threshold)
                {
                    break;
                }
            }

            return ret % exclusiveBound;
        }

        // return an unbiased, 32bit value in the range <minimum> within <exclusiveBound>
        public int Range32(int minimum, int exclusiveBound)
        {
            // exclusiveBound must exceed minimum, since equal values give a zero bound. E.g. (5,
            // 8) returns 5, 6 or 7.
            uint exclusiveDelta = (uint)(exclusiveBound - minimum);
            uint ret = Range32(exclusiveDelta);
            return (int)ret + minimum;
        }

        public override string ToString()
        {
            return string.Format("[Pcg state: {0}; sequence: {1}]", state, inc);
        }
	}
}
