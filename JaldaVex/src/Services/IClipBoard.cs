/*
 * Abstraction that copies a given string to the clipboard.
 */
namespace JaldaVex.Services
{
	public interface IClipBoard
	{
		void StringCopyToClipBoard(string text);
	}
}
