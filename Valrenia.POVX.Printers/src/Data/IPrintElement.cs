namespace Valrenia.POVX.Printers.Data
{
	/// <summary>
	/// Element for printing. May be  an image, devider, ect.
	/// </summary>
	public interface IPrintElement
	{
		/// <summary>
		/// Only one of these is expected to be true for a given element.
		/// </summary>
		bool IsImage { get; }
		bool IsDivider { get; }
		bool IsCut { get; }
	}
}
