/*
 * Password recovery request carrying only the account email.
 */
namespace JaldaVex.Models
{
    public class ParamsRecoveryPws
    {
        public ParamsRecoveryPws()
        { }

        #region PROPERTY

        public string Email { get; set; }
        #endregion

    }
}
