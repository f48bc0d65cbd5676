/*
 * Holds an image URL and the URL to open from it, both as plain settable strings.
 */
namespace JaldaVex.Models
{
    public class Banner
    {
        public Banner()
        {
        }

        public string ImageUrl { get; set; }

        public string RedirectToUrL { get; set; }
    }
}
