/*
 * Unknown, the zero default, then Male, Female and Neutral for a Person.
 */
namespace ErthOnline.Models
{
    public enum Gender
    {
        Unknown,
        Male,
        Female,
        Neutral
    }
}
