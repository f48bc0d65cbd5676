/*
 * Password change request carrying the old and the new password.
 */
namespace JaldaVex.Models
{
    public class ParamsChangePws
    {
        public ParamsChangePws()
        { }

        #region PROPERTY

        public string OldPassword { get; set; }

        public string NewPassword { get; set; }
        #endregion

    }
}
