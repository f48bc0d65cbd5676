namespace JaldaVex.Services
{
	/// <summary>
	/// Abstraction that returns a font size as a double.
	/// </summary>
	public interface IGetFontSize
	{
		double IGetFontSize();
	}
}
