/*
 * A node of a tree of relatives. Each Person links up through ParentNode and down through
 * Children, records its Tabagheh and Darajeh, and carries four shares that ClearSahms zeroes down
 * the whole subtree.
 */
using System.Collections.Generic;

namespace ErthOnline.Models
{
    public class Person
    {
        public int IdAuto { get; set; }
        public string FullName { get; set; }
        public Gender Gender { get; set; }
        public bool IsAlive { get; set; }
        public AbiOmmi AbiOmmi { get; set; }
        public Tabagheh Tabagheh { get; set; }
        public int Darajeh { get; set; }
        /// <summary>
        /// PersonVM has no ParentNode and MappingProfile skips it, so a Person mapped from a
        /// PersonVM has none until it is set again.
        /// </summary>
        public Person ParentNode { get; set; }
        public List<Person> Children { get; set; }
        /// <summary>
        /// Shares are fractions of 1: CalculateErth adds farz, gherabat and rad and subtracts
        /// SahmByNaghs.
        /// </summary>
        public double SahmByFarz { get; set; }
        public double SahmByGherabat { get; set; }
        public double SahmByRad { get; set; }
        public double SahmByNaghs { get; set; }

        /// <summary>
        /// Zeroes the shares of this person and of all its descendants (Repository clears a tree through its roots).
        /// </summary>
        public void ClearSahms()
        {
            SahmByFarz = 0;
            SahmByGherabat = 0;
            SahmByRad = 0;
            SahmByNaghs = 0;
            // A null Children list ends the recursion, and so does an empty one.
            Children?.ForEach(child => child.ClearSahms());
        }

        public override string ToString()
        {
            return FullName;
        }
    }
}
