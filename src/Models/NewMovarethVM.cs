/*
 * The input of IRepository.NewFile; its Gender is a bool, not the Gender enum.
 */
namespace ErthOnline.Models
{
    public class NewMovarethVM
    {
        public string FullName { get; set; }
        public bool Gender { get; set; } //Male = true
        public decimal Tarakeh { get; set; }
    }
}
