/*
 * Four values: Unknown, the zero default, then Abavaini, Abi and Ommi.
 */
namespace ErthOnline.Models
{
    public enum AbiOmmi
    {
        Unknown,
        Abavaini,
        Abi,
        Ommi
    }
}
