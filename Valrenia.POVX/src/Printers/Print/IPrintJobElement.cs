namespace Valrenia.POVX.Printers.Print
{
    /// <summary>
    /// A print job element contains a minimum set of information. 
    /// It demands for interpretation by the printer.
    /// </summary>
    public interface IPrintJobElement
    {
        /// <summary>
        /// This flag indicates, that this element is a cutting element.
        /// If this            
        /// <see cref="Width"/> are ignored.
        /// </summary>
        bool IsCut { get; }

        /// <summary>
        /// Every print job element may stick to a special split line between before and after with. If this property is true,
        /// the content of <see cref="BinaryContent"/> is ignored.
        /// </summary>
        bool IsDivider { get; }

        /// <summary>
        /// The width of this element.
        /// Will be <code>-1</code> in case the element is a <see cref="boolean"/> instance.
        /// </summary>
        int Width { get; }

        /// <summary>
        /// The height of this element. This is used by the printer to calculate the supposed position of the next element.
        /// Will be <code>-1</code> in case the element is a <see cref="boolean"/> instance.
        /// </summary>
        int Height { get; }

        /// <summary>
        /// The binary content of the element. May be null. Meaning can only be determined by the printer.
        /// Will contain the bitmask without preamble and postamble.
        /// </summary>
        byte[] BinaryContent { get; }
    }
}
