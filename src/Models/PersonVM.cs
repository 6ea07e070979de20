/*
 * Person keeps relatives as one tree of Children, but PersonVM also holds them in separate lists
 * and fields by kind. SaveLoadJsonFile writes and reads it as JSON, and AutoMapper copies the
 * properties that share a name with Person.
 */
using System.Collections.Generic;

namespace ErthOnline.Models
{
    /// <summary>
    /// The saved form of a person and, with its relatives and estate, of the deceased.
    /// </summary>
    public class PersonVM
    {
        public int IdAuto { get; set; }
        public string FullName { get; set; }
        public Gender Gender { get; set; }
        public bool IsAlive { get; set; }
        public AbiOmmi AbiOmmi { get; set; }
        public Tabagheh Tabagheh { get; set; }
        public int Darajeh { get; set; }
        /// <summary>
        /// Null lists and relatives are left out of the saved JSON, because the serializer skips
        /// nulls when writing.
        /// </summary>
        public List<PersonVM> Children { get; set; }
        public PersonVM Father { get; set; }
        public PersonVM Mother { get; set; }
        public List<PersonVM> Hamsaran { get; set; }
        public List<PersonVM> Ajdad { get; set; }
        public List<PersonVM> BrothersAndSisters { get; set; }
        public List<PersonVM> Amam { get; set; }
        public List<PersonVM> Akhval { get; set; }
        public decimal Tarakeh { get; set; }
    }
}
