/*
 * Request body carrying a single numeric Id.
 */
namespace JaldaVex.Models
{
    public class ParamsSigleIdClient
    {
        public ParamsSigleIdClient()
        {
        }

        public long Id { get; set; }
    }
}
