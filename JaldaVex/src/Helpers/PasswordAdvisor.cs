using System.Linq;

namespace JaldaVex.Helpers
{
	public static class PasswordAdvisor
	{
		public enum PasswordScore
		{
			Blank, Weak, Strong, VeryStrong
		}

		/// <summary>
		/// The minimum rule the sign-up and change-password texts state: at least 6 characters,
		/// with a number and a letter. A password that meets it scores Strong, any other Weak.
		/// </summary>
		public static PasswordScore CheckMinStrength(string password)
		{
			if (string.IsNullOrWhiteSpace(password))
				return PasswordScore.Blank;
			if (password.Length >= 6 && password.Any(char.IsDigit) && password.Any(char.IsLetter))
				return PasswordScore.Strong;
			return PasswordScore.Weak;
		}
	}
}
