/*
 * Request body naming the user to delete; the constructor that takes an id sets UserId directly.
 */
namespace JaldaVex.Models
{
    public class DeleteUserParam
    {
        public DeleteUserParam()
        { }

        public DeleteUserParam(long userId)
        {
            this.UserId = userId;
        }

        public long UserId { get; set; }
    }
}
