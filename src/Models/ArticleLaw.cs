/*
 * A law article as an Id and its Text, listed by IRepository.ArticleLaws.
 */
namespace ErthOnline.Models
{
    public class ArticleLaw
    {
        public string Id { get; set; }
        public string Text { get; set; }
    }
}
