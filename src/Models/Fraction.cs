using System;

namespace ErthOnline.Models
{
    public class Fraction
    {
        public long Soorat { get; set; }
        public long Makhraj { get; set; }

        /// <summary>
        /// The exact small fraction that a share stands for: the first convergent of its continued fraction that equals it.
        /// </summary>
        public Fraction(double share)
        {
            // Seeds of the convergent recurrence. Example: 0.375 gives 0/1, 1/2, 1/3, then 3/8,
            // which matches and stops.
            long soorat = 1, makhraj = 0, previousSoorat = 0, previousMakhraj = 1;
            var rest = share;
            // At most 20 terms. If none comes within 1e-9, the 20th convergent is kept.
            for (int i = 0; i < 20; i++)
            {
                var whole = (long)Math.Floor(rest);
                (soorat, previousSoorat) = (whole * soorat + previousSoorat, soorat);
                (makhraj, previousMakhraj) = (whole * makhraj + previousMakhraj, makhraj);
                if (Math.Abs(share - (double)soorat / makhraj) < 1e-9)
                    break;
                rest = 1 / (rest - whole);
            }

            Soorat = soorat;
            Makhraj = makhraj;
        }
    }
}
