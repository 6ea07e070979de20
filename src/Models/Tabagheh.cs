/*
 * Classes of relatives as bit flags, each a distinct power of two, with a Farsi title for each
 * single class.
 */
using System;

namespace ErthOnline.Models
{
    /// <summary>
    /// Flags lets values be or-ed together; Hamsar at 64 stays clear of the six classes of
    /// relatives.
    /// </summary>
    [Flags]
    public enum Tabagheh
    {
        Unknown = 0,
        Tabagheh1Parents = 1,
        Tabagheh1Children = 2,
        Tabagheh2Ajdad = 4,
        Tabagheh2BS = 8,
        Tabagheh3Amam = 16,
        Tabagheh3Akhval = 32,
        Hamsar = 64
    }

    public static class TabaghehExtensions
    {
        public static string ToFarsiString(this Tabagheh tabagheh)
        {
            // Only a single value matches a case. A combined value such as Tabagheh1Parents |
            // Tabagheh1Children (3), or Unknown, falls to the default and gives an empty string.
            switch (tabagheh)
            {
                case Tabagheh.Tabagheh1Parents:
                    return "پدر و مادر";
                case Tabagheh.Tabagheh1Children:
                    return "فرزندان";
                case Tabagheh.Tabagheh2Ajdad:
                    return "اجداد (پدربزرگ‌ها و مادربزرگ‌ها)";
                case Tabagheh.Tabagheh2BS:
                    return "برادران و خواهران";
                case Tabagheh.Tabagheh3Amam:
                    return "اعمام (عموها و عمه‌ها)";
                case Tabagheh.Tabagheh3Akhval:
                    return "اخوال (دایی‌ها و خاله‌ها)";
                case Tabagheh.Hamsar:
                    return "همسر";
                default:
                    return "";
            }
        }
    }
}
